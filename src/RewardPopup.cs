/*
 * Runs the end-of-mission reward flow. ShowPopup computes both rewards and picks the ad or no-ad
 * button look. It then starts the panel slide, run in Update, and the panel scale-up, after which
 * the frame grows. A tap on either reward button hides both, and both paths end in CollectReward.
 * CollectReward pays the likes and waits for ShopManager's display animation before hiding the
 * popup and loading the missions scene. Handlers attach as each step begins and detach as it ends;
 * OnDestroy detaches any that are still attached.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// After a story mission, the panel slides in and offers the mission's likes, or the larger
/// with-ad reward for watching a rewarded ad to its end. When the likes have been counted up, the
/// popup closes and the missions scene loads.
/// </summary>
public class RewardPopup : BasePopup
{
    public Text NormalPrize;
    public Text AdWatchPrize;
    public RectTransform MainPanel;
    public GameObject PanelsGroup;
    public GameObject Frame;
    public GameObject ButtonReward;
    public GameObject ButtonAdReward;
    /// <summary>
    /// adButton and noAdButton are the two looks of the ad reward, switched by whether a rewarded
    /// video is available. ButtonAdReward is the object that is tapped.
    /// </summary>
    public GameObject adButton;
    public GameObject noAdButton;

    /// <summary>
    /// Set in ShowPopup and paid out later, so the amounts paid are the ones shown.
    /// </summary>
    private int _iNormalReward;
    private int _iWithAdReward;

    //-------------------------------------------------------
    static float START_POSITION = -900.0f;
    /// <summary>
    /// The panel's local y slides from -900 to 0 over 0.4 seconds.
    /// </summary>
    static float END_POSITION = 0.0f;
    static float MOVE_TIME = 0.4f;

    /// <summary>
    /// The panel group scales from half to full size in the same 0.4 seconds as the slide.
    /// </summary>
    static float PANEL_START_SIZE = 0.5f;
    static float PANEL_END_SIZE = 1.0f;
    static float PANEL_RESIZE_TIME = 0.4f;

    /// <summary>
    /// Once the panel reaches full size, the frame scales from 1 to 4 over 0.8 seconds.
    /// </summary>
    static float FRAME_START_SIZE = 1.0f;
    static float FRAME_END_SIZE = 4.0f;
    static float FRAME_RESIZE_TIME = 0.8f;

    /// <summary>
    /// Slide progress from 0 to 1; it is reset when the slide ends and in each ShowPopup.
    /// </summary>
    float progres = 0;
    private bool _bStartMove = false;

    //----------------------------------//

    protected override void Update()
    {
        base.Update();

        if (_bStartMove)
        {
            // Real time, so the slide also runs while game time is slowed or stopped.
            progres = Mathf.Clamp01(progres + Singleton.TimeMachine.deltaTimeReal / MOVE_TIME);
            // With a real frame time of 0.1 seconds, progres grows by 0.25 each frame, placing the
            // panel at -675, -450, -225 and then 0.
            Vector3 pos = MainPanel.localPosition;
            pos.y = Mathf.Lerp(START_POSITION, END_POSITION, progres);
            MainPanel.localPosition = pos;

            // Clamp01 returns exactly 1 at the end, so this equality does end the slide.
            if (progres == 1.0f)
            {
                progres = 0.0f;
                _bStartMove = false;
            }
        }
    }

    protected override void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so both handlers are removed
        // whether or not these steps were reached.
        if (Singleton.IsValid)
        {
            PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached -= RewardPopup_OnMaxScaleReached;
            Singleton.ShopManager.OnCurrencyDisplayAnimationDone -= OnCurrencyDisplayAnimationDone;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Rewards are computed here, before GameManager marks the mission completed, so a first play
    /// still gets the first-play reward.
    /// </summary>
    public override void ShowPopup(float fadeTime = 0.2f)
    {
        Singleton.GameManager.battleInspector.KillAllAI();
        Frame.SetActive(false);
        ButtonReward.SetActive(true);
        ButtonAdReward.SetActive(true);
        base.ShowPopup(fadeTime);

        _iNormalReward = Singleton.ShopManager.GetObjectiveBonusCurrency(Singleton.GameManager.CurrentObjective, Singleton.GameManager.currentGameMode, false);
        _iWithAdReward = Singleton.ShopManager.GetObjectiveBonusCurrency(Singleton.GameManager.CurrentObjective, Singleton.GameManager.currentGameMode, true);

        NormalPrize.text = _iNormalReward.ToString();
        AdWatchPrize.text = _iWithAdReward.ToString();

        bool hasAd = Singleton.AdsManager.HasRewardedVideo;
        adButton.SetActive(hasAd);
        noAdButton.SetActive(!hasAd);

        progres = 0.0f;
        _bStartMove = true;

        PanelsGroup.GetComponent<ResizeBehaviour>().StartResizing(PANEL_START_SIZE, PANEL_END_SIZE, PANEL_RESIZE_TIME, ResizeBehaviour.Progress.LINEAR);
        // The handler detaches itself on its first call, so each ShowPopup attaches it once.
        PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached += RewardPopup_OnMaxScaleReached;
    }

    void RewardPopup_OnMaxScaleReached(GameObject go)
    {
        PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached -= RewardPopup_OnMaxScaleReached;
        Frame.SetActive(true);
        Frame.GetComponent<ResizeBehaviour>().StartResizing(FRAME_START_SIZE, FRAME_END_SIZE, FRAME_RESIZE_TIME, ResizeBehaviour.Progress.LINEAR);
    }

    /// <summary>
    /// Only an ad watched to its end pays the with-ad reward; a skipped or failed one pays the
    /// normal reward.
    /// </summary>
    private void OnVideoAdClosed(ShowResult result)
    {
        // The ad-watch time is recorded whatever the ad's result.
        Singleton.DataManager.ProfileManager.Writer.SetAdvertWatchTimestamp();

        if (result == ShowResult.Finished)
        {
            // Only a finished ad logs here; the normal button logs its own event before paying.
            Singleton.BIManager.LogEvent(BIManager.MISSION_COMPLETED.MISSION_COMPLETED_REWARD_AD, "LikesObtained", _iWithAdReward.ToString());
            CollectReward(_iWithAdReward, adButton);
        }
        else
        {
            CollectReward(_iNormalReward, ButtonReward);
        }
    }

    private void OnNoVideoAd()
    {
        // With no ad to show, the player still gets the normal reward, passed with ButtonReward.
        CollectReward(_iNormalReward, ButtonReward);
    }

    /// <summary>
    /// The ad path passes adButton and every normal-reward path passes ButtonReward, together with
    /// the amount.
    /// </summary>
    private void CollectReward(int likes, GameObject triggerGO)
    {
        Singleton.ShopManager.AddCurrencyWithEffect(ShopManager.CurrencyType.CURRENCY_LIKES, likes, triggerGO);
        // The count-up that ends the popup starts when the flying likes arrive.
        Singleton.ShopManager.OnCurrencyDisplayAnimationDone += OnCurrencyDisplayAnimationDone;
    }

    private void OnCurrencyDisplayAnimationDone()
    {
        // Detached first so that a later currency animation cannot close this popup or change the
        // scene a second time.
        Singleton.ShopManager.OnCurrencyDisplayAnimationDone -= OnCurrencyDisplayAnimationDone;
        HidePopup(0.2f);

        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MISSIONS);
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
        {
            switch (buttonGO.name)
            {
                case "BigButtonAdReward":
                    // Buttons hide at once so a second tap cannot pay twice.
                    ButtonReward.SetActive(false);
                    ButtonAdReward.SetActive(false);
                    Singleton.AdsManager.ShowRewardedAd(OnVideoAdClosed, OnNoVideoAd);
                    break;
                case "BigButtonReward":
                    ButtonReward.SetActive(false);
                    ButtonAdReward.SetActive(false);
                    Singleton.BIManager.LogEvent(BIManager.MISSION_COMPLETED.MISSION_COMPLETED_REWARD, "LikesObtained", _iNormalReward.ToString());
                    CollectReward(_iNormalReward, ButtonReward);
                    break;
                // Plays the recording without hiding the reward buttons, so the reward can still
                // be collected afterwards.
                case "ButtonEveryplay":
                    Singleton.BIManager.LogEvent(BIManager.MISSION_COMPLETED.WATCH_REPLAY, "Location", "MISSION_COMPLETED");
                    Singleton.EveryPlayManager.PlayLastRecording();
                    break;
                default:
                    // ButtonClose is the only name not warned about; this switch does nothing for
                    // it.
                    if (buttonGO.name != "ButtonClose")
                    {
                        DebugUtils.LogWarning("Button " + buttonGO.name + " is not added to list!");
                    }
                    break;
            }
        }
    }
}
