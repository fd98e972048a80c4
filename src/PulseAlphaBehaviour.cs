/*
 * Fades a UI Graphic's alpha along effectCurve over durationTime. The curve value multiplies the
 * alpha the graphic had at Start. It can loop or stop after one pass, and it may start by itself
 * when playOnAwake is set.
 */
using UnityEngine;
using static MathUtils;

public class PulseAlphaBehaviour : MonoBehaviour
{
	public float durationTime;
	public bool loop;
	public AnimationCurve effectCurve;
	public bool playOnAwake;

	private float _fTimeCounter;
	private bool _bIsPlaying;
	private float _fBaseAlpha = 1.0f;
	// Use this for initialization
	void Start () 
	{
		_fBaseAlpha = GetComponent<UnityEngine.UI.Graphic>().color.a;

		if (playOnAwake)
		{
			EnableEffect(true);
		}
	}

	public void EnableEffect(bool bEnable)
	{
		if (bEnable)
		{
			_fTimeCounter = 0;
			_bIsPlaying = true;
		}
		else
		{
			// Disabling jumps the counter to the end and runs one Update at once, so the curve's
			// end value is applied immediately. The end-of-cycle check then decides whether
			// playback stops or restarts.
			_bIsPlaying = true;
			_fTimeCounter = durationTime;
			Update();		
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!_bIsPlaying)
		{
			return;
		}

		_fTimeCounter += Singleton.TimeMachine.deltaTimeReal;
		float fNormalizedTime = 1.0f;

		// Example: durationTime 2 with the counter at 0.5 gives t = 0.25. A durationTime of 0
		// never enters this branch, so t stays 1 and no division happens.
		if (_fTimeCounter < durationTime)
		{
			fNormalizedTime = _fTimeCounter / durationTime;
		}

		float fNewValue = effectCurve.Evaluate(fNormalizedTime);
		Color newColor = GetComponent<UnityEngine.UI.Graphic>().color;
		// Scaling by the base alpha keeps the graphic's designed opacity as the maximum when the
		// curve peaks at 1.
		newColor.a =  fNewValue * _fBaseAlpha;
		GetComponent<UnityEngine.UI.Graphic>().color = newColor;

		if (_fTimeCounter >= durationTime)
		{
			if (loop)
			{
				_fTimeCounter = 0.0f;
			}
			else
			{
				_bIsPlaying = false;
			}
		}

		
		
	}
}
