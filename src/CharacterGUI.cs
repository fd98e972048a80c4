/*
 * Spreads this object's Canvas sorting order to child canvases that carry a
 * RigSpritesValueComponent, adding each one's iGlobalOffset; a base order of 10 and an offset of 3
 * give 13.
 */
using UnityEngine;

public class CharacterGUI : MonoBehaviour
{
	void Start()
	{
		SetSortingOrder();
	}
	
	//--------------------
	
	public void SetSortingOrder()
	{
		Canvas canvas = gameObject.GetComponent< Canvas > ();

		canvas.overrideSorting = false;
		int sortingOrder = canvas.sortingOrder;
		canvas.overrideSorting = true;
		
		// This includes the root canvas itself, so the final assignment below restores its base
		// order in case the loop offset it.
		Canvas[] canvases = gameObject.GetComponentsInChildren< Canvas > ();
		
		foreach ( var item in canvases )
		{
			RigSpritesValueComponent rigSpritesValue= item.GetComponent< RigSpritesValueComponent > ();
			
			if ( null != rigSpritesValue )
			{
				item.sortingOrder = sortingOrder + rigSpritesValue.iGlobalOffset;
			}
		}
		
		canvas.sortingOrder = sortingOrder;
	}
}
