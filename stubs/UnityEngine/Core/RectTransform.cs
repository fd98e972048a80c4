// Stand-in for Unity's RectTransform (UnityEngine): anchors, pivot, size and the rect they give, as Unity computes them.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _anchoredPosition;

        internal RectTransform()
        {
        }

        // Swaps a GameObject's plain Transform for a RectTransform (AddComponent<RectTransform>()).
        internal static RectTransform Replace(Transform old)
        {
            GameObject go = old.gameObject;
            RectTransform rt = new RectTransform();
            rt.gameObject = go;
            rt.parentField = old.parentField;
            rt.localRotationField = old.localRotationField;
            rt.localScaleField = old.localScaleField;
            if (old.parentField != null)
            {
                int index = old.parentField.children.IndexOf(old);
                old.parentField.children[index] = rt;
            }
            foreach (Transform c in old.children)
            {
                c.parentField = rt;
                rt.children.Add(c);
            }
            old.children.Clear();
            old.parentField = null;
            go.components[0] = rt;
            rt.SetLocalPosition(old.localPositionField);
            old.destroyed = true;
            return rt;
        }

        /// <summary>
        /// anchorMin, anchorMax and pivot are internal in this stub, so code outside the assembly
        /// can't read or set them; Unity makes all three public.
        /// </summary>
        internal Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        internal Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        internal Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return _anchoredPosition; }
            set { _anchoredPosition = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(_anchoredPosition.x, _anchoredPosition.y, localPositionField.z); }
            set
            {
                _anchoredPosition = new Vector2(value.x, value.y);
                localPositionField = new Vector3(0f, 0f, value.z);
            }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(_anchoredPosition.x - _sizeDelta.x * _pivot.x, _anchoredPosition.y - _sizeDelta.y * _pivot.y); }
            set
            {
                Vector2 o = offsetMin;
                float dx = value.x - o.x, dy = value.y - o.y;
                _sizeDelta = new Vector2(_sizeDelta.x - dx, _sizeDelta.y - dy);
                _anchoredPosition = new Vector2(_anchoredPosition.x + dx * (1f - _pivot.x), _anchoredPosition.y + dy * (1f - _pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(_anchoredPosition.x + _sizeDelta.x * (1f - _pivot.x), _anchoredPosition.y + _sizeDelta.y * (1f - _pivot.y)); }
            set
            {
                Vector2 o = offsetMax;
                float dx = value.x - o.x, dy = value.y - o.y;
                _sizeDelta = new Vector2(_sizeDelta.x + dx, _sizeDelta.y + dy);
                _anchoredPosition = new Vector2(_anchoredPosition.x + dx * _pivot.x, _anchoredPosition.y + dy * _pivot.y);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // No check on the array here: a null array throws, and one shorter than four throws
            // once the index runs past its end. Unity instead logs an error and returns for a null
            // or short array.
            Vector2 size = Size();
            float x0 = -_pivot.x * size.x, y0 = -_pivot.y * size.y;
            fourCornersArray[0] = TransformPoint(new Vector3(x0, y0, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(x0, y0 + size.y, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(x0 + size.x, y0 + size.y, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(x0 + size.x, y0, 0f));
        }

        private Vector2 Size()
        {
            RectTransform p = parentField as RectTransform;
            Vector2 ps = p != null ? p.Size() : new Vector2(0f, 0f);
            return new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
        }

        // Where anchoredPosition is measured from, in the parent's local space.
        private Vector2 AnchorReference()
        {
            RectTransform p = parentField as RectTransform;
            if (p == null)
            {
                return new Vector2(0f, 0f);
            }
            Vector2 ps = p.Size();
            float px = -p._pivot.x * ps.x, py = -p._pivot.y * ps.y;
            return new Vector2(
                px + ps.x * (_anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x),
                py + ps.y * (_anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y));
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 r = AnchorReference();
            return new Vector3(r.x + _anchoredPosition.x, r.y + _anchoredPosition.y, localPositionField.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 r = AnchorReference();
            _anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
            localPositionField = new Vector3(0f, 0f, value.z);
        }
    }
}
