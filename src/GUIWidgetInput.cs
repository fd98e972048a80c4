/*
 * Turns the shared CameraSelector's selection and drag events into per-object press, click and
 * drag callbacks for the GameObject it sits on. Awake subscribes to both CameraSelector events and
 * OnDestroy removes them. Each handler drops events meant for other objects or arriving while this
 * one is inactive, then maps the selector's state onto its own enum and forwards it through
 * OnPress, OnClick or the private OnDragDrop overload. A press stays open from PRESS until
 * RELEASE, and Update re-sends it as STILL_PRESSED every frame in between. One PressDesc and one
 * DragDesc are reused for every callback, so a listener that keeps the object sees it change on
 * the next event.
 */
using UnityEngine;

public class GUIWidgetInput : MonoBehaviour {
    public delegate void OnPressDelegate(PressDesc pressDesc);
    public delegate void OnClickDelegate(GameObject go);
    public delegate void OnDragDropDelegate(DragDesc dragDesc);

    /// <summary>
    /// The callbacks are plain delegate fields, so assigning one replaces every earlier listener
    /// while += adds one; null means the event is skipped.
    /// </summary>
    public OnPressDelegate onPress;
    public OnClickDelegate onClick;
    public OnDragDropDelegate onDragDrop;

    public bool gestureCollider = false;
    public bool blockGestures = false;
    public bool cancelOnSlide = false;

    /// <summary>
    /// Created in Awake and overwritten in place by OnPress. Update and OnControlSelected read its
    /// pressState to tell whether a press is open.
    /// </summary>
    PressDesc _pressDesc;
    /// <summary>
    /// Created in Awake and overwritten in place by the OnDragDrop overload before each onDragDrop
    /// call.
    /// </summary>
    DragDesc _dragDropDesc;

    public class PressDesc {
        /// <summary>
        /// PRESS opens a press, STILL_PRESSED repeats once per frame while it is held, and RELEASE
        /// closes it; RELEASE is also the idle state of a fresh descriptor.
        /// </summary>
        public enum PressState {PRESS, STILL_PRESSED, RELEASE}
        public GameObject go = null;
        public PressState pressState = PressState.RELEASE;
        public Vector3 v3PositionScreen = Vector3.zero;
        public Vector3 v3PositionWorld = Vector3.zero;
    };
    
    public class DragDesc {
        /// <summary>
        /// DROP doubles as the default state of a fresh descriptor.
        /// </summary>
        public enum DragState {DRAG_START, DRAG, DROP, DRAG_CANCEL}
        public GameObject go = null;
        public DragState dragState = DragState.DROP;
        public Vector3 v3PositionScreen = Vector3.zero;
        public Vector3 v3PositionWorld = Vector3.zero;
        public Vector3 v3DragDeltaWorld = Vector3.zero;
        public Vector3 v3ObjectDragPointPositionWithOffset = Vector3.zero;
    }

    public void Awake() {
        _pressDesc = new PressDesc();
        // Both descriptors must exist before the subscriptions below, since any callback writes
        // into them.
        _dragDropDesc = new DragDesc();

        // Subscribing here keeps the handlers attached while the object is disabled, which is why
        // both handlers check activeSelf.
        Singleton.InputHandler.CameraSelector.OnObjectSelected += OnControlSelected;
        Singleton.InputHandler.CameraSelector.OnDragDrop += OnDragDrop;
    }

    public void Update() {
        // Repeats the press with the last stored positions, so STILL_PRESSED never carries fresh
        // coordinates. pressState only changes inside OnPress when onPress is set, so without a
        // listener this never fires.
        if (_pressDesc != null && _pressDesc.pressState != PressDesc.PressState.RELEASE) {
            OnPress(PressDesc.PressState.STILL_PRESSED, _pressDesc.v3PositionScreen, _pressDesc.v3PositionWorld);
        }
    }

    void OnDestroy() 
    {
        // Guarded so teardown does not touch the input handler when Singleton reports it is not
        // valid or has no CameraSelector.
        if (Singleton.IsValid && Singleton.InputHandler.CameraSelector != null)
        {
            Singleton.InputHandler.CameraSelector.OnObjectSelected -= OnControlSelected;
            Singleton.InputHandler.CameraSelector.OnDragDrop -= OnDragDrop;
        }    
    }

