/*
 * Base for popups that fade in and out through a CanvasFader on the same object and can be closed
 * by the user. ShowPopup and HidePopup attach handlers to the fader's completion events, and each
 * handler detaches itself before raising OnPopupShowed or OnPopupClosed, so listeners hear each
 * finished fade once. Close requests come from a click on the popup object itself or from a
 * ButtonClose button-up, and both must pass canUserClose.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BasePopup : BaseInputController, IPointerClickHandler {

    public delegate void PopupClosed();
    /// <summary>
    /// Starting with an empty lambda lets the event be raised without a null check when nobody has
    /// subscribed.
    /// </summary>
    public event PopupClosed OnPopupClosed = () => { };

    public delegate void PopupShowed();
    public event PopupShowed OnPopupShowed = () => { };
    /// <summary>
    /// When false, neither a click nor ButtonClose starts a hide, but HidePopup called from code
    /// still works.
    /// </summary>
    public bool canUserClose = true;

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
        // Detaches any handler left by an unfinished fade, so the fader keeps no reference to this
        // destroyed component.
        if (GetComponent<CanvasFader>() != null)
        {
            GetComponent<CanvasFader>().OnShowComplete -= OnShowComplete;
            GetComponent<CanvasFader>().OnHideComplete -= OnHideComplete;
        }
        base.OnDestroy();
    }
    protected virtual void Update()
    {

    }

    public virtual void ShowPopup(float fadeTime = 0.2f)
    {
        // Only an inactive popup is shown, so calling again while it is visible adds no second
        // handler.
        if (GetComponent<CanvasFader>() != null && gameObject.activeSelf == false)
        {
            GetComponent<CanvasFader>().OnShowComplete += OnShowComplete;
            GetComponent<CanvasFader>().Show(fadeTime);
        }
    }

    protected virtual void OnShowComplete()
    {
        GetComponent<CanvasFader>().OnShowComplete -= OnShowComplete;
        OnPopupShowed();
    }

    public virtual void HidePopup(float fadeTime = 0.2f)
    {
        if (GetComponent<CanvasFader>() != null)
        {
            // Removed first, so calling HidePopup twice before the fade ends leaves one handler.
            GetComponent<CanvasFader>().OnHideComplete -= OnHideComplete;
            GetComponent<CanvasFader>().OnHideComplete += OnHideComplete;
            GetComponent<CanvasFader>().Hide(fadeTime);
        }
    }

    public virtual void OnHideComplete()
    {
        GetComponent<CanvasFader>().OnHideComplete -= OnHideComplete;
        OnPopupClosed();
    }
    protected virtual void OnUserClosePopup()
    {
        HidePopup(0.2f);
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Names are compared, not objects: a press whose raw target is a child with a different
        // name does not close the popup.
        if (eventData.rawPointerPress.name == this.gameObject.name)
        {
            if (canUserClose)
            {
                OnUserClosePopup();
            }
        }
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        if (buttonGO == null)
            return;
            
        if (actionType != ButtonTriggerControl.ButtonActionType.POINTER_UP)
            return;
            
        switch (buttonGO.name)
        {
            case "ButtonClose":
                if (canUserClose)
                {
                    OnUserClosePopup();
                }
                break;
        }
    }
}
