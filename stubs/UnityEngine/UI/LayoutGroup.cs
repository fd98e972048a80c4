// Stand-in for Unity's RectOffset (UnityEngine) and the layout classes LayoutGroup, HorizontalLayoutGroup,
// ContentSizeFitter and LayoutRebuilder (UnityEngine.UI).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private RectOffset _padding = new RectOffset();

        private bool _dirty = true;
        private int _laidOutChildren = -1;

        public RectOffset padding
        {
            get { return _padding; }
            set { _padding = value; }
        }

        // Places the active children; children's sizes are their own.
        internal abstract void SetLayout();

        internal void Rebuild()
        {
            SetLayout();
            _dirty = false;
            _laidOutChildren = ActiveChildren();
        }

        private int ActiveChildren()
        {
            int count = 0;
            for (int i = 0; i < transform.childCount; ++i)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }

        protected virtual void OnEnable()
        {
            _dirty = true;
        }

        // The canvas rebuilds a layout marked dirty (enabled, children added, removed, shown or hidden) before it
        // draws.
        protected virtual void LateUpdate()
        {
            if (_dirty || _laidOutChildren != ActiveChildren())
            {
                Rebuild();
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float _spacing;

        public float spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }
    }

    // Lays the children out left to right from the padding's top left corner, each at its own size.
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void SetLayout()
        {
            RectTransform self = GetComponent<RectTransform>();
            if (self == null)
            {
                return;
            }
            Rect area = self.rect;
            float x = area.xMin + padding.left;
            for (int i = 0; i < transform.childCount; ++i)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeSelf)
                {
                    continue;
                }
                Rect r = child.rect;
                float localX = x - r.xMin;
                float localY = (1f - self.pivot.y) * area.height - padding.top - (1f - child.pivot.y) * r.height;
                child.localPosition = new Vector3(localX, localY, child.localPosition.z);
                x += r.width + spacing;
            }
        }
    }

    // With its default fit (unconstrained) the fitter leaves the rect's size alone.
    public class ContentSizeFitter : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            foreach (LayoutGroup group in layoutRoot.GetComponentsInChildren<LayoutGroup>())
            {
                if (group.IsActive())
                {
                    group.Rebuild();
                }
            }
        }
    }
}
