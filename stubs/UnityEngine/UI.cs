// Stand-in for the Unity engine: the UI components (values only, nothing drawn), UnityEvent and the pointer
// handler interfaces, and the store's Product.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// A button fires only through onClick.Invoke, which calls each listener from a copy of the
    /// list. The graphics keep their values and draw nothing.
    /// </summary>
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public List<GameObject> hovered = new List<GameObject>();
    }

    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : Behaviour { }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
    }

    public class InputField : Selectable
    {
        string value = string.Empty;

        public string text
        {
            get { return value; }
            set { this.value = value ?? string.Empty; }
        }
    }

    public class Slider : Selectable
    {
        float current;

        /// <summary>
        /// In this stub, changing minValue or maxValue leaves the current value as it is. Unity's
        /// Slider clamps the current value into the new range.
        /// </summary>
        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        public bool wholeNumbers { get; set; }

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                current = wholeNumbers ? Mathf.Round(v) : v;
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
    }

    public class Toggle : Selectable { }
}

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft }
}

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; set; }
    }

    /// <summary>A product of the store. The billing service is absent: nothing here completes a purchase.</summary>
    public class Product
    {
        public ProductDefinition definition { get; set; } = new ProductDefinition();

        public string transactionID { get; set; }
    }
}
