// Stand-in for Unity's UnityEngine.EventSystems (pointer event data, the handler interfaces,
// ExecuteEvents, EventTrigger): own plain code so the project's scripts run outside
// Unity.
//
// Host-facing dispatch: the static class UIDispatch plays the input module. It sends a tap or a
// drag to a UI object as Unity's pointer input module does: pointer down goes up the parents to
// the first object that handles it (else to the click handler), pointer up goes to that pressed
// object, click only when the release is over the same click handler, a drag goes to the drag
// handler, then end drag. Each call returns false when
// the target cannot be reached (inactive, or a CanvasGroup above it does not block raycasts) or,
// for a tap, when the control it lands on is a Selectable that is not interactable; the one-line
// reason is then in UIDispatch.LastError (the calls don't log it themselves). They don't move the
// device pointer (InputSystem.DeviceState): the host does, e.g. in Drag's afterStep callback.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        internal GameObject pointerPress, pointerDrag;
        internal bool eligibleForClick, dragging;
    }

    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

    /// <summary>Sends an event to the handlers on an object (active and enabled components only).</summary>
    public static class ExecuteEvents
    {
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler => (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, e) => h.OnEndDrag((PointerEventData)e);

        private static List<T> Handlers<T>(GameObject go)
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        /// <summary>Runs the handler on each component of target that has it; an exception is logged and the rest still run.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            return handlers.Count > 0;
        }

        /// <summary>Executes on the first object from root up the parents that handles T; returns it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        /// <summary>The first object from root up the parents that handles T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public enum EventTriggerType
    {
        PointerDown = 2, PointerUp = 3
    }

    /// <summary>Receives every pointer event it knows and runs the entries with that eventID.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerDown;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;
        public List<Entry> triggers
        {
            get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
            set => m_Delegates = value;
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            var entries = triggers;
            for (int i = 0; i < entries.Count; i++)
                if (entries[i].eventID == id && entries[i].callback != null) entries[i].callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
    }

    /// <summary>
    /// Host-facing: the stand-in's tap and drag dispatch (see the top of this file).
    /// </summary>
    public static class UIDispatch
    {
        /// <summary>Steps of OnDrag between the start and the end of a Drag.</summary>
        public const int DragSteps = 5;

        /// <summary>Why the last call returned false (null after a call that succeeded).</summary>
        public static string LastError { get; private set; }

        /// <summary>The press in progress (after PointerDown, until its release).</summary>
        private static PointerEventData pressed;

        /// <summary>Active in hierarchy and no CanvasGroup on it or above it blocks raycasts.</summary>
        public static bool Reaches(GameObject go) => go != null && go.activeInHierarchy && Blocker(go) == null;

        private static CanvasGroup Blocker(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.blocksRaycasts) return g;
            return null;
        }

        /// <summary>The topmost UI object whose screen rect holds the point (later in the
        /// depth-first scene order draws on top), or null.</summary>
        public static GameObject RaycastAt(Vector2 screen)
        {
            GameObject hit = null;
            foreach (var go in PlayerLoop.Ordered())
                if (IsHit(go, screen)) hit = go;
            return hit;
        }

        /// <summary>A Graphic that is a raycast target, inside its rect and any RectMask2D above it, and reached.</summary>
        private static bool IsHit(GameObject go, Vector2 screen)
        {
            if (!go.activeInHierarchy) return false;
            var g = go.GetComponent<Graphic>();
            if (g == null || !g.raycastTarget || !g.enabled) return false;
            if (!((RectTransform)go.transform).ScreenRect().Contains(screen)) return false;
            for (var t = go.transform.parent; t != null; t = t.parent)
            {
                var mask = t.GetComponent<RectMask2D>();
                if (mask != null && mask.enabled && !((RectTransform)t).ScreenRect().Contains(screen)) return false;
            }
            return Blocker(go) == null;
        }

        private static string PathOf(GameObject go)
        {
            var path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        private static bool Check(GameObject target)
        {
            LastError = null;
            if (target == null) LastError = "no such object";
            else if (!target.activeInHierarchy) LastError = PathOf(target) + " is not active";
            else if (Blocker(target) is CanvasGroup g) LastError = PathOf(target) + " is blocked: the CanvasGroup on " + PathOf(g.gameObject) + " does not block raycasts";
            return LastError == null;
        }

        /// <summary>False (with LastError) when the control taken by the press is a Selectable that is not interactable.</summary>
        private static bool Interactable(GameObject control)
        {
            var s = control == null ? null : control.GetComponent<Selectable>();
            if (s == null || s.IsInteractable()) return true;
            LastError = PathOf(control) + " is not interactable";
            return false;
        }

        /// <summary>Presses on target at pos: pointer down as Unity's input module sends it.</summary>
        public static bool PointerDown(GameObject target, Vector2 pos)
        {
            if (pressed != null) Release(pos, null);
            if (!Check(target)) return false;
            var e = new PointerEventData { position = pos, eligibleForClick = true };
            pressed = e;
            var press = ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerDownHandler);
            if (press == null) press = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            e.pointerPress = press;
            e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            return Interactable(press);
        }

        /// <summary>Releases on target at pos: pointer up to the pressed object, then click when
        /// target has the same click handler. With no press in progress, pointer up goes to target.</summary>
        public static bool PointerUp(GameObject target, Vector2 pos)
        {
            bool reached = Check(target);
            string error = LastError;
            if (pressed == null)
            {
                if (!reached) return false;
                var e = new PointerEventData { position = pos };
                ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerUpHandler);
                return true;
            }
            // Judged before the click, which may change it (a tapped card locks itself).
            bool usable = reached && Interactable(pressed.pointerPress);
            if (reached) error = LastError;
            Release(pos, reached ? target : null);
            LastError = error;
            return usable;
        }

        /// <summary>Releases the press in progress at pos over whatever is there (the host's plain
        /// `release` after `down`). False when nothing is pressed.</summary>
        public static bool PointerUpPressed(Vector2 pos)
        {
            LastError = null;
            if (pressed == null) { LastError = "nothing is pressed"; return false; }
            Release(pos, RaycastAt(pos));
            return true;
        }

        /// <summary>A tap: pointer down, pointer up and click on target.</summary>
        public static bool Click(GameObject target, Vector2 pos)
        {
            PointerDown(target, pos);
            if (!Reaches(target)) return false;
            return PointerUp(target, pos);
        }

        /// <summary>Presses on target at from, begins a drag there, moves in DragSteps steps to
        /// `to` (afterStep, if given, runs after each step with the point), then releases at to:
        /// pointer up, end drag.</summary>
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, Action<Vector2> afterStep = null)
        {
            PointerDown(target, from);
            if (!Reaches(target)) return false;
            LastError = null;
            var e = pressed;
            if (e.pointerDrag != null)
            {
                e.dragging = true;
                ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
                if (e.pointerPress != e.pointerDrag)
                {
                    ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
                    e.eligibleForClick = false;
                    e.pointerPress = null;
                }
            }
            for (int i = 1; i <= DragSteps; i++)
            {
                var p = Vector2.Lerp(from, to, i / (float)DragSteps);
                e.position = p;
                if (e.dragging && e.pointerDrag != null) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
                afterStep?.Invoke(p);
                if (pressed != e) return true; // the step callback released it
            }
            Release(to, RaycastAt(to));
            return true;
        }

        private static void Release(Vector2 pos, GameObject over)
        {
            var e = pressed;
            pressed = null;
            e.position = pos;
            ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (e.pointerPress != null && e.pointerPress == click && e.eligibleForClick)
                ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerClickHandler);
            e.eligibleForClick = false;
            e.pointerPress = null;
            if (e.dragging && e.pointerDrag != null) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.endDragHandler);
            e.dragging = false;
            e.pointerDrag = null;
        }
    }
}
