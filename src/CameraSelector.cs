using UnityEngine;

/// <summary>
/// Turns the first pointer into press, release and drag events on the 2D collider under it, seen
/// through the main camera. A press that moves past DRAG_THRESHOLD_PIXELS is cancelled and becomes
/// a drag; a second finger cancels both.
/// </summary>
public class CameraSelector
{
    public struct SelectedDesc
    {
        public enum State
        {
            PRESSED,
            FOCUS_LOST,
            CANCELED,
            RELEASED
        }

        public GameObject gameObject;
        public State state;
        public Vector3 v3TapPositionScreen;
        public Vector3 v3TapPositionWorld;
    }

    public struct DragDropDesc
    {
        public enum State
        {
            START,
            DRAG,
            DROP,
            CANCEL
        }

        public GameObject dragObject;
        public State state;
        public Vector2 screenPosition;
        public Vector3 dragPositionWorld;
        public Vector3 dragDeltaPositionWorld;
        /// <summary>Where the object goes when it keeps its offset from the pointer.</summary>
        public Vector3 objectDragPointPositionWithOffset;
    }

    public delegate void ObjectSelected(SelectedDesc selectedDesc);
    public delegate void DragDrop(DragDropDesc dragDropDesc);

    public event ObjectSelected OnObjectSelected;
    public event DragDrop OnDragDrop;

    private const float DRAG_THRESHOLD_PIXELS = 10f;

    private GameObject _pressedObject;
    private bool _bDragging;
    private Vector2 _pressPosition;
    private Vector3 _lastWorldPosition;
    private Vector3 _dragOffset;

    /// <summary>
    /// fingers is the number of pointers down now and previousFingers the number a frame ago;
    /// position is the first pointer's screen position (its last one once released) and
    /// objectUnderPointer what it is over (read on press and release).
    /// </summary>
    public void Process(int fingers, int previousFingers, Vector2 position, GameObject objectUnderPointer)
    {
        Vector3 worldPosition = ScreenToWorld(position);

        if (fingers > 0 && previousFingers == 0)
        {
            _pressedObject = objectUnderPointer;
            _bDragging = false;
            if (_pressedObject != null)
            {
                _pressPosition = position;
                _lastWorldPosition = worldPosition;
                _dragOffset = _pressedObject.transform.position - worldPosition;
                RaiseSelected(SelectedDesc.State.PRESSED, position, worldPosition);
            }
            return;
        }

        if (_pressedObject == null)
        {
            // Nothing pressed, or the pressed object was destroyed.
            _pressedObject = null;
            return;
        }

        if (fingers > 1)
        {
            if (_bDragging)
            {
                RaiseDragDrop(DragDropDesc.State.CANCEL, position, worldPosition);
            }
            else
            {
                RaiseSelected(SelectedDesc.State.CANCELED, position, worldPosition);
            }
            _pressedObject = null;
        }
        else if (fingers == 1)
        {
            if (!_bDragging && (position - _pressPosition).magnitude >= DRAG_THRESHOLD_PIXELS)
            {
                _bDragging = true;
                RaiseSelected(SelectedDesc.State.CANCELED, position, worldPosition);
                RaiseDragDrop(DragDropDesc.State.START, position, worldPosition);
            }
            else if (_bDragging && worldPosition != _lastWorldPosition)
            {
                RaiseDragDrop(DragDropDesc.State.DRAG, position, worldPosition);
            }
        }
        else
        {
            if (_bDragging)
            {
                RaiseDragDrop(DragDropDesc.State.DROP, position, worldPosition);
            }
            else if (objectUnderPointer == _pressedObject)
            {
                RaiseSelected(SelectedDesc.State.RELEASED, position, worldPosition);
            }
            else
            {
                RaiseSelected(SelectedDesc.State.FOCUS_LOST, position, worldPosition);
            }
            _pressedObject = null;
        }
    }

    public void Reset()
    {
        _pressedObject = null;
        _bDragging = false;
    }

    /// <summary>
    /// The object of the 2D collider at that screen point, or null.
    /// </summary>
    public static GameObject GetObjectAt(Vector2 screenPosition)
    {
        if (Camera.main == null)
        {
            return null;
        }

        Collider2D collider = Physics2D.OverlapPoint(ScreenToWorld(screenPosition));
        return collider != null ? collider.gameObject : null;
    }

    private static Vector3 ScreenToWorld(Vector2 screenPosition)
    {
        if (Camera.main == null)
        {
            return Vector3.zero;
        }

        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
        worldPosition.z = 0f;
        return worldPosition;
    }

    private void RaiseSelected(SelectedDesc.State state, Vector2 position, Vector3 worldPosition)
    {
        if (OnObjectSelected == null)
        {
            return;
        }

        SelectedDesc desc;
        desc.gameObject = _pressedObject;
        desc.state = state;
        desc.v3TapPositionScreen = position;
        desc.v3TapPositionWorld = worldPosition;
        OnObjectSelected(desc);
    }

    private void RaiseDragDrop(DragDropDesc.State state, Vector2 position, Vector3 worldPosition)
    {
        DragDropDesc desc;
        desc.dragObject = _pressedObject;
        desc.state = state;
        desc.screenPosition = position;
        desc.dragPositionWorld = worldPosition;
        desc.dragDeltaPositionWorld = worldPosition - _lastWorldPosition;
        desc.objectDragPointPositionWithOffset = worldPosition + _dragOffset;
        _lastWorldPosition = worldPosition;

        if (OnDragDrop != null)
        {
            OnDragDrop(desc);
        }
    }
}
