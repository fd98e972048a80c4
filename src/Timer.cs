using System.Collections.Generic;

/// <summary>
/// A one-shot countdown on real time, so it keeps counting in the warm-up (time scale 0) and in
/// slow motion. It can be paused; a paused timer still counts as running. Running timers are
/// ticked together by UpdateAll once a frame.
/// </summary>
public class Timer
{
    public delegate void TimeElapsed();
    public event TimeElapsed OnTimeElapsed;

    private static readonly List<Timer> _runningTimers = new List<Timer>();

    // UpdateAll calls so far; a timer started during a call waits for the next one.
    private static int _updateCount;

    private int _startedAtUpdate;
    // The clock of the game that started the timer; a new start of the game leaves it behind.
    private TimeMachine _owner;
    private float _duration;
    private float _timePassed;

    public bool IsTimerRunning { get; private set; }
    public bool IsTimerPaused { get; private set; }

    /// <summary>
    /// Restarts the countdown from zero, unpaused, also when it is already running.
    /// </summary>
    public void Start(float seconds)
    {
        _duration = seconds;
        _timePassed = 0f;
        _startedAtUpdate = _updateCount;
        _owner = Singleton.TimeMachine;
        IsTimerRunning = true;
        IsTimerPaused = false;
        if (!_runningTimers.Contains(this))
        {
            _runningTimers.Add(this);
        }
    }

    public void Pause()
    {
        if (IsTimerRunning)
        {
            IsTimerPaused = true;
        }
    }

    public void Resume()
    {
        IsTimerPaused = false;
    }

    public float GetTimeToEnd()
    {
        return _duration > _timePassed ? _duration - _timePassed : 0f;
    }

    private void Tick(float deltaTime)
    {
        if (!IsTimerRunning || IsTimerPaused)
        {
            return;
        }

        _timePassed += deltaTime;
        if (_timePassed >= _duration)
        {
            _timePassed = _duration;
            // Cleared before the event, so a handler can start the timer again.
            IsTimerRunning = false;
            _runningTimers.Remove(this);
            if (OnTimeElapsed != null)
            {
                OnTimeElapsed();
            }
        }
    }

    /// <summary>
    /// Ticks every running timer by the frame's real time. A timer started by a handler during
    /// this call begins counting on the next call.
    /// </summary>
    public static void UpdateAll(TimeMachine owner, float deltaTimeReal)
    {
        _updateCount++;
        _runningTimers.RemoveAll(timer => timer._owner != owner);
        Timer[] timers = _runningTimers.ToArray();
        for (int i = 0; i < timers.Length; ++i)
        {
            if (timers[i]._startedAtUpdate < _updateCount)
            {
                timers[i].Tick(deltaTimeReal);
            }
        }
    }
}
