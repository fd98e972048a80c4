/*
 * Runs a repeating flamethrower cycle on a StateMachine that Awake builds and Update ticks every
 * frame. OnProcessStateAndPhase receives each state and phase. It waits a random idle time, then
 * shakes the body with a rattling sound. It then spawns a full flame and flings the lid, or every
 * nearby body, upward. It waits for that flame to report its destruction and returns to waiting.
 * The shakeEnded flag and the bigFire reference carry data between phases of different states, so
 * the states must run in this order.
 */
using UnityEngine;

public class FlameThrower : Obstacle
{
	public float iddleTime = 3.0f;
	public float iddleTimeDelta = 3.0f;
	public float shakeTime = 0.6f;
	public float timeAfterShake = 1.0f;
	public bool affectEnviroment = false;
	public float capPower = 100.0f;
	public float enviroPower = 10.0f;
	public GameObject CapGameObject;
	public Transform ParticleAnchor;

    /// <summary>
    /// Spawned and played once in Start, attached to this object; the cycle never replaces it.
    /// </summary>
    private ParticleControl smallFire;
    /// <summary>
    /// Spawned anew in every shake DONE phase and replayed by the next state's INIT, which relies
    /// on shake having run first.
    /// </summary>
    private ParticleControl bigFire;

	/// <summary>
	/// Set by OnShakeEnd and cleared when the shake state completes, so each cycle waits for its
	/// own shake to finish.
	/// </summary>
	private bool shakeEnded = false;
	/// <summary>
	/// The inspector value of iddleTime, kept because iddleTime itself is overwritten with a random
	/// draw after every wait.
	/// </summary>
	private float iddleTimeBase;
    private
	enum CyclePhase {
		init,
		wait_for_explosion,
		shake,
		flamethrower_MAX,
		small_fire,
		enum_count
	}

	CyclePhase state;

	private float colSizeEndSize;
	private float colSizeStartSize;
	private float colSizeStep;
	private float colSizeTransitionTime;
	private float colSizeDeltaT;

