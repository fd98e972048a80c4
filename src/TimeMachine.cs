/*
 * Keeps three scaled clocks (real, game and physics), advanced each Update from a Stopwatch so
 * their deltas don't depend on Unity's Time. The timeScale setter scales the game and physics
 * clocks and copies the physics scale to Time.timeScale. Pause, slow-motion and normal-speed
 * helpers drive it together with Time.fixedDeltaTime. Update also ticks ScalableTimer with game
 * time and Timer with real time, and counts frames since time last resumed from zero. A UTC
 * section lets GetRealUtcTime add elapsed startup time to a stored UTC reference.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class TimeMachine : BaseSingletonObject
{

    public enum TimeMode
    {
        TIME_GAME, TIME_ENGINE
    }

    public enum UTCSyncState
    {
        UTC_TIME_LOCAL,
        UTC_TIME_SERWER
    }
    /// <summary>
    /// Default physics step in seconds, restored by SetNormalTimeScale and UnpauseGame.
    /// </summary>
    private const float NORMAL_FIXED_TIME_DELTA = 0.02f;
    private const float EARTH_PHYSICS_SPEED = 1f;
    private const float WATER_PHYSICS_SPEED = 1.13f;
    private const float TIME_TO_CALL_RESTART = 300;
    private const float SLOWDOWN_SCALE = 0.15f;
    /// <summary>
    /// Counts Update calls since timeScale last went from 0 to a positive value.
    /// </summary>
    public int frameSinceLastUnpause { get; private set; }

    //---------------------member variables -----------------------------//
    private class TimeTriple
    {
        public float totalTime;
        public float deltaTime;
        private float _currentScale = 1f;
        private float _constantScale = 1f;

        public TimeTriple(float constantScale)
        {
            _constantScale = constantScale; 
        }

        public float currentScale
        {
            get { return _currentScale; }
            // The stored scale is the requested value times the constant factor: a constant of
            // 1.13 and a request of 0.5 give 0.565, which the getter returns.
            set { _currentScale = value * _constantScale; }
        }

        public float constantScale
        {
            get { return _constantScale; }
            set { _constantScale = value; }
        }

        public void Update(float deltaTimeReal)
        {
            deltaTime = deltaTimeReal * _currentScale;
            totalTime += deltaTime;
        }
    }

    private TimeTriple _real = new TimeTriple(1f);
    private TimeTriple _game = new TimeTriple(1f);
    private TimeTriple _physics = new TimeTriple(1f);

    public float deltaTimeReal { get { return _real.deltaTime; } }
    public float deltaTimeGame { get { return _game.deltaTime; } }
    public float deltaTimePhysics { get { return _physics.deltaTime; } }

    public float totalTimeReal { get { return _real.totalTime; } }
    public float totalTimeGame { get { return _game.totalTime; } }
    public float totalTimePhysics { get { return _physics.totalTime; } }

    //------------------------------------------------------//

    private float _fixedTimeDelta = NORMAL_FIXED_TIME_DELTA;

    private float _timeScale;
    private float _previousTimeReal;
    private float _timeBeforePause;
    private DateTime _serverTimeUTC = System.DateTime.UtcNow;
    private System.Diagnostics.Stopwatch stopwatchStart;

    private bool _bPauseLock;

    public float timeScale
    {
        get
        {
            return _timeScale;
        }

        set
        {
            // Only a change from exactly zero to a positive scale restarts the frame count.
            if (_timeScale == 0f && value > 0)
            {
                frameSinceLastUnpause = 0;
            }

            _timeScale = value;
            _game.currentScale = _timeScale;
            _physics.currentScale = _timeScale;
            // Unity's own time scale follows the physics clock, so FixedUpdate and Time.deltaTime
            // slow down with it.
            Time.timeScale = _physics.currentScale;
        }
    }

    public float timeSinceStartup
    {
        get
        {

            // Measured by the Stopwatch, so it keeps running at real speed whatever Time.timeScale
            // is.
            return stopwatchStart.ElapsedMilliseconds / 1000f;
        }
        private set
        {

        }
    }

    //---------------- Server local time variables -----------------------//
    private float _timeSinceStartupToGetServerTime = 0.0f;

    //------------------------------//

    public UTCSyncState UTCTimeState { get; private set; }
    private bool _synchronizationInProgress = false;
    public static bool IsApideprecated { get; private set; }

    public float fixedTimeDelta
    {
        get
        {
            return _fixedTimeDelta;
        }

        set
        {
            _fixedTimeDelta = value;
            // Copied to Unity so that the physics step changes along with the value read here.
            Time.fixedDeltaTime = _fixedTimeDelta;
        }
    }

    //---------------------------
    public TimeMachine()
    {
        stopwatchStart = System.Diagnostics.Stopwatch.StartNew();
    }

    ~TimeMachine()
    {
        stopwatchStart = null;
    }

    protected override void InitInternal()
    {
        base.InitInternal();

        _real = new TimeTriple(1f);
        _game = new TimeTriple(1f);
        _physics = new TimeTriple(1f);

        _timeScale = 1f;

        _previousTimeReal = 0f;
        _timeBeforePause = 0;
        // Restarting the stopwatch makes timeSinceStartup start at zero to match
        // _previousTimeReal, so the first Update delta is small.
        stopwatchStart = Stopwatch.StartNew();

        UtcOnInitialized();
    }

    protected override void DeinitInternal()
    {
        _real = null;
        _game = null;
        _physics = null;

        base.DeinitInternal();
    }

	public void OnApplicationPause(bool pause)
    {
        if (pause == true)
        {
            _timeBeforePause = timeSinceStartup;
        }
        // Resetting the reference time keeps the time spent paused out of the next frame's delta,
        // however long the app was in the background.
        _previousTimeReal = timeSinceStartup;

        UtcOnApplicationPause(pause);
    }

	public void Update()
	{
        // Real delta from consecutive stopwatch readings; the real clock keeps a scale of 1
        // because the timeScale setter never changes it.
        float deltaTimeReal = this.timeSinceStartup - _previousTimeReal;
        _previousTimeReal = this.timeSinceStartup;

        _real.Update(deltaTimeReal);
        _game.Update(deltaTimeReal);
        _physics.Update(deltaTimeReal);
        // ScalableTimer gets scaled game time, so it stops while timeScale is zero; Timer gets
        // real time and keeps running.
        ScalableTimer.UpdateAll(this, _game.deltaTime);
        Timer.UpdateAll(this, deltaTimeReal);

        frameSinceLastUnpause++;
    }

    
    public void StartSlowMotion()
    {
        // Runs at 0.15 speed with a 0.003 s physics step.
        Singleton.TimeMachine.timeScale = SLOWDOWN_SCALE;
        Singleton.TimeMachine.fixedTimeDelta = 0.003f;
    }

    public void SetNormalTimeScale()
    {
        // While PauseGame holds the lock this does nothing, so only UnpauseGame ends a pause.
        if(!_bPauseLock)
        {
            Singleton.TimeMachine.timeScale = 1f;
            Singleton.TimeMachine.fixedTimeDelta = NORMAL_FIXED_TIME_DELTA;
        }

    }

    public void StopTime()
    {
        // Unlike PauseGame, this sets no lock, so SetNormalTimeScale can resume from it.
        Singleton.TimeMachine.timeScale = 0f;
    }

    public void PauseGame()
    {
        _bPauseLock = true;
        Singleton.TimeMachine.timeScale = 0f;
    }

    public void UnpauseGame()
    {
        Singleton.TimeMachine.timeScale = 1f;
        Singleton.TimeMachine.fixedTimeDelta = NORMAL_FIXED_TIME_DELTA;
        _bPauseLock = false;
    }
    //----------------------------------  UTC Time ------------------------------------------//


    private void UtcOnInitialized()
    {
        UTCTimeState = UTCSyncState.UTC_TIME_LOCAL;
        // The local clock serves as the reference and the startup mark is zero, matching the
        // stopwatch restarted in InitInternal.
        _serverTimeUTC = System.DateTime.UtcNow;

        _timeSinceStartupToGetServerTime = 0;
        _synchronizationInProgress = false;

        _synchronizationIsValid = true;
    } 

    private void UtcOnApplicationPause(bool pause)
    {
        if (pause)
        {
            //App is being paused, set time mode to local
            UTCTimeState = UTCSyncState.UTC_TIME_LOCAL;
            //mark synchronization as invalid if sync is in progress
            if (_synchronizationInProgress)
                _synchronizationIsValid = false;
        }
        else
        {
            SynchronizeUtcTime();
        }
    }
    private bool _synchronizationIsValid = true;
    public void SynchronizeUtcTime()
    {
        if (_synchronizationInProgress)
        {
            return;
        }
            _synchronizationInProgress = true;
    }

    public DateTime GetRealUtcTime()
    {

        // Adds the seconds elapsed since the mark to the reference UTC: with the mark at 0 and 90
        // s since startup, the result is the reference plus 90 s.
        DateTime timeSinceSync = _serverTimeUTC + TimeSpan.FromSeconds(this.timeSinceStartup - _timeSinceStartupToGetServerTime);

        return timeSinceSync;
    }

}
