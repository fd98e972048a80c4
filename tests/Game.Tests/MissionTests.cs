using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static DataManager;

public class MissionTests
{
    private static ProfileDataManager.ProfileDataViewer Profile
    {
        get { return Singleton.DataManager.ProfileManager.Viewer; }
    }

    // A mission's config entry; a test may tune it (kept in memory only, reloaded at the next boot).
    private static ConfigDataManager.MissionDescription Mission(string id)
    {
        return Singleton.DataManager.ConfigManager.Viewer.GetMissionDescriptionByID(id);
    }

    // The fight is on: the enemy stands, the player's weapon is out and the warm-up countdown is gone.
    private static bool Fighting(string enemy)
    {
        return GameObject.Find(enemy) != null && GameObject.Find("Hammer(Clone)") != null && GameObject.Find("RoundStartTimer") == null;
    }

    private static bool Shown(BasePopup popup)
    {
        return popup.gameObject.activeInHierarchy;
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
}
