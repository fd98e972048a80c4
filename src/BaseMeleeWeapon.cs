/*
 * Hits a Character only while the wielder is undefeated, then raises a hit event and pushes the
 * body back along the first contact normal.
 */
using UnityEngine;

public class BaseMeleeWeapon : BaseWeaponControl {
	
	public float PushBackForce = 1;

		private void OnCollisionEnter2D(Collision2D collision)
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
