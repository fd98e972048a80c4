/*
 * When a collider carrying a Character enters this trigger, raises a DeadlyColliderEvent with that
 * object, the configured obstacleType and this object.
 */
using UnityEngine;

public class KillingObject : MonoBehaviour {

	public Obstacle.ObstacleType obstacleType;

	void OnTriggerEnter2D(Collider2D player){
		if (player.gameObject.GetComponent<Character>() != null) {
			Singleton.EventManager.Raise (new Obstacle.DeadlyColliderEvent (player.gameObject,obstacleType, this.gameObject));
		}
	}
}
