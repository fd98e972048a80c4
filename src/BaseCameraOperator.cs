/*
 * Turns pinch and one-finger slide gestures from the shared input handler into zoom and pan calls
 * on a BaseCamera, and keeps the camera gliding after a slide ends. Initialize must run first: it
 * stores the camera, resets its zoom range and bounds, and subscribes both gesture handlers.
 * OnDestroy removes those handlers while the singleton still exists. The slide handler records a
 * velocity that Update then decays each frame. The flags _isCameraOverrided and _cameraStop, set
 * through BlockCameraInput, gate both handlers and decide what happens when a slide is released.
 */
using UnityEngine;

public class BaseCameraOperator : MonoBehaviour
{
    public BaseCamera MainCamera;
    public Vector2 cameraBoundsMinXY = Vector2.zero;
    public Vector2 cameraBoundsMaxXY = Vector2.zero;

    public float zoomMin;
    public float zoomMax;

    public float leftMargin;
    public float rightMargin;
    public float topMargin;
    public float bottomtMargin;

    public float moveInertia = 1f;
    public float zoomInInertia = 1f;
    public float zoomOutInertia = 1f;              

    /// <summary>
    /// Pan velocity in world units per real second, written by each moved slide and decayed by
    /// Update.
    /// </summary>
    protected Vector3 _v3SlideSpeed;

    protected bool _isCameraOverrided = false;
    protected bool _cameraStop = false;
    protected bool _inertiaSlide = false;
    /// <summary>
    /// Fraction of the velocity removed per real second; Update clamps the per-frame fraction to at
    /// most 1.
    /// </summary>
    protected float speedDamping = 5;

    protected virtual void Start()
    {

    }

    protected virtual void OnDestroy()
    {
        if (Singleton.IsValid)
        {
            Singleton.InputHandler.ZoomGesture.OnGestureZoom -= OnGestureZoom;
            Singleton.InputHandler.SlideGesture.OnGestureSlide -= OnGestureSlide;
        }
    }

    //basic camera initialization
    public virtual void Initialize(BaseCamera gameCamera)
    {
        MainCamera = gameCamera;
        MainCamera.ResetCameraState(zoomMin, zoomMax, cameraBoundsMinXY, cameraBoundsMaxXY);        

        Singleton.InputHandler.ZoomGesture.OnGestureZoom += OnGestureZoom;
        Singleton.InputHandler.SlideGesture.OnGestureSlide += OnGestureSlide;
    }

	public virtual void Update()
    {
        if (_inertiaSlide == true)
        {
          // Each frame removes speedDamping times the real frame time of the velocity: at 5 and a
          // 0.02 s frame, 10% is removed, and a frame of 0.2 s or longer zeroes it.
          _v3SlideSpeed -= _v3SlideSpeed * Mathf.Clamp01(speedDamping * Singleton.TimeMachine.deltaTimeReal);
            MainCamera.Move(_v3SlideSpeed*Singleton.TimeMachine.deltaTimeReal, BaseCamera.ECameraCurve.CURVE_LINEAR);

            // Below a squared magnitude of 1, that is under 1 world unit per second, the glide
            // ends.
            if (_v3SlideSpeed.sqrMagnitude < 1f)
            {
                _inertiaSlide = false;
                return;
            }
        }
    }

    /// <summary>
    /// True blocks both gesture handlers. False unblocks and also raises _cameraStop, so the first
    /// slide to end afterwards clears the flags and returns without starting an inertial glide.
    /// </summary>
    public virtual void BlockCameraInput(bool value)
    {
        if (value == false)
        {
            _cameraStop = true;
            _isCameraOverrided = value;
        }
        else
            _isCameraOverrided = value;
        return;
    }
    
