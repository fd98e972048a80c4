/*
 * Walks the tutorial's status steps through play: NOT_STARTED, KNOW_HOW_DONE, AFTER_FIGHT,
 * IN_LOTTERY and TUTORIAL_DONE. Framed checks that the ClickBlocker is active and its frame is
 * centred on the control the player must press next. Other tests check that a finished profile
 * sees no frame and skips the know-how scene, that a won tutorial fight records no reward or
 * mission, and that the tutorial lottery prize and the ending depend on the current step.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;
using Status = DataManager.ProfileDataManager.TutorialStatusEnum;

public class TutorialTests
{
    private static Status Tutorial()
    {
        return Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus();
    }

    // The ClickBlocker is shown and its frame sits on the named control.
    private static bool Framed(string name)
    {
        // GameObject.Find returns only active objects, so a hidden target counts as not framed.
        GameObject target = GameObject.Find(name);
        ClickBlocker blocker = Singleton.GuiManager.ClickBlocker.GetComponent<ClickBlocker>();
        // Only x and y are compared, with exact equality, so the frame has to sit exactly on the
        // target's position.
        return target != null && blocker.gameObject.activeSelf
            && blocker.Middle.position.x == target.transform.position.x && blocker.Middle.position.y == target.transform.position.y;
    }

    [Fact]
    public void ANewPlayerGoesThroughTheKnowHowTheFightAndTheLotteryToTheEndOfTheTutorial()
    {
        GameHost host = GameRun.Fresh();
        Assert.Equal(Status.NOT_STARTED, Tutorial());
        // A fresh profile starts with the play button already framed.
        Assert.True(Framed("PlayButton"));

        host.Command("press PlayButton");
        Assert.True(host.Until(() => Framed("TutorialSelectorClassicSelectButton"), 5f));
        host.Command("press TutorialSelectorClassicSelectButton");
        Assert.True(host.Until(() => Framed("FightButton"), 5f));
        host.Command("press FightButton");

        // The know-how: the helper trail follows the player, the steps run on the player's steering.
        Assert.True(host.Until(() => Shown("Hold left button to fly left."), 15f));
        // The helper trail is spawned as a child of the player's object, so it follows the player.
        Assert.NotNull(Singleton.GameManager.battleInspector.Player1.transform.Find("HelperTrail(Clone)"));
        host.Command("key LeftArrow down");
        host.Command("key LeftArrow up");
        Assert.True(host.Until(() => Shown("Hold right button to fly right."), 8f));
        host.Command("key RightArrow down");
        host.Command("key RightArrow up");
        Assert.True(host.Until(() => Shown("Hold Both buttons to fly forward!"), 8f));
        // Both keys held together for 0.3 seconds perform the fly-forward step.
        host.Command("key LeftArrow down");
        host.Command("key RightArrow down");
        host.Wait(0.3f);
        host.Command("key LeftArrow up");
        host.Command("key RightArrow up");
        Assert.True(host.Until(() => Shown("Fly upward to start your first fight!"), 8f));
        // At the last know-how step the gate lock is gone and the left gate is a trigger, so the
        // player can pass.
        Assert.Null(GameObject.Find("GateLock"));
        Assert.True(GameObject.Find("GateLeft").GetComponent<BoxCollider2D>().isTrigger);

        // Touching the tutorial trigger completes the know-how step at once.
        host.Command("contact TutorialTrigger Player1");
        Assert.Equal(Status.KNOW_HOW_DONE, Tutorial());

        // The tutorial fight, lost: back to the menu, the lottery highlighted.
        host.NextRound("Player1");
        // A sword hit on the player loses the tutorial fight, and the status still moves to
        // AFTER_FIGHT.
        host.Command("contact Sword(Clone) Player1");
        Assert.True(host.Until(() => Tutorial() == Status.AFTER_FIGHT, 3f));
        Assert.True(host.Until(() => Framed("LotteryButton"), 10f));

        string prize = Singleton.DataManager.ConfigManager.Viewer.GetTutorialLotteryPrize();
        string category = Singleton.DataManager.ConfigManager.Viewer.GetItemCategoryName(prize);
        // The prize must not be owned yet, so the check after the spin proves the lottery gave it.
        Assert.False(Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(prize, category));
        host.Command("press LotteryButton");
        Assert.True(host.Until(() => Framed("LotteryPanel"), 5f));
        Assert.Equal(Status.IN_LOTTERY, Tutorial());
        Assert.True(Shown("Swipe lottery left or right.") && Shown("Come back for daily free spin!"));

        // Dragging the lottery bar spins it, and the prize is shown in the collection popup, which
        // also ends the tutorial.
        host.Command("drag LotteryScrollBar -600");
        Assert.True(host.Until(() => Singleton.GuiManager.CollectionViewPopup.gameObject.activeSelf, 15f));
        Assert.Equal(Status.TUTORIAL_DONE, Tutorial());
        Assert.True(Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(prize, category));
        host.Wait(1f);
        // After the last step both lottery hints and the blocker are gone.
        Assert.False(Shown("Swipe lottery left or right.") || Shown("Come back for daily free spin!"));
        Assert.False(Singleton.GuiManager.ClickBlocker.gameObject.activeSelf);

        // The first match after the tutorial, won: its likes are paid once, its summary shown once.
        host.Command("press ButtonClose");
        host.Command("press ReturnButton");
        Assert.True(host.Until(() => GameObject.Find("PlayButton") != null, 8f));
        host.Command("press PlayButton");
        host.Wait(1f);
        host.Command("press ClassicSelectButton");
        host.Wait(1f);
        // One press of the next button picks a different fighter, which the check below confirms
        // by its CharacterId.
        host.Command("press Player1NextButton");
        host.Wait(0.2f);
        host.Command("press FightButton");
        host.NextRound("EnemyAI1_red");
        Assert.Equal("Rey", Singleton.GameManager.battleInspector.Player1.GetComponent<Character>().CharacterId);
        int summaries = 0;
        // Counts every time the summary popup is shown, so a second showing would be caught.
        Singleton.GuiManager.SummaryPopup.OnPopupShowed += () => summaries++;
        int likes = Likes();
        // Five rounds, each won with a hammer hit on the enemy, and a new round is started before
        // every hit after the first.
        for (int round = 1; round <= 5; round++)
        {
            if (round > 1)
            {
                host.NextRound("EnemyAI1_red");
            }
            host.Command("contact Hammer(Clone) EnemyAI1_red");
        }
        // One objective bonus per round won: five rounds give five times the config's bonus.
        int reward = 5 * Singleton.DataManager.ConfigManager.Viewer.GetObjectivePointsBonusSoft();
        Assert.True(host.Until(() => summaries > 0, 8f));
        // The extra three seconds give any second payment or summary time to show up before the
        // counts are checked.
        host.Wait(3f);
        Assert.Equal(1, summaries);
        Assert.Equal(likes + reward, Likes());
    }

    [Fact]
    public void AProfilePastTheTutorialSeesNoHighlightAndFightsTheChosenMatch()
    {
        GameHost host = GameRun.Fresh();
        // The status is set and saved, then the game restarts, so the menu is built from a
        // finished profile.
        Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(Status.TUTORIAL_DONE);
        host.Wait(0.1f);
        host = GameRun.Again();
        Assert.False(Singleton.GuiManager.ClickBlocker.gameObject.activeSelf);

        host.Command("press PlayButton");
        Assert.True(host.Until(() => GameObject.Find("TutorialSelectorClassicSelectButton") != null, 5f));
        host.Wait(0.5f);
        Assert.False(Singleton.GuiManager.ClickBlocker.gameObject.activeSelf);
        host.Command("press TutorialSelectorClassicSelectButton");
        Assert.True(host.Until(() => GameObject.Find("FightButton") != null, 5f));
        host.Wait(0.5f);
        Assert.False(Singleton.GuiManager.ClickBlocker.gameObject.activeSelf);

        host.Command("press FightButton");
        Assert.True(host.Until(() => Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE, 10f));
        // The battle starts without loading the know-how scene and leaves the status at
        // TUTORIAL_DONE.
        Assert.DoesNotContain("tutorialKnowHow", UnityStub.Engine.LoadedScenes);
        Assert.Equal(Status.TUTORIAL_DONE, Tutorial());
    }

    [Fact]
    public void TheTutorialFightWonLeadsToTheLotteryStepAndRecordsNothing()
    {
        GameHost host = GameRun.Fresh();
        Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(Status.KNOW_HOW_DONE);
        // Starts the tutorial mission directly, with the know-how already marked as done.
        Singleton.GameManager.MissionSetup("Tutorial");
        host.NextRound("Player1");
        // The enemy is whichever character is not Player1, and its name is used as the contact
        // target.
        string enemy = Object.FindObjectsOfType<Character>().First(c => c.gameObject != Singleton.GameManager.battleInspector.Player1).name;

        host.Command("contact Hammer(Clone) " + enemy);
        Assert.True(host.Until(() => Tutorial() == Status.AFTER_FIGHT, 3f));
        Assert.True(host.Until(() => Framed("LotteryButton"), 10f));
        // Winning the tutorial fight shows no reward popup and doesn't mark the Tutorial mission
        // as completed.
        Assert.False(Singleton.GuiManager.RewardPopup.gameObject.activeSelf);
        Assert.NotEqual(DataManager.ProfileDataManager.MissionStatusEnum.COMPLETED,
            Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus("Tutorial"));
    }

    [Fact]
    public void TheLotteryGivesTheConfigsTutorialPrizeOnlyDuringTheLotteryStep()
    {
        GameHost host = GameRun.Menu();
        string prize = Singleton.DataManager.ConfigManager.Viewer.GetTutorialLotteryPrize();
        // An item waiting to be claimed is what the lottery gives once the tutorial is over.
        Singleton.DataManager.ProfileManager.Writer.AddItemToClaim("Osvin");

        Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(Status.IN_LOTTERY);
        // During the lottery step the config's tutorial prize wins, even though another item is
        // waiting to be claimed.
        Assert.Equal(prize, Singleton.ShopManager.GetLotteryWinItem().itemId);
        Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(Status.TUTORIAL_DONE);
        Assert.Equal("Osvin", Singleton.ShopManager.GetLotteryWinItem().itemId);

        // The end of the tutorial is reached only from the lottery step.
        Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(Status.AFTER_FIGHT);
        // Calling EndTutorial from AFTER_FIGHT changes nothing.
        Singleton.TutorialManager.EndTutorial();
        Assert.Equal(Status.AFTER_FIGHT, Tutorial());
    }
}
