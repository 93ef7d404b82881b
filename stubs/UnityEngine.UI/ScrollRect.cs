// Stand-in for UnityEngine.UI.ScrollRect and UnityEngine.Canvas (Unity UI): the scroll position the game sets and
// reads; no content layout, no rendering.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] float m_HorizontalNormalizedPosition;

        public float horizontalNormalizedPosition
        {
            get => m_HorizontalNormalizedPosition;
            set => m_HorizontalNormalizedPosition = value;
        }
    }
}

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }
}
