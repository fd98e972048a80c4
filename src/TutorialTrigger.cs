/*
 * Raises OnTutorialTriggerEvent whenever any collider enters this trigger, then logs the entering
 * object's name.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour {

	public  delegate void TutorialTriggerEvent ();
	public event TutorialTriggerEvent OnTutorialTriggerEvent = delegate {};

	void OnTriggerEnter2D (Collider2D other) {
		OnTutorialTriggerEvent();
		Debug.Log("Tutorial trigger: " + other.name);
	}
}
