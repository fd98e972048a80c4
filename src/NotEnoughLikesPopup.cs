/*
 * Offers the player a rewarded video for a bonus of soft currency. When the popup is shown, it
 * checks whether an ad is available and shows either the ad button with the bonus amount or the
 * no-ad button. It then grows the main panel from half to full scale. Tapping the ad button starts
 * the ad, and the ad-closed callback records the watch time and, if the ad finished, grants the
 * bonus with an effect anchored on the ad button. Analytics events are logged on showing, on
 * tapping and on closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using static DataManager;

public class NotEnoughLikesPopup : BasePopup
{
	public GameObject adButton;
	public GameObject noAdButton;
	public GameObject mainPanel;
	public Text       addReward;
	
	//----------------------------------//
	
	static float PANEL_START_SIZE = 0.5f;
	/// <summary>
	/// These are scale factors, not pixel sizes: the panel resizes linearly from 0.5 to 1.0 over
	/// PANEL_RESIZE_TIME seconds.
	/// </summary>
	static float PANEL_END_SIZE = 1.0f;
	static float PANEL_RESIZE_TIME = 0.3f;
	
	//----------------------------------//

	protected override void Start()
	{
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}
	
	public override void ShowPopup(float fadeTime = 0.2f)
	{
		base.ShowPopup(fadeTime);

		// The bonus text and ad button are only set up when a rewarded video is ready. Otherwise
		// the no-ad button stands in its place.
		if(Singleton.AdsManager.HasRewardedVideo)
		{
			Singleton.BIManager.LogEvent(BIManager.ADDITIONAL.FREE_SHOW, "Location", BIManager.STATE.MENU_LOTTERY.ToString());
			// The same config value is read again when the reward is granted, so the label matches
			// the amount paid out.
			addReward.text = "+" + Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft().ToString();
			adButton.SetActive(true);
			noAdButton.SetActive(false);
		}
		else
		{
			adButton.SetActive(false);
			noAdButton.SetActive(true);
		}
		mainPanel.GetComponent<ResizeBehaviour>().StartResizing(PANEL_START_SIZE, PANEL_END_SIZE, PANEL_RESIZE_TIME, ResizeBehaviour.Progress.LINEAR);
	}
	
	public override void HidePopup(float fadeTime = 0.2f)
	{
		base.HidePopup(fadeTime);
	}

	private void		OnVideoAdClosed(ShowResult result)
	{
		// The timestamp is written for every result, including skipped or failed ads.
		Singleton.DataManager.ProfileManager.Writer.SetAdvertWatchTimestamp();

		// Only a fully finished ad pays out, and in that case the popup stays open. Any other
		// result closes it.
		if(result == ShowResult.Finished)
		{
			int		iBonusSoft			= Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft();
			Singleton.ShopManager.AddCurrencyWithEffect(ShopManager.CurrencyType.CURRENCY_LIKES, iBonusSoft, adButton);			
			Singleton.BIManager.LogEvent(BIManager.MENU_LOTTERY.LOTTERY_SPIN_FAIL_AD, 
			                             "LikesObtained", iBonusSoft.ToString());
		}
		else
		{
			HidePopup();
		}
	}

	protected override void OnUserClosePopup()
	{
		base.OnUserClosePopup();
		
		Singleton.BIManager.LogEvent(BIManager.MENU_LOTTERY.LOTTERY_SPIN_FAIL_BACK);
	}
	
	//--------------------------------------------------------------

	protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		base.OnButtonAction(actionType, buttonGO);
		if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
		{
			switch (buttonGO.name)
			{
			case "ButtonAD":
				Singleton.BIManager.LogEvent(BIManager.ADDITIONAL.FREE_CLICKED, "Location", BIManager.STATE.MENU_LOTTERY.ToString());
				// OnVideoAdClosed is the only path by which this popup grants currency.
				Singleton.AdsManager.ShowRewardedAd(OnVideoAdClosed, null);
				break;
			// Listed so that it does not reach the default branch's warning. It takes no action.
			case "ButtonNoAD":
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
