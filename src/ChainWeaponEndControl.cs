/*
 * Forwards collision and trigger entries from the chain's end piece to its parent chain weapon, if
 * one is set, and draws a gizmo line from anchor to end.
 */
using UnityEngine;

public class ChainWeaponEndControl : MonoBehaviour 
{
	public BaseChainWeapon ParentWeaponScript;
	public GameObject Anchor;
	
	void OnCollisionEnter2D(Collision2D collision)
	{
		if(ParentWeaponScript != null)
		{
			ParentWeaponScript.OnCollisionEnter2D(collision);
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if(ParentWeaponScript != null)
		{
			ParentWeaponScript.OnTriggerEnter2D(collision);
		}
	}
	
	public void OnDrawGizmos()
	{
		Gizmos.DrawLine(Anchor.transform.position, this.transform.position);
	}
}
