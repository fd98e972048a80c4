/*
 * Wobbles an object by scaling X and Y around its Start scale, each axis following its own sine
 * with frequency period, phase periodOffset and relative size amplitude.
 */
using UnityEngine;

public class GellyBehaviour : MonoBehaviour
{
	public Vector2 period = new Vector2(5, 5);
	public Vector2 periodOffset = new Vector2(0, 0.8f);
	public Vector2 amplitude = new Vector2(0.1f, 0.1f);

	private float _fTimeCounter = 0.0f;
	private Vector3 _baseScale = Vector3.one;


	void Start()
	{
		this._baseScale = this.gameObject.transform.localScale;
		this._fTimeCounter = 0.0f;
	}
	
	void Update ()
	{
		this._fTimeCounter += (Singleton.TimeMachine.deltaTimeReal * 0.65f);

		Vector3 newScale = this._baseScale;

		// Amplitude 0.1 keeps the axis between 0.9 and 1.1 times its base scale.
		newScale.x *= (1+Mathf.Sin(this._fTimeCounter*this.period.x + this.periodOffset.x)*this.amplitude.x);
		newScale.y *= (1+Mathf.Sin(this._fTimeCounter*this.period.y+this.periodOffset.y)*this.amplitude.y);
		this.gameObject.transform.localScale = newScale;
	}
}
