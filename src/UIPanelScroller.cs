/*
 * Slides a UI panel's anchored position between its starting point and DestinationPosition over
 * ScrollTime seconds, shaped by Curve, and raises OnScrollFinished on arrival. StartScrolling arms
 * the move. Update advances it each frame using the TimeMachine's real delta time and snaps to the
 * exact end point once the elapsed time passes ScrollTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelScroller : MonoBehaviour
{
	public Vector2 DestinationPosition;
	public AnimationCurve Curve;

    public delegate void UIPanelScrollFinished();
    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event UIPanelScrollFinished OnScrollFinished = delegate { };

    public float ScrollTime = 1.0f;

    private bool _bIsScrolling = false;
    private Vector2 _startingPos;

    private float _fScrollingTime = 0.0f;
    private RectTransform _rectTransform;

    private bool _bRevertScrolling = false;

	// Use this for initialization
	void Start ()
	{
        _rectTransform = this.GetComponent< RectTransform >();
	    _startingPos = _rectTransform.anchoredPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if (_bIsScrolling)
	    {
	        // Time is added after use, so the first frame evaluates 0. For example, ScrollTime 1
	        // with 0.25 steps evaluates 0, 0.25, 0.5, 0.75 and 1, then finishes when 1.25 exceeds
	        // 1.
	        float fScrollingValue = _fScrollingTime/ScrollTime;

	        if (fScrollingValue > 1.0f)
	        {
                _bIsScrolling = false;
	            if (!_bRevertScrolling)
	            {
	                _rectTransform.anchoredPosition = DestinationPosition;
	            }
	            else
	            {
	                _rectTransform.anchoredPosition = _startingPos;
	            }

                OnScrollFinished();

                return;
	        }

	        if (!_bRevertScrolling)
	        {
                _rectTransform.anchoredPosition = Vector2.Lerp(_startingPos, DestinationPosition, Curve.Evaluate(fScrollingValue) );
            }
	        else
	        {
                // Reverting always runs from DestinationPosition back to the stored start,
                // whatever the current position.
                _rectTransform.anchoredPosition = Vector2.Lerp(DestinationPosition, _startingPos, Curve.Evaluate(fScrollingValue));
            }

            _fScrollingTime += Singleton.TimeMachine.deltaTimeReal;
	    }
	}

    /// <summary>
    /// Needs Start to have run, since it reads _rectTransform. A forward scroll records the current
    /// position as the start so a later revert returns there, while a revert keeps the earlier
    /// start. Calling it again restarts the timer.
    /// </summary>
    public void StartScrolling(bool RevertScrolling = false)
    {
        if (!RevertScrolling)
        {
            _startingPos = _rectTransform.anchoredPosition;
        }

        _bIsScrolling = true;
        _fScrollingTime = 0.0f;
        _bRevertScrolling = RevertScrolling;
    }

    public bool WasRevertScrolling()
    {
        return _bRevertScrolling;
    }
}
