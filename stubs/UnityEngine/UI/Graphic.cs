// Stand-in for Unity's Graphic, Text, Image and RawImage (UnityEngine.UI): they hold their values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string _text = string.Empty;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        // The rect takes the sprite's size at the canvas's 100 reference pixels a unit.
        public void SetNativeSize()
        {
            if (_sprite != null && rectTransform != null)
            {
                Vector3 size = _sprite.bounds.size;
                // Unlike Unity, which sets anchorMax to anchorMin before setting sizeDelta, this
                // leaves the anchors alone, so the rect gets the sprite's size only if they
                // already meet.
                rectTransform.sizeDelta = new Vector2(size.x * 100f, size.y * 100f);
            }
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture _texture;
        [SerializeField] private Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return _texture; }
            set { _texture = value; }
        }

        public Rect uvRect
        {
            get { return _uvRect; }
            set { _uvRect = value; }
        }
    }
}
