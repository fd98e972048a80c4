/*
 * Runs a flame weapon as a timed loop: an initial DELAY, then repeated SHOOT and LOAD states
 * driven by a StateMachine updated each frame. SHOOT spawns an attached fire particle and plays
 * its sound. The weapon leaves SHOOT only when that particle reports DESTROY through IgniEnded.
 * LOAD then waits ShootingInterval before the next burn, so one cycle lasts the burn time plus
 * ShootingInterval. ChangeState is ignored once the owner is defeated.
 */
using UnityEngine;

public class IgniSignWeapon : BaseRangedWeapon
{
    #region properties

    private enum IgniShotEnum
    {
        DELAY = 0,
        LOAD = 1,
        SHOOT = 2
    }

    private ParticleControl igniParticle;
    public Animator AnimController;
    public float InitialDelayTime = 3f;
    /// <summary>
    /// Holds the latest flame sound so OnDestroy can stop it.
    /// </summary>
    private AudioSource _audiosource;
    private StateMachine _stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);

    #endregion

    protected override void Start()
    {
        // Equals 60 divided by ShootingInterval; an interval of 2 gives 30.
        AnimController.SetFloat("LoadTime", (1f/ShootingInterval)*60f);
        _stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;

        ChangeState(IgniShotEnum.DELAY);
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
        switch ((IgniShotEnum)statePhaseDesc.state)
        {
            case IgniShotEnum.DELAY:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= InitialDelayTime)
                    {
                        // The first cycle skips LOAD and burns straight after the delay.
                        ChangeState(IgniShotEnum.SHOOT);
                    }
                }
                break;
            case IgniShotEnum.LOAD:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    AnimController.SetTrigger("Load");
                }
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    if (statePhaseDesc.timeInPhase >= ShootingInterval)
                    {
                        ChangeState(IgniShotEnum.SHOOT);
                    }
                }
                break;
            case IgniShotEnum.SHOOT:
                if (statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
                    _audiosource = Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.IGNI, float.MaxValue);
                    igniParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.IGNI_FIRE, gameObject);
                    // The flame takes the weapon's layer and rotation, then is parented to
                    // ParentTransform.
                    igniParticle.gameObject.layer = gameObject.layer;
                    igniParticle.transform.rotation = transform.rotation;
                    igniParticle.transform.parent = ParentTransform;

                    // Mirrors the flame's x scale for a left-facing weapon.
                    if (weaponOrientation == Character.PlayerOrientation.LEFT)
                    {
                        Vector3 newScale = igniParticle.transform.localScale;
                        newScale.x *= -1f;
                        igniParticle.transform.localScale = newScale;


                    }

                    igniParticle.Play(1f, true);
                    // Subscribed after Play; IgniEnded unsubscribes on DESTROY, so each spawned
                    // particle is unhooked once it ends.
                    igniParticle.OnParticleStateChange += IgniEnded;
                }
                break;
        }
    }


    private void IgniEnded(ParticleControl.ParticleStateEnum state)
    {
        if (state == ParticleControl.ParticleStateEnum.DESTROY)
        {
            igniParticle.OnParticleStateChange -= IgniEnded;
            // If the owner is defeated, this change is refused and the weapon stays in SHOOT,
            // whose only work is done in its INIT phase.
            ChangeState(IgniShotEnum.LOAD);
        }
    }

    private void ChangeState(IgniShotEnum newState)
    {
        if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
        {
            return;
        }

        _stateMachine.ChangeState((int)newState, false);
    }
}
