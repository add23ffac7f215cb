// Stand-in for the Unity engine's Canvas, CanvasGroup, Font, FontStyle and VerticalWrapMode, written from the game's
// calls. A root canvas (one with no canvas above it) that is not in world space sizes its rectangle to the screen
// in canvas units (pixels over the scale factor) and places itself: at the screen's centre in pixels for an overlay
// canvas, or filling the camera's view at planeDistance for a camera canvas. It does so when enabled, every frame and
// on ForceUpdateCanvases.
using System;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        private float scaleFactorField = 1f;

        /// <summary>The host sets this as the scene would; the engine's default is an overlay canvas.</summary>
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public Camera worldCamera { get; set; }

        public float planeDistance { get; set; } = 100f;

        public bool overrideSorting { get; set; }

        /// <summary>From a CanvasScaler on the canvas when there is one.</summary>
        public float scaleFactor
        {
            get
            {
                var scaler = gameObject.GetComponent<CanvasScaler>();
                return scaler != null && scaler.enabled ? scaler.ScaleFactorFor(scaleFactorField) : scaleFactorField;
            }
            set { scaleFactorField = value; }
        }

        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.gameObject.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        public static void ForceUpdateCanvases()
        {
            foreach (var canvas in Host.Live<Canvas>()) canvas.PlaceRoot();
        }

        // Whether this canvas drives its own rectangle and transform from the screen.
        internal bool DrivesRoot { get { return renderMode != RenderMode.WorldSpace && isRootCanvas; } }

        internal Vector2 CanvasSize
        {
            get
            {
                float s = scaleFactor;
                if (s <= 0f) s = 1f;
                return new Vector2(Screen.width / s, Screen.height / s);
            }
        }

        // The camera that sees this canvas's elements: none for an overlay canvas.
        internal Camera EventCamera
        {
            get
            {
                Canvas root = RootCanvas;
                if (root.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (root.renderMode == RenderMode.ScreenSpaceCamera) return root.worldCamera;
                return root.worldCamera != null ? root.worldCamera : Camera.main;
            }
        }

        internal Canvas RootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.gameObject.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        private void OnEnable() { PlaceRoot(); }

        internal override void EngineUpdate() { PlaceRoot(); }

        internal void PlaceRoot()
        {
            if (!DrivesRoot) return;
            float s = scaleFactor;
            Camera cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (cam == null)
            {
                transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                transform.rotation = Quaternion.identity;
                transform.localScale = new Vector3(s, s, s);
                return;
            }
            Transform ct = cam.transform;
            transform.rotation = ct.rotation;
            transform.position = ct.position + ct.forward * planeDistance;
            float viewHeight = cam.orthographic
                ? 2f * cam.orthographicSize
                : 2f * planeDistance * (float)Math.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f);
            float unit = viewHeight / Screen.height * s;
            transform.localScale = new Vector3(unit, unit, unit);
        }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        private float alphaField = 1f;

        public float alpha { get { return alphaField; } set { alphaField = Mathf.Clamp01(value); } }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        // Whether the groups on go and above it let the pointer reach go, or let it be used.
        internal static bool Allows(GameObject go, bool forInteraction)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (forInteraction ? !g.interactable : !g.blocksRaycasts) return false;
                }
            return true;
        }
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public sealed partial class Font : Object
    {
        public Font() { name = ""; }

        public Font(string name) { this.name = name; }
    }
}
