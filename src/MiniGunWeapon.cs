/*
 * Drives a spinning gun that sprays bullets on a repeating cycle of WAIT_TO_LOAD, LOAD, SHOOT and
 * UNLOAD. Update advances a StateMachine whose callback times each state against its duration
 * field. It sets the barrel animator's ROTATION_SPEED to 0 while waiting, to full speed in LOAD
 * and SHOOT, and to half in UNLOAD. During SHOOT, ShootOnce fires a bullet every ShootingInterval
 * with a random angular spread. ChangeState does nothing once the owner is defeated, so the cycle
 * stops where it is.
 */
using UnityEngine;

public class MiniGunWeapon : BaseRangedWeapon
{
    #region properties



    private enum WeaponStateEnum
    {
        WAIT_TO_LOAD = 0,
        LOAD = 1,
        UNLOAD = 2,
        SHOOT = 3
    }


    public GameObject WeaponSprite;
    private Animator _weaponAnimator;

    public float WaitToLoadTime = 1f;
    public float LoadTime = 1f;
    public float ShootTime = 1f;
    public float UnloadTime = 1f;
    public float MinigunRotationSpeed = 1f;

    private StateMachine _stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);
    /// <summary>
    /// Phase time of the last shot in the current SHOOT. It is reset to 0 on entry, so the first
    /// bullet leaves after one ShootingInterval.
    /// </summary>
    private float shootingTimeCounter = 0;

    #endregion

    protected override void Start()
    {
        _weaponAnimator = WeaponSprite.GetComponent<Animator>();
        _stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;

        _weaponAnimator.SetFloat("ROTATION_SPEED", 0f);
        ChangeState(WeaponStateEnum.WAIT_TO_LOAD);
    }


    private void ChangeState(WeaponStateEnum newState)
    {
        if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
        {
            return;
        }

        _stateMachine.ChangeState((int)newState, false);
    }


    protected override void OnDestroy()
    {
        _stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase;
    }

    protected override void Update()
    {
        base.Update();
        _stateMachine.Update();
    }


    private void ShootOnce()
    {
        SpawnMuzzleFlash();
        GameObject projectile = Instantiate(ProjectilePrefab);
        projectile.transform.position = ProjectileSpawnPosition.position;
        // The int overload of Random.Range excludes its maximum, so the spread is a whole number
        // of degrees from -10 to 9.
        float spread = Random.Range(-10, 10);
        projectile.transform.rotation = projectile.transform.rotation * Quaternion.Euler(0, 0, spread);
        projectile.layer = gameObject.layer;

        if (weaponOrientation == Character.PlayerOrientation.LEFT)
        {
            // Sets the sprite scale outright to (-1, 1, 1) rather than flipping its current value.
            projectile.GetComponent<BaseProjectileControl>().ProjectileSprite.transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        Rigidbody2D rgbody = projectile.GetComponent<Rigidbody2D>();

        Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.MINIGUN_SHOOT, float.MaxValue);

        if (rgbody != null)
        {
            // The spread turns both the flight and the bullet, so each bullet flies where it points.
            rgbody.velocity = Quaternion.Euler(0, 0, spread) * GetShootDirection() * ProjectileVelocity;
            rgbody.rotation = transform.rotation.eulerAngles.z + spread;
        }
        else
        {
            DebugUtils.LogError("Projectile: " + ProjectilePrefab.name + " doesn't have a rigidbody component!");
        }

    }


    private void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc)
    {
        switch ((WeaponStateEnum)statePhaseDesc.state)
        {
            case WeaponStateEnum.LOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    _weaponAnimator.SetFloat("ROTATION_SPEED", MinigunRotationSpeed);
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= LoadTime)
                    {
                        ChangeState(WeaponStateEnum.SHOOT);
                    }
                }
                break;
            case WeaponStateEnum.SHOOT:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    _weaponAnimator.SetFloat("ROTATION_SPEED", MinigunRotationSpeed);
                    shootingTimeCounter = 0;
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    // Checked before the firing test, so the frame that reaches ShootTime can
                    // still fire a last bullet.
                    if (statePhaseDesc.timeInPhase >= ShootTime)
                    {
                        ChangeState(WeaponStateEnum.UNLOAD);
                    }

                    // Gaps count from the frame of the previous shot. With ShootTime 1 and
                    // ShootingInterval 0.1, a burst gives about ten bullets, or fewer when frame
                    // timing pushes each shot late.
                    if (statePhaseDesc.timeInPhase - shootingTimeCounter >= ShootingInterval)
                    {
                        ShootOnce();
                        shootingTimeCounter = statePhaseDesc.timeInPhase;
                    }
                }
                break;
            case WeaponStateEnum.UNLOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    // UNLOAD spins the barrel at half the loaded speed.
                    _weaponAnimator.SetFloat("ROTATION_SPEED", MinigunRotationSpeed / 2);
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= UnloadTime)
                    {
                        ChangeState(WeaponStateEnum.WAIT_TO_LOAD);
                    }
                }
                break;
            case WeaponStateEnum.WAIT_TO_LOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    _weaponAnimator.SetFloat("ROTATION_SPEED", 0f);
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= WaitToLoadTime)
                    {
                        ChangeState(WeaponStateEnum.LOAD);
                    }
                }
                break;
        }
    }



}
