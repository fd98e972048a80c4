/*
 * When a character, weapon or projectile enters this trigger, destroys its parent object, taking
 * the whole rope down with it.
 */
using UnityEngine;

public class RopeCollider : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.GetComponent<Character>() != null || other.GetComponent<BaseWeaponControl>() != null || other.GetComponent<BaseProjectileControl>() != null)
		{
			Destroy(transform.parent.gameObject);
		}
	}
}
