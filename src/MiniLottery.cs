/*
 * A small looping carousel. Spin is called after 1 second and then every 5 seconds. It puts the
 * state machine into impet, whose PROGRESS phase slides every item rightward for spinTime seconds
 * at a speed read from speedCurve. Items that pass x = 110 wrap to the left side. When the time is
 * up, StateAccomplished leads to the DONE phase, which returns the machine to init.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniLottery : MonoBehaviour
{
	#region SPIN FUNCTIONS

	private StateMachine _stateMachine;

	public List<GameObject> Items = new List<GameObject>();
	/// <summary>
	/// Width of the band that items loop within, centred on zero.
	/// </summary>
	private float MIN_MAX_DELTA = 220f;
 
	private enum SpinState
	{
		init,
		impet,
		spinAccelerate,
		spinConst,
		spinDecrease,
		end
	}

	private SpinState currentState;
	private List<Vector2> StartPoints;
	public AnimationCurve speedCurve = new AnimationCurve() ;
	public float spinTime = 5f;

	void Start()
	{
		StartPoints = new List<Vector2>();
		for (int i =0; i<Items.Count; i++)
		{
			StartPoints.Add(Items[i].transform.localPosition);
		}

		_stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);
		_stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;

		InvokeRepeating("Spin", 1, 5);
	}
	
	void OnDestroy()
	{
		if (_stateMachine != null)
		{
			_stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase;
		}
		_stateMachine = null;
	}

	public void Spin()
	{
		ChangeState(SpinState.impet);
	}

	public void Update()
	{
		if (_stateMachine != null)
			_stateMachine.Update();
	}

	private void Move(float value)
	{
		for (int i = 0; i < Items.Count; i++)
		{
			var targetPosition = value % MIN_MAX_DELTA - MIN_MAX_DELTA/2f;

			Items[i].transform.localPosition = Vector2.MoveTowards(Items[i].transform.localPosition, new Vector2(targetPosition, Items[i].transform.localPosition.y), MIN_MAX_DELTA);
		}
	}

	void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc)
	{
        currentState = (SpinState)statePhaseDesc.state;

		
		switch (currentState)
		{
			case SpinState.impet:
				switch(statePhaseDesc.phase)
				{
                   case StateMachine.StateMachinePhase.INIT:

                       

                        break;

				   case StateMachine.StateMachinePhase.PROGRESS:

                        if (statePhaseDesc.timeInPhase < spinTime)
						{

							float time01 = statePhaseDesc.timeInPhase / spinTime;

							// The curve value times 400 gives units per second. Example: 0.5 gives
							// 200, which is then scaled by frame time.
							var delta = speedCurve.Evaluate(time01) * 400f;

							var value = delta * Time.deltaTime;

							for (int i = 0; i < Items.Count; i++)
							{
								// Moving toward x = int.MaxValue just shifts the item right by
								// value and leaves its y unchanged.
								var targetPosition = Vector2.MoveTowards(Items[i].transform.localPosition, new Vector2(int.MaxValue, Items[i].transform.localPosition.y), value);

								if (targetPosition.x > 110 )
								{
									// The overshoot carries over to the other side. Example: 115
									// becomes -105, and -112 becomes 108.
									targetPosition.x = - 110 + (targetPosition.x - 110);
								}
								else if(targetPosition.x < -110)
								{
									targetPosition.x = 110 - (-110 - targetPosition.x);
								}

								Items[i].transform.localPosition = targetPosition;
							}
						}
						else
						{
							_stateMachine.StateAccomplished();
						}
						break;

					case StateMachine.StateMachinePhase.DONE:

					 ChangeState(SpinState.init);

					 break;
				}
			break;
		}
	}

	private void ChangeState(SpinState state)
	{
		_stateMachine.ChangeState((int)state, false);
	}
	#endregion
}
