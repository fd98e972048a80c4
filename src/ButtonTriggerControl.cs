/*
 * An EventTrigger that turns pointer down and up on an interactable Button into OnButtonAction
 * events carrying the action and this GameObject, playing its sound on press. The up and down
 * overrides still call the base methods, while the remaining overrides are empty and do not call
 * them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonTriggerControl : EventTrigger {
    public delegate void OnButtonTriggerAction(ButtonActionType actionType, GameObject buttonGO);

    public enum ButtonActionType {
        POINTER_UP = 0,
        POINTER_DOWN = 1,
    }

    Button _buttonScriptRef;

    /// <summary>
    /// The empty initial delegate lets the event be raised with no subscribers without a null
    /// check.
    /// </summary>
    public event OnButtonTriggerAction OnButtonAction = delegate { };
    public SoundManagerValvatix.TypeOfSFX sound=SoundManagerValvatix.TypeOfSFX.CLICK_SOUND;
    public void Start() {
        // Needs a Button on the same GameObject; interactable is read from it on every press and
        // release.
        _buttonScriptRef = GetComponent<Button>();
    }
    
    public override void OnPointerUp(PointerEventData eventData)
    { base.OnPointerUp(eventData);
        // Interactable is checked at release time, so a button disabled while held raises no
        // POINTER_UP.
        if(_buttonScriptRef.interactable)
        OnButtonAction(ButtonActionType.POINTER_UP, gameObject);

    }

    
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if(_buttonScriptRef.interactable)
        {  Singleton.SoundManagerValvatix.PlaySFX(sound, float.MaxValue);       
            OnButtonAction(ButtonActionType.POINTER_DOWN, gameObject);
        }
    }

    public override void OnBeginDrag(PointerEventData data)
    {}

    public override void OnCancel(BaseEventData data)
    {}

    public override void OnDeselect(BaseEventData data)
    {}

    public override void OnDrag(PointerEventData data)
    {}

    public override void OnDrop(PointerEventData data)
    {}

    public override void OnEndDrag(PointerEventData data)
    {}

    public override void OnInitializePotentialDrag(PointerEventData data)
    {}

    public override void OnMove(AxisEventData data)
    {}

    public override void OnPointerClick(PointerEventData data)
    {}

    public override void OnPointerEnter(PointerEventData data)
    {}

    public override void OnPointerExit(PointerEventData data)
    {}

    public override void OnScroll(PointerEventData data)
    {}

    public override void OnSelect(BaseEventData data)
    {}

    public override void OnSubmit(BaseEventData data)
    {}
}
