/*
 * Asks the player in up to two steps whether they enjoy the game and routes their answer. Every
 * showing starts in INIT. YES moves to ENJOY, which offers a store rating, and NO moves to
 * NOT_ENJOY, which offers a feedback email. ChangePopupState rewrites the message and both button
 * labels for each state. The popup can also be queued to open after the next non-battle scene
 * finishes loading, and that showing is recorded in the profile for the given scenario.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopup : BasePopup
{
	enum PopupState
	{
		INIT,
		ENJOY,
		NOT_ENJOY
	}

	public Text PopupMessage;
	public Text YESText;
	public Text NOText;

	public GameObject ButtonClose;
	public GameObject ButtonYES;
	public GameObject ButtonNO;

	/// <summary>
	/// Stored by ShowPopupAfterSceneChange and read only when the delayed showing happens.
	/// </summary>
	private RateThisAppManager.RateUsScenarios scenario;

	static string MESSAGE_INIT = "Enjoying Super Hero Fight Club?";
	static string MESSAGE_NOT_ENJOY = "Would you mind giving us some feedback?";

	static string YES_INIT = "YES";
	static string NO_INIT = "NO";
	static string YES_ELSE = "OK, SURE";
	static string NO_ELSE = "NO, THANKS";
	static string MESSAGE_ENJOY = "How about a rating on the Google Play Store, then?";

	private PopupState currentState;

	protected override void Start ()
	{
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
	    base.Update();
	}

	/// <summary>
	/// Drops the delayed-show subscription, in case the popup is destroyed before a suitable scene
	/// has loaded.
	/// </summary>
	protected override void OnDestroy()
	{
		if (Singleton.IsValid)
		{
		    Singleton.ScenesManager.OnSceneLoad -= ScenesManager_OnSceneLoad;
		}

	    base.OnDestroy();
	}

	public override void ShowPopup(float fadeTime = 0.2f)
	{
		// The state is reset before the base show, so reopening never resumes a previous ENJOY or
		// NOT_ENJOY step.
		ChangePopupState(PopupState.INIT);

		base.ShowPopup(fadeTime);
	}

	/// <summary>
	/// Shows the popup after scene change. Used after victory.
	/// </summary>
	public void ShowPopupAfterSceneChange(RateThisAppManager.RateUsScenarios rateScenario)
	{
		// Nothing is shown here. The popup opens from the scene-load handler once the current
		// battle scenes are left behind.
		scenario = rateScenario;

		Singleton.ScenesManager.OnSceneLoad += ScenesManager_OnSceneLoad;
	}

	private void ScenesManager_OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
	{
		// Triggers on the END phase of any scene other than the two battle scenes. The first such
		// load after queuing is the one that shows the popup.
		if(scene != ScenesManager.ESceneType.SCENE_BATTLE 
		&& scene != ScenesManager.ESceneType.SCENE_BATTLE_GUI
		&& phase == ScenesManager.LevelStatePhase.END)
		{
			// Unsubscribes before showing, so later scene loads don't reopen the popup.
			Singleton.ScenesManager.OnSceneLoad -= ScenesManager_OnSceneLoad;

			Singleton.DataManager.ProfileManager.Writer.RateUsPopupShowed(scenario);

			this.ShowPopup();
		}
	}

	protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		base.OnButtonAction(actionType, buttonGO);
		if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
		{
			switch (buttonGO.name)
			{
				case "ButtonYES":
					// YES advances from INIT to ENJOY, and from ENJOY it opens the store and hides
					// the popup. In NOT_ENJOY it opens the mail composer but leaves the popup
					// open.
					switch(currentState)
					{
						case PopupState.INIT: ChangePopupState(PopupState.ENJOY);
							break;
						case PopupState.ENJOY: RateApp(); HidePopup(0.2f);
							break;
						case PopupState.NOT_ENJOY:
							DataManager.EmailDescription description = Singleton.DataManager.GetEmailDescriptionFromOptions();
							Singleton.ExternalUtillsManager.Implementation.showMailComposer(description);
							break;
					}
					break;
				case "ButtonNO":
					// NO from INIT moves to NOT_ENJOY. From either later state it just hides the
					// popup.
					switch (currentState)
					{
						case PopupState.INIT: ChangePopupState(PopupState.NOT_ENJOY);
							break;
						case PopupState.ENJOY: HidePopup(0.2f);
							break;
						case PopupState.NOT_ENJOY: HidePopup(0.2f);
							break;
					}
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

	/// <summary>
	/// ENJOY and NOT_ENJOY share the same button labels and differ only in the message.
	/// </summary>
	void ChangePopupState(PopupState newState)
	{
		currentState = newState;

		switch (currentState)
		{
			case PopupState.INIT: 
				PopupMessage.text = MESSAGE_INIT;
				YESText.text = YES_INIT;
				NOText.text = NO_INIT;
				break;
			case PopupState.ENJOY: 
				PopupMessage.text = MESSAGE_ENJOY;
				YESText.text = YES_ELSE;
				NOText.text = NO_ELSE;
				break;
			case PopupState.NOT_ENJOY: 
				PopupMessage.text = MESSAGE_NOT_ENJOY;
				YESText.text = YES_ELSE;
				NOText.text = NO_ELSE;
				break;
		}
	}
	public void RateApp()
	{
		// Builds a market URI from the app's own identifier, so it opens the store page of
		// whichever build is running.
		Application.OpenURL("market://details?id=" + Application.identifier);
	}
}
