// Stand-in for Unity's ScrollRect (UnityEngine.UI): drags move the content, which then coasts on its velocity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Movement is unrestricted, with inertia: the content is never pulled back inside the view.
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// The rate is fixed here; Unity's decelerationRate has this same default but can be set,
        /// and its inertia can be switched off.
        /// </summary>
        private const float DecelerationRate = 0.135f;

        [SerializeField] private RectTransform _content;

        private Vector2 _velocity;
        private bool _dragging;
        private Vector2 _pointerStartCursor;
        private Vector3 _contentStartPosition;
        private Vector3 _prevPosition;

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                float contentMin, contentSize, viewMin, viewSize;
                GetBounds(out contentMin, out contentSize, out viewMin, out viewSize);
                if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                {
                    return viewMin > contentMin ? 1f : 0f;
                }
                return (viewMin - contentMin) / (contentSize - viewSize);
            }
            set
            {
                if (_content == null)
                {
                    return;
                }
                float contentMin, contentSize, viewMin, viewSize;
                GetBounds(out contentMin, out contentSize, out viewMin, out viewSize);
                float newContentMin = viewMin - value * (contentSize - viewSize);
                Vector3 position = _content.localPosition;
                float newX = position.x + newContentMin - contentMin;
                if (Mathf.Abs(position.x - newX) > 0.01f)
                {
                    _content.localPosition = new Vector3(newX, position.y, position.z);
                    _velocity = new Vector2(0f, _velocity.y);
                }
            }
        }

        public virtual void StopMovement()
        {
            _velocity = Vector2.zero;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            _velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || _content == null)
            {
                return;
            }
            _pointerStartCursor = eventData.position;
            _contentStartPosition = _content.localPosition;
            _dragging = true;
        }

        // Screen pixels are canvas units here: the content follows the pointer one to one.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            // Both axes always follow the pointer here; Unity's ScrollRect moves only along the
            // axes its horizontal and vertical switches allow.
            Vector2 offset = eventData.position - _pointerStartCursor;
            _content.localPosition = new Vector3(_contentStartPosition.x + offset.x, _contentStartPosition.y + offset.y, _contentStartPosition.z);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            _dragging = false;
        }

        protected virtual void OnDisable()
        {
            _dragging = false;
            _velocity = Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            if (_content == null)
            {
                return;
            }
            float deltaTime = Time.unscaledDeltaTime;
            Vector3 position = _content.localPosition;
            if (!_dragging && (_velocity.x != 0f || _velocity.y != 0f))
            {
                float decay = Mathf.Pow(DecelerationRate, deltaTime);
                float vx = _velocity.x * decay;
                float vy = _velocity.y * decay;
                if (Mathf.Abs(vx) < 1f)
                {
                    vx = 0f;
                }
                if (Mathf.Abs(vy) < 1f)
                {
                    vy = 0f;
                }
                _velocity = new Vector2(vx, vy);
                position = new Vector3(position.x + vx * deltaTime, position.y + vy * deltaTime, position.z);
                _content.localPosition = position;
            }
            if (_dragging && deltaTime > 0f)
            {
                Vector2 newVelocity = new Vector2((position.x - _prevPosition.x) / deltaTime, (position.y - _prevPosition.y) / deltaTime);
                _velocity = Vector2.Lerp(_velocity, newVelocity, deltaTime * 10f);
            }
            _prevPosition = position;
        }

        // The content's horizontal extent and the view's, both in the view's space (the content's parent).
        private void GetBounds(out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            RectTransform view = _content != null ? _content.parent as RectTransform : null;
            if (view == null)
            {
                view = GetComponent<RectTransform>();
            }
            Rect viewRect = view != null ? view.rect : new Rect();
            viewMin = viewRect.xMin;
            viewSize = viewRect.width;
            Rect contentRect = _content != null ? _content.rect : new Rect();
            contentMin = (_content != null ? _content.localPosition.x : 0f) + contentRect.xMin;
            contentSize = contentRect.width;
            if (contentSize < viewSize)
            {
                contentMin -= (viewSize - contentSize) * 0.5f;
                contentSize = viewSize;
            }
        }
    }
}
