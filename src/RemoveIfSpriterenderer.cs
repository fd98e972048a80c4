/*
 * Deactivates this GameObject at Start when ObjectToCheck, or this object itself if none is set,
 * has a SpriteRenderer.
 */
using UnityEngine;

public class RemoveIfSpriterenderer : MonoBehaviour
{
	public GameObject ObjectToCheck;
	
	//--------------------
	
    void Start()
    {
		if ( null == ObjectToCheck )
		{
			ObjectToCheck = gameObject;
		}
		
		if ( null != ObjectToCheck.GetComponent< SpriteRenderer >( ) )
        {
            gameObject.SetActive( false );
        }
    }
}
