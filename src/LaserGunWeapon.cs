/*
 * Fires a continuous laser ray on a repeating cycle of WAIT_TO_LOAD, LOAD, SHOOT and UNLOAD,
 * driven by a StateMachine that Update advances every frame. Each state's INIT sets the animator's
 * State integer and an AnimationSpeed of one over that state's duration. Each PROGRESS compares
 * the elapsed time with that duration before moving on. SHOOT instantiates the ray as a child of
 * the weapon and destroys it after ShootTime. ChangeState refuses every change once the owner is
 * defeated, which freezes the cycle.
 */
using UnityEngine;

public class LaserGunWeapon : BaseRangedWeapon
{
    #region properties

    private enum LaserShotEnum
    {
        WAIT_TO_LOAD = 0,
        LOAD = 1,
        SHOOT = 2,
        UNLOAD = 3
    }

    public Animator AnimController;

    public float WaitToLoadTime = 1f;
    public float LoadTime = 2f;
    public float ShootTime = 0.5f;
    public float UnloadTime = 1f;
    private LaserRayControl _ray;
    /// <summary>
    /// Each PlaySFX call overwrites this, so OnDestroy stops only the most recent sound.
    /// </summary>
    private AudioSource _audiosource;
    private StateMachine _stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);

    #endregion

    protected override void Start()
    {
        _stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;
        ChangeState(LaserShotEnum.WAIT_TO_LOAD);
    }

    protected override void OnDestroy()
    {
        if (_audiosource != null)
        {
            _audiosource.Stop();
        }

        _stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase;
    }


    protected override void Update()
    {
        base.Update();
        _stateMachine.Update();
    }

    private void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc)
    {
        switch ((LaserShotEnum)statePhaseDesc.state)
        {
            case LaserShotEnum.LOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    _audiosource = Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.LASER_CHARGE_UP, float.MaxValue);
                    AnimController.SetInteger("State", 0);
                    // The speed is the inverse of the duration; a LoadTime of 2 sets 0.5.
                    AnimController.SetFloat("AnimationSpeed", 1 / LoadTime);
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= LoadTime)
                    {
                        // Only LOAD completes through StateAccomplished and its DONE branch; the
                        // other states call ChangeState directly.
                        _stateMachine.StateAccomplished();
                    }
                } else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
                {
                    ChangeState(LaserShotEnum.SHOOT);
                } else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT) {
                    // The shoot sound starts as LOAD is left, replacing the charge-up reference.
                    _audiosource = Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.LASER_SHOOT, float.MaxValue);
                }
                break;
            case LaserShotEnum.SHOOT:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    AnimController.SetInteger("State", 1);
                    AnimController.SetFloat("AnimationSpeed", 1 / ShootTime);
                    _ray = Instantiate(ProjectilePrefab).GetComponent<LaserRayControl>();
                    // Parented to the weapon at the local spawn offset, so the ray moves and turns
                    // with the gun while it lasts.
                    _ray.transform.parent = transform;
                    _ray.transform.localPosition = ProjectileSpawnPosition.localPosition;
                    _ray.transform.rotation = transform.rotation;
                    _ray.gameObject.layer = gameObject.layer;
                    _ray.GetComponent<BaseProjectileControl>().Shooter = GetPlayer();

                    if (weaponOrientation == Character.PlayerOrientation.LEFT)
                    {
                        // Flips the ray's x scale for a left-facing weapon.
                        _ray.transform.localScale = new Vector3(-_ray.transform.localScale.x, _ray.transform.localScale.y, _ray.transform.localScale.z);
                    }
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= ShootTime)
                    {
                        ChangeState(LaserShotEnum.UNLOAD);
                        // The ray is removed even if ChangeState is refused. Nulling it stops
                        // later frames, which still pass the time test, from destroying it again.
                        if (_ray != null)
                        {
                            DestroyObject(_ray.gameObject);
                            _ray = null;
                        }
                    }
                }
                break;
            case LaserShotEnum.UNLOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    AnimController.SetInteger("State", 2);
                    AnimController.SetFloat("AnimationSpeed", 1 / UnloadTime);
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= UnloadTime)
                    {
                        ChangeState(LaserShotEnum.WAIT_TO_LOAD);
                    }
                }
                break;
            case LaserShotEnum.WAIT_TO_LOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    // The animator's State numbers do not follow the enum: WAIT_TO_LOAD is 3 here,
                    // though its enum value is 0.
                    AnimController.SetInteger("State", 3);
                    AnimController.SetFloat("AnimationSpeed", 1 / WaitToLoadTime);
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= WaitToLoadTime)
                    {
                        ChangeState(LaserShotEnum.LOAD);
                    }
                }
                break;
        }
    }


    private void ChangeState(LaserShotEnum newState)
    {
        if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
        {
            return;
        }

        _stateMachine.ChangeState((int)newState, false);
    }
}
