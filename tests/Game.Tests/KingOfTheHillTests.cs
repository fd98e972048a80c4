// Issue 7: king of the hill typed from the main menu: prepare, survive, the record in the profile.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;

public class KingOfTheHillTests
{
    // Main menu -> game mode choose -> the KOTH prepare screen with its starting picks ("random" hero and map),
    // then FightButton, until the warm-up is over.
    private static void Fight(GameHost host)
    {
        host.Command("press PlayButton");
        Assert.True(host.Until(() => GameObject.Find("KOTHSelectButton") != null, 5f));
        host.Command("press KOTHSelectButton");
        KOTHInputController screen = null;
        Assert.True(host.Until(() => (screen = Object.FindObjectOfType<KOTHInputController>()) != null
            && screen.CharactersSelectorScript.GetCurrentlySelectedItemFromScrollView() == "random"
            && screen.MapsSelectorScript.GetCurrentlySelectedItemFromScrollView() == "random", 8f));
        Assert.True(screen.FightButton.interactable);
        host.Command("press FightButton");
        host.NextRound("EnemyAI1_red");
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
    }

    [Fact]
    public void PoorerSecondRunKeepsTheRecordAndShowsNoNewHighScore()
    {
        GameHost host = GameRun.Menu();
        // A record from an earlier run: one kill in 30 s.
        Singleton.DataManager.ProfileManager.Writer.SetKingOfTheHillsNewRecord(1, 30f);

        // This run ends at once, with no kill.
        Fight(host);
        EnemyHitsPlayer(host, "EnemyAI1_red");
        Assert.True(host.Until(() => Summary.gameObject.activeInHierarchy, 6f));
        Assert.Equal("HIGH SCORE: 1", Summary.PopupTitle.text);
        Assert.Equal("0", Summary.Score.text);
        Assert.Equal(1f, Profile.GetBestKillsInKOTH());
        Assert.Equal(30f, Profile.GetBestTimeInKOTH());
    }
}
