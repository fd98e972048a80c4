/*
 * Shared base for weapons: AttachWeapon binds the weapon to a parent transform and sets its facing
 * by mirroring the x scale, then FixedUpdate copies the parent's position and rotation every
 * physics step. The nested PlayerHitEvent carries the struck object, the weapon kind and the
 * weapon's position to the event manager.
 */
using UnityEngine;

public abstract class BaseWeaponControl : MonoBehaviour
{
    public class PlayerHitEvent
    {
        public ItemManager.Weapon type;
        public GameObject player;
        public Vector3 weaponPos;
        
        public PlayerHitEvent(GameObject playerGO, ItemManager.Weapon weapon, Vector3 wPos)
        {
            type = weapon;
            player = playerGO;
            this.weaponPos = wPos;
        }
    }
    public ItemManager.Weapon weaponType = ItemManager.Weapon.__NONE;
    public Character.PlayerOrientation weaponOrientation;

    const float WEAPON_SCALE = 1.35f;
    
    protected Transform ParentTransform;

    public virtual void AttachWeapon(Transform parent, Character.PlayerOrientation orientation)
    {
        this.transform.localRotation = Quaternion.identity;

        if (orientation == Character.PlayerOrientation.LEFT)
        {
            // Left facing uses a negative x scale, so the weapon is mirrored at 1.35 times size.
            this.transform.localScale = new Vector3(-WEAPON_SCALE, WEAPON_SCALE, 1);          
        }
        else
        {
            this.transform.localScale = new Vector3(WEAPON_SCALE, WEAPON_SCALE, 1);
        }

        weaponOrientation = orientation;

        // Must be set before the collision and shot handlers run, as they look up the Character
        // above ParentTransform.
        ParentTransform = parent;       
        this.transform.position = ParentTransform.transform.position;
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {

    }
    
    protected virtual void OnDestroy()
    {
    }
    
    public virtual GameObject GetPlayer()
    {
        if(ParentTransform != null)
        {
            return ParentTransform.GetComponentInParent<Character>().gameObject;
        }

        return null;
    }

    protected virtual void FixedUpdate()
    {
        if(ParentTransform != null)
        {
            this.transform.position = ParentTransform.transform.position;
            this.transform.rotation = ParentTransform.transform.rotation;
        }
    }

    protected virtual void OnCollisionExit2D(Collision2D coll)
    {
        // Zeroes this object's rigidbody velocity whenever a contact ends; it needs a Rigidbody2D
        // on the same object.
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }
}
