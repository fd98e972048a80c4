/*
 * Animates x and y scale once from a start value to an end value over a given time, keeping z. The
 * caller picks an easing mode. StartResizing sets the parameters and starts the animation when
 * idle. Update advances progress with real delta time, applies the chosen easing, and raises
 * OnMaxScaleReached when the eased progress reaches 1, then returns to IDLE.
 */
using UnityEngine;
using static MathUtils;

public class ResizeBehaviour : MonoBehaviour
{

    public enum PulseState
    {
        IDLE,
        CHANGE_SCALE
    }
    /// <summary>
    /// This nested enum hides the statically imported MathUtils.Progress type inside this class.
    /// For that reason the easing calls below name MathUtils.Progress in full.
    /// </summary>
    public enum Progress
    {
        LINEAR,
        ACCELERETED,
        ACCELERATED_SLOWDOWN,
        SLOWDOWN
    }


    private PulseState _currentState = PulseState.IDLE;
    private Progress choosenProgres;

    private float _scaleProgress = 0.0f;
    private float _progressCalculated = 0;
    private float transitionTime = 0.5f;
    private float startingScale = 1.0f;
    private float endingScale = 2.0f;

    public delegate void MaxScaleReached(GameObject go);
    public event MaxScaleReached OnMaxScaleReached = delegate { };

    private Vector3 _defaultScale3f = Vector3.zero;
    private float _newScale = 1.0f;


    // Use this for initialization
    public void StartResizing(float startScale, float endScale, float time, Progress progressType)
    {
        startingScale = startScale;
        endingScale = endScale;
        transitionTime = time;
        choosenProgres = progressType;

        // When a resize is already running, the new scales, time and easing take effect at once.
        // Progress carries on from where it is and is not reset.
        if (_currentState == PulseState.IDLE)
        {
            _defaultScale3f = this.transform.localScale;
            _scaleProgress = 0;
            ChangeState(PulseState.CHANGE_SCALE);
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
            case PulseState.CHANGE_SCALE:
                {
                    // Example: transitionTime 0.5 and 0.1 s frames reach _scaleProgress 1.0 after
                    // five frames. Before easing, that progress is in real time.
                    _scaleProgress += (Singleton.TimeMachine.deltaTimeReal/ transitionTime);

                    switch (choosenProgres) {
                        case Progress.LINEAR:
                            _progressCalculated = MathUtils.Progress.Linear(_scaleProgress);
                            break;
                        case Progress.ACCELERETED:
                            _progressCalculated = MathUtils.Progress.Accelerated(_scaleProgress);
                            break;
                        case Progress.ACCELERATED_SLOWDOWN:
                            _progressCalculated = MathUtils.Progress.AcceleratedSlowdown(_scaleProgress);
                            break;
                        case Progress.SLOWDOWN:
                            _progressCalculated = MathUtils.Progress.Slowdown(_scaleProgress);
                            break;
                        // An unlisted mode leaves the previous eased value in place.
                        default:
                            break;
                    }

                    _newScale = Evaluate(startingScale, endingScale, _progressCalculated);
                    this.transform.localScale = new Vector3(_newScale, _newScale, this.transform.localScale.z);

                    // Completion is tested on the eased value, not the raw progress, so it depends
                    // on the chosen easing reaching 1.
                    if (_progressCalculated >= 1.0f)
                    {
                        _scaleProgress = 0.0f;
                        OnMaxScaleReached(this.gameObject);
                        ChangeState(PulseState.IDLE);
                    }
                    break;
                }
            case PulseState.IDLE:
                return;
        }

    }

    /// <summary>
    /// The eased progress is passed through MathUtils.Progress.Linear again before interpolation.
    /// </summary>
    private float Evaluate(float startingScale, float endingScale, float pulseProgress)
    {
        return Mathf.Lerp(startingScale, endingScale, MathUtils.Progress.Linear(pulseProgress));
    }

}
