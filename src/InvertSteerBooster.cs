/*
 * Inverts the affected player's steering input while the booster runs and shows a stun particle on
 * the player. Ending the booster restores normal input before the base end event fires.
 */
using UnityEngine;

public class InvertSteerBooster : BaseBoosterEffect
{
    ParticleControl associatedParticle;

    protected override void OnBoosterStart(){
        base.OnBoosterStart();

        _affectedPlayer.GetComponent<CharacterInputControl>().SetInvertInput(true);
        associatedParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.PLAYER_STUN, _affectedPlayer.gameObject);
        // The particle takes the player's rotation only at spawn time and does not follow later
        // turns through this code.
        associatedParticle.transform.rotation = _affectedPlayer.gameObject.transform.rotation;
    }

    protected override void OnBoosterEnd(){
        // With no assigned player the input is never reset and no end event is raised.
        if (_affectedPlayer == null) return;
        associatedParticle.Stop(true);
        _affectedPlayer.GetComponent<CharacterInputControl>().SetInvertInput(false);

        base.OnBoosterEnd();
    }


    protected override void BoosterUpdate(){
        base.BoosterUpdate();
    }

}
