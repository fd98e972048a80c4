/*
 * Measures the frame rate from real frame durations and lowers the screen resolution when the rate
 * stays low. Update writes each frame's real delta into a 30-slot ring buffer. Once the buffer is
 * full and more than half a second has gone by, it filters a copy of the buffer into an average
 * FPS. It then publishes that value through onCurrentFPS and passes it to the auto-switch check,
 * which may raise the resolution divider. The divider scales the size captured by InitResolution,
 * so InitInternal has to run before any resolution change.
 */
using UnityEngine;

public class PerformanceManager : BaseSingletonObject
{
    public delegate void OnCurrentFPS(float fps);
    /// <summary>
    /// Starts with an empty handler so Update can invoke it without a null check.
    /// </summary>
    public OnCurrentFPS onCurrentFPS = new OnCurrentFPS((float fps) => {});
    
    private const int FRAMES_BUFFER = 30; 
    private const int EDGE_FRAMES_CUT = 2;

    /// <summary>
    /// Ring buffer indexed by _iFramesIterator % FRAMES_BUFFER, so once 30 frames have run it
    /// always holds the latest 30 deltas.
    /// </summary>
    private float[] _FramesDuration = new float[FRAMES_BUFFER];
    /// <summary>
    /// Scratch copy for each measurement: filtering overwrites entries with -1, and the ring buffer
    /// itself is left untouched.
    /// </summary>
    private float[] _FramesDurationCopy = new float[FRAMES_BUFFER];

    private const float FRAME_DURATION_TOLERANCE = 0.2f;
    private const float MEASURING_PERIOD = 0.5f; // sec.
    private float _fCurrentFPS = 0f;
    private float _fMeasuringPeriodCounter;

    /// <summary>
    /// Counts frames since ResetFrames and doubles as the readiness check: nothing is measured or
    /// shown until it reaches FRAMES_BUFFER.
    /// </summary>
    private int _iFramesIterator;

    private const float SWITCH_RESOLUTION_THRESHOLD = 30f;
    /// <summary>
    /// Compared against a counter that rises once per measurement, so low FPS has to be seen in
    /// three measurements in a row (at least about 1.5 s at the 0.5 s period).
    /// </summary>
    private const float SWITCH_RESOLUTION_CONDITION_REPEAT = 3f; // sec.

    /// <summary>
    /// Width and height are divided by this; 1 means full size. IncreaseResolution keeps it at
    /// least 1, and DecreaseResolution caps it at 2 unless forced.
    /// </summary>
    private int _iCurrentResolutionDivider = 1;
    private Resolution nativeResolution;
    private bool _bEnableAutoChangeResolution = true;
    private int _iDecreaseResolutionConditionCounter;
    private int _iIncreaseResolutionConditionCounter;

    //--------------------------------------------------------------------------------------------

    protected override void InitInternal()
    {
        base.InitInternal();

        // nativeResolution must be captured here, because RefreshResolution always scales from it.
        InitResolution();
        ResetFrames();
    }

    //--------------------------------------------------------------------------------------------
    
    protected override void DeinitInternal()
    {
        
    }
    
    //--------------------------------------------------------------------------------------------

    public void Update()
    {
        // Frame 31 writes slot 1 (31 % 30), overwriting the oldest sample.
        _FramesDuration[_iFramesIterator % FRAMES_BUFFER] = Singleton.TimeMachine.deltaTimeReal;

        _fMeasuringPeriodCounter += Singleton.TimeMachine.deltaTimeReal;
        if (_iFramesIterator >= FRAMES_BUFFER && _fMeasuringPeriodCounter > MEASURING_PERIOD)
        {
            // Reset to zero rather than reduced by the period, so any time beyond 0.5 s is dropped
            // from the next interval.
            _fMeasuringPeriodCounter = 0f;

            // Copy
            for (int i = 0; i < FRAMES_BUFFER; ++i)
            {
                _FramesDurationCopy[i] = _FramesDuration[i];
            }

            // Filter frames with improper durations.
            for (int i = 0; i < FRAMES_BUFFER; ++i)
            {
                // -1 is the "excluded" marker that every later loop skips; this drops frames over
                // 0.2 s, such as hitches or pauses.
                if (_FramesDurationCopy[i] > FRAME_DURATION_TOLERANCE)
                {
                    _FramesDurationCopy[i] = -1;
                }
            }

            // Remove min. and max.
            for (int i = 0; i < EDGE_FRAMES_CUT; ++i)
            {
                // Two passes drop up to two shortest and two longest frames, so 30 clean frames
                // leave 26 to average.
                RemoveShortestFrame();
                RemoveLongestFrame();
            }

            // Calulcate average frame duration.
            float fDurationSum = 0;
            int iValuesCount = 0;
            for (int i = 0; i < FRAMES_BUFFER; ++i)
            {
                if (_FramesDurationCopy[i] < 0) continue;
                
                fDurationSum += _FramesDurationCopy[i];
                ++iValuesCount;
            }

            // Every frame too long to count: the frame rate is taken as 0.
            _fCurrentFPS = iValuesCount > 0 ? iValuesCount / fDurationSum : 0f;
            onCurrentFPS(_fCurrentFPS);
            
            // The resolution check runs only here, once per measurement, not once per frame.
            ChceckForAutoSwitchResolution();
        }

        ++_iFramesIterator;
    }

