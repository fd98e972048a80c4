/*
 * Fires bursts of bouncing projectiles on a repeating timed cycle of WAIT_TO_LOAD, LOAD, SHOOT and
 * UNLOAD. Update advances a StateMachine whose callback checks each state's elapsed time against
 * its duration field, then moves on through ChangeState. During SHOOT the shots are spaced
 * ShootTime divided by batarangNumber apart, and ShootOnce spawns each projectile. ChangeState
 * does nothing once the owning character is defeated, so the cycle stays in its current state.
 */
using UnityEngine;

public class BatarangWeapon : BaseRangedWeapon
{
    #region properties

    [HideInInspector]
    private float shootTimePerProjectile;

    public Animator AnimController;


    public float WaitToLoadTime = 1f;
    public float LoadTime = 1f;
    public float ShootTime = 1f;
    public float UnloadTime = 1f;

    public int batarangNumber = 3;

    /// <summary>
    /// Built at state 0 in the PROGRESS phase; 0 is WAIT_TO_LOAD's value.
    /// </summary>
    private StateMachine _stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);

    private enum WeaponStateEnum
    {
        WAIT_TO_LOAD = 0,
        LOAD = 1,
        UNLOAD = 2,
        SHOOT = 3
    }

    #endregion

    protected override void Start()
    {
        // Sets the animation speed from the interval; a ShootingInterval of 0.5 gives a
        // ShootingSpeed of 120.
        AnimController.SetFloat("ShootingSpeed", 60f / ShootingInterval);
        _stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;

        // Computed only here, so later edits to ShootTime or batarangNumber have no effect. With
        // ShootTime 1 and 3 batarangs the gap is about 0.333 s. A batarangNumber of 0 makes it
        // infinity, so no shot fires and SHOOT never completes.
        shootTimePerProjectile = ShootTime/batarangNumber;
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
		AnimController.SetTrigger("Shoot");

		GameObject projectile = Instantiate(ProjectilePrefab);
		projectile.transform.position = ProjectileSpawnPosition.position;
		// Passes the owner's PlayerId so the projectile picks its glow and trail colour.
		projectile.GetComponent<BatarangControl>().SetColor( GetPlayer().GetComponent<Character>().PlayerId );
		projectile.layer = gameObject.layer;
		// Mirrors only the sprite's x scale for a left-facing weapon; the flight direction comes
		// from GetShootDirection.
		if (weaponOrientation == Character.PlayerOrientation.LEFT)
		{
			Vector3 newScale = projectile.GetComponent<BaseProjectileControl>().ProjectileSprite.transform.localScale;
			newScale.x *= -1f;
			projectile.GetComponent<BaseProjectileControl>().ProjectileSprite.transform.localScale = newScale;


		}
		

		Rigidbody2D rgbody = projectile.GetComponent<Rigidbody2D>();
		
        Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.BATARANG_SHOOT, float.MaxValue);

        if (rgbody != null)
		{
			rgbody.velocity = GetShootDirection() * ProjectileVelocity;
			rgbody.rotation = transform.rotation.eulerAngles.z;
		} else
		{
			DebugUtils.LogError("Projectile: " + ProjectilePrefab.name + " doesn't have a rigidbody component!");
		}

    }

    private float lastShoot = 0f;

    private void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc)
    {
        switch ((WeaponStateEnum)statePhaseDesc.state)
        {
            case WeaponStateEnum.LOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                 
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= LoadTime)
                    {
                        // Clears the time of the previous burst's last shot. If it stayed near 1.0
                        // from the last cycle, the SHOOT stop test would pass on its first frame
                        // and the gap test would hold off the first shot.
                        lastShoot = 0f;
                        _stateMachine.StateAccomplished();
                    }
                } else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
                {
                    ChangeState(WeaponStateEnum.SHOOT);
                }
                break;
            case WeaponStateEnum.SHOOT:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    // Gaps are measured from the frame of the previous shot. With a 0.333 s gap at
                    // 60 fps, shots land near 0.33, 0.67 and 1.0 s.
                    if ((statePhaseDesc.timeInPhase - lastShoot) >= shootTimePerProjectile)
                    {
                        lastShoot = statePhaseDesc.timeInPhase;
                        ShootOnce();
                    }
                    // The burst ends on the first shot at or after ShootTime, giving about
                    // batarangNumber shots; the DONE branch then moves to UNLOAD.
                    if (lastShoot >= ShootTime)
                    {
                        _stateMachine.StateAccomplished();
                    }
                } else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
                {
                    ChangeState(WeaponStateEnum.UNLOAD);
                }
                    break;
            case WeaponStateEnum.UNLOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= UnloadTime)
                    {
                        _stateMachine.StateAccomplished();
                    }
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
                {
                    ChangeState(WeaponStateEnum.WAIT_TO_LOAD);
                }                 
                break;
            case WeaponStateEnum.WAIT_TO_LOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                   
                }
                else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= WaitToLoadTime)
                    {
                        _stateMachine.StateAccomplished();
                    }
                } else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE)
                {
                    ChangeState(WeaponStateEnum.LOAD);
                }                
                break;
        }

    }
}
