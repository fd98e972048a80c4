// Stand-in for Unity's Shadow effect (UnityEngine.UI): holds its colour.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        [SerializeField] private Color _effectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return _effectColor; }
            set { _effectColor = value; }
        }
    }
}
