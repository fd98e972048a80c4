/*
 * Drives an automatic ranged weapon through a repeating cycle of wait, load, shoot and unload. A
 * StateMachine, updated every frame, reports each state's phase and time in phase to
 * OnProcessStateAndPhase. That callback sets the animator's ShootingState and switches state once
 * that state's time is reached. While shooting, it spawns spread projectiles every
 * ShootingInterval. Start must run first to set the animator speeds and subscribe the callback.
 */
using UnityEngine;

public class UziWeapon : BaseRangedWeapon
{
    public GameObject WeaponSprite;
    public Animator AnimController;
    public float WaitToLoadTime = 1;
    public float LoadTime = 1;
    public float ShootTime = 1;
    public float UnloadTime = 1;
    public float MinigunRotationSpeed = 1f;

    private float shootingTimeCounter;
    private Animator _weaponAnimator;
    private enum WeaponStateEnum
    {
        WAIT_TO_LOAD,
        LOAD,
        UNLOAD,
        SHOOT
    }

    private StateMachine _stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);

    protected override void Start()
    {
        AnimController.SetFloat("ShootingState", 1.0f);
        // Each animator speed is 60 divided by a duration; e.g. a ShootingInterval of 0.1 gives
        // 600, and a LoadTime of 1 with that interval gives 60 / 1.1, about 54.5.
        AnimController.SetFloat("ShootingSpeed", 60f/ ShootingInterval);
        AnimController.SetFloat("LoadTime", 60f / (LoadTime + ShootingInterval));
        AnimController.SetFloat("UnloadTime", 60f / UnloadTime);

        _weaponAnimator = WeaponSprite.GetComponent<Animator>();

        _stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;
        ChangeState(WeaponStateEnum.WAIT_TO_LOAD);
    }

    private void ChangeState(WeaponStateEnum newState)
    {
        // Once the owning character is defeated, every transition is refused, so the machine stays
        // in whatever state it was in.
        if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
        {
            return;
        }
        _stateMachine.ChangeState((int)newState);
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
        AnimController.SetTrigger("Shoot");

        GameObject projectile = GameObject.Instantiate(ProjectilePrefab);
        projectile.transform.position = ProjectileSpawnPosition.position;
        // The int overload of Random.Range gives a whole number of degrees from -10 to 9. The same
        // angle tilts the projectile, its velocity and its body rotation.
        float spread = Random.Range(-10, 10);
        projectile.transform.rotation *= Quaternion.Euler(0,0,spread);
                projectile.layer = gameObject.layer;
        // Facing left mirrors only the projectile's sprite; the flight direction still comes from
        // GetShootDirection.
        if (weaponOrientation == Character.PlayerOrientation.LEFT)
        {
            projectile.GetComponent<BaseProjectileControl>().ProjectileSprite.transform.localScale = new Vector3(-1f,1f,1f);
        }
        Rigidbody2D projRb = projectile.GetComponent<Rigidbody2D>();

        Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.UZI_SHOOT, float.MaxValue);

        if (projRb != null)
        {
            projRb.velocity = Quaternion.Euler(0,0,spread) * GetShootDirection() * ProjectileVelocity;
            projRb.rotation = this.transform.rotation.eulerAngles.z + spread;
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
                AnimController.SetFloat("ShootingState", 1.0f);
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.ENTER)
                {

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
                // ShootingState is set on every callback, not only on entry: 0 for wait, 1 for
                // load, 2 for shoot, 3 for unload.
                AnimController.SetFloat("ShootingState", 2.0f);
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.ENTER)
                {
                    shootingTimeCounter = 0;
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    // The switch to UNLOAD is requested before the firing check, so the frame that
                    // ends the shoot time can still fire one shot.
                    if (statePhaseDesc.timeInPhase >= ShootTime)
                    {
                        ChangeState(WeaponStateEnum.UNLOAD);
                    }

                    // A shot fires once at least ShootingInterval has passed since the last one,
                    // and the counter starts at 0 on entry, so the first shot waits one interval.
                    // E.g. ShootTime 1 with an interval of 0.25 fires near 0.25, 0.5, 0.75 and
                    // 1.0. Because the counter snaps to the frame's time, late frames push the
                    // later shots back.
                    if ((statePhaseDesc.timeInPhase - shootingTimeCounter) >= ShootingInterval)
                    {
                        ShootOnce();

                        shootingTimeCounter = statePhaseDesc.timeInPhase;
                    }
                }
                break;
            case WeaponStateEnum.UNLOAD:
                AnimController.SetFloat("ShootingState", 3.0f);
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.ENTER)
                {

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
                AnimController.SetFloat("ShootingState", 0.0f);
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.ENTER)
                {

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
