// Issue 7: king of the hill typed from the main menu: prepare, survive, the record in the profile.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class KingOfTheHillTests
{
    private static GameManager.BaseObjectiveDescription Objective
    {
        get { return Singleton.GameManager.CurrentObjective; }
    }

    private static SummaryPopup Summary
    {
        get { return (SummaryPopup)Singleton.GuiManager.SummaryPopup; }
    }

    // The KOTH prepare screen with its starting picks ("random" hero and map), then FightButton, until the warm-up is over.
    private static void Fight(GameHost host)
    {
        KOTHInputController screen = null;
        Assert.True(host.Until(() => (screen = Object.FindObjectOfType<KOTHInputController>()) != null
            && screen.CharactersSelectorScript.GetCurrentlySelectedItemFromScrollView() == "random"
            && screen.MapsSelectorScript.GetCurrentlySelectedItemFromScrollView() == "random", 8f));
        Assert.True(screen.FightButton.interactable);
        host.Command("press FightButton");
        Assert.True(host.Until(() => GameObject.Find("EnemyAI1_red") != null && Singleton.GameManager.RoundWarmUpTimer.IsTimerRunning, 10f));
        Assert.True(host.Until(() => !Singleton.GameManager.RoundWarmUpTimer.IsTimerRunning, 3f));
    }

    // Until that enemy is spawned and started (armed).
    private static bool Armed(string enemy)
    {
        GameObject go = GameObject.Find(enemy);
        return go != null && go.GetComponent<Character>().AttachedWeapon != null;
    }

    // The enemy's weapon reaches Player1, as the engine reports it: a melee or chain weapon by its own contact
    // (it may carry a weapon of the same name as Player1's), a gun by its next shot (the arrow's blast area first).
    private static void EnemyHitsPlayer(GameHost host, string enemy)
    {
        GameObject shooter = GameObject.Find(enemy);
        GameObject player = GameObject.Find("Player1");
        GameObject weapon = shooter.GetComponent<Character>().AttachedWeapon;
        if (weapon.GetComponent<BaseRangedWeapon>() == null)
        {
            UnityStub.Contacts.Contact(weapon, player);
            return;
        }
        BaseProjectileControl shot = null;
        Assert.True(host.Until(() => (shot = Object.FindObjectsOfType<BaseProjectileControl>().FirstOrDefault(p => p.Shooter == shooter)) != null, 6f));
        foreach (Collider2D area in shot.GetComponentsInChildren<Collider2D>())
        {
            if (area.isTrigger && area.gameObject != shot.gameObject)
            {
                UnityStub.Contacts.Contact(area.gameObject, player);
            }
        }
        UnityStub.Contacts.Contact(shot.gameObject, player);
    }

    [Fact]
    public void RunEndsOnThePlayersDeathWithTheRecordInTheProfile()
    {
        GameHost host = GameRun.Menu();
        host.Command("press PlayButton");
        Assert.True(host.Until(() => GameObject.Find("KOTHSelectButton") != null, 5f));
        host.Command("press KOTHSelectButton");
        Fight(host);
        Assert.Equal(GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL, Objective.CurrentObjective);

        // Each kill counts; the last enemy down brings the next one 2 s later.
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        Assert.Equal(1, Objective.Player1Score);
        Assert.True(host.Until(() => Armed("EnemyAI2_red"), 6f));
        host.Command("contact Hammer(Clone) EnemyAI2_red");
        Assert.Equal(2, Objective.Player1Score);
        Assert.True(host.Until(() => Armed("EnemyAI3_red"), 6f));
        // Meanwhile another enemy comes every 10 s.
        Assert.True(host.Until(() => Armed("EnemyAI4_red"), 12f));
        Assert.NotNull(GameObject.Find("EnemyAI3_red"));

        // The player's death ends the run: the summary with a new high score, the record (kills, time) in the profile.
        float time = Objective.GetPassedTimeInRound();
        EnemyHitsPlayer(host, "EnemyAI3_red");
        host.Frame();
        Assert.Equal(1, Objective.Player2Score);
        Assert.True(host.Until(() => Summary.gameObject.activeInHierarchy, 6f));
        Assert.Equal("NEW HIGH SCORE!", Summary.PopupTitle.text);
        Assert.Equal("2", Summary.Score.text);
        Assert.Equal(2f, Singleton.DataManager.ProfileManager.Viewer.GetBestKillsInKOTH());
        Assert.True(time > 10f);
        Assert.Equal(time, Singleton.DataManager.ProfileManager.Viewer.GetBestTimeInKOTH(), 3);
        Assert.Contains(Prime31.FlurryAnalytics.StubEvents, e => e.Contains("KOTH_SCORE"));
        Assert.Empty(UnityStub.Engine.LoggedExceptions);
    }

    [Fact]
    public void PoorerSecondRunKeepsTheRecordAndShowsNoNewHighScore()
    {
        GameHost host = GameRun.Menu();
        host.Command("press PlayButton");
        Assert.True(host.Until(() => GameObject.Find("KOTHSelectButton") != null, 5f));
        host.Command("press KOTHSelectButton");

        // First run: one kill, then the player falls to the next enemy.
        Fight(host);
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        Assert.True(host.Until(() => Armed("EnemyAI2_red"), 6f));
        EnemyHitsPlayer(host, "EnemyAI2_red");
        Assert.True(host.Until(() => Summary.gameObject.activeInHierarchy, 6f));
        Assert.Equal("NEW HIGH SCORE!", Summary.PopupTitle.text);
        float bestTime = Singleton.DataManager.ProfileManager.Viewer.GetBestTimeInKOTH();
        Assert.Equal(1f, Singleton.DataManager.ProfileManager.Viewer.GetBestKillsInKOTH());

        // Back to the KOTH screen; the second run ends at once, with no kill.
        host.Command("press ButtonBack");
        Fight(host);
        EnemyHitsPlayer(host, "EnemyAI1_red");
        Assert.True(host.Until(() => Summary.gameObject.activeInHierarchy, 6f));
        Assert.Equal("HIGH SCORE: 1", Summary.PopupTitle.text);
        Assert.Equal("0", Summary.Score.text);
        Assert.Equal(1f, Singleton.DataManager.ProfileManager.Viewer.GetBestKillsInKOTH());
        Assert.Equal(bestTime, Singleton.DataManager.ProfileManager.Viewer.GetBestTimeInKOTH());
        Assert.Empty(UnityStub.Engine.LoggedExceptions);
    }
}
