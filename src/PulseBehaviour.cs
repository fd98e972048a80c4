/*
 * Drives a repeating grow-and-shrink pulse on x and y scale, while z is kept. The state machine
 * moves IDLE → INCREASE_SCALE → DECREASE_SCALE and loops. It stops at IDLE after one cycle for
 * PulseOnce. For a disable request, it stops when the scale crosses the scale captured at start.
 * Autostart starts pulsing after a delay on enable and requests a stop on disable.
 */
using UnityEngine;
using System.Collections;
using static MathUtils;

public class PulseBehaviour : MonoBehaviour
{

    public enum PulseState
    {
        IDLE,
        INCREASE_SCALE,
        DECREASE_SCALE
    }

    public float increasingTime = 0.5f;
    public float decreasingTime = 0.5f;
    public float startingScale = 1.0f;
    public float endingScale = 2.0f;

	[Header("Start when object is active")]
	public bool autostart;
	[Header("Works only with autostart enabled")]
	public float autostartDelay;

    public delegate void PulseMaxScaleReached(GameObject go);
    /// <summary>
    /// Raised each time the increase phase completes, once per pulse cycle.
    /// </summary>
    public event PulseMaxScaleReached OnPulseMaxScaleReached = delegate { };

    private Vector3 _defaultScale3f = Vector3.zero;
    private float _newScale = 1.0f;
    private float _pulseProgress = 0.0f;

    private PulseState _currentState = PulseState.IDLE;

	/// <summary>
	/// Makes the next completed decrease phase return to IDLE instead of looping.
	/// </summary>
	private bool _bPulseOnce = false;
	/// <summary>
	/// Requests a stop. Update honours it only once the scale reaches or crosses _defaultScale3f.x,
	/// so the object ends at its resting size.
	/// </summary>
	private bool _bGoToIdle = false;

	void Awake()
	{
		_defaultScale3f = this.transform.localScale; 
	}

	void OnEnable()
	{
        if (autostart)
			StartCoroutine (Autostart());
	}
	
	void OnDisable()
	{
        if (autostart)
			EnablePulsing (false);
	}

	IEnumerator Autostart()
	{
		yield return new WaitForSeconds (autostartDelay);
		EnablePulsing (true);
	}

	public PulseState GetPulseState() {
		return _currentState;
	}

	public void PulseOnce()
	{
		_bPulseOnce = true;
		_bGoToIdle = false;

		EnablePulsing (true);
	}

    public void EnablePulsing(bool bEnable)
    {
        if (bEnable)
        {
			_bGoToIdle = false;

            // A call while already pulsing only cancels a pending stop. The default scale and
            // progress are captured only when starting from IDLE.
            if (_currentState == PulseState.IDLE)
            {
                _defaultScale3f = this.transform.localScale;
                _pulseProgress = 0;
                ChangeState(PulseState.INCREASE_SCALE);
            }
        }
        else
        {
			_bGoToIdle = true;
        }
    }

    private void ChangeState(PulseState newState)
    {
        _currentState = newState;
    }

    // Update is called once per frame
    void Update()
    {
        switch (_currentState)
        {
            case PulseState.INCREASE_SCALE:
            {
                // Example: increasingTime 0.5 and a 0.1 s frame add 0.2 progress, giving scale 1.2
                // between 1 and 2. Progress can overshoot 1, but Mathf.Lerp clamps it.
                _pulseProgress += Time.deltaTime / increasingTime;
                _newScale = Evaluate(startingScale, endingScale, _pulseProgress);
				if (_bGoToIdle)
				{
					// A negative product means the new scale and the current scale lie on opposite
					// sides of the default scale, so the pulse has just passed its resting size.
					if((_newScale - _defaultScale3f.x)*(this.transform.localScale.x - _defaultScale3f.x) < 0)
					{
						this.transform.localScale = _defaultScale3f;
						ChangeState(PulseState.IDLE);
						
						return;
					}
				}
				
                this.transform.localScale = new Vector3(_newScale, _newScale, this.transform.localScale.z);

                if (_pulseProgress >= 1.0f)
                {
					OnPulseMaxScaleReached(gameObject);

                    _pulseProgress = 0.0f;
                    ChangeState(PulseState.DECREASE_SCALE);
                }
                break;
            }
            case PulseState.DECREASE_SCALE:
            {
                _pulseProgress += Time.deltaTime / decreasingTime;
                _newScale = Evaluate(startingScale, endingScale, 1.0f - _pulseProgress);
				if (_bGoToIdle)
				{
					// Here an exact hit also counts (<= 0). So with default 1 and startingScale 1,
					// shrinking stops as soon as the scale reaches 1.
					if((_newScale - _defaultScale3f.x)*(this.transform.localScale.x - _defaultScale3f.x) <= 0)
					{
						this.transform.localScale = _defaultScale3f;
						ChangeState(PulseState.IDLE);

						return;
					}
				}
				
				this.transform.localScale = new Vector3(_newScale, _newScale, this.transform.localScale.z);

                if (_pulseProgress >= 1.0f)
                {
                    _pulseProgress = 0.0f;

					if(_bPulseOnce)
					{
						ChangeState(PulseState.IDLE);
						_bPulseOnce = false;
					}
					else
					{
						ChangeState(PulseState.INCREASE_SCALE);
					}
                }
                break;
            }
            case PulseState.IDLE:
				// Clears any stale stop request so the next EnablePulsing(true) starts a full
				// pulse.
				_bGoToIdle = false;
				return;
        }
		
    }

    /// <summary>
    /// Subclasses can override this to reshape the pulse curve. This version interpolates linearly
    /// between the two scales.
    /// </summary>
    protected virtual float Evaluate(float startingScale, float endingScale, float pulseProgress)
    {
        return Mathf.Lerp(startingScale, endingScale, Progress.Linear(pulseProgress));
    }

}
