/*
 * Fires one arrow each time the base shooting timer elapses, then restarts that timer for
 * ShootingInterval. The shoot animation's speed is set once from the interval.
 */
using UnityEngine;

public class BowWeapon : BaseRangedWeapon
{
    public Animator AnimController;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // An interval of 0.5 gives a ShootingSpeed of 120.
        AnimController.SetFloat("ShootingSpeed", 60f / ShootingInterval);
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    protected override void OnShootTimeElapsed()
    {
        // The trigger fires before the defeat check, so a defeated owner still animates once.
        // Returning early also skips the _shootTimer restart at the end.
        AnimController.SetTrigger("Shoot");

        if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
        {
            return;
        }

        GameObject projectile = Instantiate(ProjectilePrefab);
        projectile.transform.position = ProjectileSpawnPosition.position;
        projectile.GetComponent<BaseProjectileControl>().Shooter = GetPlayer();
        projectile.layer = gameObject.layer;

        Rigidbody2D rgbody = projectile.GetComponent<Rigidbody2D>();
        if (rgbody != null)
        {
            // The sound plays only when the projectile has a rigidbody.
            Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.BASIC_SHOOT, float.MaxValue);
            rgbody.velocity = GetShootDirection() * ProjectileVelocity;
            rgbody.rotation = transform.rotation.eulerAngles.z;
        }
        else
        {
            DebugUtils.LogError("Projectile: " + ProjectilePrefab.name + " doesn't have a rigidbody component!");
        }

        _shootTimer.Start(ShootingInterval);
    }
}