    //--------------------------------------------------------------------------------------------

    private void RemoveShortestFrame()
    {
        float fSmallest = Mathf.Infinity;
        // If every entry is already -1, the index stays 0 and slot 0 is simply marked again.
        int iSmallestIndex = 0;

        for (int i = 0; i < FRAMES_BUFFER; ++i)
        {
            if (_FramesDurationCopy[i] < 0) continue;

            // The strict comparison removes the first of several equal shortest values.
            if (_FramesDurationCopy[i] < fSmallest)
            {
                fSmallest = _FramesDurationCopy[i];
                iSmallestIndex = i;
            }
        }

        _FramesDurationCopy[iSmallestIndex] = -1;
    }

    //--------------------------------------------------------------------------------------------

    private void RemoveLongestFrame()
    {
        float fLargest = Mathf.NegativeInfinity;
        int iLargestIndex = 0;

        for (int i = 0; i < FRAMES_BUFFER; ++i)
        {
            if (_FramesDurationCopy[i] < 0) continue;

            if (_FramesDurationCopy[i] > fLargest)
            {
                fLargest = _FramesDurationCopy[i];
                iLargestIndex = i;
            }
        }

        _FramesDurationCopy[iLargestIndex] = -1;
    }

    //--------------------------------------------------------------------------------------------

    private void ResetFrames()
    {
        for (int i = 0; i < FRAMES_BUFFER; ++i)
        {
            _FramesDuration[i] = 0;
        }

        // Zeroing the iterator makes Update and GetCurrentFPS wait for 30 fresh frames.
        _iFramesIterator = 0;
    }

    //--------------------------------------------------------------------------------------------

    public string GetCurrentFPS()
    {
        // Reports "wait" until the buffer has filled once.
        if (_iFramesIterator < FRAMES_BUFFER) return "wait";

        return string.Format("FPS: {0:F1}", _fCurrentFPS);
    }

    //--------------------------------------------------------------------------------------------

    public void ToggleAutoResolutionScale()
    {
        _bEnableAutoChangeResolution = !_bEnableAutoChangeResolution;
    }

    //--------------------------------------------------------------------------------------------
    
    public bool IsAutoResolutionScale()
    {
        return _bEnableAutoChangeResolution;
    }
    
    //--------------------------------------------------------------------------------------------

    private void InitResolution()
    {
        nativeResolution = Screen.currentResolution;

        // Width and height come from the game window rather than the display mode, so scaling is
        // relative to the game's actual screen size.
        nativeResolution.width = Screen.width;
        nativeResolution.height = Screen.height;
        
    }
    
    //--------------------------------------------------------------------------------------------

    public int GetResolutionDivider()
    {
        return _iCurrentResolutionDivider;
    }

    //--------------------------------------------------------------------------------------------

    public void IncreaseResolution()
    {
        --_iCurrentResolutionDivider;
        if (_iCurrentResolutionDivider < 1) _iCurrentResolutionDivider = 1;

        RefreshResolution();
    }

    //--------------------------------------------------------------------------------------------

    public void DecreaseResolution(bool bForce = false)
    {
        ++_iCurrentResolutionDivider;
        // From 1 this gives 2, and later calls stay at 2; a forced call goes past the cap, e.g. to
        // 3 for one third size.
        if (!bForce && _iCurrentResolutionDivider > 2) _iCurrentResolutionDivider = 2;

        RefreshResolution();
    }

    //--------------------------------------------------------------------------------------------

    private void RefreshResolution()
    {
        Resolution resolution = nativeResolution;

        // Integer division: 1920x1080 with divider 2 becomes 960x540.
        resolution.width /= _iCurrentResolutionDivider;
        resolution.height /= _iCurrentResolutionDivider;

        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);

        // The GUI recomputes its DPI after every resize.
        Singleton.GuiManager.CalculateDPI();
    }

    //--------------------------------------------------------------------------------------------
    
    private void ChceckForAutoSwitchResolution()
    {
        // Auto rosulotion switch.
        if (_bEnableAutoChangeResolution)
        {
            // A reading below 30 FPS adds to the decrease count and clears the increase count; a
            // reading at or above 30 clears the decrease count.
            if (_fCurrentFPS < SWITCH_RESOLUTION_THRESHOLD)
            {
                ++_iDecreaseResolutionConditionCounter;

                _iIncreaseResolutionConditionCounter = 0;

                // After three low readings in a row, DecreaseResolution runs and the count
                // restarts, so sustained low FPS re-applies the capped divider every third
                // measurement.
                if (_iDecreaseResolutionConditionCounter >= SWITCH_RESOLUTION_CONDITION_REPEAT)
                {
                    DecreaseResolution();

                    _iDecreaseResolutionConditionCounter = 0;
                    UnityEngine.Debug.Log("Decrease Resolution because of low FPS");
                }
            }
            else
            {
                _iDecreaseResolutionConditionCounter = 0;
                ++_iIncreaseResolutionConditionCounter;
            }
        }
    }

    //--------------------------------------------------------------------------------------------
}
