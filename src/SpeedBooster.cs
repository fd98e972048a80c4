/*
 * Changes the affected player's speed by dividing its Rigidbody2D drag by speedFactor. It swaps
 * the player's normal trail for a speed-specific trail and a speed-up or slow-down particle.
 * Ending restores the saved drag, raises the end event, stops both particles and restarts the
 * normal trail.
 */
using UnityEngine;

public class SpeedBooster : BaseBoosterEffect
{
    ParticleControl associatedParticle;
    ParticleControl speedParticle;

    public float speedFactor;
    private float _defaultDrag = 0.0f;

    protected override void OnBoosterStart(){
        base.OnBoosterStart();

        _defaultDrag = _affectedPlayer.GetComponent<Rigidbody2D>().drag;
        // Example: drag 4 with speedFactor 2 becomes 2, which is faster. With speedFactor 0.5 it
        // becomes 8, which is slower.
        float newDrag = _defaultDrag / speedFactor;
        _affectedPlayer.GetComponent<Rigidbody2D>().drag = newDrag;
        _affectedPlayer.GetComponent<Character>().trailParticle.Stop(false);

        ParticleManager.ParticleType newType = ParticleManager.ParticleType.UNDEFINED;

        // Only player ids 1 and 2 get a coloured trail. Any other id spawns the UNDEFINED particle
        // type.
        switch (_affectedPlayer.GetComponent<Character>().PlayerId)
        {
            case 1:
                newType = (speedFactor < 1.0f) ? ParticleManager.ParticleType.TRAIL_BLUE_SLOW : ParticleManager.ParticleType.TRAIL_BLUE_FAST;
                break;
            case 2:
                newType = (speedFactor < 1.0f) ? ParticleManager.ParticleType.TRAIL_RED_SLOW : ParticleManager.ParticleType.TRAIL_RED_FAST;
                break;
            default:
                break;
        }

        speedParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl((speedFactor < 1.0f) ? ParticleManager.ParticleType.PLAYERSLOWDOWN : ParticleManager.ParticleType.PLAYERSPEEDUP, _affectedPlayer.gameObject);
        associatedParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl(newType, _affectedPlayer.gameObject);
    }

    protected override void OnBoosterEnd(){
        // If no player was assigned, drag, particles and trail are left untouched and no end event
        // is raised.
        if (_affectedPlayer == null) return;
		_affectedPlayer.GetComponent<Rigidbody2D>().drag = _defaultDrag;
        base.OnBoosterEnd();
        associatedParticle.Stop(true);
        speedParticle.Stop(true);
        _affectedPlayer.GetComponent<Character>().trailParticle.Play(1.0f, false);
    }


    protected override void BoosterUpdate(){
        base.BoosterUpdate();
    }

}
