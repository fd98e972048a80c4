/*
 * Keeps a stack of on-screen text messages. AddMessage can clear the old ones, slides the rest up
 * and creates a new message under this object at its origin. Messages leave allMessages when a
 * scene closes, when hideOther is set, or when a message's own fade ends and it calls
 * RemoveMessageFromList.
 */
using UnityEngine;
using System.Collections.Generic;


public class MessageManager : MonoBehaviour
{
	public List<MessageTextControl> allMessages;

	public GameObject MessagePrefab;

	void Start ()
	{
		Singleton.ScenesManager.OnSceneClose += OnSceneClose;

		allMessages = new List<MessageTextControl>();
	}

    private void OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
    {
		// Walks from the end so removing entries during the loop skips none.
		for (int i = allMessages.Count; i > 0; i--)
		{
			allMessages[i - 1].HideAndDeleteTextMessage();
			RemoveMessageFromList(allMessages[i - 1]);
		}

	}

	public MessageTextControl AddMessage(string txt, Color color, bool timerHiding, bool hideOther)
	{
		if (hideOther)
		{
			for (int i = allMessages.Count; i > 0; i--)
			{
				allMessages[i - 1].HideAndDeleteTextMessage();
                RemoveMessageFromList(allMessages[i - 1]);
			}
		}
		
		if (allMessages.Count >= 1)
		{
			for (int i = allMessages.Count; i > 0; i--)
			{
				allMessages[i - 1].MoveUp();
			}
		}


		// Reset to the local origin and unit scale, so every new message appears in the same slot
		// below the ones pushed up.
		GameObject goMessage = Instantiate(MessagePrefab);
		goMessage.transform.SetParent(this.transform, false);
		goMessage.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
		goMessage.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

		MessageTextControl msgControl = goMessage.GetComponent<MessageTextControl>();
		msgControl.SetMessageText(txt, color, timerHiding);

		allMessages.Add(msgControl);

		return msgControl;
	}

	/// <summary>
	/// Removing a message that is already gone from the list does nothing, so a fade ending after a
	/// clear is harmless.
	/// </summary>
	public void RemoveMessageFromList(MessageTextControl msg)
	{
		allMessages.Remove(msg);
	}
}
