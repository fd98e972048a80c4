using UnityEngine;

/// <summary>
/// A small phase-based state machine driven by its owner's Update. A state change is deferred:
/// the next Update reports DEINIT for the old state, then ENTER and INIT for the new one. Every
/// later Update reports PROGRESS until StateAccomplished is called, then DONE on each Update
/// until the handler asks for another state. The last change requested before an Update wins,
/// and a change to the current state re-enters it.
/// </summary>
public class StateMachine
{
    public enum StateMachinePhase
    {
        ENTER,
        INIT,
        PROGRESS,
        DONE,
        DEINIT
    }

    public struct StatePhaseDesc
    {
        public int state;
        public StateMachinePhase phase;
        public float timeInPhase;
        public float timeInState;
    }

    public delegate void ProcessStateAndPhase(StatePhaseDesc statePhaseDesc);
    public event ProcessStateAndPhase OnProcessStateAndPhase;

    private int _state;
    private StateMachinePhase _phase;
    private float _timeInPhase;
    private float _timeInState;

    private bool _bChangePending;
    private int _pendingState;

    private TimeMachine.TimeMode _timeMode = TimeMachine.TimeMode.TIME_ENGINE;

    public StateMachine(int initialState, StateMachinePhase initialPhase)
    {
        _state = initialState;
        _phase = initialPhase;
    }

    /// <summary>
    /// TIME_ENGINE counts Unity's scaled Time.deltaTime; TIME_GAME counts TimeMachine's game time.
    /// </summary>
    public void SetTimeMode(TimeMachine.TimeMode timeMode)
    {
        _timeMode = timeMode;
    }

    /// <summary>
    /// Every change is deferred to the next Update, whatever the second argument says; the
    /// argument is kept because callers pass it.
    /// </summary>
    public void ChangeState(int newState, bool force = false)
    {
        _pendingState = newState;
        _bChangePending = true;
    }

    /// <summary>
    /// Answers the requested state at once, even before the next Update has entered it.
    /// </summary>
    public int GetCurrentState()
    {
        return _bChangePending ? _pendingState : _state;
    }

    /// <summary>
    /// Ends the PROGRESS phase of the current state; DONE is reported from the next Update on.
    /// </summary>
    public void StateAccomplished()
    {
        if (_phase != StateMachinePhase.DONE)
        {
            _phase = StateMachinePhase.DONE;
            _timeInPhase = 0f;
        }
    }

    public void Update()
    {
        if (_bChangePending)
        {
            _bChangePending = false;
            int newState = _pendingState;

            Report(_state, StateMachinePhase.DEINIT);

            _state = newState;
            _timeInState = 0f;
            _timeInPhase = 0f;
            _phase = StateMachinePhase.ENTER;
            Report(_state, StateMachinePhase.ENTER);

            // A handler that accomplishes the state while it is entered leaves it in DONE; INIT
            // is still reported so its setup runs.
            if (_phase == StateMachinePhase.ENTER)
            {
                _phase = StateMachinePhase.INIT;
            }
            Report(_state, StateMachinePhase.INIT);

            if (_phase == StateMachinePhase.INIT)
            {
                _phase = StateMachinePhase.PROGRESS;
            }
            return;
        }

        float deltaTime = GetDeltaTime();
        _timeInPhase += deltaTime;
        _timeInState += deltaTime;

        if (_phase == StateMachinePhase.PROGRESS || _phase == StateMachinePhase.DONE)
        {
            Report(_state, _phase);
        }
    }

    private void Report(int state, StateMachinePhase phase)
    {
        if (OnProcessStateAndPhase == null)
        {
            return;
        }

        StatePhaseDesc desc;
        desc.state = state;
        desc.phase = phase;
        desc.timeInPhase = _timeInPhase;
        desc.timeInState = _timeInState;
        OnProcessStateAndPhase(desc);
    }

    private float GetDeltaTime()
    {
        if (_timeMode == TimeMachine.TimeMode.TIME_GAME && Singleton.TimeMachine != null)
        {
            return Singleton.TimeMachine.deltaTimeGame;
        }
        return Time.deltaTime;
    }
}
