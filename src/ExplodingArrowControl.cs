/*
 * A projectile that explodes on any collision, or once it is explosionDistance from where it
 * started. While flying it turns to face its velocity and keeps a list of colliders currently
 * inside its trigger. Explode spawns the explosion effect, raises a hit event for each listed
 * character and destroys the arrow.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ExplodingArrowControl : BaseProjectileControl
{

    public Transform explosionSource;
    public float explosionDistance = 6f;

    private Vector3 startPosition = Vector3.zero;
    private List<Collider2D> triggerList = new List<Collider2D>();
    private bool exploded = false;

    private void FixedUpdate()
    {

        // Atan2 gives the heading in radians, which is converted to degrees; a velocity of (0, -5)
        // points the arrow at -90.
        float angle = Mathf.Atan2(GetComponent<Rigidbody2D>().velocity.y, GetComponent<Rigidbody2D>().velocity.x) * (180 / Mathf.PI);
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        // This is straight-line distance from the Start position, not path length, so a curved
        // flight explodes when its end point is 6 units away by default.
        if (Vector3.Distance(transform.position, startPosition) >= explosionDistance)
        {
            Explode();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The Contains check keeps each collider in the list only once, so it is reported at most
        // once.
        if (!triggerList.Contains(other))
        {
            triggerList.Add(other);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (triggerList.Contains(other))
        {
            triggerList.Remove(other);
        }
    }

    protected override void Start()
    {
        base.Start();
        startPosition = transform.position;
    }

    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        Explode();
    }

    void Explode()
    {
        // Destroy takes effect at the end of the frame, so a later step or contact explodes nothing.
        if (exploded)
            return;
        exploded = true;
        Singleton.ParticleManager.SpawnParticleControl(ParticleManager.ParticleType.ARROW_EXPLOSION, explosionSource.position, 2f, true);

        foreach (Collider2D ch in triggerList)
        {
            // Entries may have been destroyed while inside the trigger; Unity's null comparison
            // reports those as null.
            if (ch != null && ch.GetComponent<Character>() != null)
            {
                RaisePlayerHitEvent(ch.gameObject);
            }
        }

        Destroy(gameObject);
    }
}
