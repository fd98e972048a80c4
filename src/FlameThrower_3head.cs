/*
 * Runs a repeating three-burst flamethrower on a StateMachine that Awake builds and Update ticks
 * every frame. After a random idle wait and a rattling shake, OnProcessStateAndPhase plays head1,
 * head2 and head3 one after another, each followed by a timeBeetwenBursts wait. It then returns to
 * waiting. The shakeEnded flag, set by OnShakeEnd, links the shake's callback to the state
 * machine's progress checks.
 */
using UnityEngine;

public class FlameThrower_3head : Obstacle {
	public float iddleTime = 4.0f;
	public float iddleTimeDelta = 3.0f;
	public float shakeTime = 0.6f;
	public float timeAfterShake = 1.0f;
	public float timeBeetwenBursts = 1.0f;
	/// <summary>
	/// Assigned in the inspector rather than spawned; each is played once per cycle in its own
	/// burst state.
	/// </summary>
	public ParticleControl head1, head2, head3;

	private bool shakeEnded = false;
	/// <summary>
	/// Inspector value of iddleTime, saved in Start because iddleTime is replaced by a random draw
	/// after each wait.
	/// </summary>
	private float iddleTimeBase;
	private
	enum CyclePhase {
		init,
		wait_for_explosion,
		shake,
		flamethrower_1,
		flamethrower_2,
		flamethrower_3,
		/// <summary>
		/// Passed to the StateMachine in Awake as the number of states, not used as a phase.
		/// </summary>
		enum_count
	}

	CyclePhase state;

	void Start() {
		iddleTimeBase = iddleTime;
		ChangeState (CyclePhase.wait_for_explosion);
	}

	/// <summary>
	/// Shakes for shakeTime and sets the pulse to rise over shakeTime and fall over a sixth of it,
	/// for example 0.6 s and 0.1 s.
	/// </summary>
	void ExplodeCapOff(){
		GetComponent<ShakeBehaviour>().ShakeOnce (shakeTime);
		gameObject.GetComponent<ShakeBehaviour>().OnShakedOnceComplete += OnShakeEnd;
		GetComponent<PulseBehaviour>().increasingTime = shakeTime;
		GetComponent<PulseBehaviour>().decreasingTime = shakeTime/6;
		GetComponent<PulseBehaviour>().PulseOnce ();
	}

	void OnShakeEnd() {
		// Removing itself keeps the subscription made in each shake INIT from piling up over
		// cycles.
		gameObject.GetComponent<ShakeBehaviour>().OnShakedOnceComplete -= OnShakeEnd;
		shakeEnded = true;
	}

	public void Update()
	{
		if (_stateMachine != null) {
			_stateMachine.Update ();
		}
	}

	StateMachine _stateMachine;
	void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc)
	{
		state = (CyclePhase)statePhaseDesc.state;

		switch (state){
		case CyclePhase.init:
			break;
		case CyclePhase.wait_for_explosion:
			if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
			{
				if (statePhaseDesc.timeInPhase > iddleTime)
				{
					// Each draw is centred on the configured wait, so it does not drift. Example:
					// 4 ± 3 gives 1 to 7.
					iddleTime = Random.Range(iddleTimeBase - iddleTimeDelta, iddleTimeBase+ iddleTimeDelta);
					_stateMachine.StateAccomplished();
				}
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
			{
				ChangeState(CyclePhase.shake);
			}
			break;
		case CyclePhase.shake:
			if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
			{
				Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.FT_METAL_RATLING,float.MaxValue);
				GetComponent<ShakeBehaviour>().ShakeOnce(shakeTime);
				gameObject.GetComponent<ShakeBehaviour>().OnShakedOnceComplete += OnShakeEnd;
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
			{
				// Needs both the shake's end and more than timeAfterShake in the phase; shakeEnded
				// is then cleared for the next cycle.
				if (shakeEnded && statePhaseDesc.timeInPhase > timeAfterShake)
				{
					shakeEnded = false;
					_stateMachine.StateAccomplished();
				}
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
			{
				ChangeState(CyclePhase.flamethrower_1);
			}
			break;
		case CyclePhase.flamethrower_1:
			if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
			{
				head1.Play(1.0f);
				Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.FT_SMALL_BURST,float.MaxValue);
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
			{
				// Each burst state lasts just over timeBeetwenBursts, so with the default 1.0 the
				// heads fire about one second apart and the wait resumes about 3 s after the
				// first.
				if (statePhaseDesc.timeInPhase > timeBeetwenBursts)
				{
					_stateMachine.StateAccomplished();
				}
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
			{
				ChangeState(CyclePhase.flamethrower_2);
			}
			break;
		case CyclePhase.flamethrower_2:
			if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
			{
				Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.FT_SMALL_BURST,float.MaxValue);
				head2.Play(1.0f);
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
			{
				if (statePhaseDesc.timeInPhase > timeBeetwenBursts)
				{
					_stateMachine.StateAccomplished();
				}
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
			{
				ChangeState(CyclePhase.flamethrower_3);
			}
			break;
		case CyclePhase.flamethrower_3:
			if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
			{
				Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.FT_SMALL_BURST,float.MaxValue);
				head3.Play(1.0f);
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
			{
				if (statePhaseDesc.timeInPhase > timeBeetwenBursts)
				{
					_stateMachine.StateAccomplished();
				}
			}
			else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
			{
				// After the third head the loop goes back to a fresh random wait.
				ChangeState(CyclePhase.wait_for_explosion);
			}
		break;
		}
	}

	void Awake()
	{
		// Created in Awake so Start's ChangeState and the first Update find it in place.
		_stateMachine = new StateMachine ((int)CyclePhase.enum_count,StateMachine.StateMachinePhase.PROGRESS);
		_stateMachine.SetTimeMode(TimeMachine.TimeMode.TIME_GAME);
		_stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;
		ChangeState (CyclePhase.init);
	}

	void ChangeState(CyclePhase state)
	{
		_stateMachine.ChangeState ((int)state,false);
	}
}
