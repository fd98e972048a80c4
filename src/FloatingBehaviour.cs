/*
 * Makes an object bob up and down by moving its local Y while enabled, alternating MOVE_UP and
 * MOVE_DOWN each half of TimeIntervalInSeconds. EnableFloating starts the cycle going up or parks
 * the machine in IDLE, and Update ticks the machine only while Enabled is true. Elapsed time comes
 * from the TimeMachine's game delta.
 */
using UnityEngine;

public class FloatingBehaviour : MonoBehaviour 
{
	private enum FloatingPhase
	{
		IDLE,
		MOVE_UP,
		MOVE_DOWN
	}

	public float TimeIntervalInSeconds = 1.0f;
	public float Amplitude = 1.0f;
	public bool Enabled = false;

	private StateMachine _stateMachine = null;
	private float _defaultLocalPositionY = 0.0f;
	private float _fTimeLapse = 0.0f;

	private void Awake() {
		this._stateMachine = new StateMachine ((int)FloatingPhase.IDLE, StateMachine.StateMachinePhase.PROGRESS);
		this._stateMachine.OnProcessStateAndPhase += this.OnProcessStateAndPhase;
	}

	private void OnDestroy() {
		this._stateMachine.OnProcessStateAndPhase -= this.OnProcessStateAndPhase;
		this._stateMachine = null;
	}

	private void Update() 
	{
		if( false == this.Enabled )
			return;

		this._stateMachine.Update();
	}

	public void EnableFloating( bool enable)
	{
		this.Enabled = enable;
		if( false == enable)
		{
			// Disabling stops movement where it is; the object is not returned to its starting
			// height.
			this.SetState( FloatingPhase.IDLE);
		}
		else
		{
			this._fTimeLapse = 0.0f;

			this.SetState( FloatingPhase.MOVE_UP);
		}
	}

	private void OnProcessStateAndPhase(StateMachine.StatePhaseDesc stateDesc)
	{
		switch (( FloatingPhase)stateDesc.state)
		{
		case FloatingPhase.IDLE:
			break;

		case FloatingPhase.MOVE_UP:
			if( stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
			{
				this._fTimeLapse += Singleton.TimeMachine.deltaTimeGame; // Use deltatime from the pausemanager
				if( this._fTimeLapse >= this.TimeIntervalInSeconds/2.0f)
				{
					this.SetState( FloatingPhase.MOVE_DOWN);
					this._fTimeLapse = 0.0f;
				}
				else
				{
					// Speed is Amplitude / interval / 2 per second: with Amplitude 1 and interval
					// 1 that is 0.5 units per second for half a second, so each leg rises about
					// 0.25. The frame that reaches the half interval switches direction without
					// moving.
					float movementDistance = this.Amplitude / this.TimeIntervalInSeconds / 2.0f * Singleton.TimeMachine.deltaTimeGame; // Use deltatime from the pausemanager
					this.transform.localPosition = new Vector3( this.transform.localPosition.x, this.transform.localPosition.y + movementDistance, this.transform.localPosition.z);
				}
			}
			break;

		case FloatingPhase.MOVE_DOWN:
			if( stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
			{
				this._fTimeLapse += Singleton.TimeMachine.deltaTimeGame;  // Use deltatime from the pausemanager
				// Mirrors MOVE_UP, so over a full interval the object returns near its starting
				// height.
				if( this._fTimeLapse >= this.TimeIntervalInSeconds/2.0f)
				{
					this.SetState( FloatingPhase.MOVE_UP);
					this._fTimeLapse = 0.0f;
				}
				else
				{
					float movementDistance = this.Amplitude / this.TimeIntervalInSeconds / 2.0f * Singleton.TimeMachine.deltaTimeGame;  // Use deltatime from the pausemanager
					this.transform.localPosition = new Vector3( this.transform.localPosition.x, this.transform.localPosition.y - movementDistance, this.transform.localPosition.z);
				}
			}
			break;
		}
	}

	private void SetState( FloatingPhase newState)
	{
		this._stateMachine.ChangeState( (int)newState);
	}
}
