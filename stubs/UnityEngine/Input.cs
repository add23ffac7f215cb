// Stand-in for the Unity engine's Input (one pointer: mouse button 0 and one touch), written from the game's calls,
// and the host's side of input: the pointer the host sets, and pointer events delivered to UI and scene objects the
// way the engine's event system does (each handler interface on the nearest object, up the hierarchy, that has one).
// The host's calls happen between frames; a touch released before a frame is still counted, as ended, during that
// frame and gone after it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public struct Touch
    {
        public float pressure { get; internal set; }

        public float maximumPossiblePressure { get; internal set; }
    }

    public static class Input
    {
        internal static Vector2 pointer;
        internal static bool held;
        internal static int releasedAtFrame = -1;
        internal static bool pressureSupported;
        internal static float pressure = 1f, maximumPressure = 1f;

        public static Vector3 mousePosition { get { return new Vector3(pointer.x, pointer.y, 0f); } }

        /// <summary>Button 0 is the host's pointer; other buttons are never held.</summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }

        /// <summary>1 while the pointer is pressed, and during the frame after its release.</summary>
        public static int touchCount { get { return held || (releasedAtFrame >= 0 && Time.frameCount <= releasedAtFrame + 1) ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return new Touch { pressure = pressure, maximumPossiblePressure = maximumPressure };
        }

        public static bool touchPressureSupported { get { return pressureSupported; } }

        internal static void Reset()
        {
            pointer = Vector2.zero;
            held = false;
            releasedAtFrame = -1;
            pressureSupported = false;
            pressure = maximumPressure = 1f;
        }
    }

    public static partial class Host
    {
        /// <summary>Not in the engine: the object under the pointer when a drag is released (it gets the drop), or null.</summary>
        public static GameObject DropTarget { get; set; }

        // The press in progress: what the engine's input module keeps between events.
        private static PointerEventData pressData;
        private static GameObject pressOver, pressHandler, dragHandler;
        private static bool pressDragging, eligibleForClick;

        static partial void StepInput()
        {
            if (!Input.held && Input.releasedAtFrame >= 0 && Time.frameCount > Input.releasedAtFrame + 1) Input.releasedAtFrame = -1;
        }

        static partial void ResetInput()
        {
            Input.Reset();
            EventSystem.current = null;
            DropTarget = null;
            pressData = null;
            pressOver = pressHandler = dragHandler = null;
            pressDragging = eligibleForClick = false;
        }

        /// <summary>Not in the engine: sets the raw pointer (mouse button 0 and one touch) as the next frame reads it.</summary>
        public static void SetPointer(Vector2 screenPosition, bool pressed)
        {
            Input.pointer = screenPosition;
            if (pressed == Input.held) return;
            Input.held = pressed;
            Input.releasedAtFrame = pressed ? -1 : Time.frameCount;
        }

        /// <summary>Not in the engine: whether the device reports touch pressure, and the touch's pressure.</summary>
        public static void SetTouchPressure(bool supported, float pressure, float maximumPossiblePressure = 1f)
        {
            Input.pressureSupported = supported;
            Input.pressure = pressure;
            Input.maximumPressure = maximumPossiblePressure;
        }

        /// <summary>
        /// Not in the engine: an object, active or not, by its path from a root object ("Root/Child/Grandchild"), or by
        /// its name alone when the path has no '/' and one object has that name. Null when there is none. A step
        /// "Name[i]" takes the i-th child (from 0) of that name, where several share it.
        /// </summary>
        public static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Trim('/');
            int slash = path.IndexOf('/');
            if (slash < 0)
            {
                var named = AllGameObjects().Where(g => g.name == path).ToList();
                if (named.Count > 1)
                    throw new ArgumentException("More than one object is named '" + path + "': give its path from a root object");
                return named.FirstOrDefault();
            }
            string rootName = path.Substring(0, slash), rest = path.Substring(slash + 1);
            foreach (var root in RootObjects)
            {
                if (root.name != rootName) continue;
                Transform found = root.transform;
                foreach (string step in rest.Split('/'))
                {
                    int bracket = step.EndsWith("]") ? step.LastIndexOf('[') : -1;
                    if (bracket < 0) found = found.Find(step);
                    else
                    {
                        string name = step.Substring(0, bracket);
                        int index = int.Parse(step.Substring(bracket + 1, step.Length - bracket - 2));
                        found = found.Cast<Transform>().Where(child => child.name == name).ElementAtOrDefault(index);
                    }
                    if (found == null) break;
                }
                if (found != null) return found.gameObject;
            }
            return null;
        }

        /// <summary>Not in the engine: a tap on target (pointer down, up and click), at target's place on screen.</summary>
        public static void Click(GameObject target) { Click(target, ScreenPointOf(target)); }

        /// <summary>Not in the engine: a tap on target at a given screen point.</summary>
        public static void Click(GameObject target, Vector2 screenPosition)
        {
            PointerDown(target, screenPosition);
            PointerUp(target, screenPosition);
        }

        /// <summary>Not in the engine: the pointer goes down on target (it stays down until PointerUp).</summary>
        public static void PointerDown(GameObject target) { PointerDown(target, ScreenPointOf(target)); }

        public static void PointerDown(GameObject target, Vector2 screenPosition)
        {
            if (pressData != null) PointerUp(null, Input.pointer);
            SetPointer(screenPosition, true);
            if (!Reachable(target)) return;
            var data = new PointerEventData(EventSystem.current) { position = screenPosition, pressEventCamera = CameraFor(target) };
            pressData = data;
            pressOver = target;
            eligibleForClick = true;
            pressDragging = false;
            for (Transform t = target.transform; t != null; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
            pressHandler = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? EventHandler<IPointerClickHandler>(target);
            dragHandler = EventHandler<IDragHandler>(target);
        }

        /// <summary>Not in the engine: the pointer comes up over target (null: over nothing that takes the pointer).</summary>
        public static void PointerUp(GameObject target) { PointerUp(target, target != null ? ScreenPointOf(target) : (Vector2)Input.mousePosition); }

        public static void PointerUp(GameObject target, Vector2 screenPosition)
        {
            SetPointer(screenPosition, false);
            PointerEventData data = pressData;
            if (data == null) return;
            pressData = null;
            GameObject over = Reachable(target) ? target : null;
            data.delta = screenPosition - data.position;
            data.position = screenPosition;
            if (pressHandler != null)
            {
                Execute<IPointerUpHandler>(pressHandler, h => h.OnPointerUp(data));
                GameObject clickHandler = over != null ? EventHandler<IPointerClickHandler>(over) : null;
                if (eligibleForClick && pressHandler == clickHandler) Execute<IPointerClickHandler>(pressHandler, h => h.OnPointerClick(data));
            }
            if (pressDragging && dragHandler != null)
            {
                if (over != null) ExecuteHierarchy<IDropHandler>(over, h => h.OnDrop(data));
                Execute<IEndDragHandler>(dragHandler, h => h.OnEndDrag(data));
            }
            if (pressOver != null) ExecuteHierarchy<IPointerExitHandler>(pressOver, h => h.OnPointerExit(data));
            pressOver = pressHandler = dragHandler = null;
            pressDragging = false;
        }

        /// <summary>
        /// Not in the engine: a whole drag from target by delta screen pixels: pointer down, begin drag, drag, then
        /// release over DropTarget: pointer up, drop on DropTarget (if set), end drag, the engine's order.
        /// </summary>
        public static void Drag(GameObject target, Vector2 delta)
        {
            DragBegin(target, delta);
            DragRelease();
        }

        /// <summary>Not in the engine: the first half of Drag: the pointer goes down on target and drags by delta, and stays down.</summary>
        public static void DragBegin(GameObject target, Vector2 delta)
        {
            PointerDown(target);
            if (pressData == null) return;
            DragMove(delta);
        }

        /// <summary>
        /// Not in the engine: the pointer, held down, moves by delta screen pixels. The first move begins the drag
        /// where the pointer went down (as if the engine's drag threshold were zero), then drags.
        /// </summary>
        public static void DragMove(Vector2 delta)
        {
            PointerEventData data = pressData;
            if (data == null) { SetPointer((Vector2)Input.mousePosition + delta, Input.held); return; }
            if (dragHandler != null && !pressDragging)
            {
                data.delta = Vector2.zero;
                Execute<IBeginDragHandler>(dragHandler, h => h.OnBeginDrag(data));
                pressDragging = true;
            }
            data.delta = delta;
            data.position = data.position + delta;
            SetPointer(data.position, true);
            if (dragHandler == null) return;
            if (pressHandler != dragHandler)
            {
                if (pressHandler != null) Execute<IPointerUpHandler>(pressHandler, h => h.OnPointerUp(data));
                eligibleForClick = false;
                pressHandler = null;
            }
            Execute<IDragHandler>(dragHandler, h => h.OnDrag(data));
        }

        /// <summary>Not in the engine: the second half of Drag: the pointer comes up over DropTarget.</summary>
        public static void DragRelease()
        {
            Vector2 at = pressData != null ? pressData.position : (Vector2)Input.mousePosition;
            PointerUp(DropTarget, at);
        }

        // ---- delivery ----------------------------------------------------------------------------

        // Whether the pointer can reach go: active, not under a CanvasGroup that blocks or disables it, its canvas's
        // GraphicRaycaster (if any) enabled, and, if go has graphics, one of them a live raycast target.
        private static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            if (!CanvasGroup.Allows(go, false) || !CanvasGroup.Allows(go, true)) return false;
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                var raycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
                if (raycaster != null && !raycaster.enabled) return false;
            }
            var graphics = go.GetComponents<Graphic>();
            return graphics.Length == 0 || graphics.Any(g => g.enabled && g.raycastTarget);
        }

        private static bool Takes(Component c) { return !(c is Behaviour b) || b.isActiveAndEnabled; }

        // Calls every live handler of the kind on go; an exception is logged and the rest still run.
        private static bool Execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!(c is T handler) || !Takes(c)) continue;
                any = true;
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        // The nearest object, from go up, with a live handler of the kind.
        private static GameObject EventHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (t.gameObject.GetComponents<Component>().Any(c => c is T && Takes(c))) return t.gameObject;
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject handler = EventHandler<T>(go);
            if (handler != null) Execute(handler, call);
            return handler;
        }

        private static Camera CameraFor(GameObject go)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            return canvas != null ? canvas.EventCamera : Camera.main;
        }

        // Where target shows on the screen: its rectangle's centre on a canvas, its position seen by the main camera
        // off canvases, else where the pointer is.
        private static Vector2 ScreenPointOf(GameObject target)
        {
            if (target == null) return Input.mousePosition;
            Canvas canvas = target.GetComponentInParent<Canvas>();
            if (canvas != null) canvas.RootCanvas.PlaceRoot();
            Vector3 world = target.transform.position;
            if (target.transform is RectTransform rt)
            {
                Rect r = rt.rect;
                world = rt.TransformPoint(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f));
            }
            Camera cam = canvas != null ? canvas.EventCamera : Camera.main;
            if (cam == null) return canvas != null ? new Vector2(world.x, world.y) : (Vector2)Input.mousePosition;
            Vector3 sp = cam.WorldToScreenPoint(world);
            return new Vector2(sp.x, sp.y);
        }
    }
}
