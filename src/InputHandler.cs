using UnityEngine;

/// <summary>
/// Reads touches, or the left mouse button when there are none, once a frame and feeds the pinch,
/// slide and selection recognisers. The recognisers are made once, with the service, so listeners
/// that subscribe before the first Initialize (in Awake) stay subscribed across re-initialisation.
/// </summary>
public class InputHandler : BaseSingletonObject
{
    public Gestures.Zoom ZoomGesture { get; private set; }
    public Gestures.Slide SlideGesture { get; private set; }
    public CameraSelector CameraSelector { get; private set; }
    public DeviceSensors DeviceSensors { get; private set; }

    private int _previousFingers;
    private Vector2 _pointerPosition;

    public InputHandler()
    {
        ZoomGesture = new Gestures.Zoom();
        SlideGesture = new Gestures.Slide();
        CameraSelector = new CameraSelector();
        DeviceSensors = new DeviceSensors();
    }

    protected override void InitInternal()
    {
        base.InitInternal();
        ResetGestures();
    }

    protected override void DeinitInternal()
    {
        ResetGestures();
        base.DeinitInternal();
    }

    public void Update()
    {
        int touchCount = Input.touchCount;
        int fingers;
        if (touchCount > 0)
        {
            fingers = touchCount;
            _pointerPosition = Input.GetTouch(0).position;
        }
        else
        {
            fingers = Input.GetMouseButton(0) ? 1 : 0;
            // On release the last position while pressed is kept.
            if (fingers > 0)
            {
                _pointerPosition = Input.mousePosition;
            }
        }

        // The collider under the pointer is looked up only when a press begins or ends.
        GameObject objectUnderPointer = null;
        if ((fingers > 0) != (_previousFingers > 0))
        {
            objectUnderPointer = CameraSelector.GetObjectAt(_pointerPosition);
        }

        ZoomGesture.Process(touchCount);
        SlideGesture.Process(fingers, _pointerPosition, objectUnderPointer);
        CameraSelector.Process(fingers, _previousFingers, _pointerPosition, objectUnderPointer);

        _previousFingers = fingers;
    }

    /// <summary>
    /// Every gesture event is raised in Update; nothing is left for the end of the frame.
    /// </summary>
    public void LateUpdate()
    {
    }

    private void ResetGestures()
    {
        _previousFingers = 0;
        ZoomGesture.Reset();
        SlideGesture.Reset();
        CameraSelector.Reset();
    }
}
