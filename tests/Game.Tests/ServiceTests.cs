/*
 * Drives the game's services through the UI and profile calls that use them. It covers the rating
 * popup's scenarios, the daily hero vote and its cached head images, reminder ids cached across
 * sessions, mute and stats persistence, language fallback, and a few standalone scene components.
 * Each test starts a host from GameRun, presses controls by name, and polls with Until under a
 * timeout. UnityStub records what the game opened, loaded or scheduled, and the tests assert on
 * those records. GameRun.Again is used to restart over the same saved data, so it checks what the
 * profile really kept.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;

// The game's services through their own callers: rate us, the hero vote, reminders, analytics, stats,
// sound, texts.
public class ServiceTests
{
    // Runs until that scene is loaded, then a little more for its objects to start.
    private static void Reach(GameHost host, string scene)
    {
        // Fails the test outright if the scene hasn't loaded within 5 seconds, so the callers
        // never go on from the wrong scene.
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains(scene), 5f));
        host.Wait(0.5f);
    }

    [Fact]
    public void ACraftedHeroAsksForARatingInTheNextSceneAndYesOpensTheStorePage()
    {
        GameHost host = GameRun.Menu();
        // ChangeMoney(0, x) leaves the likes unchanged and adds x to the counter PlayerSubsControl
        // shows (ShopTests reads 40 back after ChangeMoney(0, 40)). Here it gives 100, enough for
        // the hero bought below.
        Singleton.DataManager.ProfileManager.Writer.ChangeMoney(0, 100);
        host.Command("press CollectionButton");
        Reach(host, "collectionScene");

        host.Command("press HeroSlot2Button");
        host.Wait(0.5f);
        host.Command("press ButtonPurchase");
        Assert.True(Profile.IsItemAlreadyInPlayersCollection("Tilda", "characters"));
        // Buying the hero doesn't show the popup by itself. It is raised only at the next scene
        // change, which the ReturnButton press below starts.
        Assert.False(Shown(Singleton.GuiManager.RateUsPopup));
        host.Command("press ReturnButton");
        Assert.True(host.Until(() => Shown(Singleton.GuiManager.RateUsPopup), 5f));
        Assert.True(Profile.RateUsScenarioState(RateThisAppManager.RateUsScenarios.THIRD));

        // The popup asks in two steps: the first YES answers the opening question and the second
        // accepts the rating.
        host.Command("press ButtonYES");
        host.Command("press ButtonYES");
        // The accepted rating opens exactly one URL, the store page built from
        // Application.identifier, and nothing else.
        Assert.Equal(new[] { "market://details?id=" + Application.identifier }, UnityStub.Engine.OpenedUrls);
    }

    [Fact]
    public void EachScenarioAsksOnceAndTheFeedbackAnswerOpensTheSupportMail()
    {
        GameHost host = GameRun.Menu();
        DataManager.ProfileDataManager.ProfileDataWriter writer = Singleton.DataManager.ProfileManager.Writer;
        // Builds up the profile before any scenario is triggered: 11 sessions, 6 completed
        // missions and three owned heroes.
        for (int i = 0; i < 11; i++)
        {
            writer.IncrementSessionCount();
        }
        for (int i = 0; i < 6; i++)
        {
            writer.SetMissionStatus("mission" + i, "category", DataManager.ProfileDataManager.MissionStatusEnum.COMPLETED);
        }
        foreach (string hero in new[] { "Tilda", "Osvin", "Brisa" })
        {
            writer.AddItemToCollection(hero, "characters");
        }

        // A hero drawn in the lottery: asked at the next scene; NO, then YES sends the feedback mail.
        Singleton.RateThisAppManager.RateUsSecondScenarioPotential();
        host.Command("press CollectionButton");
        Assert.True(host.Until(() => Shown(Singleton.GuiManager.RateUsPopup), 5f));
        // NO to the first question turns the second step into the feedback offer, so the YES after
        // it opens a mail link rather than the store.
        host.Command("press ButtonNO");
        host.Command("press ButtonYES");
        Assert.StartsWith("mailto:support@studio.example?subject=Help%20and%20support!&body=", Assert.Single(UnityStub.Engine.OpenedUrls));
        // A last NO closes the popup, and the wait proves it is gone within a second.
        host.Command("press ButtonNO");
        Assert.True(host.Until(() => !Shown(Singleton.GuiManager.RateUsPopup), 1f));

        // The same scenario is not asked again; a mission won, which waits for no day, is asked once.
        Singleton.RateThisAppManager.RateUsSecondScenarioPotential();
        Singleton.RateThisAppManager.RateUsFirstScenarioPotential();
        host.Command("press ReturnButton");
        Assert.True(host.Until(() => Shown(Singleton.GuiManager.RateUsPopup), 5f));
        Assert.True(Profile.RateUsScenarioState(RateThisAppManager.RateUsScenarios.FIRST));
        // YES to the opening question, then NO to rating: no URL is added, which the single-URL
        // check at the end confirms.
        host.Command("press ButtonYES");
        host.Command("press ButtonNO");
        Assert.True(host.Until(() => !Shown(Singleton.GuiManager.RateUsPopup), 1f));

        // Both shown; a crafted hero waits a day after the last question.
        Singleton.RateThisAppManager.RateUsFirstScenarioPotential();
        Singleton.RateThisAppManager.RateUsSecondScenarioPotential();
        Singleton.RateThisAppManager.RateUsThirdScenarioPotential();
        host.Command("press CollectionButton");
        Reach(host, "collectionScene");
        host.Wait(1f);
        Assert.False(Shown(Singleton.GuiManager.RateUsPopup));
        Assert.False(Profile.RateUsScenarioState(RateThisAppManager.RateUsScenarios.THIRD));
        // Still only the feedback mail from the first round: none of the later answers opened
        // anything.
        Assert.Single(UnityStub.Engine.OpenedUrls);
    }

    [Fact]
    public void TheMenuShowsTheCurrentVoteAndAVoteIsRecordedOnce()
    {
        GameHost host = GameRun.Menu();
        // The menu built before the tutorial was done: the vote shows at the next visit.
        host.Command("press CollectionButton");
        Reach(host, "collectionScene");
        host.Command("press ReturnButton");
        VotePanelControl vote = null;
        // The lambda assigns the panel it finds to vote, so the asserts after the wait use the
        // same instance it matched.
        Assert.True(host.Until(() => (vote = Object.FindObjectOfType<VotePanelControl>()) != null && vote.leftHeroName.text == "Vesna", 5f));
        Assert.Equal("Zoran", vote.rightHeroName.text);
        Assert.True(host.Until(() => vote.leftHeroHead.sprite != null && vote.rightHeroHead.sprite != null, 2f));
        // The right hero's head image is written to VoteHeadLocalPath under the hero's name once
        // it has been fetched.
        Assert.True(File.Exists(DataManager.PathData.VoteHeadLocalPath + "/Zoran"));
        // Waits until the CloudManager has spawned its full cloudCount of moving clouds.
        Assert.True(host.Until(() => Object.FindObjectsOfType<MoveingCloud>().Length == Object.FindObjectOfType<CloudManager>().cloudCount, 2f));
        Assert.True(vote.votePanel.activeSelf);
        Assert.False(vote.infoPanel.activeSelf);

        // The panel goes with the vote, the hero voted for in its place: no second vote that day.
        host.Command("press HeroItemLeft");
        Assert.False(vote.votePanel.activeSelf);
        Assert.True(vote.infoPanel.activeSelf);
        Assert.Equal("Vesna", vote.votedForHeroName.text);
        // After the vote the right-hand hero item can no longer be pressed, and the host throws
        // ArgumentException for it.
        Assert.Throws<System.ArgumentException>(() => host.Command("press HeroItemRight"));
        Assert.Equal("Vesna", Profile.GetWhatPlayerVotedFor());
        Assert.False(Profile.CanVoteToday());
        // The vote is reported to both analytics stubs, each in its own event format.
        Assert.Contains("VOTE {heroName=Vesna}", FlurryAnalytics.StubEvents);
        Assert.Contains("VOTE:heroName:Vesna", GameAnalytics.StubEvents);

        // Voted today: the next menu shows what was voted for instead of the vote.
        host.Command("press CollectionButton");
        Reach(host, "collectionScene");
        host.Command("press ReturnButton");
        // The panel is found again after the scene change, because the one from the first visit
        // belongs to an unloaded scene.
        Assert.True(host.Until(() => (vote = Object.FindObjectOfType<VotePanelControl>()) != null && vote.votedForHeroName.text == "Vesna", 5f));
        // The voted-for name takes the left colour because the left hero was chosen.
        Assert.Equal(vote.leftColor, vote.votedForHeroName.color);
        Assert.True(vote.infoPanel.activeSelf);
        Assert.False(vote.votePanel.activeSelf);
        // The vote pair shown on the panel is no longer the one just voted on.
        Assert.NotEqual("Vesna", vote.leftHeroName.text);
    }

    [Fact]
    public void AHeroImageThatFailsOrIsNoImageIsNotCachedAndComesAtALaterMenu()
    {
        GameHost host = GameRun.Menu();
        string cached = DataManager.PathData.VoteHeadLocalPath + "/Zoran";
        // Three image answers: a 500 error with an empty body, a 200 whose text is an HTML page,
        // and null. The null case is the only one in which the file must be cached afterwards.
        foreach (UnityStub.WebResponse answer in new[] { new UnityStub.WebResponse { Status = 500, Text = string.Empty },
            new UnityStub.WebResponse { Text = "<html>Sign in to the network</html>" }, null })
        {
            UnityStub.Servers.VoteServer.StubImageAnswer = answer;
            host.Command("press CollectionButton");
            Reach(host, "collectionScene");
            host.Command("press ReturnButton");
            // Each pass reopens the menu so the panel requests the image again, since nothing was
            // cached on the earlier passes.
            Assert.True(host.Until(() => Object.FindObjectOfType<VotePanelControl>() != null && Object.FindObjectOfType<VotePanelControl>().rightHeroName.text == "Zoran", 5f));
            host.Wait(0.5f);
            // The cached file exists exactly when the answer was null. Because the check runs in
            // order over all three answers, the failing ones must also leave no file behind from
            // earlier passes.
            Assert.Equal(answer == null, File.Exists(cached));
        }
    }

    [Fact]
    public void RemindersLeftFromTheLastSessionAreCancelledByTheirCachedIdsAtTheNextStart()
    {
        GameHost host = GameRun.Menu();
        host.Command("pause");
        // Pausing writes the ids of the scheduled reminders to this cache file.
        byte[] cache = File.ReadAllBytes(DataManager.PathData.NotificationCachePath + "/notificationCache.dat");
        // The file is read as consecutive 4-byte Int32 values with BitConverter, so a 16-byte file
        // gives 4 ids.
        int[] ids = Enumerable.Range(0, cache.Length / 4).Select(i => System.BitConverter.ToInt32(cache, i * 4)).ToArray();
        Assert.Equal(4, ids.Length);
        // The cached ids must be exactly the keys of the reminders the stub holds, compared as
        // sorted sequences.
        Assert.Equal(EtceteraAndroid.StubScheduled.Keys.OrderBy(id => id), ids.OrderBy(id => id));

        // The app is ended in the background; the device keeps its reminders until the game starts again.
        host = GameRun.Boot(false);
        // One reminder is scheduled on the device for each cached id before the new run has
        // reached its start.
        foreach (int id in ids)
        {
            EtceteraAndroid.scheduleNotification(new AndroidNotificationConfiguration(60, "left", "left", string.Empty));
        }
        // The start has to leave the device with no reminders at all within 8 seconds.
        Assert.True(host.Until(() => EtceteraAndroid.StubScheduled.Count == 0, 8f));
    }

    [Fact]
    public void MuteAndStatsAreSavedAndBackAtTheNextStart()
    {
        GameHost host = GameRun.Menu();

        host.Command("press SettingButton");
        host.Command("press ButtonMusic");
        host.Command("press ButtonSFX");
        Assert.True(Profile.IsMusicMuted() && Profile.IsSFXMuted());
        Assert.True(SoundManager.IsMusicMuted() && SoundManager.IsSFXMuted());
        // The last three events are compared in order: the opened settings, then music off, then
        // sound effects off.
        Assert.Equal(new[] { "MAIN_SETTINGS", "SETTINGS_MUSIC {State=OFF}", "SETTINGS_SFX {State=OFF}" }, FlurryAnalytics.StubEvents.Skip(FlurryAnalytics.StubEvents.Count - 3));
        Assert.Equal(new[] { "MAIN_SETTINGS", "SETTINGS_MUSIC:State:OFF", "SETTINGS_SFX:State:OFF" }, GameAnalytics.StubEvents.Skip(GameAnalytics.StubEvents.Count - 3));

        // A kill with the pizza counts; the count is saved when the scene closes.
        Singleton.StatsManager.ChangeStatValue(StatsManager.EStatType.PIZZA_KILL, 1f);
        // The stat is only counted in memory at this point, so the profile's list has no entry for
        // it yet.
        Assert.DoesNotContain(Profile.GetStatList(), stat => stat.statType == "PIZZA_KILL");
        host.Command("press ButtonClose");
        host.Command("press CollectionButton");
        Reach(host, "collectionScene");
        // Loading the next scene has saved the stat with its value of 1.
        Assert.Equal(1f, Profile.GetStatList().Single(stat => stat.statType == "PIZZA_KILL").statValue);

        // The restart reads everything from disk, so both mute flags and the stat must have been
        // persisted.
        host = GameRun.Again();
        Assert.True(SoundManager.IsMusicMuted() && SoundManager.IsSFXMuted());
        Assert.Equal(1f, Profile.GetStatList().Single(stat => stat.statType == "PIZZA_KILL").statValue);
    }

    [Fact]
    public void TextsOfAMissingLanguageFallBackToEnglish()
    {
        GameHost host = GameRun.Boot(true);
        // The system language is switched to French before waiting for the singleton, so the start
        // reads French.
        Application.StubSystemLanguage = SystemLanguage.French;
        Assert.True(host.Until(() => Singleton.IsValid, 8f));

        // French is reported as the loaded language, but the button text comes back as the English
        // "PLAY". A key that is missing from every language comes back unchanged.
        Assert.Equal(TextManager.ELockKitLanguages.FRENCH, Singleton.TextManager.LoadedLanguage);
        Assert.Equal("PLAY", Singleton.TextManager.GetText("BUTTON_PLAY"));
        Assert.Equal("NO_SUCH_TEXT", Singleton.TextManager.GetText("NO_SUCH_TEXT"));
    }

    // Parts a scene holds on their own: the mute button, the Android call-state message, the push on a
    // fighter and the animation events' sounds.
    [Fact]
    public void MuteButtonCallStatePushAndAnimationSoundsDoTheirParts()
    {
        GameHost host = GameRun.Fresh();

        // Two distinct sprites, so Assert.Same can tell which one the button's Image holds.
        Sprite on = Sprite.Create(null, new Rect(), Vector2.zero, 100f);
        Sprite off = Sprite.Create(null, new Rect(), Vector2.zero, 100f);
        GameObject muteButton = new GameObject("MuteButton");
        muteButton.AddComponent<Image>();
        MuteButtonAction mute = muteButton.AddComponent<MuteButtonAction>();
        mute.soundON = on;
        mute.soundOFF = off;
        // One frame lets the component start, and it shows the "on" sprite while sound is not
        // muted.
        host.Frame();
        Assert.Same(on, muteButton.GetComponent<Image>().sprite);
        mute.ChangeMuteState();
        Assert.True(SoundManager.IsMuted());
        Assert.Same(off, muteButton.GetComponent<Image>().sprite);
        mute.ChangeMuteState();
        Assert.False(SoundManager.IsMuted());

        CallStateBridge bridge = new GameObject("CallStateBridge").AddComponent<CallStateBridge>();
        host.Frame();
        List<CallStateBridge.ECallState> states = new List<CallStateBridge.ECallState>();
        CallStateBridge.Instance.OnCallStateChangeEvent += states.Add;
        // "x" is not a call state and adds nothing, so only three events arrive: ringing, off-hook
        // and idle, in the order sent.
        foreach (string state in new[] { "1", "2", "x", "0" })
        {
            UnityStub.Engine.SendMessageTo(bridge.gameObject, "OnCallStateChange", state);
        }
        Assert.Equal(new[] { CallStateBridge.ECallState.CALL_STATE_RINGING, CallStateBridge.ECallState.CALL_STATE_OFFHOOK, CallStateBridge.ECallState.CALL_STATE_IDLE }, states);

        Character fighter = Object.FindObjectsOfType<Character>().First();
        GameObject bumper = new GameObject("Bumper");
        bumper.AddComponent<BoxCollider2D>();
        bumper.AddComponent<PushTEST>().PushBackForce = 50f;
        // The bumper sits 1 unit to the fighter's left, so a push away from it must raise the
        // fighter's x velocity by more than 1.
        bumper.transform.position = fighter.transform.position - new Vector3(1f, 0f, 0f);
        Rigidbody2D body = fighter.GetComponent<Rigidbody2D>();
        Vector2 before = body.velocity;
        UnityStub.Contacts.Contact(bumper, fighter.gameObject);
        Assert.True(body.velocity.x - before.x > 1f);

        // Effects play in a scene other than the main menu.
        host.Command("press ShopButton");
        Assert.True(host.Until(() => Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_SHOP, 5f));
        GameObject saber = new GameObject("Saber");
        saber.AddComponent<AnimationSounds>();
        // Takes a snapshot of the existing sources, so the sources created by the animation events
        // can be singled out with Except.
        AudioSource[] playing = Object.FindObjectsOfType<AudioSource>();
        UnityStub.Engine.SendMessageTo(saber, "LightSaberLightMove", null);
        AudioSource first = Assert.Single(Object.FindObjectsOfType<AudioSource>().Except(playing));
        Assert.True(first.isPlaying);
        // The second event stops the first sound and starts a new source of its own.
        UnityStub.Engine.SendMessageTo(saber, "SwordMove", null);
        Assert.False(first.isPlaying);
        Assert.True(Assert.Single(Object.FindObjectsOfType<AudioSource>().Except(playing).Except(new[] { first })).isPlaying);
    }
}
