// Stand-in for the Unity engine's UI layout and canvas helpers (layout groups, LayoutElement, AspectRatioFitter,
// CanvasScaler, GraphicRaycaster), written from the game's calls. There is no layout pass: the layout components hold
// their settings; CanvasScaler gives its canvas a scale factor; a disabled GraphicRaycaster keeps the pointer off
// its canvas.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        public bool childForceExpandWidth { get; set; } = true;

        public bool childForceExpandHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        /// <summary>-1 when not set.</summary>
        public virtual float minWidth { get; set; } = -1f;

        /// <summary>-1 when not set.</summary>
        public virtual float minHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        /// <summary>Width over height.</summary>
        public float aspectRatio { get; set; } = 1f;
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1 }

        /// <summary>The host sets the scene's mode; the engine's default keeps one canvas unit a pixel.</summary>
        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;

        /// <summary>The screen size the canvas was laid out for, with ScaleWithScreenSize.</summary>
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

        /// <summary>With ScaleWithScreenSize: 0 scales by the screen's width, 1 by its height, between blends them.</summary>
        public float matchWidthOrHeight { get; set; }

        /// <summary>The scale factor for a ConstantPixelSize canvas.</summary>
        public float scaleFactor { get; set; } = 1f;

        internal float ScaleFactorFor(float canvasDefault)
        {
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return scaleFactor;
            if (referenceResolution.x <= 0f || referenceResolution.y <= 0f) return canvasDefault;
            double logWidth = Math.Log(Screen.width / referenceResolution.x, 2);
            double logHeight = Math.Log(Screen.height / referenceResolution.y, 2);
            double weighted = logWidth + (logHeight - logWidth) * matchWidthOrHeight;
            return (float)Math.Pow(2, weighted);
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster { }
}
