using UnityEngine;

/// <summary>
/// The pinch (Zoom) and one-or-more-finger drag (Slide) recognisers. InputHandler feeds them
/// once a frame; listeners get the gesture description by reference.
/// </summary>
public static class Gestures
{
    public class Zoom
    {
        public enum ZoomPhase
        {
            ZOOM_BEGAN,
            ZOOM_MOVED,
            ZOOM_ENDED
        }

        public struct GestureZoomDesc
        {
            public ZoomPhase phase;
            public Touch touchZero;
            public Touch touchOne;
            public Vector2 touchZeroDeltaPos;
            public Vector2 touchOneDeltaPos;
            /// <summary>Distance between the two fingers a frame ago.</summary>
            public float prevTouchDeltaMag;
            /// <summary>Distance between the two fingers now.</summary>
            public float touchDeltaMag;
        }

        public delegate void GestureZoomHandler(ref GestureZoomDesc gestureZoomDesc);
        public event GestureZoomHandler OnGestureZoom;

        private bool _bActive;
        private GestureZoomDesc _desc;

        /// <summary>
        /// Two or more touches begin a pinch, a move of either of the first two updates it, and
        /// fewer than two end it.
        /// </summary>
        public void Process(int touchCount)
        {
            if (touchCount >= 2)
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);
                _desc.touchZero = touchZero;
                _desc.touchOne = touchOne;
                _desc.touchZeroDeltaPos = touchZero.deltaPosition;
                _desc.touchOneDeltaPos = touchOne.deltaPosition;
                Vector2 prevTouchZero = touchZero.position - touchZero.deltaPosition;
                Vector2 prevTouchOne = touchOne.position - touchOne.deltaPosition;
                _desc.prevTouchDeltaMag = (prevTouchZero - prevTouchOne).magnitude;
                _desc.touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                if (!_bActive)
                {
                    _bActive = true;
                    Raise(ZoomPhase.ZOOM_BEGAN);
                }
                else if ((touchZero.deltaPosition != Vector2.zero || touchOne.deltaPosition != Vector2.zero)
                    && _desc.touchDeltaMag > 0f)
                {
                    Raise(ZoomPhase.ZOOM_MOVED);
                }
            }
            else if (_bActive)
            {
                _bActive = false;
                Raise(ZoomPhase.ZOOM_ENDED);
            }
        }

        public void Reset()
        {
            _bActive = false;
        }

        private void Raise(ZoomPhase phase)
        {
            _desc.phase = phase;
            if (OnGestureZoom != null)
            {
                GestureZoomDesc desc = _desc;
                OnGestureZoom(ref desc);
            }
        }
    }

    public class Slide
    {
        public enum SlidePhase
        {
            SLIDE_BEGAN,
            SLIDE_MOVED,
            SLIDE_ENDED
        }

        public struct GestureSlideDesc
        {
            /// <summary>The object under the finger when the slide began, or null.</summary>
            public GameObject selectedObject;
            public int fingersCount;
            public SlidePhase slidePhase;
            /// <summary>The pointer's screen position before this move.</summary>
            public Vector2 screenPosition;
            /// <summary>The pointer's move on screen since the last event.</summary>
            public Vector2 screenPositionDelta;
        }

        public delegate void GestureSlideHandler(ref GestureSlideDesc gestureSlideDesc);
        public event GestureSlideHandler OnGestureSlide;

        private bool _bActive;
        private Vector2 _lastPosition;
        private GestureSlideDesc _desc;

        /// <summary>
        /// fingers is the number of pointers down, position the first one's screen position and
        /// objectUnderPointer what it pressed on (read only when the slide begins). A change in the
        /// number of fingers raises nothing but is carried by the next event.
        /// </summary>
        public void Process(int fingers, Vector2 position, GameObject objectUnderPointer)
        {
            if (fingers > 0)
            {
                if (!_bActive)
                {
                    _bActive = true;
                    _desc.selectedObject = objectUnderPointer;
                    _desc.fingersCount = fingers;
                    _lastPosition = position;
                    Raise(SlidePhase.SLIDE_BEGAN, position, Vector2.zero);
                }
                else if (fingers != _desc.fingersCount)
                {
                    // The first pointer may now be another finger, so no move is measured.
                    _desc.fingersCount = fingers;
                    _lastPosition = position;
                }
                else if (position != _lastPosition)
                {
                    Vector2 previous = _lastPosition;
                    _lastPosition = position;
                    Raise(SlidePhase.SLIDE_MOVED, previous, position - previous);
                }
            }
            else if (_bActive)
            {
                _bActive = false;
                Raise(SlidePhase.SLIDE_ENDED, _lastPosition, Vector2.zero);
            }
        }

        public void Reset()
        {
            _bActive = false;
        }

        private void Raise(SlidePhase phase, Vector2 screenPosition, Vector2 screenPositionDelta)
        {
            _desc.slidePhase = phase;
            _desc.screenPosition = screenPosition;
            _desc.screenPositionDelta = screenPositionDelta;
            if (OnGestureSlide != null)
            {
                GestureSlideDesc desc = _desc;
                OnGestureSlide(ref desc);
            }
        }
    }
}
