/*
 * Fires one bullet each time the base shooting timer elapses, then restarts the timer. Each shot
 * adds a muzzle flash, a shoot animation whose speed follows ShootingInterval, and a mirrored
 * sprite when facing left.
 */
using UnityEngine;

public class PistolWeapon : BaseRangedWeapon
{
    public Animator AnimController;


    protected override void OnShootTimeElapsed()
    {
        // Set on every shot, so a changed ShootingInterval takes effect on the next one; 0.25
        // gives 240.
        AnimController.SetFloat("ShootingSpeed", 60f / ShootingInterval);
        AnimController.SetTrigger("Shoot");


        // Checked after the animation trigger, so a defeated owner still animates once; the early
        // return also skips the _shootTimer restart at the end.
        if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
        {
            return;
        }

        GameObject projectile = Instantiate(ProjectilePrefab);
        projectile.transform.position = ProjectileSpawnPosition.position;
        projectile.GetComponent<BaseProjectileControl>().Shooter = GetPlayer();
        projectile.layer = gameObject.layer;
        SpawnMuzzleFlash();

        // Mirrors only the sprite's x scale; the velocity comes from GetShootDirection.
        if (weaponOrientation == Character.PlayerOrientation.LEFT)
        {
            Vector3 newScale = projectile.GetComponent<BaseProjectileControl>().ProjectileSprite.transform.localScale;
            newScale.x *= -1f;
            projectile.GetComponent<BaseProjectileControl>().ProjectileSprite.transform.localScale = newScale;


        }
        

        Rigidbody2D rgbody = projectile.GetComponent<Rigidbody2D>();
        if (rgbody != null)
        {
            // The sound plays only when the projectile has a rigidbody.
            Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.BASIC_SHOOT, float.MaxValue);
            rgbody.velocity = GetShootDirection() * ProjectileVelocity;
            rgbody.rotation = transform.rotation.eulerAngles.z;
        } else
        {
            DebugUtils.LogError("Projectile: " + ProjectilePrefab.name + " doesn't have a rigidbody component!");
        }

        _shootTimer.Start(ShootingInterval);
    }
}
