// Stand-in for the Unity engine's UI graphics (Graphic, MaskableGraphic, Image, Text) and Mask, written from the
// game's calls. Nothing is drawn: each holds what a player would see (text, sprite, colour, fill) for the host to
// read, and whether it catches the pointer (raycastTarget).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color colorField = Color.white;

        public virtual Color color { get { return colorField; } set { colorField = value; } }

        /// <summary>Whether the pointer can hit this graphic.</summary>
        public bool raycastTarget { get; set; } = true;

        public virtual Material material { get; set; }

        private static Material defaultGraphicMaterial;

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial ?? (defaultGraphicMaterial = new Material(Shader.Find("UI/Default"))); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        private float fillAmountField = 1f;

        /// <summary>How the sprite is drawn; the scene sets it, the host reads it (Filled: fillAmount shows).</summary>
        public Type type { get; set; } = Type.Simple;

        /// <summary>Which way a Filled image fills; the scene sets it.</summary>
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

        public Sprite sprite { get; set; }

        /// <summary>How much of the image shows, 0 to 1.</summary>
        public float fillAmount { get { return fillAmountField; } set { fillAmountField = Mathf.Clamp01(value); } }

        /// <summary>Sizes the rectangle to the sprite's pixels (at the canvas's 100 reference pixels a unit).</summary>
        public void SetNativeSize()
        {
            if (sprite == null) return;
            float ppu = sprite.pixelsPerUnit / 100f;
            if (ppu <= 0f) ppu = 1f;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(sprite.rect.width / ppu, sprite.rect.height / ppu);
        }
    }

    public class Text : MaskableGraphic
    {
        private string textField = "";

        public Text() { color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }

        /// <summary>Never null: null is kept as "".</summary>
        public virtual string text { get { return textField; } set { textField = value ?? ""; } }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public FontStyle fontStyle { get; set; } = FontStyle.Normal;

        public bool resizeTextForBestFit { get; set; }

        public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour { }
}
