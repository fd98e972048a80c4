using System.Collections.Generic;

/// <summary>
/// A one-shot countdown on TimeMachine's game time, so it stops in a pause and in the warm-up and
/// slows down in slow motion. Running timers are ticked together by UpdateAll once a frame.
/// </summary>
public class ScalableTimer
{
    public delegate void ScalableTimeElapsed();
    public event ScalableTimeElapsed OnScalableTimeElapsed;

    private static readonly List<ScalableTimer> _runningTimers = new List<ScalableTimer>();

    // UpdateAll calls so far; a timer started during a call waits for the next one.
    private static int _updateCount;

    private int _startedAtUpdate;
    // The clock of the game that started the timer; a new start of the game leaves it behind.
    private TimeMachine _owner;
    private float _duration;
    private float _timePassed;

    public bool IsTimerRunning { get; private set; }

    /// <summary>
    /// Restarts the countdown from zero, also when it is already running.
    /// </summary>
    public void Start(float seconds)
    {
        _duration = seconds;
        _timePassed = 0f;
        _startedAtUpdate = _updateCount;
        _owner = Singleton.TimeMachine;
        IsTimerRunning = true;
        if (!_runningTimers.Contains(this))
        {
            _runningTimers.Add(this);
        }
    }

    /// <summary>
    /// Stops counting without raising the event; the time passed so far is kept.
    /// </summary>
    public void Stop()
    {
        IsTimerRunning = false;
        _runningTimers.Remove(this);
    }

    /// <summary>
    /// Stops counting without raising the event and clears the countdown.
    /// </summary>
    public void Terminate()
    {
        Stop();
        _duration = 0f;
        _timePassed = 0f;
    }

    public float GetTimeToEnd()
    {
        return _duration > _timePassed ? _duration - _timePassed : 0f;
    }

    public float GetTimePassed()
    {
        return _timePassed;
    }

    private void Tick(float deltaTime)
    {
        if (!IsTimerRunning)
        {
            return;
        }

        _timePassed += deltaTime;
        if (_timePassed >= _duration)
        {
            _timePassed = _duration;
            // Cleared before the event, so a handler can start the timer again.
            Stop();
            if (OnScalableTimeElapsed != null)
            {
                OnScalableTimeElapsed();
            }
        }
    }

    /// <summary>
    /// Ticks every running timer by the frame's game time. A timer started by a handler during
    /// this call begins counting on the next call.
    /// </summary>
    public static void UpdateAll(TimeMachine owner, float deltaTimeGame)
    {
        _updateCount++;
        _runningTimers.RemoveAll(timer => timer._owner != owner);
        ScalableTimer[] timers = _runningTimers.ToArray();
        for (int i = 0; i < timers.Length; ++i)
        {
            if (timers[i]._startedAtUpdate < _updateCount)
            {
                timers[i].Tick(deltaTimeGame);
            }
        }
    }
}
