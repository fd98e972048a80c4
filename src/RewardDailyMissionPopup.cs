/*
 * Shows the reward chest after a daily mission is finished. The player chooses a normal reward or
 * a larger one for watching an ad. Opening the popup stops all AI, computes both amounts, slides
 * the main panel up from below over MOVE_TIME in Update, and grows the panel group; once that
 * reaches full size, the frame grows too. The normal choice grants its amount at once. The ad
 * choice plays a video, then opens the lid, starts the ray, and grants the larger amount half a
 * second later. Either way, the currency animation's done event hides the popup and changes to the
 * daily missions scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;
using static DataManager;

public class RewardDailyMissionPopup : BasePopup
{
	public	Text			NormalPrize;
	public	Text			AdWatchPrize;
	public RectTransform	MainPanel;
	public 	GameObject PanelsGroup;
	public 	GameObject Frame;
	public 	GameObject NormalChest;
	public	GameObject AdRewardLid;
	public 	GameObject	ButtonReward;
	public 	GameObject	ButtonAdReward;
	public 	GameObject	ChestRay;
	public	GameObject adButton;
	public	GameObject noAdButton;
	
	/// <summary>
	/// Both rewards are computed in ShowPopup and read later by the button and coroutine paths, so
	/// ShowPopup must run before either is chosen.
	/// </summary>
	private	int 	_iNormalReward;
	private	int		_iWithAdReward;

 	//-------------------------------------------------------
	static float START_POSITION = -900.0f;
	/// <summary>
	/// Never assigned, so it keeps the C# default of 0 and the slide ends at local y 0.
	/// </summary>
	static float END_POSITION ;

	static float MOVE_TIME = 0.4f;

	static float PANEL_START_SIZE = 0.5f;
	static float PANEL_END_SIZE = 1.0f;
	static float PANEL_RESIZE_TIME = 0.4f;
	
	static float FRAME_START_SIZE = 1.0f;
	static float FRAME_END_SIZE = 4.0f;
	static float FRAME_RESIZE_TIME = 0.8f;

	/// <summary>
	/// Slide progress from 0 to 1, and it is reset to 0 when the slide completes.
	/// </summary>
	float		progres = 0;

	private	bool	_bStartMove = false;

	//----------------------------------//

	protected override void Start ()
	{
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();

		if (progres < 1.0f && _bStartMove)
		{
			// Real delta time is used, so the slide advances even if game time is scaled. For
			// example, a 0.1 second frame adds 0.25, and the slide finishes in four such frames.
			progres += Singleton.TimeMachine.deltaTimeReal / MOVE_TIME;
			progres = Mathf.Clamp01(progres);
			float	fNewPosition = Mathf.Lerp(START_POSITION, END_POSITION, progres);
			Vector3	pos	= MainPanel.localPosition;
			pos.y = fNewPosition;
			MainPanel.localPosition = pos;
			
            // The exact comparison works because Clamp01 returns 1 once the sum passes it.
            // Resetting then prepares the next showing.
            if (progres == 1f)
			{
				progres = 0.0f;
				_bStartMove = false;
			}
		}
	}

	protected override void OnDestroy()
	{		
		if (Singleton.IsValid)
		{
			// Both handlers are removed in case the popup is destroyed partway through its
			// animation or reward flow.
			PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached -= RewardPopup_OnMaxScaleReached;
			Singleton.ShopManager.OnCurrencyDisplayAnimationDone -= OnCurrencyDisplayAnimationDone;
		}

        base.OnDestroy();
	}

	public override void ShowPopup(float fadeTime = 0.2f)
	{
		// AI is stopped before anything is shown, so the battle does not carry on behind the
		// popup.
		Singleton.GameManager.battleInspector.KillAllAI();
		Frame.SetActive (false);
		// Restores both reward buttons, which a previous choice hid.
		ShowButtons();
		base.ShowPopup(fadeTime);

		// The same objective and mode are passed both times, and only the ad flag differs between
		// the two amounts.
		_iNormalReward   = Singleton.ShopManager.GetObjectiveBonusCurrency(Singleton.GameManager.CurrentObjective, Singleton.GameManager.currentGameMode, false);
		_iWithAdReward   = Singleton.ShopManager.GetObjectiveBonusCurrency(Singleton.GameManager.CurrentObjective, Singleton.GameManager.currentGameMode, true);

		NormalPrize.text    = _iNormalReward.ToString();
		AdWatchPrize.text   = _iWithAdReward.ToString();

		_bStartMove = true;

		if(Singleton.AdsManager.HasRewardedVideo)
		{
			adButton.SetActive(true);
			noAdButton.SetActive(false);
		}
		else
		{
			adButton.SetActive(false);
			noAdButton.SetActive(true);
		}
		PanelsGroup.GetComponent<ResizeBehaviour>().StartResizing(PANEL_START_SIZE, PANEL_END_SIZE, PANEL_RESIZE_TIME, ResizeBehaviour.Progress.LINEAR);
		// Subscribed on every showing and removed in the handler, so each showing triggers one
		// frame resize.
		PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached += RewardPopup_OnMaxScaleReached;

	}
	
	#region button methods
	
	/// <summary>
	/// Unsubscribes first so that a later resize of the panel group doesn't restart the frame
	/// animation.
	/// </summary>
	void RewardPopup_OnMaxScaleReached (GameObject go)
	{
		PanelsGroup.GetComponent<ResizeBehaviour>().OnMaxScaleReached -= RewardPopup_OnMaxScaleReached;
		Frame.SetActive (true);
		Frame.GetComponent<ResizeBehaviour>().StartResizing(FRAME_START_SIZE, FRAME_END_SIZE, FRAME_RESIZE_TIME, ResizeBehaviour.Progress.LINEAR);
		return ;
	}
	
	/// <summary>
	/// Resets the ray and lid used by the ad path: the blinker is disabled, the lid returns to its
	/// start, and the ray's alpha is set to 0 so it is invisible next time.
	/// </summary>
	public	override	void	HidePopup(float fadeTime = 0.2f)
	{
		ChestRay.GetComponent<BackgroundBlinker>().enabled = false;
		AdRewardLid.GetComponent<BlinkUI>().GoOnStartPosition();
		Color temp = ChestRay.GetComponent<Image>().color;
		temp.a = 0.0f;
		ChestRay.GetComponent<Image>().color = temp;
		
		base.HidePopup(fadeTime);
	}
	
	void HideButtons()
	{
		ButtonReward.SetActive(false);
		ButtonAdReward.SetActive(false);
	}
	
	void ShowButtons()
	{
		ButtonReward.SetActive(true);
		ButtonAdReward.SetActive(true);
	}



	/// <summary>
	/// The lid animation runs for every ad result, so the larger reward is granted even when the ad
	/// was not finished.
	/// </summary>
	private void		OnVideoAdClosed(ShowResult result)
	{
		Singleton.DataManager.ProfileManager.Writer.SetAdvertWatchTimestamp();

		AnimateLid ();
	}
	
	/// <summary>
	/// Unsubscribes so that later currency animations elsewhere don't hide this popup or change the
	/// scene again.
	/// </summary>
	private void OnCurrencyDisplayAnimationDone()
	{
		Singleton.ShopManager.OnCurrencyDisplayAnimationDone -= OnCurrencyDisplayAnimationDone;
		HidePopup(0.2f);

		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_DAILY_MISSIONS);
	}

	void AnimateLid ()
	{
		AdRewardLid.GetComponent<BlinkUI>().StartMoveing();
		// The handler is attached after the move starts, and it removes itself when it fires.
		AdRewardLid.GetComponent<BlinkUI>().OnEndReached += RewardPopup_OnEndReached;
	}

	void RewardPopup_OnEndReached (GameObject go)
	{
		AdRewardLid.GetComponent<BlinkUI>().OnEndReached -= RewardPopup_OnEndReached;
		ChestRay.GetComponent<BackgroundBlinker>().enabled = true;
		// Waits half a second after the lid opens before granting, with the ray already blinking.
		StartCoroutine (AddCurencyAfterDelay (0.5f));
	}
	
	IEnumerator AddCurencyAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		Singleton.ShopManager.AddCurrencyWithEffect(ShopManager.CurrencyType.CURRENCY_SUBS, _iWithAdReward, AdRewardLid);
		// The done handler is attached right after the grant, and it closes the popup and leaves
		// the scene.
		Singleton.ShopManager.OnCurrencyDisplayAnimationDone += OnCurrencyDisplayAnimationDone;
		yield return null;
	}


	protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
	    base.OnButtonAction(actionType, buttonGO);
	    if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
	    {
	        switch (buttonGO.name)
	        {
	            case "BigButtonAdReward":
	                // Hiding both buttons first prevents a second choice while the ad plays.
	                HideButtons();
	                Singleton.AdsManager.ShowRewardedAd(OnVideoAdClosed, null);
	                break;
	            case "BigButtonReward":
	                HideButtons();
	                // The effect is anchored on the normal chest, while the ad path anchors it on
	                // the lid.
	                Singleton.ShopManager.AddCurrencyWithEffect(ShopManager.CurrencyType.CURRENCY_SUBS, _iNormalReward, NormalChest);
	                Singleton.ShopManager.OnCurrencyDisplayAnimationDone += OnCurrencyDisplayAnimationDone;
	                break;
				case "ButtonEveryplay":
						Singleton.EveryPlayManager.PlayLastRecording();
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

	#endregion
}
