/*
 * Decides once, at Start, whether this object stays active: a uniform draw below
 * probabilityOfVisibility keeps it, so 0.25 keeps it about a quarter of the time and 0 always
 * hides it.
 */
using UnityEngine;

public class ObjectVisibility : MonoBehaviour {

	public float probabilityOfVisibility = 1.0f;

	// Use this for initialization
	void Start () {

		float prob = Random.Range (0.0f, 1.0f);

		if (prob < probabilityOfVisibility) {
			gameObject.SetActive (true);
		} else {
			gameObject.SetActive (false);
		}

	}
}