	void Start() {
		// Must be saved before the first wait ends, since the first redraw reads this base.
		iddleTimeBase = iddleTime;
		smallFire = Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.FLAME_THROWER_SMALL,this.gameObject);
        smallFire.transform.localPosition = ParticleAnchor.localPosition;
        smallFire.Play(1.0f);
		// Awake has already created the state machine and entered init, so this moves straight
		// into the first idle wait.
		ChangeState (CyclePhase.wait_for_explosion);
	}

	/// <summary>
	/// Shakes the body for shakeTime and sets the pulse to rise over shakeTime and fall over a
	/// sixth of it, so 0.6 gives 0.6 s and 0.1 s; OnShakeEnd is subscribed so shakeEnded turns true
	/// when the shake ends.
	/// </summary>
	void ExplodeCapOff(){
		GetComponent<ShakeBehaviour>().ShakeOnce (shakeTime);
		gameObject.GetComponent<ShakeBehaviour>().OnShakedOnceComplete += OnShakeEnd;
		GetComponent<PulseBehaviour>().increasingTime = shakeTime;
		GetComponent<PulseBehaviour>().decreasingTime = shakeTime/6;
		GetComponent<PulseBehaviour>().PulseOnce ();
	}

	void HintCapExplosion(){
		// Shakes only the lid object, for a fixed 0.4 s.
		CapGameObject.GetComponent<ShakeBehaviour>().ShakeOnce(0.4f);
	}

	void OnShakeEnd() {
		// The handler removes itself so the subscription made in each shake INIT fires once
		// instead of piling up across cycles.
		gameObject.GetComponent<ShakeBehaviour>().OnShakedOnceComplete -= OnShakeEnd;
		shakeEnded = true;
	}

	/// <summary>
	/// Pushes a body away from explosionPosition along a unit direction and spins it; if the body
	/// is the lid's, it is switched to simulated and the passed force is replaced by capPower.
	/// </summary>
	public void AddExplosionForce(Rigidbody2D rb, float explosionForce, Vector2 explosionPosition,float upwardsModifier = 0.0f,ForceMode2D mode = ForceMode2D.Force)
	{
		if (rb == CapGameObject.GetComponent<Rigidbody2D> ()) {
			rb.simulated = true;
			explosionForce = capPower;
		}
		var explosionDir = rb.position - explosionPosition;
		var explosionDistance = explosionDir.magnitude;

		if (upwardsModifier == 0)
			explosionDir /= explosionDistance;
		else
		{
			// The modifier is added to y before normalising, tilting the push upward; a body 1
			// unit right of the centre with modifier 3 gives (1, 3), normalised to about (0.32,
			// 0.95).
			explosionDir.y += upwardsModifier;
			explosionDir.Normalize();
		}

		rb.AddForce(explosionForce*explosionDir, mode);
		// Integer overload of Random.Range, so the torque is a whole number from 100 to 299.
		rb.AddTorque(UnityEngine.Random.Range(100,300));
	}

    public void Update()
    {
        if (_stateMachine != null)
        {
            _stateMachine.Update();
        }
    }

    StateMachine _stateMachine;
    void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc)
    {
        state = (CyclePhase)statePhaseDesc.state;

        switch (state)
        {
            case CyclePhase.init:
                break;
            case CyclePhase.wait_for_explosion:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    // Completes the wait once the time in this phase passes the current iddleTime,
                    // which starts as the inspector value.
                    if (statePhaseDesc.timeInPhase > iddleTime)
                    {
                        // The next wait is drawn around the configured one, so it stays within
                        // its bounds from cycle to cycle. Example: 3 ± 3 gives 0 to 6.
                        iddleTime = Random.Range(iddleTimeBase - iddleTimeDelta, iddleTimeBase + iddleTimeDelta);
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
                    // Both must hold: the shake has reported its end and timeInPhase exceeds
                    // timeAfterShake; with the defaults 0.6 and 1.0, the time check is normally
                    // the later one.
                    if (shakeEnded && statePhaseDesc.timeInPhase > timeAfterShake)
                    {
                        shakeEnded = false;
                        _stateMachine.StateAccomplished();
                    }
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
                {
                    bigFire = Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.FLAME_THROWER_FULL, this.gameObject);
                    bigFire.transform.localPosition = ParticleAnchor.localPosition;
					// Copies this object's rotation so the flame points the same way as the body.
					bigFire.transform.rotation = transform.rotation;
                    bigFire.Play(1.0f);
                    
                    Vector3 pos = transform.position;
					// Shifts the overlap centre up to 1 unit left or right, so push directions
					// vary from burst to burst.
					pos.x += Random.Range (-1.0f, 1.0f);
                    Collider2D[] cols = Physics2D.OverlapBoxAll(pos, new Vector3(10, 10), 0.0f);

                    // When the flag is true, every body in the 10x10 box is pushed, the lid
                    // included, with capPower. When it is false, only the lid is pushed.
                    if (affectEnviroment)
                    {
                        foreach (Collider2D col in cols)
                        {
                            Rigidbody2D rb = col.GetComponent<Rigidbody2D>();
                            if (rb != null)
                            {

                                // Each body other than the lid gets enviroPower, while
                                // AddExplosionForce swaps in capPower and enables simulation for
                                // the lid; the modifier 3 tilts every push upward.
                                AddExplosionForce(rb, enviroPower, pos,3);
                            }
                        }
                    }
                    else
                    {
                        // Only the lid is pushed, and only when one is assigned.
                        if(CapGameObject != null)
						AddExplosionForce(CapGameObject.GetComponent<Rigidbody2D>(),capPower,pos,3);
                    }
                    
                    ChangeState(CyclePhase.flamethrower_MAX);
                }
				else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT)
				{
					// On leaving shake, the lid is moved under this object's parent so it no
					// longer follows the flamethrower's transform.
					CapGameObject.transform.parent = transform.parent;
                }
                break;
            case CyclePhase.flamethrower_MAX:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.FT_BIG_BURST,float.MaxValue);
                    // The state completes only when this flame reports DESTROY through
                    // BigFireParticleEnded, not on a timer.
                    bigFire.Play(1.0f,true);
                    bigFire.OnParticleStateChange += BigFireParticleEnded;
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
                {
                    ChangeState(CyclePhase.small_fire);
                }
                break;
            case CyclePhase.small_fire:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    // small_fire has no work of its own and passes straight back to the idle wait.
                    ChangeState(CyclePhase.wait_for_explosion);
                }
                break;
        }
    }

    void Awake()
    {
        // Built in Awake so it exists before Start and the first Update; enum_count gives the
        // number of states.
        _stateMachine = new StateMachine((int)CyclePhase.enum_count, StateMachine.StateMachinePhase.PROGRESS);
        _stateMachine.SetTimeMode(TimeMachine.TimeMode.TIME_GAME);
        _stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;
        ChangeState(CyclePhase.init);
    }

    void BigFireParticleEnded(ParticleControl.ParticleStateEnum state)
    {
        if (state == ParticleControl.ParticleStateEnum.DESTROY)
        {
            // Unsubscribes before completing, so each burst completes the state once.
            bigFire.OnParticleStateChange -= BigFireParticleEnded;
            _stateMachine.StateAccomplished();
        }
    }

    void ChangeState(CyclePhase state)
    {
        _stateMachine.ChangeState((int)state,false);
    }
}
