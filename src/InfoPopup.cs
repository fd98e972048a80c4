/*
 * Displays a title and message in a popup, in one of two modes. In the first, OK and close buttons
 * are shown and the user may close it. In the second, both buttons are hidden, user closing is
 * turned off, and an animation container is shown in their place. Pressing OK hides the popup with
 * a 0.2 second fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPopup : BasePopup
{
	public Text PopupTitle;
	public Text PopupMessage;

	public GameObject ButtonClose;
	public GameObject ButtonOK;
	
	public GameObject	AnimationContainer;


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
	/// The animation container is turned off first, so only the no-controls branch turns it back
	/// on. Calling this twice with different modes therefore leaves no stale animation.
	/// </summary>
	public void SetPopupContent(string title, string message, bool controls = true)
	{
		AnimationContainer.SetActive(false);
		PopupTitle.text = title;
		PopupMessage.text = message;

		if(controls)
		{
            ButtonOK.SetActive(true);
            ButtonClose.SetActive(true);
            canUserClose = true;
		}
		else
		{
            ButtonOK.SetActive(false);
            ButtonClose.SetActive(false);
            canUserClose = false;
			AnimationContainer.SetActive(true);
		}
	}
	

	protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		base.OnButtonAction(actionType, buttonGO);
		// Acts only on pointer release, so a press that never releases does nothing here.
		if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
		{
			switch (buttonGO.name)
			{
				case "ButtonOK":
					HidePopup(0.2f);
					break;
				default:
					// ButtonClose gets no action here beyond the base call. It is exempt from the
					// warning so that only names with no handler are reported.
					if (buttonGO.name != "ButtonClose")
					{
						DebugUtils.LogWarning("Button " + buttonGO.name + " is not added to list!");
					}
					break;
			}
		}
	}
}
