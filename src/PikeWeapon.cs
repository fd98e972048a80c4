/*
 * Repeats the melee contact rule: on hitting a Character while the wielder is undefeated, raise a
 * hit event and push the body back along the contact normal.
 */
using UnityEngine;

public class PikeWeapon : BaseMeleeWeapon
{

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
            return;
        if (collision.gameObject.GetComponent<Character>() != null)
        {
            Singleton.EventManager.Raise(new PlayerHitEvent(collision.gameObject, weaponType, this.transform.position));
            collision.gameObject.GetComponent<Rigidbody2D>().AddForceAtPosition(-collision.contacts[0].normal * PushBackForce, collision.contacts[0].point, ForceMode2D.Impulse);
        }

    }

}