    /// <summary>
    /// Closes any open press when the object is disabled, so listeners see a RELEASE and Update
    /// does not resume a stale press on re-enable. The RELEASE is sent even when no press is open.
    /// </summary>
    void OnDisable() {
        if( Singleton.IsValid )
            OnPress(PressDesc.PressState.RELEASE, _pressDesc.v3PositionScreen, _pressDesc.v3PositionWorld);
    }

//=================================================================================
//
//  CAMERA SELECTOR DELEGATES
//
//=================================================================================
    void OnControlSelected( CameraSelector.SelectedDesc selectDesc ) {
        // Every widget receives every selection, so these guards keep only events for this object
        // while it is active.
        if( this.gameObject == null )
            return;

        if( !this.gameObject.activeSelf )
            return;

        if( selectDesc.gameObject != this.gameObject )
            return;
        
        switch( selectDesc.state ) {
            case CameraSelector.SelectedDesc.State.PRESSED:
                // A second PRESSED during an open press is ignored, so listeners get one PRESS per
                // press.
                if( _pressDesc.pressState == PressDesc.PressState.RELEASE  ) {
                    OnPress(
                        PressDesc.PressState.PRESS,
                        selectDesc.v3TapPositionScreen,
                        selectDesc.v3TapPositionWorld
                    );
                }
                break;
            // FOCUS_LOST and CANCELED close the press without a click; only RELEASED is followed
            // by OnClick.
            case CameraSelector.SelectedDesc.State.FOCUS_LOST:
                OnPress(
                    PressDesc.PressState.RELEASE, 
                    selectDesc.v3TapPositionScreen, 
                    selectDesc.v3TapPositionWorld
                );
                break;
            case CameraSelector.SelectedDesc.State.CANCELED:
                OnPress(
                    PressDesc.PressState.RELEASE, 
                    selectDesc.v3TapPositionScreen, 
                    selectDesc.v3TapPositionWorld
                );
                break;
            case CameraSelector.SelectedDesc.State.RELEASED:
                OnPress(
                    PressDesc.PressState.RELEASE, 
                    selectDesc.v3TapPositionScreen, 
                    selectDesc.v3TapPositionWorld
                );
                // The click comes after the RELEASE, so onPress listeners see the press closed
                // before onClick runs. It fires even if no press was open.
                OnClick();
                break;
        }
    }

    void OnDragDrop( CameraSelector.DragDropDesc dragDropDesc ) {
        if( !this.gameObject.activeSelf )
            return;

        if( dragDropDesc.dragObject != this.gameObject )
            return;
        
        // Maps each selector drag state onto the matching DragState one-to-one, with CANCEL
        // becoming DRAG_CANCEL, and passes all four positions through unchanged.
        switch( dragDropDesc.state ) {
            case CameraSelector.DragDropDesc.State.START:
                OnDragDrop( DragDesc.DragState.DRAG_START, 
                    dragDropDesc.screenPosition,
                    dragDropDesc.dragPositionWorld, 
                    dragDropDesc.dragDeltaPositionWorld, 
                    dragDropDesc.objectDragPointPositionWithOffset
                );
                break;

            case CameraSelector.DragDropDesc.State.DRAG:
               OnDragDrop( DragDesc.DragState.DRAG, 
                   dragDropDesc.screenPosition,
                    dragDropDesc.dragPositionWorld, 
                    dragDropDesc.dragDeltaPositionWorld, 
                    dragDropDesc.objectDragPointPositionWithOffset
               );
                break;

            case CameraSelector.DragDropDesc.State.DROP:
                OnDragDrop( DragDesc.DragState.DROP, 
                    dragDropDesc.screenPosition,
                    dragDropDesc.dragPositionWorld, 
                    dragDropDesc.dragDeltaPositionWorld, 
                    dragDropDesc.objectDragPointPositionWithOffset
                );
                break;

            
            case CameraSelector.DragDropDesc.State.CANCEL:
               OnDragDrop( DragDesc.DragState.DRAG_CANCEL, 
                   dragDropDesc.screenPosition,
                    dragDropDesc.dragPositionWorld, 
                    dragDropDesc.dragDeltaPositionWorld, 
                    dragDropDesc.objectDragPointPositionWithOffset
               );
                break;
        }
    }

//=================================================================================
//
//  SELF EVENT CALLS
//
//=================================================================================
    void OnPress( PressDesc.PressState state, Vector3 v3ScreenPos, Vector3 v3WorldPos ) {
        // The descriptor is filled only when a listener exists, so pressState tracks the press
        // only while onPress is set.
        if( onPress != null ) {
            _pressDesc.go               = this.gameObject;
            _pressDesc.pressState       = state;
            _pressDesc.v3PositionScreen = v3ScreenPos;
            _pressDesc.v3PositionWorld  = v3WorldPos;
            onPress(_pressDesc);
        }
    }

    /// <summary>
    /// Public, so other code can raise a click without any press. It passes the GameObject rather
    /// than a descriptor.
    /// </summary>
    public void OnClick() {
        if( onClick != null ) {
            onClick(this.gameObject);
        }
    }

    /// <summary>
    /// Follows the same pattern as OnPress: it fills the shared descriptor and calls onDragDrop,
    /// and does nothing when no listener is set.
    /// </summary>
    void OnDragDrop( DragDesc.DragState state, Vector3 v3ScreenPos, Vector3 v3WorldPos, Vector3 v3WorldDelta, Vector3 v3DragPointWithOffset ) {
        if( onDragDrop != null ) {
            _dragDropDesc.go                                = this.gameObject;
            _dragDropDesc.dragState                         = state;
            _dragDropDesc.v3PositionScreen                  = v3ScreenPos;
            _dragDropDesc.v3PositionWorld                   = v3WorldPos;
            _dragDropDesc.v3DragDeltaWorld                  = v3WorldDelta;
            _dragDropDesc.v3ObjectDragPointPositionWithOffset = v3DragPointWithOffset;
            onDragDrop(_dragDropDesc);
        }
    }

  


}
