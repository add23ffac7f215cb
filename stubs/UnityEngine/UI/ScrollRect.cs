// Stand-in for the Unity engine's ScrollRect, written from the game's calls. A drag scrolls the content by the
// pointer's movement in the view's units and leaves a velocity that decays (inertia) afterwards; the position stays
// between 0 and 1 (the ends clamp, with no elastic overshoot). When the content is larger than the view, the
// normalized positions are read from and written to the content's place as in the engine; when the sizes give nothing
// to scroll (a scene built without sizes), the position is kept as a value and a drag across the whole view (or the
// whole screen, for a view of no size) scrolls from one end to the other. onValueChanged is told once a frame when the
// position moved; scrollbars follow and lead the position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 kept;
        [NonSerialized] private bool dragging;
        [NonSerialized] private Vector2 dragStartCursor, dragStartPosition, previousPosition;
        [NonSerialized] private Scrollbar listenedHorizontal, listenedVertical;

        public RectTransform content { get; set; }

        /// <summary>The visible area; the ScrollRect's own rectangle when none is set.</summary>
        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public bool inertia { get; set; } = true;

        public float decelerationRate { get; set; } = 0.135f;

        public Scrollbar horizontalScrollbar { get; set; }

        public Scrollbar verticalScrollbar { get; set; }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        /// <summary>In the content's units a second.</summary>
        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
        }

        /// <summary>0 shows the left end, 1 the right end.</summary>
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }

        /// <summary>0 shows the bottom, 1 the top.</summary>
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }

        protected override void OnEnable()
        {
            base.OnEnable();
            listenedHorizontal = horizontalScrollbar;
            listenedVertical = verticalScrollbar;
            if (listenedHorizontal != null) listenedHorizontal.onValueChanged.AddListener(SetHorizontalFromScrollbar);
            if (listenedVertical != null) listenedVertical.onValueChanged.AddListener(SetVerticalFromScrollbar);
            previousPosition = normalizedPosition;
        }

        protected override void OnDisable()
        {
            if (listenedHorizontal != null) listenedHorizontal.onValueChanged.RemoveListener(SetHorizontalFromScrollbar);
            if (listenedVertical != null) listenedVertical.onValueChanged.RemoveListener(SetVerticalFromScrollbar);
            listenedHorizontal = listenedVertical = null;
            dragging = false;
            velocity = Vector2.zero;
            base.OnDisable();
        }

        private void SetHorizontalFromScrollbar(float value) { SetNormalized(0, value); }

        private void SetVerticalFromScrollbar(float value) { SetNormalized(1, value); }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            velocity = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(View, eventData.position, eventData.pressEventCamera, out dragStartCursor);
            dragStartPosition = normalizedPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive()) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(View, eventData.position, eventData.pressEventCamera, out Vector2 cursor)) return;
            Vector2 moved = cursor - dragStartCursor;
            if (horizontal) SetNormalized(0, Mathf.Clamp01(dragStartPosition.x - moved.x / ScrollLength(0)));
            if (vertical) SetNormalized(1, Mathf.Clamp01(dragStartPosition.y - moved.y / ScrollLength(1)));
        }

        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

        // The engine does this in LateUpdate; here it runs just before the scripts' LateUpdate.
        internal override void EngineUpdate()
        {
            float dt = Time.unscaledDeltaTime;
            Vector2 position = normalizedPosition;
            if (dt > 0f)
            {
                if (dragging && inertia)
                {
                    Vector2 newVelocity = new Vector2(-(position.x - previousPosition.x) * ScrollLength(0), -(position.y - previousPosition.y) * ScrollLength(1)) / dt;
                    velocity = Vector2.Lerp(velocity, newVelocity, dt * 10f);
                }
                else if (!dragging && inertia && velocity != Vector2.zero)
                {
                    Vector2 v = velocity;
                    float decay = (float)Math.Pow(decelerationRate, dt);
                    for (int axis = 0; axis < 2; axis++)
                    {
                        float va = (axis == 0 ? v.x : v.y) * decay;
                        if (Math.Abs(va) < 1f || !(axis == 0 ? horizontal : vertical)) va = 0f;
                        if (va != 0f)
                        {
                            float next = GetNormalized(axis) - va * dt / ScrollLength(axis);
                            if (next < 0f || next > 1f) { next = Mathf.Clamp01(next); va = 0f; }
                            SetNormalized(axis, next);
                        }
                        if (axis == 0) v.x = va; else v.y = va;
                    }
                    velocity = v;
                    position = normalizedPosition;
                }
                else if (!inertia) velocity = Vector2.zero;
            }
            if (position != previousPosition)
            {
                previousPosition = position;
                if (horizontalScrollbar != null) horizontalScrollbar.value = position.x;
                if (verticalScrollbar != null) verticalScrollbar.value = position.y;
                onValueChanged.Invoke(position);
            }
        }

        private RectTransform View { get { return viewport != null ? viewport : transform as RectTransform; } }

        // How far the content can move along an axis, in the view's units; 0 or less when it fits in the view.
        private float Hidden(int axis, out float viewMin, out float contentMin)
        {
            viewMin = contentMin = 0f;
            RectTransform view = View;
            if (content == null || view == null) return 0f;
            Rect vr = view.rect;
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            float cMin = float.MaxValue, cMax = float.MinValue;
            foreach (var c in corners)
            {
                Vector3 local = view.InverseTransformPoint(c);
                float a = axis == 0 ? local.x : local.y;
                cMin = Math.Min(cMin, a);
                cMax = Math.Max(cMax, a);
            }
            viewMin = axis == 0 ? vr.x : vr.y;
            contentMin = cMin;
            return (cMax - cMin) - (axis == 0 ? vr.width : vr.height);
        }

        private float ScrollLength(int axis)
        {
            float hidden = Hidden(axis, out _, out _);
            if (hidden > 1e-4f) return hidden;
            RectTransform view = View;
            float size = view == null ? 0f : axis == 0 ? view.rect.width : view.rect.height;
            if (size > 1e-4f) return size;
            return axis == 0 ? Screen.width : Screen.height;
        }

        private float GetNormalized(int axis)
        {
            float hidden = Hidden(axis, out float viewMin, out float contentMin);
            if (hidden > 1e-4f) return (viewMin - contentMin) / hidden;
            return axis == 0 ? kept.x : kept.y;
        }

        private void SetNormalized(int axis, float value)
        {
            if (axis == 0) kept.x = value; else kept.y = value;
            float hidden = Hidden(axis, out float viewMin, out float contentMin);
            if (hidden <= 1e-4f) return;
            float offset = (viewMin - value * hidden) - contentMin;
            if (Math.Abs(offset) < 1e-6f) return;
            // Move the content by offset along the axis of the view, expressed in the content's parent's units.
            RectTransform view = View;
            Vector3 worldFrom = view.TransformPoint(Vector3.zero);
            Vector3 worldTo = view.TransformPoint(axis == 0 ? new Vector3(offset, 0f, 0f) : new Vector3(0f, offset, 0f));
            Transform p = content.parent;
            Vector3 localMove = p == null ? worldTo - worldFrom : p.InverseTransformPoint(worldTo) - p.InverseTransformPoint(worldFrom);
            content.localPosition += localMove;
        }
    }
}
