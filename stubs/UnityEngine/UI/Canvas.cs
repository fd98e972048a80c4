// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (UnityEngine): they hold their values.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private bool _overrideSorting;
        [SerializeField] private int _sortingOrder;

        public bool overrideSorting
        {
            get { return _overrideSorting; }
            set { _overrideSorting = value; }
        }

        // A nested canvas that does not override sorting takes its order from the canvas above it.
        public int sortingOrder
        {
            get
            {
                Canvas parentCanvas = _overrideSorting ? null : ParentCanvas();
                return parentCanvas != null ? parentCanvas.sortingOrder : _sortingOrder;
            }
            set { _sortingOrder = value; }
        }

        private Canvas ParentCanvas()
        {
            Transform parent = transform.parent;
            return parent != null ? parent.GetComponentInParent<Canvas>() : null;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }
    }

    public sealed class CanvasRenderer : Component
    {
        [SerializeField] private float _alpha = 1f;

        public float GetAlpha()
        {
            return _alpha;
        }

        public void SetAlpha(float alpha)
        {
            _alpha = alpha;
        }
    }
}
