/*
 * Drives a bouncing, spinning projectile that reflects off surfaces and is destroyed on its last
 * allowed contact. FixedUpdate records the velocity each physics step so that OnCollisionEnter2D
 * can mirror the motion from before the impact. SetColor tints the glow and attaches a trail by
 * player id.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class BatarangControl : BaseProjectileControl
{

    public SpriteRenderer glowSprite;
    private Rigidbody2D rb2d;
    public int numberOfBounces = 3;
    /// <summary>
    /// Velocity from the last physics step. The reflection uses it because, by the time the
    /// collision callback runs, the rigidbody already holds the velocity after the impact.
    /// </summary>
    private Vector2 oldVelocity = Vector2.zero;

    protected override void Start()
    {
        base.Start();
        gameObject.GetComponent<Rigidbody2D>().freezeRotation = true;

        rb2d = gameObject.GetComponent<Rigidbody2D>();
        gameObject.GetComponentInChildren<RotateBehaviour>().Rotate(true);
    }

    protected void FixedUpdate()
    {

        oldVelocity = rb2d.velocity;
    }
	
    public void SetColor(int playerId)
    {
        // Player 1 gets blue and every other id gets red, but a trail is attached only for ids 1
        // and 2.
        glowSprite.color = playerId == 1 ? Color.blue : Color.red;
		
        if (playerId == 1) 
        {
			Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.TRAIL_BATARANG_BLUE, gameObject);
		} else if(playerId == 2)
        {
			Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.TRAIL_BATARANG_RED, gameObject);
		}
    }

    protected override void OnCollisionEnter2D(Collision2D collision)
    {

        if (collision.gameObject.GetComponent<Character>() != null)
        {
            RaisePlayerHitEvent(collision.gameObject);
        }

        // A hit on a character still uses up a bounce. With the default of 3, the first two
        // contacts bounce and the third destroys.
        numberOfBounces--;

        // Only exactly zero destroys; a starting value of 0 or less would count down past zero and
        // leave only the 5-second lifetime to end it.
        if (numberOfBounces == 0)
        {

            SpawnParticleOnCollision();
            Destroy(gameObject);
        }
        else
        {

            Singleton.ParticleManager.SpawnParticleControl(ParticleManager.ParticleType.GUN_SHOT, transform.position, 1f, true);


            if (collision.contacts.Length > 0)
            {
                // Reflects the stored direction about the contact normal and keeps the old speed.
                // For example, (3, -4) hitting a floor with normal (0, 1) leaves as (3, 4), still
                // at speed 5.
                Vector2 dir = Vector2.Reflect(oldVelocity.normalized, collision.contacts[0].normal);
                rb2d.velocity = dir.normalized * oldVelocity.magnitude;

                // The child spin is reversed on each bounce.
                gameObject.GetComponentInChildren<RotateBehaviour>().InverseRotation();
            }
        }
    }
}
