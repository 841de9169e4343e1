// Stand-in for UnityEngine.UI (Unity UI) and the canvas types of UnityEngine: components that hold their state and draw nothing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour { }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        // Overlay canvas: a screen point is a world point; the result is in the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            // The camera is ignored and this always returns true; Unity uses the camera for
            // non-overlay canvases and returns false when the point's ray misses the rect's plane.
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Color color { get; set; } = Color.white;

        // The nearest Canvas on this object or above it.
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The pointer button in eventData is ignored here; Unity's Button reacts only to the
            // left button.
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool on;

        // Setting a different value fires onValueChanged with the new value.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        string current = "";

        public ContentType contentType { get; set; }
        public int characterLimit { get; set; }

        // Keeps only what the content type accepts (IntegerNumber: digits and a leading minus), cut to characterLimit (0 = no limit).
        public string text
        {
            get { return current; }
            set
            {
                string s = value ?? "";
                // Only IntegerNumber is filtered; Unity's InputField also validates the other
                // restricted types such as DecimalNumber and Alphanumeric.
                if (contentType == ContentType.IntegerNumber)
                {
                    var sb = new System.Text.StringBuilder();
                    foreach (char c in s)
                        if (char.IsDigit(c) || (c == '-' && sb.Length == 0)) sb.Append(c);
                    s = sb.ToString();
                }
                if (characterLimit > 0 && s.Length > characterLimit) s = s.Substring(0, characterLimit);
                current = s;
            }
        }

        /// <summary>
        /// Does nothing here; in Unity it selects the field and starts editing.
        /// </summary>
        public void ActivateInputField() { }
    }

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; } = -1;
    }
}
