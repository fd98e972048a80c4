/*
 * Moves a cloud sprite toward a target at a fixed speed and, on arrival, hands it to the
 * CloudManager on its parent. Init must be called first, since it creates the StateMachine. ReInit
 * reuses that machine and restarts MOVE with a new sprite, colour, position and target.
 */
using UnityEngine;

public class MoveingCloud : MonoBehaviour {

	public enum MovePattern{
		IDLE,
		MOVE,
		BACK_ON_START_AND_WAIT
	}

	StateMachine _stateMachine;
	float currentTime;
	Vector3 _target = Vector3.zero;
	float _speed, _waitTime;

	public void Init(Sprite sprite, Color col, float x, float y, float waitTime, float speed, Vector3 target){
		GetComponent<SpriteRenderer> ().sprite = sprite;
		GetComponent<SpriteRenderer> ().color = col;
		this.transform.position = new Vector3 (x, y);

		_waitTime = waitTime;
		_speed = speed;
		_target = target;

		StartMove ();
	}

	public void ReInit(Sprite sprite, Color col, float x, float y, float waitTime, float speed, Vector3 target){
		GetComponent<SpriteRenderer> ().sprite = sprite;
		GetComponent<SpriteRenderer> ().color = col;
		this.transform.position = new Vector3 (x, y);

		_waitTime = waitTime;
		_speed = speed;
		_target = target;
		SetState (MovePattern.MOVE);
	}

	private void StartMove(){
		_stateMachine = new StateMachine ((int)MovePattern.IDLE, StateMachine.StateMachinePhase.PROGRESS);
		_stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;
		SetState (MovePattern.MOVE);
	}

	/// <summary>
	/// Unsubscribes so the machine stops calling into a destroyed component; the machine is null if
	/// Init never ran.
	/// </summary>
	void OnDestroy(){
		if (_stateMachine != null) {
			_stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase;
		}
		_stateMachine = null;
	}

	void Update () {
		if (_stateMachine != null) {
			_stateMachine.Update ();
		}
	}

	void OnProcessStateAndPhase(StateMachine.StatePhaseDesc stateDesc)
	{
	
		switch ((MovePattern)stateDesc.state) {
		case MovePattern.MOVE:
			if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS) {
				// Example: speed 2 at 0.02 s per frame moves 0.04 units per frame; MoveTowards
				// never overshoots, so the position ends up equal to _target.
				float step = _speed * Time.deltaTime; // calculate distance to move
				transform.position = Vector3.MoveTowards (transform.position, _target, step);
				if (transform.position == _target) {
					_stateMachine.StateAccomplished ();
				}
			} else if (stateDesc.phase == StateMachine.StateMachinePhase.DONE) {
				SetState (MovePattern.BACK_ON_START_AND_WAIT);
			}
			break;
		case MovePattern.BACK_ON_START_AND_WAIT:
			// This state completes as soon as it starts.
			if (stateDesc.phase == StateMachine.StateMachinePhase.INIT) {
				_stateMachine.StateAccomplished ();
			} else if (stateDesc.phase == StateMachine.StateMachinePhase.DONE) {
				SetState (MovePattern.IDLE);
				// The cloud is set IDLE, which does nothing per frame, before the CloudManager on
				// its parent is asked to restart it.
				transform.parent.GetComponent<CloudManager> ().RestartCloud (this.gameObject);
			}
			break;
		case MovePattern.IDLE:
				
			break;
		}
			
	}

	void SetState(MovePattern newState)
	{
		_stateMachine.ChangeState ((int)newState, true);
	}
}
