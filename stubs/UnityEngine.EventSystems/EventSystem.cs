// Stand-in for the engine's event system (UnityEngine.EventSystems): the device's single pointer.
// The host presses, drags and releases on objects; the pointer events go to the handlers the way
// the engine's touch input sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem active;
        private static PointerEventData pointer;
        private static List<GameObject> hovered = new List<GameObject>();

        static EventSystem() { Player.FrameReset += () => { pointer = null; hovered.Clear(); }; }

        public static EventSystem current
        {
            get { return active != null ? active : active = new GameObject("EventSystem").AddComponent<EventSystem>(); }
        }

        public int pixelDragThreshold { get; set; } = 10;

        private void OnEnable() { active = this; }

        /// <summary>Presses and at once releases the pointer on the object.</summary>
        public static void Tap(GameObject target)
        {
            Press(target);
            Release();
        }

        /// <summary>Puts the pointer down on the object's position: pointer enter, then pointer down.</summary>
        public static void Press(GameObject target)
        {
            if (pointer != null) Release();
            Vector2 at = target.transform.position;
            Input.SetMouse(at, true);
            pointer = new PointerEventData { position = at, pressPosition = at, eligibleForClick = true };
            Hover(target);
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(pointer));
            pointer.pointerPress = pressed != null ? pressed : Handler<IPointerClickHandler>(target);
            pointer.pointerDrag = Handler<IDragHandler>(target);
        }

        /// <summary>Moves the held pointer onto the object: exit/enter, begin drag (past the threshold), drag.</summary>
        public static void DragTo(GameObject target)
        {
            if (pointer == null) return;
            Vector2 at = target.transform.position;
            pointer.delta = at - pointer.position;
            pointer.position = at;
            Input.SetMouse(at, true);
            Hover(target);
            PointerEventData p = pointer;
            if (p.pointerDrag == null) return;
            if (!p.dragging && (at - p.pressPosition).magnitude >= (active != null ? active.pixelDragThreshold : 10))
            {
                Execute<IBeginDragHandler>(p.pointerDrag, h => h.OnBeginDrag(p));
                p.dragging = true;
            }
            if (!p.dragging) return;
            if (p.pointerPress != p.pointerDrag)
            {
                Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
                p.eligibleForClick = false;
                p.pointerPress = null;
            }
            Execute<IDragHandler>(p.pointerDrag, h => h.OnDrag(p));
        }

        /// <summary>Lifts the pointer: pointer up, a click if it is still over the pressed object, end drag, exit.</summary>
        public static void Release()
        {
            PointerEventData p = pointer;
            if (p == null) return;
            Input.SetMouse(p.position, false);
            Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
            GameObject over = hovered.FirstOrDefault();
            if (p.pointerPress != null && p.eligibleForClick && p.pointerPress == Handler<IPointerClickHandler>(over))
                Execute<IPointerClickHandler>(p.pointerPress, h => h.OnPointerClick(p));
            if (p.dragging) Execute<IEndDragHandler>(p.pointerDrag, h => h.OnEndDrag(p));
            Hover(null);
            pointer = null;
        }

        /// <summary>The top-most object (last in hierarchy order) whose raycast-target graphic covers the screen point.</summary>
        public static GameObject ObjectAt(Vector2 point)
        {
            foreach (GameObject go in Player.AllObjects().Reverse())
            {
                if (!go.activeInHierarchy || !(go.transform is RectTransform rt)) continue;
                if (!go.GetComponents<Graphic>().Any(g => g.enabled && g.raycastTarget)) continue;
                Rect r = rt.rect;
                Vector3 a = rt.TransformPoint(new Vector3(r.x, r.y, 0f));
                Vector3 b = rt.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
                if (point.x >= Math.Min(a.x, b.x) && point.x <= Math.Max(a.x, b.x) && point.y >= Math.Min(a.y, b.y) && point.y <= Math.Max(a.y, b.y))
                    return go;
            }
            return null;
        }

        // Exit for the objects the pointer left, enter for the ones it is now over (each up the parent chain).
        private static void Hover(GameObject target)
        {
            var chain = new List<GameObject>();
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            PointerEventData p = pointer;
            foreach (GameObject go in hovered) if (!chain.Contains(go)) Execute<IPointerExitHandler>(go, h => h.OnPointerExit(p));
            foreach (GameObject go in chain) if (!hovered.Contains(go)) Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(p));
            hovered = chain;
        }

        private static IEnumerable<T> Receivers<T>(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return Enumerable.Empty<T>();
            return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled);
        }

        private static bool Execute<T>(GameObject go, Action<T> call)
        {
            bool any = false;
            foreach (T h in Receivers<T>(go).ToList())
            {
                any = true;
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        // The first object up the parent chain with an enabled handler of the kind.
        private static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Receivers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
        {
            GameObject handler = Handler<T>(go);
            Execute(handler, call);
            return handler;
        }
    }
}
