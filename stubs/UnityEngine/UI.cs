// Stand-in for the Unity engine: the UI components (values only, nothing drawn), UnityEvent and the pointer
// handler interfaces, and the store's Product.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public List<GameObject> hovered = new List<GameObject>();

        public Vector2 position { get; set; }

        public GameObject pointerEnter { get; set; }
    }

    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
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

        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        OnChangeEvent changed = new OnChangeEvent();
        string value = string.Empty;

        public string text
        {
            get { return value; }
            set
            {
                this.value = value ?? string.Empty;
                changed.Invoke(this.value);
            }
        }

        public OnChangeEvent onValueChanged { get { return changed; } }

        public int characterLimit { get; set; }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        SliderEvent changed = new SliderEvent();
        float current;

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        public bool wholeNumbers { get; set; }

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == current) return;
                current = v;
                changed.Invoke(v);
            }
        }

        public SliderEvent onValueChanged { get { return changed; } }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }

        public float size { get; set; }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        ToggleEvent changed = new ToggleEvent();
        bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                changed.Invoke(value);
            }
        }

        public ToggleEvent onValueChanged { get { return changed; } }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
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
