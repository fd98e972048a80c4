/*
 * Keeps an anchor object on its parent each physics step and turns collisions or trigger entries
 * into hit events for any Character touched, unless the wielder is defeated.
 */
using UnityEngine;

public class BaseChainWeapon : BaseMeleeWeapon {

	public GameObject AnchorObject;
	protected Transform ParentNode;
	
	/// <summary>
	/// Moves the anchor rather than this object, and the base FixedUpdate that moves the weapon
	/// itself is not called.
	/// </summary>
	protected override void FixedUpdate()
		{
				if (ParentTransform != null)
				{
						AnchorObject.transform.position = ParentTransform.transform.position;
						AnchorObject.transform.rotation = ParentTransform.transform.rotation;
				}
		}

		public void OnCollisionEnter2D (Collision2D collision) {
			if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
				return;
			ReactToCollision(collision.gameObject);
		}

	public void OnTriggerEnter2D (Collider2D collider) {
		if (ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
			return;
		ReactToCollision(collider.gameObject);
	}

	private void ReactToCollision (GameObject objectThatCollide) {
			if (objectThatCollide.GetComponent<Character>() != null)
			{
					Singleton.EventManager.Raise(new PlayerHitEvent(objectThatCollide, weaponType, this.transform.position));
			}
		}
}
