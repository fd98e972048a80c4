/*
 * End-of-match summary popup. ShowPopup stops the AI, then PrepareWindow computes the base and ad
 * rewards and picks the title, colour and buttons from the game mode and objective. Update then
 * slides the main panel up while PanelsGroup scales; when that scaling peaks, the frame grows and
 * the base reward is paid. Buttons act on pointer-up: rewarded videos for bonus or skip, lottery,
 * replay viewer, and replay or back, which may first show an interstitial. The pressed button's
 * name is remembered so ButtonActionAfterAd can finish the action afterwards, and input is ignored
 * while that interstitial plays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;

public class SummaryPopup : BasePopup
{
    public Text Score;
    public Text ScoreLabel;
    public Text Likes;
    public Text PopupTitle;
    public GameObject ScoreCountLabelGO;
    public GameObject additionalRewardContainer;
    public GameObject adButton;
    public GameObject skipButton;
    public GameObject skipNoAdButton;
    public RectTransform MainPanel;
    public GameObject PanelsGroup;
    public GameObject Frame;

    /// <summary>
    /// Base likes for this result; paid when the panel finishes growing.
    /// </summary>
    private int _iNormalReward;
    /// <summary>
    /// Extra likes from watching a rewarded video, stored as a difference from the base reward, not
    /// as a total.
    /// </summary>
    private int _iWithAdReward;

    /// <summary>
    /// Slide progress from 0 to 1; reset to 0 when the slide ends.
    /// </summary>
    private float progres = 0.0f;
    private bool _bStartMove = false;
    /// <summary>
    /// True while an interstitial is showing, so OnButtonAction drops every press.
    /// </summary>
    bool blockButtonsCauseAd = false;

    private static float START_POSITION = -900.0f;
    /// <summary>
    /// Never assigned in this class, so it keeps the default 0 and the panel slides to local y 0.
    /// </summary>
    private static float END_POSITION;
    private static float MOVE_TIME = 0.4f;

    public List<Image> ColorableElements = new List<Image>();
    public Color winColor = new Color();
    public Color looseColor = new Color();

    /// <summary>
    /// PanelsGroup grows from scale 0.5 to 1 over 0.4 s when the popup opens.
    /// </summary>
    [SerializeField]
    static float PANEL_START_SIZE = 0.5f;
    [SerializeField]
    static float PANEL_END_SIZE = 1.0f;
    [SerializeField]
    static float PANEL_RESIZE_TIME = 0.4f;

    /// <summary>
    /// The frame then grows from scale 1 to 4 over 0.8 s.
    /// </summary>
    [SerializeField]
    static float FRAME_START_SIZE = 1.0f;
    [SerializeField]
    static float FRAME_END_SIZE = 4.0f;
    [SerializeField]
    static float FRAME_RESIZE_TIME = 0.8f;

    /// <summary>
    /// Result label for quick-match analytics, written by PrepareWindow and read by the button
    /// handlers.
    /// </summary>
    BIManager.STATE quickState;

    /// <summary>
    /// Name of the last pressed button, read by ButtonActionAfterAd to know which deferred action
    /// to run.
    /// </summary>
    string buttonPressedBeforeAd = string.Empty;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        if (progres < 1.0f && _bStartMove)
        {
            // With MOVE_TIME 0.4 and 0.1 s frames, progress rises by 0.25 a frame, so the slide
            // takes four frames and the first frame puts y at Lerp(-900, 0, 0.25) = -675.
            progres += Singleton.TimeMachine.deltaTimeReal / MOVE_TIME;
            progres = Mathf.Clamp01(progres);

            float ypos = Mathf.Lerp(START_POSITION, SummaryPopup.END_POSITION, progres);
            Vector3 move = MainPanel.localPosition;
            move.y = ypos;
            MainPanel.localPosition = move;

            // An exact comparison works because Clamp01 caps the value at exactly 1. Resetting
            // makes the next ShowPopup start again from the bottom.
            if (progres == 1.0f)
            {
                progres = 0.0f;
                _bStartMove = false;
            }
        }
    }
    public override void ShowPopup(float fadeTime = 0.2f)
    {
        Singleton.GameManager.battleInspector.KillAllAI();

        // Rewards and buttons must be set before the base class shows the popup so they appear
        // with it.
        PrepareWindow();
        base.ShowPopup(fadeTime);
        _bStartMove = true;
        blockButtonsCauseAd = false;

        PanelsGroup.GetComponent<ResizeBehaviour>().StartResizing(PANEL_START_SIZE, PANEL_END_SIZE, PANEL_RESIZE_TIME, ResizeBehaviour.Progress.LINEAR);
        // Subscribed on every show; the handler removes itself on its first call, so it runs once
        // per show.
        PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached += SummaryPopup_OnMaxScaleReached;
    }

    private void SummaryPopup_OnMaxScaleReached(GameObject go)
    {
        // Unsubscribing first keeps later scale peaks from repeating the frame effect and the
        // payout.
        PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached -= SummaryPopup_OnMaxScaleReached;
        Frame.SetActive(true);

        Frame.GetComponent<ResizeBehaviour>().StartResizing(FRAME_START_SIZE, FRAME_END_SIZE, FRAME_RESIZE_TIME, ResizeBehaviour.Progress.LINEAR);

        // A zero base reward skips the payout and its effect entirely.
        if (_iNormalReward > 0)
        {
            Singleton.ShopManager.AddCurrencyWithEffect(ShopManager.CurrencyType.CURRENCY_LIKES, _iNormalReward, Likes.gameObject.transform.parent.gameObject);
        }
    }

    void PrepareWindow()
    {
        Frame.SetActive(false);
        _iNormalReward = Singleton.ShopManager.GetObjectiveBonusCurrency(Singleton.GameManager.CurrentObjective, Singleton.GameManager.currentGameMode);
        // For example, 30 likes with the ad and 10 without leave _iWithAdReward at 20; if both are
        // equal it is 0 and the ad offer is hidden.
        _iWithAdReward = Singleton.ShopManager.GetObjectiveBonusCurrency(Singleton.GameManager.CurrentObjective, Singleton.GameManager.currentGameMode, true) - _iNormalReward;

        Likes.text = "+" + _iNormalReward.ToString();

        ScoreCountLabelGO.SetActive(false);

        // Both skip variants start hidden; only the unfinished-mission branch below can show one.
        skipButton.SetActive(false);
        skipNoAdButton.SetActive(false);

        if (Singleton.AdsManager.HasRewardedVideo && _iWithAdReward > 0)
        {
            additionalRewardContainer.SetActive(true);
            adButton.GetComponentInChildren<Text>(true).text = "+" + _iWithAdReward.ToString();
        }
        else
        {
            additionalRewardContainer.SetActive(false);
        }

        if (Singleton.GameManager.currentGameMode == GameManager.GameMode.MISSION)
        {
            // Skip is considered only for non-daily missions not yet completed. The video variant
            // is chosen when a rewarded video is available, and the no-ad variant otherwise.
            if (!Singleton.GameManager.CurrentObjective.IsDailyMission() && Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(Singleton.GameManager.CurrentObjective.MissionID) != DataManager.ProfileDataManager.MissionStatusEnum.COMPLETED)
            {
                if (Singleton.AdsManager.HasRewardedVideo)
                {
                    skipButton.SetActive(true);
                    skipNoAdButton.SetActive(false);
                }
                else
                {
                    skipButton.SetActive(false);
                    skipNoAdButton.SetActive(true);
                }

                // King of the hill never offers skip, and other missions offer it only while the
                // next mission is still locked, so skipping always has something to unlock.
                if (Singleton.GameManager.CurrentObjective.CurrentObjective == GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
                {
                    skipButton.SetActive(false);
                    skipNoAdButton.SetActive(false);
                }
                else
                {
                    string missionId = Singleton.GameManager.CurrentObjective.MissionID;
                    string category = Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryByMissionID(missionId);
                    if (!Singleton.GameManager.IsNextMissionLocked(missionId, category))
                    {
                        skipButton.SetActive(false);
                        skipNoAdButton.SetActive(false);
                    }
                }
            }

            if (Singleton.GameManager.CurrentObjective.CurrentObjective == GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
            {
                if (additionalRewardContainer.activeSelf)
                {
                    Singleton.BIManager.LogEvent(BIManager.ADDITIONAL.FREE_SHOW, "Location", BIManager.STATE.KOTH_FREE.ToString());
                }

                // Uses <=, so equalling the stored best also counts as a new high score.
                if (Singleton.DataManager.ProfileManager.Viewer.GetBestKillsInKOTH() <= Singleton.GameManager.CurrentObjective.Player1Score)
                {
                    SetPopupColor(winColor);
                    PopupTitle.text = "NEW HIGH SCORE!";

                    ScoreCountLabelGO.SetActive(true);

                    Score.text = Singleton.GameManager.CurrentObjective.Player1Score.ToString();
                }
                else
                {
                    SetPopupColor(looseColor);
                    PopupTitle.text = "HIGH SCORE: " + Singleton.DataManager.ProfileManager.Viewer.GetBestKillsInKOTH().ToString();

                    ScoreCountLabelGO.SetActive(true);

                    Score.text = Singleton.GameManager.CurrentObjective.Player1Score.ToString();
                }
            }
            else
            {
                if (additionalRewardContainer.activeSelf)
                {
                    Singleton.BIManager.LogEvent(BIManager.ADDITIONAL.FREE_SHOW, "Location", BIManager.STATE.MISSION_FAILED_FREE.ToString());
                }

                SetPopupColor(looseColor);
                PopupTitle.text = "MISSION FAILED";
            }
        }
        else
        {
            switch (Singleton.GameManager.CurrentObjective.CurrentObjective)
            {
                case GameManager.BaseObjectiveDescription.ObjectiveType.WIN_A_GAME:
                    {
                        switch (Singleton.GameManager.currentGameMode)
                        {
                            case GameManager.GameMode.PLAYER_VS_PLAYER:
                                
                               Singleton.BIManager.EndEvent(BIManager.MENU_VERSUS.P2_FIGHT);

                                SetPopupColor(winColor);
                                // A tie falls through to PLAYER2 WINS.
                                if (Singleton.GameManager.CurrentObjective.Player1Score > Singleton.GameManager.CurrentObjective.Player2Score)
                                {
                                    PopupTitle.text = "PLAYER1 WINS";
                                }
                                else
                                {
                                    PopupTitle.text = "PLAYER2 WINS";
                                }
                                break;
                            case GameManager.GameMode.PLAYER_VS_AI:
                                
                                Singleton.BIManager.EndEvent(BIManager.SINGLE_QUICK.QUICK_FIGHT);

                                if (additionalRewardContainer.activeSelf)
                                {
                                    Singleton.BIManager.LogEvent(BIManager.ADDITIONAL.FREE_SHOW, "Location", BIManager.STATE.QUICK_FREE.ToString());
                                }

                                if (Singleton.GameManager.CurrentObjective.Player1Score > Singleton.GameManager.CurrentObjective.Player2Score)
                                {
                                    SetPopupColor(winColor);
                                    PopupTitle.text = "YOU WIN";
                                    quickState = BIManager.STATE.QUICK_COMPLETED;
                                }
                                else
                                {
                                    SetPopupColor(looseColor);
                                    PopupTitle.text = "YOU LOSE";
                                    // Both outcomes record QUICK_COMPLETED.
                                    quickState = BIManager.STATE.QUICK_COMPLETED;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    // Only WIN_A_GAME outside mission mode is handled; other objectives leave the
                    // title and colour as they were.
                    Debug.LogError("Window type not suported");
                    break;
            }
        }
    }

    public override void HidePopup(float fadeTime = 0.2f)
    {
        base.HidePopup(fadeTime);
    }

    private void SetPopupColor(Color color)
    {
        PopupTitle.color = color;

        foreach (var image in ColorableElements)
        {
            // Each image keeps its own alpha and only takes the hue; color is a struct parameter,
            // so the caller's value is unchanged.
            color.a = image.color.a;
            image.color = color;
        }
    }

    /// <summary>
    /// Only a video watched to its end grants the bonus; after a skipped or failed one the offer stays.
    /// </summary>
    private void OnVideoAdClosed(ShowResult result)
    {
        // The watch time is recorded whatever the result, which restarts the interval between ads.
        Singleton.DataManager.ProfileManager.Writer.SetAdvertWatchTimestamp();
        if (result != ShowResult.Finished)
            return;

        // The shown total becomes base plus bonus, for example +10 turning into +30.
        Likes.text = "+" + (_iNormalReward + _iWithAdReward).ToString();
        skipButton.SetActive(false);
        additionalRewardContainer.SetActive(false);

        Singleton.ShopManager.AddCurrencyWithEffect(ShopManager.CurrencyType.CURRENCY_LIKES, _iWithAdReward, adButton);
    }

    /// <summary>
    /// Marks the mission SKIPPED, tries to unlock the next one, then leaves for the mission list,
    /// only when the video was watched to its end.
    /// </summary>
    private void OnVideoSkipClosed(ShowResult result)
    {
        // The timestamp is written before the result check, exactly as in OnVideoAdClosed.
        Singleton.DataManager.ProfileManager.Writer.SetAdvertWatchTimestamp();
        if (result != ShowResult.Finished)
            return;

        skipButton.SetActive(false);
        additionalRewardContainer.SetActive(false);

        string missionId = Singleton.GameManager.CurrentObjective.MissionID;
        string category = Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryByMissionID(missionId);
        Singleton.DataManager.ProfileManager.Writer.SetMissionStatus(missionId, category, DataManager.ProfileDataManager.MissionStatusEnum.SKIPPED);
        // The mission is marked SKIPPED before the unlock attempt, so it is already stored when
        // the next mission is evaluated.
        Singleton.GameManager.TryToUnlockNextMission(missionId, category);

        HidePopup();
        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MISSIONS);
    }

    protected override void OnDestroy()
    {
        // Singleton.IsValid is checked before PanelsGroup is touched to unsubscribe the handler.
        if (Singleton.IsValid)
        {
            PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached -= SummaryPopup_OnMaxScaleReached;
        }

        base.OnDestroy();
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        if (blockButtonsCauseAd)
            return;

        base.OnButtonAction(actionType, buttonGO);

        // Stored before the action runs so the deferred replay and back paths can read it after an
        // interstitial.
        buttonPressedBeforeAd = buttonGO.name;

        // Handle action buttons
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
        {
            bool missionMode = false;
            bool kothMode = false;
            bool quickMode = false;
            // "-1" is only a filler; it reaches analytics only in mission mode, where the real ID
            // replaces it.
            string missionId = "-1";

            if (Singleton.GameManager.currentGameMode == GameManager.GameMode.MISSION)
            {
                if (Singleton.GameManager.CurrentObjective.CurrentObjective == GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
                {
                    kothMode = true;
                }
                else
                {
                    missionMode = true;
                    missionId = Singleton.GameManager.CurrentObjective.MissionID;
                }
            }

            // Player-versus-player sets none of the three flags, so its presses log no analytics
            // here.
            if (Singleton.GameManager.currentGameMode == GameManager.GameMode.PLAYER_VS_AI)
                quickMode = true;

            switch (buttonGO.name)
            {
                case "ButtonAD":
                    if (missionMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.MISSION_FAILED.MISSION_FAILED_FREE, "LikesObtained", _iWithAdReward.ToString());
                        Singleton.BIManager.LogEvent(BIManager.ADDITIONAL.FREE_CLICKED, "Location", BIManager.STATE.MISSION_FAILED_FREE.ToString());
                    }
                    if (kothMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.KOTH_COMPLETED.KOTH_FREE, "LikesObtained", _iWithAdReward.ToString());
                        Singleton.BIManager.LogEvent(BIManager.ADDITIONAL.FREE_CLICKED, "Location", BIManager.STATE.KOTH_FREE.ToString());
                    }
                    if (quickMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.QUICK_COMPLETED.QUICK_FREE, "LikesObtained", _iWithAdReward.ToString());
                        Singleton.BIManager.LogEvent(BIManager.ADDITIONAL.FREE_CLICKED, "Location", BIManager.STATE.QUICK_FREE.ToString());
                    }

                    // The bonus is paid only in OnVideoAdClosed, after the video finishes; the
                    // clicks are logged before it.
                    Singleton.AdsManager.ShowRewardedAd(OnVideoAdClosed);
                    break;
                case "ButtonSkip":
                    if (missionMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.MISSION_FAILED.MISSION_FAILED_SKIP, "Mission", missionId);
                    }
                    Singleton.AdsManager.ShowRewardedAd(OnVideoSkipClosed);
                    break;
                case "ButtonWinPrizes":
                    if (kothMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.KOTH_COMPLETED.KOTH_LOTTERY);
                    }
                    if (quickMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.QUICK_COMPLETED.QUICK_LOTTERY, "Location", quickState.ToString());
                    }

                    HidePopup();
                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_LOTTERY);
                    break;
                case "ButtonEveryplay":
                    if (missionMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.MISSION_FAILED.WATCH_REPLAY, "Location", "MISSION_FAILED");
                    }
                    if (kothMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.KOTH_COMPLETED.WATCH_REPLAY, "Location", "KOTH_COMPLETED");
                    }

                    if (quickMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.QUICK_COMPLETED.WATCH_REPLAY, "Location", quickState.ToString());
                    }

                    Singleton.EveryPlayManager.PlayLastRecording();
                    break;
                case "ButtonReplayLevel":
                    // An interstitial is shown only once more than the configured minimum time has
                    // passed since the last ad; otherwise the action runs at once.
                    if (Singleton.DataManager.ProfileManager.Viewer.GetTimeSinceLastAdvert() > Singleton.DataManager.ConfigManager.Viewer.GetMinTimeBetweenAds())
                    {
                        ShowInterstitialAd();
                    }
                    else
                    {
                        ButtonActionAfterAd();
                    }
                    break;
                case "ButtonBack":
                    if (Singleton.DataManager.ProfileManager.Viewer.GetTimeSinceLastAdvert() > Singleton.DataManager.ConfigManager.Viewer.GetMinTimeBetweenAds())
                    {
                        ShowInterstitialAd();
                    }
                    else
                    {
                        ButtonActionAfterAd();
                    }
                    break;
                case "ButtonClose":
                    break;
                default:
                    DebugUtils.LogWarning("Button " + buttonGO.name + " is not added to list!");
                    break;
            }
        }
    }

    private void ShowInterstitialAd()
    {
        // Set before the ad starts so no press can start a second action while it plays.
        blockButtonsCauseAd = true;
        Singleton.AdsManager.ShowInterstitial(AfterAdWatched, ButtonActionAfterAd);
    }

    private void AfterAdWatched(ShowResult obj)
    {
        // Input is unblocked before the stored action runs, since that action may hide the popup
        // or change scene.
        blockButtonsCauseAd = false;
        ButtonActionAfterAd();
    }

    private void ButtonActionAfterAd() {
        // Written on every path, even when no ad was shown, so the minimum interval is measured
        // from this action.
        Singleton.DataManager.ProfileManager.Writer.SetAdvertWatchTimestamp();

        bool missionMode = false;
        bool kothMode = false;
        bool quickMode = false;
        string missionId = "-1";

        if (Singleton.GameManager.currentGameMode == GameManager.GameMode.MISSION)
        {
            if (Singleton.GameManager.CurrentObjective.CurrentObjective == GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
            {
                kothMode = true;
            }
            else
            {
                missionMode = true;
                missionId = Singleton.GameManager.CurrentObjective.MissionID;
            }
        }

        if (Singleton.GameManager.currentGameMode == GameManager.GameMode.PLAYER_VS_AI)
            quickMode = true;

        // Only replay and back are deferred; any other stored name does nothing here.
        switch (buttonPressedBeforeAd) {
            case "ButtonReplayLevel":
                if (missionMode)
                {
                    Singleton.BIManager.LogEvent(BIManager.MISSION_FAILED.MISSION_REPEAT, "Mission", missionId);
                }
                else
                {
                    // Every non-mission restart (king of the hill, quick and player-versus-player)
                    // restarts the fight analytics event; mission restarts log a repeat instead.
                    Singleton.BIManager.RestartCurrentFightEvent();
                }

                if (kothMode)
                {
                    Singleton.BIManager.LogEvent(BIManager.KOTH_COMPLETED.KOTH_REPEAT);
                }

                if (quickMode)
                {
                    Singleton.BIManager.LogEvent(BIManager.QUICK_COMPLETED.QUICK_REPEAT, "Location", quickState.ToString());
                }

                HidePopup();
                Singleton.GameManager.RestartGame();
                break;
            case "ButtonBack":
                if (missionMode)
                {
                    // Daily missions return to their own list and log no back event.
                    if (Singleton.GameManager.CurrentObjective.IsDailyMission())
                    {
                        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_DAILY_MISSIONS);
                    }
                    else
                    {
                        Singleton.BIManager.LogEvent(BIManager.MISSION_FAILED.MISSION_FAILED_BACK, "Mission", missionId);
                        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MISSIONS);
                    }
                }
                else if (kothMode)
                {
                    Singleton.BIManager.LogEvent(BIManager.KOTH_COMPLETED.KOTH_BACK);
                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_KOTH);
                }
                else {
                    if (quickMode)
                    {
                        Singleton.BIManager.LogEvent(BIManager.QUICK_COMPLETED.QUICK_BACK, "Location", quickState.ToString());
                    }

                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MATCH_PREPARE);
                }

                HidePopup();
                break;
        }
    }
}
