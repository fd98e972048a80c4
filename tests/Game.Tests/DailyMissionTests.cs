/*
 * Drives the daily missions from the main menu through a GameHost, one frame at a time.
 * SetTodaysMissions writes three fixed missions into the profile and stamps them with the current
 * slot, and the last test shows that a same-slot visit keeps them rather than drawing new ones.
 * PlayAndWin presses through to the selected mission and defeats its only enemy. GameRun.Menu
 * starts each test on an emptied data folder, so profile writes come after it and before the daily
 * screen opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static DataManager;
using static GameRun;

public class DailyMissionTests
{
    // The current daily slot as the profile stores it: the latest 14:00, local, in ms from year 1.
    private static long CurrentSlot()
    {
        DateTime now = DateTime.Now;
        DateTime slot = new DateTime(now.Year, now.Month, now.Day, 14, 0, 0);
        // Before 14:00 the latest 14:00 is yesterday's: at 09:30 on the 5th the slot is 14:00 on
        // the 4th, while at 14:00 on the 5th it is that same day's.
        if (now.Hour < 14)
        {
            slot = slot.AddDays(-1);
        }
        // Ticks count 100 ns from year 1, so TotalMilliseconds is Ticks / 10,000, truncated by the
        // cast to match the profile's stored value exactly.
        return (long)TimeSpan.FromTicks(slot.Ticks).TotalMilliseconds;
    }

    /// <summary>
    /// Wraps one id in the list shape a mission uses for its characters, enemies and levels.
    /// </summary>
    private static ConfigDataManager.MissionUnlocks Ids(string id)
    {
        return new ConfigDataManager.MissionUnlocks { idsList = new List<ConfigDataManager.MissionUnlockId> { new ConfigDataManager.MissionUnlockId { UnlockId = id } } };
    }

    // A daily mission as RefreshDailyMissions stores it: one point to win without dying, the player's
    // hero against one swordsman, the rewards in subs.
    private static ProfileDataManager.DailyMissionDescription Daily(string id, ProfileDataManager.MissionStatusEnum status)
    {
        ProfileDataManager.DailyMissionDescription daily = new ProfileDataManager.DailyMissionDescription();
        // The profile keeps the status as an int, which is why the tests compare against (int)
        // casts of the enum.
        daily.missionStatus = (int)status;
        daily.missionDescription = new ConfigDataManager.MissionDescription
        {
            missionId = id, missionType = "winGameNoDying", missionParameter = 1, firstPlayReward = 7, firstPlayRewardWithAd = 14, missionMod = 1,
            playerCharacters = Ids("Rey"), enemyCharacters = Ids("Osvin"), availableLevels = Ids("Map_01_01"),
        };
        return daily;
    }

    // A player whose missions of the current slot are these: the second still to play.
    private static void SetTodaysMissions()
    {
        // Only index 1 is still to play, and the screen opens on the first such mission, so
        // Selected() gives d_nodying_1.
        Singleton.DataManager.ProfileManager.Writer.SetNewDailyMissionList(new List<ProfileDataManager.DailyMissionDescription>
        {
            Daily("d_kill_1", ProfileDataManager.MissionStatusEnum.COMPLETED),
            Daily("d_nodying_1", ProfileDataManager.MissionStatusEnum.UNLOCKED),
            Daily("d_win_1", ProfileDataManager.MissionStatusEnum.COMPLETED),
        });
        // Stamping the list with the current slot keeps the daily screen from replacing it with a
        // fresh draw.
        Singleton.DataManager.ProfileManager.Writer.SetLastDailyMissionsRefreshDate(CurrentSlot());
    }

    private static string Selected()
    {
        // Reads the id of the scroll view's selected item from the selector in the loaded scene.
        return UnityEngine.Object.FindObjectOfType<DailyMissionSelector>().GetCurrentlySelectedItemFromScrollView();
    }

    // Main menu -> daily missions -> play the selected one, until the fight is on and its one enemy
    // is down: the daily reward popup shows.
    private static void PlayAndWin(GameHost host)
    {
        host.Command("press DailyMissionsButton");
        // Mission_0 appearing marks the daily screen's list as built.
        Assert.True(host.Until(() => GameObject.Find("Mission_0") != null, 5f));
        Assert.Equal("d_nodying_1", Selected());
        host.Command("press ChooseMissionButton");
        // Waits for the enemy and both weapon clones and for the round start timer to be gone, so
        // the contact lands in a live fight.
        Assert.True(host.Until(() => GameObject.Find("EnemyAI1_red") != null && GameObject.Find("Sword(Clone)") != null
            && GameObject.Find("Hammer(Clone)") != null && GameObject.Find("RoundStartTimer") == null, 15f));
        // With missionParameter 1, this single hammer contact on the lone enemy completes the
        // mission.
        host.Command("contact Hammer(Clone) EnemyAI1_red");
        Assert.True(host.Until(() => GameObject.Find("BigButtonReward") != null, 6f));
        Assert.True(Singleton.GameManager.CurrentObjective.IsDailyMission());
    }

    [Fact]
    public void DailyMissionIsPlayedRewardedInSubsAndRecorded()
    {
        GameHost host = GameRun.Menu();
        SetTodaysMissions();
        PlayAndWin(host);
        RewardDailyMissionPopup popup = Singleton.GuiManager.RewardDailyMissionPopup.GetComponent<RewardDailyMissionPopup>();
        // These texts come from firstPlayReward 7 and firstPlayRewardWithAd 14 as set in Daily.
        Assert.Equal("7", popup.NormalPrize.text);
        Assert.Equal("14", popup.AdWatchPrize.text);
        // The status is already COMPLETED before any reward button is pressed.
        Assert.Equal(ProfileDataManager.MissionStatusEnum.COMPLETED, Profile.GetDailyMissionStatus("d_nodying_1"));

        // Subs are the mats currency and likes the soft currency, read before the press so that
        // only the reward's change is measured.
        int subs = Profile.GetMatsCurrencyCount();
        int likes = Profile.GetSoftCurrencyCount();
        host.Command("press BigButtonReward");
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("dailyMissionsScene") && GameObject.Find("Mission_0") != null, 10f));
        Assert.Equal(subs + 7, Profile.GetMatsCurrencyCount());
        // The reward is paid only in subs, so likes stay the same.
        Assert.Equal(likes, Profile.GetSoftCurrencyCount());
        Assert.False(popup.gameObject.activeInHierarchy);

        // All three done: no play button, the countdown to the next slot instead.
        host.Wait(0.5f);
        // The other two missions were written as COMPLETED, so all three are now done.
        Assert.Null(GameObject.Find("ChooseMissionButton"));
        Assert.NotNull(GameObject.Find("ComeBackTimerText"));
        // Hours may have any number of digits; minutes and seconds always have two.
        Assert.Matches(@"^\d+:\d\d:\d\d$", GameObject.Find("ComeBackTimerText").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheAdRewardOpensTheLidAndPaysTheWithAdSubsWhateverTheAdResult()
    {
        GameHost host = GameRun.Menu();
        SetTodaysMissions();
        PlayAndWin(host);
        RewardDailyMissionPopup popup = Singleton.GuiManager.RewardDailyMissionPopup.GetComponent<RewardDailyMissionPopup>();

        int subs = Profile.GetMatsCurrencyCount();
        // A skipped ad still pays the with-ad reward, so Skipped checks the harshest case.
        Advertisement.StubResult = ShowResult.Skipped;
        Assert.False(popup.ChestRay.GetComponent<BackgroundBlinker>().enabled);
        host.Command("press BigButtonAdReward");
        Assert.Contains("rewardedVideo", Advertisement.StubShown);
        // The normal reward button goes away at once, so it cannot also be collected.
        Assert.Null(GameObject.Find("BigButtonReward"));
        // The lid opens first (its ray lights up at the end); the subs come after it.
        Assert.True(host.Until(() => popup.ChestRay.GetComponent<BackgroundBlinker>().enabled, 2f));
        // No subs are paid yet while the lid is opening.
        Assert.Equal(subs, Profile.GetMatsCurrencyCount());
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("dailyMissionsScene") && GameObject.Find("Mission_0") != null, 10f));
        // 14 is paid, not 7: the with-ad amount.
        Assert.Equal(subs + 14, Profile.GetMatsCurrencyCount());
        Assert.Equal(ProfileDataManager.MissionStatusEnum.COMPLETED, Profile.GetDailyMissionStatus("d_nodying_1"));
    }

    [Fact]
    public void ACollectItemsDailyMissionStartsNoFight()
    {
        GameHost host = GameRun.Menu();
        SetTodaysMissions();
        // GetDailyMissions returns the stored list itself (see Assert.Same below), so this changes
        // the mission that gets played: index 1, the only one unlocked.
        Profile.GetDailyMissions()[1].missionDescription.missionType = "collectItems";
        host.Command("press DailyMissionsButton");
        Assert.True(host.Until(() => GameObject.Find("Mission_0") != null, 5f));
        host.Command("press ChooseMissionButton");
        host.Wait(3f);
        // Three seconds after the press the game is still on the daily screen, so no fight was
        // loaded.
        Assert.Equal(ScenesManager.ESceneType.SCENE_DAILY_MISSIONS, Singleton.ScenesManager.GetSceneType());
    }

    [Fact]
    public void DailyMissionsAreKeptWithinTheirSlotAndDrawnAnewInTheNext()
    {
        GameHost host = GameRun.Menu();
        ProfileDataManager.ProfileDataWriter writer = Singleton.DataManager.ProfileManager.Writer;

        // A first visit draws three missions for the current slot, all to play, from three categories.
        host.Command("press DailyMissionsButton");
        Assert.True(host.Until(() => GameObject.Find("Mission_0") != null, 5f));
        List<ProfileDataManager.DailyMissionDescription> drawn = Profile.GetDailyMissions();
        Assert.Equal(3, drawn.Count);
        Assert.All(drawn, daily => Assert.Equal((int)ProfileDataManager.MissionStatusEnum.UNLOCKED, daily.missionStatus));
        // The three mission types must all differ.
        Assert.Equal(3, drawn.Select(daily => daily.missionDescription.missionType).Distinct().Count());
        Assert.Equal(CurrentSlot(), Profile.GetLastDailyMissionsRefreshDate());
        Assert.Equal(drawn[0].missionDescription.missionId, Selected());

        // The same slot keeps them with their statuses; the screen opens on the first still to play,
        // and the main menu's daily icon shows while one is left.
        writer.SetDailyMissionStatus(drawn[0].missionDescription.missionId, ProfileDataManager.MissionStatusEnum.COMPLETED);
        host.Command("press ReturnButton");
        Assert.True(host.Until(() => GameObject.Find("DailyMissionsButton") != null, 5f));
        Assert.NotNull(GameObject.Find("DailyMissionNotificationIco"));
        host.Command("press DailyMissionsButton");
        Assert.True(host.Until(() => GameObject.Find("Mission_0") != null, 5f));
        // Same checks reference identity, proving that the very list drawn earlier was kept, not
        // an equal redraw.
        Assert.Same(drawn, Profile.GetDailyMissions());
        Assert.Equal((int)ProfileDataManager.MissionStatusEnum.COMPLETED, drawn[0].missionStatus);
        Assert.Equal(drawn[1].missionDescription.missionId, Selected());

        // All done: no icon.
        writer.SetDailyMissionStatus(drawn[1].missionDescription.missionId, ProfileDataManager.MissionStatusEnum.COMPLETED);
        writer.SetDailyMissionStatus(drawn[2].missionDescription.missionId, ProfileDataManager.MissionStatusEnum.COMPLETED);
        host.Command("press ReturnButton");
        Assert.True(host.Until(() => GameObject.Find("DailyMissionsButton") != null, 5f));
        Assert.Null(GameObject.Find("DailyMissionNotificationIco"));

        // The next slot (the stored one a day older) draws a new set, all to play.
        writer.SetLastDailyMissionsRefreshDate(CurrentSlot() - (long)TimeSpan.FromHours(24).TotalMilliseconds);
        // Although all three are COMPLETED, the stale stamp already makes a mission count as to
        // play.
        Assert.True(Profile.IsAnyDailyMissionToPlay());
        Singleton.DataManager.ProfileManager.RefreshDailyMissions();
        // NotSame shows that a new list replaced the old one.
        Assert.NotSame(drawn, Profile.GetDailyMissions());
        Assert.Equal(3, Profile.GetDailyMissions().Count);
        Assert.All(Profile.GetDailyMissions(), daily => Assert.Equal((int)ProfileDataManager.MissionStatusEnum.UNLOCKED, daily.missionStatus));
        Assert.Equal(CurrentSlot(), Profile.GetLastDailyMissionsRefreshDate());
    }
}
