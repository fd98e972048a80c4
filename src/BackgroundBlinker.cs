using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulses image alpha along BlinkCurve in game time and keeps the colour's RGB.
/// </summary>
public class BackgroundBlinker : MonoBehaviour
{
	public AnimationCurve BlinkCurve;
	public float BlinkSpeed = 1;
	private Image _imageComponentRef;
	private float _blinkingTime;

	Color _defaultColor;

	private void Start ()
	{
		_imageComponentRef = GetComponent<Image>();
		_defaultColor = _imageComponentRef.color;

		// A random phase keeps several blinkers out of step.
		_blinkingTime = MathUtils.Random.Range(0, 1f);
	}

	private void Update ()
	{
		_blinkingTime += Singleton.TimeMachine.deltaTimeGame;

		// Time is scaled by BlinkSpeed and then wraps, so the whole curve plays BlinkSpeed times a
		// second.
		_defaultColor.a = Mathf.Lerp(0f, 1f, BlinkCurve.Evaluate((_blinkingTime * BlinkSpeed) % 1f));
		_imageComponentRef.color = _defaultColor;
	}

	/// <summary>
	/// Takes the image's present colour as the base RGB for blinking.
	/// </summary>
	public void SaveCurrentColor()
	{
		if (_imageComponentRef == null) _imageComponentRef = GetComponent<Image>();
		_defaultColor = _imageComponentRef.color;
	}

}
