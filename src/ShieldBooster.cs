/*
 * Gives the affected player a shield with an attached particle. In normal mode the shield is on
 * for the whole booster lifetime. In mission mode the base class never expires the booster, and
 * BoosterUpdate toggles the shield. It stays on for missionModTimeLength, then off for
 * missionModTimeToTurnOn, and repeats, with the timer reset at each switch.
 */
using UnityEngine;

public class ShieldBooster : BaseBoosterEffect
{
    public float missionModTimeToTurnOn = 3.0f;
    public float missionModTimeLength = 3.0f;

    private bool _isActivated = false;
    public float missionModTimer = 0.0f;
    ParticleControl associatedParticle;


    protected override void OnBoosterStart()
    {
        base.OnBoosterStart();

        // Mission mode also starts with the shield on, so the first interval timed is
        // missionModTimeLength.
        ActivateBooster();
    }

    protected override void OnBoosterEnd()
    {
        DeactivateBooster();

        base.OnBoosterEnd();
    }

    protected override void BoosterUpdate()
    {
        base.BoosterUpdate();

        if (_isMissionModBoost)
        {
            // Uses game delta time, unlike the base expiry, which uses Time.time.
            missionModTimer += Singleton.TimeMachine.deltaTimeGame;

            if (_isActivated && missionModTimer > missionModTimeLength)
            {
                DeactivateBooster();
                missionModTimer = 0;
            }
            else if(!_isActivated && missionModTimer > missionModTimeToTurnOn)
            {
                ActivateBooster();
                missionModTimer = 0;
            }
        }
    }

    private void ActivateBooster()
    {
        _affectedPlayer.shieldEnable = true;
        // A new particle is spawned on every activation. Each one is stopped by the following
        // deactivation.
        associatedParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.SHIELD, _affectedPlayer.gameObject);

        _isActivated = true;
    }

    private void DeactivateBooster()
    {
        if (_affectedPlayer == null)
        {
            return;
        }
        else if(!_isActivated)
        {
            return;
        }

        associatedParticle.Stop(true);
        _affectedPlayer.shieldEnable = false;
        _isActivated = false;
    }

}
