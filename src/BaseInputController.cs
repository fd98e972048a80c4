/*
 * Base for controllers driven by on-screen buttons. Start subscribes OnButtonAction to the
 * ButtonTriggerControl of each myButtons entry, OnDestroy removes those subscriptions, and
 * subclasses override OnButtonAction to react to presses.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseInputController : MonoBehaviour {

	public GameObject[] myButtons;
	
	protected virtual void Start () {
		if (myButtons != null) {
			for (int i = 0; i < myButtons.Length; ++i){
                
				// Every entry must be non-null and carry a ButtonTriggerControl here, while
				// OnDestroy skips null entries.
				ButtonTriggerControl btc = myButtons[i].GetComponent<ButtonTriggerControl>();
				btc.OnButtonAction +=OnButtonAction;
			}
		}
	}
	
	protected virtual void Update () {
		
	}

	protected virtual void OnDestroy() {
		if (myButtons != null){
			for (int i = 0; i < myButtons.Length; ++i){
				if(myButtons[i] !=null){
					
					ButtonTriggerControl btc = myButtons[i].GetComponent<ButtonTriggerControl>();
					btc.OnButtonAction-= OnButtonAction;
				}
			}
		}
	}
	
	protected virtual void OnButtonAction (ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		if (buttonGO == null) {
			return;
		}
	}
}
