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
        public int pointerId { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    // The host's pointer (one finger, pointerId 0). Each call delivers the event as Unity's event system does:
    // to the given object or, when it has no enabled handler of that kind, to its nearest ancestor that has one,
    // calling every active and enabled component there that implements the handler.
    public static class Pointer
    {
        static Vector2 position;

        static Pointer()
        {
            Engine.ResetHooks += () => { position = Vector2.zero; };
        }

        public static void Down(GameObject go)
        {
            position = go.transform.position;
            Send<IPointerDownHandler>(go, (h, e) => h.OnPointerDown(e));
        }

        public static void Up(GameObject go)
        {
            Send<IPointerUpHandler>(go, (h, e) => h.OnPointerUp(e));
        }

        public static void Click(GameObject go)
        {
            Send<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e));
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
            position += delta;
            Send<IDragHandler>(go, (h, e) => h.OnDrag(e));
        }

        static void Send<T>(GameObject go, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            var e = new PointerEventData(null) { position = position, pointerId = 0 };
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
