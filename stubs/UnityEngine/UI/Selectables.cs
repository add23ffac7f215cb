// Stand-in for the Unity engine's UI controls (Selectable, Button, Toggle, Slider, Scrollbar), written from the
// game's calls. They take the pointer like the engine's: a Selectable takes pointer down and up (so they do not reach
// the objects above it), a click presses a Button or flips a Toggle, only while the control is active, enabled and
// interactable (its own flag and every CanvasGroup above it). There are no transition visuals.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private bool interactableField = true;

        [NonSerialized] private bool pointerDown, pointerInside;

        public bool interactable { get { return interactableField; } set { interactableField = value; } }

        /// <summary>Its own flag and the CanvasGroups above it.</summary>
        public virtual bool IsInteractable() { return interactableField && CanvasGroup.Allows(gameObject, true); }

        public virtual void OnPointerDown(PointerEventData eventData) { pointerDown = true; }

        public virtual void OnPointerUp(PointerEventData eventData) { pointerDown = false; }

        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; }

        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool isOnField = true;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Setting a new value tells onValueChanged.</summary>
        public bool isOn
        {
            get { return isOnField; }
            set
            {
                if (isOnField == value) return;
                isOnField = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float valueField;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get; set; } = 0f;

        public float maxValue { get; set; } = 1f;

        /// <summary>Kept between minValue and maxValue; a new value tells onValueChanged.</summary>
        public virtual float value
        {
            get { return valueField; }
            set
            {
                float v = minValue <= maxValue ? Math.Max(minValue, Math.Min(maxValue, value)) : Math.Max(maxValue, Math.Min(minValue, value));
                if (valueField == v) return;
                valueField = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        private float valueField;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        /// <summary>0 to 1; a new value tells onValueChanged (a ScrollRect listens to its scrollbars).</summary>
        public float value
        {
            get { return valueField; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (valueField == v) return;
                valueField = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
