using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Asks whether to skip the selected mission for a rewarded ad. OnSkipMissionResult reports true
/// only when the ad was watched to its end; a skipped or failed ad, no ad, or closing the popup
/// reports false.
/// </summary>
public class SkipMissionConfirmPopup : BasePopup
{
    public delegate void SkipMissionResult(bool result);
    public event SkipMissionResult OnSkipMissionResult = delegate { };

    private void OnVideoSkipClosed(ShowResult result)
    {
        Singleton.DataManager.ProfileManager.Writer.SetAdvertWatchTimestamp();

        HidePopup(0.2f);
        OnSkipMissionResult(result == ShowResult.Finished);
    }

    private void OnNoVideoAd()
    {
        HidePopup(0.2f);
        OnSkipMissionResult(false);
    }

    protected override void OnUserClosePopup()
    {
        base.OnUserClosePopup();

        Singleton.BIManager.LogEvent(BIManager.MISSION_SKIP.ADS_P1_MISSION_BACK);
        OnSkipMissionResult(false);
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
        {
            switch (buttonGO.name)
            {
                case "ButtonSkip":
                    Singleton.AdsManager.ShowRewardedAd(OnVideoSkipClosed, OnNoVideoAd);
                    break;
                default:
                    if (buttonGO.name != "ButtonClose")
                    {
                        DebugUtils.LogWarning("Button " + buttonGO.name + " is not added to list!");
                    }
                    break;
            }
        }
    }
}
