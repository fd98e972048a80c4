using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static DataManager;
using static GameRun;

public class MissionTests
{
    // A mission's config entry; a test may tune it (kept in memory only, reloaded at the next boot).
    private static ConfigDataManager.MissionDescription Mission(string id)
    {
        return Singleton.DataManager.ConfigManager.Viewer.GetMissionDescriptionByID(id);
    }

    // The fight is on: the enemy stands armed (started), the player's weapon is out and the warm-up
    // countdown is gone.
    private static bool Fighting(string enemy)
    {
        GameObject go = GameObject.Find(enemy);
        return go != null && go.GetComponent<Character>().AttachedWeapon != null && GameObject.Find("Hammer(Clone)") != null
            && GameObject.Find("RoundStartTimer") == null;
    }

    // Main menu -> game mode -> missions screen, the first-visit popup closed.
    private static void OpenMissions(GameHost host)
    {
        host.Command("press PlayButton");
        Assert.True(host.Until(() => GameObject.Find("MissionsSelectButton") != null, 5f));
        host.Command("press MissionsSelectButton");
        Assert.True(host.Until(() => GameObject.Find("Mission_0") != null, 5f));
        if (Shown(Singleton.GuiManager.MissionCategoryUnlockPopup))
        {
            host.Command("press ButtonOK");
        }
    }

