// Stand-in for UnityEngine.EventSystems (Unity UI): pointer events, their handler interfaces, and Pointer, the host's way to deliver taps and drags.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    // The host's pointer (one finger, pointerId 0). Each call delivers the event as Unity's event system does:
    // to the given object or, when it has no enabled handler of that kind, to its nearest ancestor that has one,
    // calling every active and enabled component there that implements the handler.
    // Down = enter + down; Drag = begin drag (the first time after Down) + drag; Up = up + end drag (if dragging) + exit.
    public static class Pointer
    {
        static Vector2 position, pressPosition;
        static bool dragging;

        static Pointer()
        {
            Engine.ResetHooks += () => { position = pressPosition = Vector2.zero; dragging = false; };
        }

        public static void Down(GameObject go)
        {
            position = pressPosition = go.transform.position;
            dragging = false;
            Send<IPointerEnterHandler>(go, Vector2.zero, (h, e) => h.OnPointerEnter(e));
            Send<IPointerDownHandler>(go, Vector2.zero, (h, e) => h.OnPointerDown(e));
        }

        public static void Up(GameObject go)
        {
            Send<IPointerUpHandler>(go, Vector2.zero, (h, e) => h.OnPointerUp(e));
            if (dragging) Send<IEndDragHandler>(go, Vector2.zero, (h, e) => h.OnEndDrag(e));
            dragging = false;
            Send<IPointerExitHandler>(go, Vector2.zero, (h, e) => h.OnPointerExit(e));
        }

        public static void Click(GameObject go)
        {
            Send<IPointerClickHandler>(go, Vector2.zero, (h, e) => h.OnPointerClick(e));
        }

        public static void Tap(GameObject go)
        {
            Down(go);
            Up(go);
            Click(go);
        }

        // Moves the pointer by delta (screen pixels) from where it is, dragging the object.
        public static void Drag(GameObject go, Vector2 delta)
        {
            if (!dragging)
            {
                dragging = true;
                Send<IBeginDragHandler>(go, Vector2.zero, (h, e) => h.OnBeginDrag(e));
            }
            position += delta;
            Send<IDragHandler>(go, delta, (h, e) => h.OnDrag(e));
        }

        static void Send<T>(GameObject go, Vector2 delta, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            var e = new PointerEventData(null) { position = position, delta = delta, pressPosition = pressPosition, pointerId = 0 };
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    Behaviour b = c as Behaviour;
                    if (c is T && (b == null ? t.gameObject.activeInHierarchy : b.isActiveAndEnabled)) handlers.Add((T)(object)c);
                }
                if (handlers.Count == 0) continue;
                foreach (T h in handlers) call(h, e);
                return;
            }
        }
    }
}
