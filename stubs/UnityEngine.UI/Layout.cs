// Stand-in for the engine's UI layout and scrolling (UnityEngine.UI): layout groups hold their
// settings and arrange nothing; a scroll rect moves its content when dragged and reports moves.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);

        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; }

        public Constraint constraint { get; set; }

        public int constraintCount { get; set; } = 2;
    }

    public class ScrollRect : UIBehaviour, IDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private ScrollRectEvent changed = new ScrollRectEvent();
        private Vector3 lastContent;

        public RectTransform content { get; set; }

        public Vector2 normalizedPosition { get; set; }

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged { get { return changed; } }

        // A drag moves the content along the axes where it is larger than the view.
        public void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Rect view = ((RectTransform)transform).rect, inner = content.rect;
            Vector2 d = eventData.delta;
            content.localPosition += new Vector3(inner.width > view.width ? d.x : 0f, inner.height > view.height ? d.y : 0f, 0f);
        }

        private void OnEnable()
        {
            if (content != null) lastContent = content.localPosition;
        }

        // Reports each frame in which the content moved (by a drag, a tween or the game).
        private void LateUpdate()
        {
            if (content == null || content.localPosition == lastContent) return;
            lastContent = content.localPosition;
            changed.Invoke(normalizedPosition);
        }
    }
}