    [Fact]
    public void StoryMissionIsWonRewardedRecordedAndTheNextOpens()
    {
        GameHost host = GameRun.Menu();
        OpenMissions(host);
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m1"));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.LOCKED, Profile.GetMissionStatus("s1_m2"));

        // First Blood: win a game by 3 points, one point a round.
        host.Command("press ChooseMissionButton");
        for (int round = 1; round <= 3; round++)
        {
            Assert.True(host.Until(() => Fighting("EnemyAI1_red"), 15f));
            host.Command("contact Hammer(Clone) EnemyAI1_red");
            Assert.Equal(round, Singleton.GameManager.CurrentObjective.Player1Score);
        }

        RewardPopup reward = Singleton.GuiManager.RewardPopup.GetComponent<RewardPopup>();
        Assert.True(host.Until(() => GameObject.Find("BigButtonReward") != null, 10f));
        Assert.Equal("30", reward.NormalPrize.text);
        Assert.Equal("60", reward.AdWatchPrize.text);
        Assert.Equal(ProfileDataManager.MissionStatusEnum.COMPLETED, Profile.GetMissionStatus("s1_m1"));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m2"));

        int likes = Profile.GetSoftCurrencyCount();
        host.Command("press BigButtonReward");
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("missionsScene") && GameObject.Find("Mission_0") != null, 10f));
        Assert.Equal(likes + 30, Profile.GetSoftCurrencyCount());
        Assert.False(Shown(Singleton.GuiManager.RewardPopup));
        // The carousel opens on the mission now to play; the won one offers its replay reward.
        Assert.Equal("s1_m2", Object.FindObjectOfType<MissionSelector>().GetCurrentlySelectedItemFromScrollView());
        Assert.Equal("10", GameObject.Find("Mission_0").GetComponent<MissionAvatarControl>().MissionPrize.text);
    }

    // A mission started as ChooseMissionButton starts it, against the one enemy (a swordsman, so that
    // his sword can hit the player); true once the fight is on in the new battle scene.
    private static void Play(GameHost host, string id)
    {
        ConfigDataManager.MissionDescription mission = Mission(id);
        mission.enemyCharacters.idsList = new List<ConfigDataManager.MissionUnlockId> { new ConfigDataManager.MissionUnlockId { UnlockId = "Osvin" } };
        BattleInspector before = Singleton.GameManager.battleInspector;
        Singleton.GameManager.MissionSetup(id);
        Assert.True(host.Until(() => Singleton.GameManager.battleInspector != before && Fighting("EnemyAI1_red"), 15f));
    }

    private static GameManager.BaseObjectiveDescription.MissionObjectiveStatus Status()
    {
        return Singleton.GameManager.CurrentObjective.CheckObjectiveStatus();
    }

    [Fact]
    public void KillAndSurviveMissionsAreWonByTheirCountOrTimeAndLostOnThePlayersDeath()
    {
        GameHost host = GameRun.Menu();
        RewardPopup reward = Singleton.GuiManager.RewardPopup.GetComponent<RewardPopup>();
        // A player who has won the first mission.
        Singleton.DataManager.ProfileManager.Writer.SetMissionStatus("s1_m1", "stage1", ProfileDataManager.MissionStatusEnum.COMPLETED);
        Singleton.DataManager.ProfileManager.Writer.SetMissionStatus("s1_m2", "stage1", ProfileDataManager.MissionStatusEnum.UNLOCKED);

        // Kill X enemies, lost: the player's death ends it at once, nothing recorded; its skip, the ad skipped
        // before its end, skips nothing.
        Play(host, "s1_m2");
        host.Command("contact Sword(Clone) Player1");
        Assert.True(host.Until(() => Shown(Singleton.GuiManager.SummaryPopup), 6f));
        Assert.Equal(GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_FAILED, Status());
        Assert.False(Shown(reward));
        Advertisement.StubResult = ShowResult.Skipped;
        host.Command("press ButtonSkip");
        host.Wait(0.5f);
        Assert.True(Shown(Singleton.GuiManager.SummaryPopup));
        Advertisement.StubResult = ShowResult.Finished;
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m2"));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.LOCKED, Profile.GetMissionStatus("s1_m3"));

        // Kill X enemies, won at missionParameter kills; after a kill the next enemy comes.
        Mission("s1_m2").missionParameter = 2;
        Play(host, "s1_m2");
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        Assert.Equal(GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_IN_PROGRESS, Status());
        Assert.True(host.Until(() => Fighting("EnemyAI2_red"), 10f));
        Assert.False(Shown(reward));
        host.Command("contact Hammer(Clone) EnemyAI2_red");
        Assert.True(host.Until(() => Shown(reward), 6f));
        Assert.Equal("35", reward.NormalPrize.text);
        Assert.Equal(ProfileDataManager.MissionStatusEnum.COMPLETED, Profile.GetMissionStatus("s1_m2"));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m3"));

        // Survive X seconds (its mod: a shield that blinks on and off), lost on the player's death:
        // a hit under the shield does nothing, one without it kills.
        Play(host, "s1_m3");
        Character player = GameObject.Find("Player1").GetComponent<Character>();
        Assert.NotNull(player.GetComponentInChildren<ShieldBooster>());
        Assert.True(player.shieldEnable);
        host.Command("contact Sword(Clone) Player1");
        Assert.False(player.IsPlayerDefeated());
        Assert.True(host.Until(() => !player.shieldEnable, 5f));
        host.Command("contact Sword(Clone) Player1");
        Assert.True(host.Until(() => Shown(Singleton.GuiManager.SummaryPopup), 6f));
        Assert.Equal(GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_FAILED, Status());
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m3"));

        // Survive X seconds, won when the mission time runs out.
        Mission("s1_m3").missionTime = 2;
        Play(host, "s1_m3");
        Assert.False(Shown(reward));
        Assert.True(host.Until(() => Shown(reward), 4f));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.COMPLETED, Profile.GetMissionStatus("s1_m3"));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m4"));
    }

    // The next round: a new battle scene with the fight on again.
    private static void NextRound(GameHost host)
    {
        BattleInspector before = Singleton.GameManager.battleInspector;
        host.NextRound(() => Singleton.GameManager.battleInspector != before && Armed("Player1") && Armed("EnemyAI1_red"));
    }

    [Fact]
    public void MatchMissionsAreWonAtTheScoreAndLostAtTheEnemysScoreOrWithoutDyingAtItsFirstPoint()
    {
        GameHost host = GameRun.Menu();
        RewardPopup reward = Singleton.GuiManager.RewardPopup.GetComponent<RewardPopup>();
        Singleton.DataManager.ProfileManager.Writer.SetMissionStatus("s1_m4", "stage1", ProfileDataManager.MissionStatusEnum.UNLOCKED);

        // Win a game: the enemy's first point only ends the round; its missionParameter-th loses.
        Mission("s1_m1").missionParameter = 2;
        Play(host, "s1_m1");
        host.Command("contact Sword(Clone) Player1");
        NextRound(host);
        Assert.Equal(1, Singleton.GameManager.CurrentObjective.Player2Score);
        host.Command("contact Sword(Clone) Player1");
        Assert.True(host.Until(() => Shown(Singleton.GuiManager.SummaryPopup), 6f));
        Assert.Equal(GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_FAILED, Status());
        Assert.False(Shown(reward));

        // Win a game without dying (its mod: speed up on the fighter): the enemy's first point loses.
        Play(host, "s1_m4");
        Assert.NotNull(GameObject.Find("Player1").GetComponentInChildren<SpeedBooster>());
        host.Command("contact Sword(Clone) Player1");
        Assert.True(host.Until(() => Shown(Singleton.GuiManager.SummaryPopup), 6f));
        Assert.Equal(GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_FAILED, Status());
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m4"));

        // ... and is won at missionParameter (2) points, one a round.
        Play(host, "s1_m4");
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        NextRound(host);
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        Assert.True(host.Until(() => Shown(reward), 6f));
        Assert.Equal("45", reward.NormalPrize.text);
        Assert.Equal(ProfileDataManager.MissionStatusEnum.COMPLETED, Profile.GetMissionStatus("s1_m4"));

        // Timed (the clock starts anew each round), the time runs out in the second round: reported once.
        Mission("s1_m1").missionTime = 5;
        Play(host, "s1_m1");
        int timeOuts = 0;
        Singleton.GameManager.CurrentObjective.OnObjectiveUpdate += result => timeOuts += result == GameManager.BaseObjectiveDescription.ObjectiveResult.MISSION_TIME_ELAPSED ? 1 : 0;
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        NextRound(host);
        Assert.True(host.Until(() => timeOuts > 0, 7f));
        Assert.Equal(1, timeOuts);
    }

    private static string Selected()
    {
        return Object.FindObjectOfType<MissionSelector>().GetCurrentlySelectedItemFromScrollView();
    }

    // Back to the game mode screen and into the missions screen again.
    private static void ReopenMissions(GameHost host)
    {
        host.Command("press ReturnButton");
        Assert.True(host.Until(() => GameObject.Find("MissionsSelectButton") != null, 5f));
        host.Command("press MissionsSelectButton");
        Assert.True(host.Until(() => GameObject.Find("Mission_0") != null, 5f));
    }

    [Fact]
    public void ACategoryOpensWhenEnoughMissionsOfTheOneBeforeAreCompleted()
    {
        GameHost host = GameRun.Menu();
        MissionCategoryUnlockPopup popup = Singleton.GuiManager.MissionCategoryUnlockPopup.GetComponent<MissionCategoryUnlockPopup>();
        ProfileDataManager.ProfileDataWriter writer = Singleton.DataManager.ProfileManager.Writer;
        writer.SetMissionStatus("s1_m1", "stage1", ProfileDataManager.MissionStatusEnum.COMPLETED);
        writer.SetMissionStatus("s1_m2", "stage1", ProfileDataManager.MissionStatusEnum.COMPLETED);
        writer.SetMissionStatus("s1_m3", "stage1", ProfileDataManager.MissionStatusEnum.UNLOCKED);

        // Two of the three stage 1 missions stage 2 asks for: its tab shows the locked popup.
        OpenMissions(host);
        Assert.Equal("s1_m3", Selected());
        host.Command("press Tab2Button");
        Assert.True(Shown(popup));
        Assert.Equal("Missions locked!", popup.PopupTitle.text);
        Assert.Equal("Complete 1 more missions from Stage 1 to unlock new content.", popup.PopupMessage.text);
        Assert.Equal(ProfileDataManager.MissionStatusEnum.LOCKED, Profile.GetMissionStatus("s2_m1"));
        host.Command("press ButtonOK");
        Assert.True(host.Until(() => !Shown(popup), 2f));
        Assert.Equal("s1_m3", Selected());

        // The third one done: on the next visit stage 2 opens once, with its first mission and the popup.
        writer.SetMissionStatus("s1_m3", "stage1", ProfileDataManager.MissionStatusEnum.COMPLETED);
        ReopenMissions(host);
        Assert.True(Shown(popup));
        Assert.Equal("New content!", popup.PopupTitle.text);
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s2_m1"));
        host.Command("press ButtonOK");
        Assert.True(host.Until(() => !Shown(popup), 2f));
        // The screen opens on the highest open category; the tabs switch between open ones.
        Assert.Equal("s2_m1", Selected());
        host.Command("press Tab1Button");
        Assert.Equal("s1_m1", Selected());
        host.Command("press Tab3Button");
        Assert.True(Shown(popup));
        Assert.Equal("Complete 3 more missions from Stage 2 to unlock new content.", popup.PopupMessage.text);
        host.Command("press ButtonOK");

        ReopenMissions(host);
        Assert.False(Shown(popup));
    }

    [Fact]
    public void ACollectItemsMissionStartsNoFight()
    {
        GameHost host = GameRun.Menu();
        OpenMissions(host);
        Mission("s1_m1").missionType = "collectItems";
        host.Command("press ChooseMissionButton");
        host.Wait(3f);
        Assert.Equal(ScenesManager.ESceneType.SCENE_MISSIONS, Singleton.ScenesManager.GetSceneType());
    }

    [Fact]
    public void SkipIsRefusedUnlessTheAdFinished()
    {
        GameHost host = GameRun.Menu();
        SkipMissionConfirmPopup popup = Singleton.GuiManager.SkipMissionConfirmPopup.GetComponent<SkipMissionConfirmPopup>();
        OpenMissions(host);
        Assert.Equal("s1_m1", Selected());

        // An ad skipped before its end: no skip.
        Advertisement.StubResult = ShowResult.Skipped;
        host.Command("press SkipMissionActiveButton");
        Assert.True(Shown(popup));
        host.Command("press ButtonSkip");
        Assert.True(host.Until(() => !Shown(popup), 2f));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m1"));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.LOCKED, Profile.GetMissionStatus("s1_m2"));

        // An ad watched to its end: the mission is skipped and the next one opens.
        Advertisement.StubResult = ShowResult.Finished;
        host.Command("press SkipMissionActiveButton");
        host.Command("press ButtonSkip");
        Assert.Equal(ProfileDataManager.MissionStatusEnum.SKIPPED, Profile.GetMissionStatus("s1_m1"));
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m2"));
        Assert.Equal("s1_m2", Selected());

        // No ad ready: only the inactive skip button, which tells so.
        Advertisement.StubReady = false;
        ReopenMissions(host);
        Assert.Null(GameObject.Find("SkipMissionActiveButton"));
        host.Command("press SkipMissionInactiveButton");
        Assert.Equal("NO VIDEO ADS!", Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().PopupTitle.text);
        Assert.Equal(ProfileDataManager.MissionStatusEnum.UNLOCKED, Profile.GetMissionStatus("s1_m2"));
    }
}
