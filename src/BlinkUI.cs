/*
 * Moves a UI object from a start helper to an end helper while fading its image alpha along a
 * curve, optionally after a delay and optionally looping. A StateMachine created in Start drives
 * the states IDLE, INIT_DELAY, MOVE and BACK_ON_START_AND_WAIT and is ticked from FixedUpdate only
 * after activateOnStart or StartMoveing has started the blink. At the end of a non-repeating move
 * OnEndReached fires and the machine returns to IDLE.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkUI : MonoBehaviour
{
	public enum MovePattern
	{
		IDLE,
		INIT_DELAY,
		MOVE,
		BACK_ON_START_AND_WAIT
	}

	private StateMachine _stateMachine = null;
	private bool initialized = false;

	public delegate void EndReached( GameObject go);
	/// <summary>
	/// The empty default handler lets the event be raised with no subscribers.
	/// </summary>
	public event EndReached OnEndReached = delegate(GameObject a) { };

	public Image blinkGraphic = null;
	public GameObject startPositionHelper = null;
	public GameObject endPositionHelper = null;
	public float moveTime;
	public bool activateOnStart = false;
	public float initialDelay = 0.0f;
	public bool repeat = false;
	public float interwal = 0.0f;
	public AnimationCurve BlinkAlphaOverLifetime = new AnimationCurve();

	private static EndReached ee = null;

	void Start () 
	{
		this._stateMachine = new StateMachine (( int )MovePattern.IDLE, StateMachine.StateMachinePhase.PROGRESS);
		this._stateMachine.OnProcessStateAndPhase += this.OnProcessStateAndPhase;

		this.transform.position = startPositionHelper.transform.position;

		if ( true == this.activateOnStart )
		{
			// Will start moving after initial deley
			this.SetState(MovePattern.INIT_DELAY);
			this.initialized = true;
		}
	}

	private void OnDestroy() {
		if (this._stateMachine != null) {
			this._stateMachine.OnProcessStateAndPhase -= this.OnProcessStateAndPhase;
		}
		this._stateMachine = null;
	}
	

	/// <summary>
	/// Needs Start to have run first, since SetState uses the state machine created there.
	/// </summary>
	public void StartMoveing(bool withDelay = false)
	{
		if( withDelay)
		{
			this.SetState(MovePattern.INIT_DELAY);
		}
		else
		{
			this.SetState(MovePattern.MOVE);
		}

		this.initialized = true;
	}

	void FixedUpdate () 
	{
		if (this.initialized == false)
			return;

		this._stateMachine.Update ();
	}

	private void OnProcessStateAndPhase (StateMachine.StatePhaseDesc stateDesc)
	{
		switch( ( MovePattern )stateDesc.state )
		{
		case MovePattern.INIT_DELAY:
			if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
			{
				// Leaves the delay once timeInPhase reaches initialDelay, so a zero delay moves on
				// at the first tick.
				if( false == (stateDesc.timeInPhase < this.initialDelay))
				{
					// Start moving
					this.SetState( MovePattern.MOVE);
				}
			}
			break;

		case MovePattern.MOVE:
			if( stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS )
			{
				// Progress is time in phase over moveTime, clamped to 0..1: with moveTime 2 and
				// 0.5 seconds elapsed, t is 0.25, so the object sits a quarter of the way along
				// and alpha is the curve value at 0.25.
				float t = stateDesc.timeInPhase / this.moveTime;
				t = Mathf.Clamp01(t);
				if(this.blinkGraphic != null)
				{
					Color col = this.blinkGraphic.color;
					col.a = this.BlinkAlphaOverLifetime.Evaluate(t);
					this.blinkGraphic.color = col;
				}
				this.transform.position = Vector3.Lerp( this.startPositionHelper.transform.position, this.endPositionHelper.transform.position, t);

				// Clamping makes t exactly 1 once moveTime has passed, which is what lets this
				// equality fire.
				if( t == 1.0f )
				{
					this._stateMachine.StateAccomplished();
				}
			}
			else if( stateDesc.phase == StateMachine.StateMachinePhase.DONE)
			{
				// FINISHED PROGRESS
				if( true == this.repeat )
				{
					this.SetState(MovePattern.BACK_ON_START_AND_WAIT);
				}
				else
				{
					this.OnEndReached(this.gameObject);
					this.SetState( MovePattern.IDLE);
				}
			}
			break;

		case MovePattern.BACK_ON_START_AND_WAIT:
			// Snaps back to the start on entry, waits interwal seconds in the state, then
			// re-enters MOVE for another pass.
			if (stateDesc.phase == StateMachine.StateMachinePhase.ENTER )
			{
				this.transform.position = this.startPositionHelper.transform.position;
			}
			else if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS )
			{
				if( stateDesc.timeInState >= this.interwal)
				{
					// FINISHED STATE!
					this._stateMachine.StateAccomplished();
				}
			}
			else if (stateDesc.phase == StateMachine.StateMachinePhase.DONE)
			{
				this.SetState( MovePattern.MOVE);
			}
			break;
		
		default:
		case MovePattern.IDLE:
			break;
		}
	}


	public void GoOnStartPosition()
	{
		this.transform.position = this.startPositionHelper.transform.position;
	}

	private void SetState( MovePattern newState)
	{
		this._stateMachine.ChangeState( (int)newState, true);
	}
}
