// Stands in for UnityEngine.EventSystems: pointer and drag handler interfaces, PointerEventData and the EventSystem that dispatches the driver's pointer.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        internal Vector2 pressPosition { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem cur;
        static GameObject press, drag;
        static bool dragging, eligible;
        static PointerEventData data;
        const float DragThreshold = 10;

        /// <summary>
        /// In Unity, current is null until an EventSystem exists; this getter instead creates one
        /// on a persistent object the first time it is read.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (!cur)
                {
                    var g = new GameObject("EventSystem");
                    DontDestroyOnLoad(g);
                    cur = g.AddComponent<EventSystem>();
                }
                return cur;
            }
        }

        public bool IsPointerOverGameObject() => Raycast(Input.pos) is not null;

        internal static void Reset() { press = drag = null; data = null; dragging = false; }

        /// <summary>
        /// Unity gets hits from the raycasters on each canvas and sorts them by depth. This stub
        /// needs no canvas or raycaster: the last enabled raycast-target Graphic found in a
        /// depth-first walk wins.
        /// </summary>
        static GameObject Raycast(Vector2 screen)
        {
            var world = Driver.ToWorld(screen);
            GameObject hit = null;
            void Visit(Transform t)
            {
                if (!t.go.activeInHierarchy) return;
                if (t is RectTransform r)
                    foreach (var c in t.go.comps)
                        if (c is Graphic g && g.enabled && g.raycastTarget && r.Contains(world)) { hit = t.go; break; }
                foreach (var k in t.kids) Visit(k);
            }
            foreach (var r in Driver.roots.ToArray()) if (!r.dead) Visit(r);
            return hit;
        }

        static bool Valid<T>(Component c) => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);

        static GameObject Handler<T>(GameObject g)
        {
            for (var t = g ? g.transform : null; t is not null; t = t.p)
                foreach (var c in t.go.comps) if (Valid<T>(c)) return t.go;
            return null;
        }

        static bool Execute<T>(GameObject g, Action<T> f)
        {
            if (!g) return false;
            bool any = false;
            foreach (var c in g.comps.ToArray())
                if (Valid<T>(c))
                {
                    any = true;
                    try { f((T)(object)c); } catch (Exception e) { Debug.LogException(e); }
                }
            return any;
        }

        internal static void Down()
        {
            data = new PointerEventData { position = Input.pos, pressPosition = Input.pos };
            var hit = Raycast(Input.pos);
            press = Handler<IPointerDownHandler>(hit);
            Execute<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            press ??= Handler<IPointerClickHandler>(hit);
            drag = Handler<IDragHandler>(hit);
            eligible = true;
            dragging = false;
        }

        internal static void Move()
        {
            if (data == null) return;
            Vector2 p = Input.pos;
            data.position = p;
            if (!drag) return;
            if (!dragging && Vector2.Distance(p, data.pressPosition) >= DragThreshold)
            {
                Execute<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
                dragging = true;
                eligible = false;
                if (press != drag) { Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data)); press = null; }
            }
            if (dragging) Execute<IDragHandler>(drag, h => h.OnDrag(data));
        }

        internal static void Up()
        {
            if (data == null) return;
            data.position = Input.pos;
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (press && eligible && Handler<IPointerClickHandler>(Raycast(Input.pos)) == press)
                Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            if (dragging) Execute<IEndDragHandler>(drag, h => h.OnEndDrag(data));
            Reset();
        }
    }
}
