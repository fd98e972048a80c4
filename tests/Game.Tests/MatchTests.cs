// Issue 4: quick match and versus, typed from the main menu; pause, summary, and the hit rules a match rests on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;

public class MatchTests
{
    // Main menu -> game mode choose -> classic -> match prepare -> fight, until the first round's warm-up is over.
    private static GameHost QuickMatch()
    {
        GameHost host = GameRun.Menu();
        host.Command("press PlayButton");
        Assert.True(host.Until(() => GameObject.Find("ClassicSelectButton") != null, 5f));
        host.Command("press ClassicSelectButton");
        Picks(host);
        host.Command("press FightButton");
        host.NextRound("EnemyAI1_red");
        return host;
    }

    // Until the match prepare screen shows its starting picks: "random" hero for both sides and map.
    private static MatchPrepareInputController Picks(GameHost host)
    {
        MatchPrepareInputController screen = null;
        Assert.True(host.Until(() => (screen = Object.FindObjectOfType<MatchPrepareInputController>()) != null
            && screen.CharactersSelectorScript.GetCurrentlySelectedItemFromScrollView() == "random"
            && screen.Characters2SelectorScript.GetCurrentlySelectedItemFromScrollView() == "random"
            && screen.MapsSelectorScript.GetCurrentlySelectedItemFromScrollView() == "random", 5f));
        return screen;
    }

    [Fact]
    public void QuickMatchFromTheMenuEndsInTheSummaryWithTheLikesInTheProfile()
    {
        GameHost host = QuickMatch();
        Assert.Equal(GameManager.GameMode.PLAYER_VS_AI, Singleton.GameManager.currentGameMode);
        Assert.Contains("battleGUIScene", UnityStub.Engine.LoadedScenes);
        Assert.Equal(CharacterInputControl.ControlType.PLAYER, GameObject.Find("Player1").GetComponent<CharacterInputControl>().controlType);
        Assert.NotNull(GameObject.Find("EnemyAI1_red").GetComponent<AIinputControl>());
        int likes = Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount();

        // Player1's hammer (the first one spawned) meets the enemy: a point, slow motion, then the next round on the same map.
        for (int round = 1; round <= 5; round++)
        {
            if (round > 1)
            {
                host.NextRound("EnemyAI1_red");
            }
            host.Command("contact Hammer(Clone) EnemyAI1_red");
            Assert.Equal(round, Objective.Player1Score);
            Assert.Equal(0, Objective.Player2Score);
            Assert.NotNull(GameObject.Find("EnemyAI1_red_corpse"));
            Assert.Equal(0.15f, Time.timeScale, 3);
        }

        // At the winning score the summary comes instead of a new round, and its likes reach the profile.
        int reward = 5 * Singleton.DataManager.ConfigManager.Viewer.GetObjectivePointsBonusSoft();
        Assert.True(host.Until(() => Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount() == likes + reward, 8f));
        Assert.True(Summary.gameObject.activeInHierarchy);
        Assert.Equal("YOU WIN", Summary.PopupTitle.text);
        Assert.Equal("+" + reward, Summary.Likes.text);
        Assert.Contains("Map_01_01", UnityStub.Engine.LoadedScenes);
    }

