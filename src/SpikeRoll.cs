/*
 * Sets the Animator's speed and start offset once in Awake, and does nothing if there is no
 * Animator.
 */
using UnityEngine;

public class SpikeRoll : MonoBehaviour {

	public float speed = 1f;
	[Range(0f, 8f)]
	public float startingFrame;
	public bool randomStart;
	// Use this for initialization
	void Awake () {
		if(GetComponent<Animator>() != null)
		{
			GetComponent<Animator>().SetFloat("speed",speed);
			if(randomStart)
			{
				GetComponent<Animator>().SetFloat("offset",(Random.Range(0f,1f)));
			}
			else
			{
				// startingFrame from 0 to 8 becomes an offset from 0 to 1; frame 4 gives 0.5.
				GetComponent<Animator>().SetFloat("offset",(startingFrame/8));
			}
		}
	}
}
