// Stands in for the Unity engine: UI components, events and pointer clicks, with no drawing.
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
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic { public Sprite sprite; public float fillAmount = 1f; }

    public class Selectable : Behaviour { public bool interactable = true; }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        string text_ = "";
        public string text { get => text_; set => text_ = value ?? ""; }
    }

    /// <summary>
    /// A plain field here, whereas Unity's Slider clamps value to its range and raises
    /// onValueChanged when it is set.
    /// </summary>
    public class Slider : Selectable { public float value; }

    public class ScrollRect : Behaviour { public Vector2 normalizedPosition; }
}