    [Fact]
    public void PauseStopsTheFightKeepsTheSoundChoicesAndLeavesForTheMenu()
    {
        GameHost host = QuickMatch();
        BasePopup pause = Singleton.GuiManager.PausePopup;
        Transform enemy = GameObject.Find("EnemyAI1_red").transform;

        // ButtonPause: the popup, time stopped, the fighters still.
        host.Command("press ButtonPause");
        Assert.True(host.Until(() => pause.gameObject.activeSelf, 1f));
        Assert.Equal(0f, Time.timeScale);
        Vector3 at = enemy.position;
        host.Wait(0.5f);
        Assert.Equal(at, enemy.position);

        // Music and SFX toggles, saved in the profile.
        host.Command("press ButtonMusic");
        host.Command("press ButtonSFX");
        Assert.True(Singleton.DataManager.ProfileManager.Viewer.IsMusicMuted());
        Assert.True(Singleton.DataManager.ProfileManager.Viewer.IsSFXMuted());
        Assert.Equal("OFF", ((PausePopup)pause).musicToggle.text);
        host.Command("press ButtonMusic");
        Assert.False(Singleton.DataManager.ProfileManager.Viewer.IsMusicMuted());
        Assert.Equal("ON", ((PausePopup)pause).musicToggle.text);

        // Closing resumes the fight once the popup is gone.
        host.Command("press ButtonClose");
        Assert.True(host.Until(() => !pause.gameObject.activeSelf, 1f));
        Assert.Equal(1f, Time.timeScale);

        // Replay from the pause popup: the match starts again from 0:0 on the same map.
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        host.NextRound("EnemyAI1_red");
        Assert.Equal(1, Objective.Player1Score);
        host.Command("press ButtonPause");
        Assert.True(host.Until(() => pause.gameObject.activeSelf, 1f));
        host.Command("press ButtonReplayLevel");
        host.NextRound("EnemyAI1_red");
        Assert.Equal(0, Objective.Player1Score + Objective.Player2Score);
        Assert.Contains("Map_01_01", UnityStub.Engine.LoadedScenes);
        Assert.False(pause.gameObject.activeSelf);

        // The app to background in a battle brings the pause popup up; back to the main menu from it.
        host.Command("pause");
        host.Command("resume");
        Assert.True(host.Until(() => pause.gameObject.activeSelf, 1f));
        Assert.Equal(0f, Time.timeScale);
        host.Command("press ButtonBack");
        Assert.True(host.Until(() => Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN_MENU && GameObject.Find("PlayButton") != null, 8f));
        Assert.DoesNotContain("battleGUIScene", UnityStub.Engine.LoadedScenes);
        Assert.False(pause.gameObject.activeSelf);
        Assert.True(Time.timeScale > 0f);
    }

    [Fact]
    public void GodModeSparesThePlayerAndADefeatedFightersDeathCountsOnce()
    {
        GameHost host = QuickMatch();
        GameObject enemy = GameObject.Find("EnemyAI1_red");
        GameObject player = GameObject.Find("Player1");
        GameObject enemyWeapon = enemy.GetComponent<Character>().AttachedWeapon;

        // God mode spares the player's fighter, not the AI.
        Singleton.DebugManager.SetGodMode(true);
        UnityStub.Contacts.Contact(enemyWeapon, player);
        host.Frame();
        Assert.False(player.GetComponent<Character>().IsPlayerDefeated());
        Assert.Equal(0, Objective.Player1Score + Objective.Player2Score);
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        Assert.True(enemy.GetComponent<Character>().IsPlayerDefeated());
        Assert.Equal(1, Objective.Player1Score);

        // A defeated fighter's death is not registered again.
        host.Command("contact Hammer(Clone) EnemyAI1_red_corpse");
        Assert.Equal("EnemyAI1_red_corpse", enemy.name);
        Assert.Equal(1, Objective.Player1Score);
    }

    // One point, then the match is called won (the debug panel's way), until the summary has paid its likes.
    private static void WinWithOnePoint(GameHost host, int likesBefore)
    {
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        host.NextRound("EnemyAI1_red");
        Singleton.GameManager.DebugWinMatch();
        int reward = Singleton.DataManager.ConfigManager.Viewer.GetObjectivePointsBonusSoft();
        Assert.True(host.Until(() => Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount() == likesBefore + reward, 5f));
        Assert.True(Summary.gameObject.activeInHierarchy);
    }

