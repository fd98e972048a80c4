/*
 * Sets up a rope of fixed length on a DistanceJoint2D and keeps it turned toward the connected
 * body.
 */
using UnityEngine;

public class Rope : MonoBehaviour {

	public GameObject actualRope;
	public Rigidbody2D connectedBody;
	public float distance = 10;
	LineRenderer line;
	BoxCollider2D colider;
	DistanceJoint2D joint;

	// Use this for initialization
	void Start () {
		// Joint, line and collider are found in children; the collider spans from the origin to
		// distance along x, so distance 10 gives a 10 by line-width box centred at x 5.
		line = GetComponentInChildren<LineRenderer>();
		colider = GetComponentInChildren<BoxCollider2D>();
		joint = GetComponentInChildren<DistanceJoint2D>();
		joint.connectedBody = connectedBody;
		joint.distance = distance;
		line.SetPosition(1, new Vector2(distance,0));
		colider.size = new Vector2(distance, line.startWidth);
		colider.offset = new Vector2(distance/2,0);
	}

	// Update is called once per frame
	void Update () {
		// Turns this object about Z so its x axis aims at the connected body; a body straight
		// above gives 90 degrees.
		Vector3 vec = joint.connectedBody.gameObject.transform.position - actualRope.transform.position;
		vec.Normalize ();
		float angle = Mathf.Atan2 (vec.y, vec.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler (0f,0f,angle);
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		// Shows the rope length as a circle in the editor.
		Gizmos.DrawWireSphere(transform.position, distance);
	}
}
