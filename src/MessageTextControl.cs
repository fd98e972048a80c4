/*
 * A single message label. It can hide itself after a delay, fade out and destroy itself, and slide
 * up smoothly when newer messages push it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageTextControl : MonoBehaviour
{
	Vector3 target;
	bool move = false;
	RectTransform messageRect;
	Vector3 moveVelocity = Vector3.zero;
	float smoothTime = 0.1f;
	/// <summary>
	/// Shared by every message: a timed message starts hiding 3 seconds after its text is set.
	/// </summary>
	private static float _hideAfterSeconds = 3f;

	public void SetMessageText(string txt, Color mainTextColor, bool timerHiding)
	{
		GetComponent<Text>().color = mainTextColor;
		GetComponent<Text>().text = txt;

		// The target starts at the current position so that later MoveUp calls add to it.
		target = this.transform.localPosition;

		if (timerHiding)
		{
            this.Invoke("HideAndDeleteTextMessage", _hideAfterSeconds);
        }
	}

	void Start()
	{
		messageRect = GetComponent<RectTransform>();
	}

	void Update()
	{
		if (move)
		{
			messageRect.transform.localPosition = Vector3.SmoothDamp(this.transform.localPosition, target, ref moveVelocity, smoothTime);

			if (this.transform.localPosition.y == target.y)
			{
				move = false;
			}
		}
	}

	public void HideAndDeleteTextMessage()
	{
		GetComponent<CanvasFader>().Hide(0.2f);
		// When the fade ends, DeleteMessage unsubscribes, removes the message from the manager's
		// list and destroys the object.
		GetComponent<CanvasFader>().OnHideComplete += DeleteMessage;
	}

	public void DeleteMessage()
	{
		GetComponent<CanvasFader>().OnHideComplete -= DeleteMessage;
		Singleton.GuiManager.Messages.RemoveMessageFromList(gameObject.GetComponent<MessageTextControl>());
		Destroy(gameObject);
	}

	public void MoveUp()
	{
		// Adds one message height to the previous target rather than the current position. Pushes
		// during a slide therefore stack: two pushes with height 40 raise the target by 80.
		target = new Vector3(this.transform.localPosition.x, target.y + GetComponent<RectTransform>().sizeDelta.y, this.transform.localPosition.z);
		move = true;
	}
}