    protected virtual void OnGestureZoom(ref Gestures.Zoom.GestureZoomDesc gestureZoomDesc)
    {
        if (_isCameraOverrided == false)
        {
            switch (gestureZoomDesc.phase)
            {
                case Gestures.Zoom.ZoomPhase.ZOOM_BEGAN:
                    _inertiaSlide = false;
                    break;

                case Gestures.Zoom.ZoomPhase.ZOOM_MOVED:

                    // Ratio of the previous finger spread to the current one: spreading from 100
                    // to 200 pixels gives 0.5, and pinching from 200 to 100 gives 2.
                    float scaleFactor = gestureZoomDesc.prevTouchDeltaMag / gestureZoomDesc.touchDeltaMag;
                    MainCamera.Zoom(scaleFactor, BaseCamera.ECameraCurve.CURVE_LINEAR);
                    Vector2 centreOfScreen = gestureZoomDesc.touchZero.position + (gestureZoomDesc.touchOne.position - gestureZoomDesc.touchZero.position) / 2.0f;
                    // Same midpoint for last frame's touch positions, found by subtracting each
                    // touch's delta.
                    Vector2 centreOfScreenPrev = (gestureZoomDesc.touchZero.position - gestureZoomDesc.touchZeroDeltaPos) + ((gestureZoomDesc.touchOne.position - gestureZoomDesc.touchOneDeltaPos) - (gestureZoomDesc.touchZero.position - gestureZoomDesc.touchZeroDeltaPos)) / 2.0f;
                    Vector2 centreWorldPos = MainCamera.ScreenToWorldPosition(centreOfScreen);
                    Vector2 centreOfScreenPrevVector = MainCamera.ScreenToWorldPosition(centreOfScreenPrev);
                    // Moving by the previous-minus-current world midpoint shifts the camera along
                    // with the fingers' midpoint while it zooms.
                    Vector2 centreWorldDeltaPos = centreOfScreenPrevVector - centreWorldPos;
                    MainCamera.Move(centreWorldDeltaPos, BaseCamera.ECameraCurve.CURVE_ACCELERATE_SLOWDOWN);
                    break;

                case Gestures.Zoom.ZoomPhase.ZOOM_ENDED:
                    break;
            }
        }
    }

    protected virtual void OnGestureSlide(ref Gestures.Slide.GestureSlideDesc gestureSlideDesc)
    {                    
        // A slide that starts on a GUIWidgetInput with blockGestures or gestureCollider set never
        // reaches the camera.
        if (
            gestureSlideDesc.selectedObject != null
            && gestureSlideDesc.selectedObject.GetComponent<GUIWidgetInput>() != null
            && (gestureSlideDesc.selectedObject.GetComponent<GUIWidgetInput>().blockGestures == true
            || gestureSlideDesc.selectedObject.GetComponent<GUIWidgetInput>().gestureCollider == true
            )
            )
        {            
            return;
        }
        
        // Only single-finger slides pan, and only while input is not blocked.
        if (gestureSlideDesc.fingersCount == 1 && _isCameraOverrided == false)
        {
            switch (gestureSlideDesc.slidePhase)
            {
                case Gestures.Slide.SlidePhase.SLIDE_BEGAN :
                    // Touching down cancels any MoveTo the camera is running.
                    MainCamera.StopMoveTo();
                    break;

                case Gestures.Slide.SlidePhase.SLIDE_MOVED :
                      Vector3 v3PrevTouchPos = MathUtils.CameraUtils.ScreenToWorldLength(gestureSlideDesc.screenPosition, MainCamera);
                      Vector3 v3ModTouchPos = MathUtils.CameraUtils.ScreenToWorldLength(gestureSlideDesc.screenPosition + gestureSlideDesc.screenPositionDelta, MainCamera);
                      // World-space delta from the new touch position back to the old one, so the
                      // camera moves opposite the finger and the content follows it.
                      Vector3 v3TransDelta = v3PrevTouchPos - v3ModTouchPos;
  
                    // Kept as a velocity so that SLIDE_ENDED can hand it to the glide in Update.
                    _v3SlideSpeed = v3TransDelta / Singleton.TimeMachine.deltaTimeReal;
                  
                    MainCamera.Move(v3TransDelta, BaseCamera.ECameraCurve.CURVE_LINEAR);
                    break;

                case Gestures.Slide.SlidePhase.SLIDE_ENDED :

                    if (_cameraStop == true)
                    {
                        _isCameraOverrided = false;
                        _cameraStop = false;
                        return;
                    }

                    _inertiaSlide = true;
                    break;
            }
        }
    }
}
