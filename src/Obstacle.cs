/*
 * Base class for hazards, holding the ObstacleType values and the DeadlyColliderEvent that
 * KillingObject raises through the EventManager.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {

	public enum ObstacleType
	{
		NOT_SET,
		FLAME_THROWER,
		SAW,
		SPIKE_BOX,
		TRAIN,
        DEADLY_TOUCH
	}

	/// <summary>
	/// Carries the object that touched a deadly collider, the hazard's type and the object owning
	/// that collider.
	/// </summary>
	public class DeadlyColliderEvent
	{

		public ObstacleType type;
		public GameObject GameObjectThatEnteredDeadlyCollider;
		public GameObject GameObjectThatHasDeadlyColider;

		public DeadlyColliderEvent(GameObject gameObjectThatEnteredDeadlyCollider, ObstacleType t, GameObject gameObjectThatHasDeadlyColider )
		{
			type = t;
			GameObjectThatEnteredDeadlyCollider = gameObjectThatEnteredDeadlyCollider;
			GameObjectThatHasDeadlyColider = gameObjectThatHasDeadlyColider;
		}
	}
}
