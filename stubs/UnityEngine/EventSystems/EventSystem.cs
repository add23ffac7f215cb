// Stand-in for the Unity engine's event system types, written from the game's calls: UIBehaviour (the base of the
// UI components), EventSystem.current, the event data and the pointer and drag handler interfaces. The host delivers
// pointer events through Host.Click, Host.PointerDown, Host.PointerUp and Host.Drag (Input.cs), the way the engine's
// input module does.
using System;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }

        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        protected virtual void Start() { }

        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The event system enabled last, or null when there is none.</summary>
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
            base.OnDisable();
        }
    }

    public abstract class BaseRaycaster : UIBehaviour { }

    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Screen position of the pointer, in pixels from the bottom-left corner.</summary>
        public Vector2 position { get; set; }

        /// <summary>How far the pointer moved since the last event, in pixels.</summary>
        public Vector2 delta { get; set; }

        /// <summary>The camera of the canvas pressed (none for an overlay canvas), or the main camera off canvases.</summary>
        public Camera pressEventCamera { get; internal set; }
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

    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
