/*
 * Controls a fired projectile that lives at most five seconds and is destroyed on its first
 * collision. On impact it raises a hit event if the struck object has a Character, spawns a hit
 * particle for bullet-like types, then removes itself. The projectile type picks both the particle
 * and the weapon named in the event.
 */
using UnityEngine;

public class BaseProjectileControl : MonoBehaviour 
{
    public enum ProjectileType
    {
        PISTOL_BULLET,
        MINIGUN_BULLET,
        LASER_RAY,
        IGNI_SIGN,
        BATARANG,
        EXPLODING_ARROW,
        UZI_BULLET
    }

    public GameObject ProjectileSprite;
    public GameObject Shooter;
    public ProjectileType projectileType = ProjectileType.PISTOL_BULLET;

    bool changedOwner = false;
    
    protected virtual void Start()
    {
        // Lifetime cap: a projectile that never hits anything is removed after 5 seconds.
        DestroyObject(this.gameObject, 5);
    }

    protected virtual void Update()
    {

    }
    
    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.GetComponent<Character>() != null)
        {
            RaisePlayerHitEvent(collision.gameObject);            
        }
        SpawnParticleOnCollision();
        // Destroyed on any collision, Character or not, after the particle has spawned at its
        // position.
        DestroyObject(this.gameObject);
    }

    protected virtual void SpawnParticleOnCollision()
    {
        // Only the four bullet-like types get a particle; the laser, sign and arrow types fall to
        // default and spawn none.
        switch(projectileType)
        {
            case ProjectileType.PISTOL_BULLET:
            case ProjectileType.MINIGUN_BULLET:
            case ProjectileType.BATARANG:
            case ProjectileType.UZI_BULLET:
                Singleton.ParticleManager.SpawnParticleControl(ParticleManager.ParticleType.PISTOL_BULLET_HIT, this.transform.position, 1, true);
              break;


            default:
              break;
        }
    }

    protected virtual void RaisePlayerHitEvent(GameObject playerGO)
    {   
        // Stays __NONE if no case matches, so an unmapped type still raises an event, just without
        // a weapon kind.
        ItemManager.Weapon type = ItemManager.Weapon.__NONE;
        switch(projectileType)
        {
            case ProjectileType.PISTOL_BULLET:
              type = ItemManager.Weapon.PISTOL;
              break;

            case ProjectileType.MINIGUN_BULLET:
              type = ItemManager.Weapon.MINIGUN;
              break;

            case ProjectileType.LASER_RAY:
              type = ItemManager.Weapon.LASERGUN;
              break;

            case ProjectileType.IGNI_SIGN:
              type = ItemManager.Weapon.IGNI_SPAWN;
              break;

            case ProjectileType.BATARANG:
              type = ItemManager.Weapon.BATARANG_LAUNCHER;
              break;

            case ProjectileType.EXPLODING_ARROW:
              type = ItemManager.Weapon.BOW;
              break;

            case ProjectileType.UZI_BULLET:
              type = ItemManager.Weapon.UZI;
              break;

            default:
              break;
        }

        // Notify EventManager that a player has been shoot
        Singleton.EventManager.Raise(new BaseWeaponControl.PlayerHitEvent(playerGO, type, this.transform.position));
    }
}