    [Fact]
    public void SummaryButtonsReplayWithTheDueInterstitialAdBonusBackWithoutAdAndPrizes()
    {
        GameHost host = QuickMatch();
        WinWithOnePoint(host, Likes());

        // Replay: the interstitial is due (no ad seen yet) and shown as it is ready, though no
        // rewarded video is; then the match starts over.
        UnityEngine.Advertisements.Advertisement.StubNotReady.Add("rewardedVideo");
        host.Command("press ButtonReplayLevel");
        Assert.Equal(new[] { "video" }, UnityEngine.Advertisements.Advertisement.StubShown);
        UnityEngine.Advertisements.Advertisement.StubNotReady.Clear();
        host.NextRound("EnemyAI1_red");
        Assert.Equal(0, Objective.Player1Score);
        Assert.False(Summary.gameObject.activeSelf);

        // The ad bonus, offered while a rewarded video is ready, is credited when the video closes watched to its
        // end; a skipped one leaves the offer.
        int likes = Likes();
        WinWithOnePoint(host, likes);
        likes = Likes();
        int bonus = Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft();
        Assert.True(Summary.additionalRewardContainer.activeSelf);
        UnityEngine.Advertisements.Advertisement.StubResult = UnityEngine.Advertisements.ShowResult.Skipped;
        host.Command("press ButtonAD");
        host.Wait(0.5f);
        Assert.True(Summary.additionalRewardContainer.activeSelf);
        UnityEngine.Advertisements.Advertisement.StubResult = UnityEngine.Advertisements.ShowResult.Finished;
        host.Command("press ButtonAD");
        Assert.True(host.Until(() => Likes() == likes + bonus, 3f));
        Assert.False(Summary.additionalRewardContainer.activeSelf);

        // Back: an ad was just seen, so no interstitial; back to the match prepare screen.
        host.Command("press ButtonBack");
        Assert.True(host.Until(() => Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MATCH_PREPARE, 5f));
        Assert.Equal(new[] { "video", "rewardedVideo", "rewardedVideo" }, UnityEngine.Advertisements.Advertisement.StubShown);

        // Win prizes: to the lottery.
        Picks(host);
        host.Command("press FightButton");
        host.NextRound("EnemyAI1_red");
        WinWithOnePoint(host, Likes());
        host.Command("press ButtonWinPrizes");
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("lotteryScene"), 5f));
    }

    [Fact]
    public void VersusSteersBothFightersFromKeysAndButtonsAndScoresForPlayerTwo()
    {
        GameHost host = GameRun.Menu();
        host.Command("press PvPButton");
        MatchPrepareInputController screen = Picks(host);
        Assert.Equal("PLAYER 2", screen.Player2Label.text);
        host.Command("press FightButton");
        host.NextRound("Player2");
        Assert.Equal(GameManager.GameMode.PLAYER_VS_PLAYER, Singleton.GameManager.currentGameMode);
        CharacterInputControl one = GameObject.Find("Player1").GetComponent<CharacterInputControl>();
        CharacterInputControl two = GameObject.Find("Player2").GetComponent<CharacterInputControl>();
        Assert.IsType<CharacterInputControlNew>(two);
        Assert.True(GameObject.Find("SplitScreenControls") != null && GameObject.Find("SinglePlayerControls") == null);

        // A/D steer Player1, the arrows Player2; one side turns, both fly forward.
        host.Command("key A down");
        Assert.Equal(CharacterInputControl.CharacterMovementType.MOVE_LEFT, one.CurrentCharacterMove);
        Assert.Equal(CharacterInputControl.CharacterMovementType.NO_MOVE, two.CurrentCharacterMove);
        host.Wait(0.3f);
        Assert.True(one.GetComponent<Rigidbody2D>().angularVelocity > 0f);
        host.Command("key A up");
        host.Command("key RightArrow down");
        host.Command("hold Player2MoveLeft");
        Assert.Equal(CharacterInputControl.CharacterMovementType.MOVE_UP, two.CurrentCharacterMove);
        Assert.Equal(CharacterInputControl.CharacterMovementType.NO_MOVE, one.CurrentCharacterMove);
        host.Command("release Player2MoveLeft");
        Assert.Equal(CharacterInputControl.CharacterMovementType.MOVE_RIGHT, two.CurrentCharacterMove);
        host.Command("key RightArrow up");
        host.Command("hold Player1MoveRight");
        Assert.Equal(CharacterInputControl.CharacterMovementType.MOVE_RIGHT, one.CurrentCharacterMove);
        host.Wait(0.3f);
        Assert.True(one.GetComponent<Rigidbody2D>().angularVelocity < 0f);
        host.Command("release Player1MoveRight");
        Assert.Equal(CharacterInputControl.CharacterMovementType.NO_MOVE, one.CurrentCharacterMove);

        // Player2's weapon reaches Player1: Player2 scores.
        UnityStub.Contacts.Contact(two.GetComponent<Character>().AttachedWeapon, one.gameObject);
        host.Frame();
        Assert.Equal(1, Objective.Player2Score);
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "Player 2 Scores!");

        // Called won there: the versus summary pays for both sides' points.
        host.NextRound("Player2");
        int likes = Likes();
        Singleton.GameManager.DebugWinMatch();
        Assert.True(host.Until(() => Likes() == likes + Singleton.DataManager.ConfigManager.Viewer.GetObjectivePointsBonusSoft(), 5f));
        Assert.Equal("PLAYER2 WINS", Summary.PopupTitle.text);
    }
}
