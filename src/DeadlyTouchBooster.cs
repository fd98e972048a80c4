/*
 * Marks the affected player with an attached deadly-touch particle for as long as the base booster
 * runs. The particle is stopped before the base end event is raised.
 */
using UnityEngine;

public class DeadlyTouchBooster : BaseBoosterEffect
{
    ParticleControl associatedParticle;

    protected override void OnBoosterStart()
    {
        base.OnBoosterStart();
        
        associatedParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.DEADLYTOUCH, _affectedPlayer.gameObject);
    }


    protected override void OnBoosterEnd(){
        // If no player was ever assigned, ending does nothing at all, not even raising the end
        // event.
        if (_affectedPlayer == null) return;
        associatedParticle.Stop(true);
        base.OnBoosterEnd();
    }


    protected override void BoosterUpdate(){
        base.BoosterUpdate();
    }

}
