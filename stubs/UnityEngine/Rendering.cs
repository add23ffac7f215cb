// Stand-in for the Unity engine's 2D rendering objects: Renderer (sorting, materials, bounds, visibility to the
// cameras with the OnBecameVisible / OnBecameInvisible messages), SpriteRenderer, MeshRenderer, TextMesh,
// Sprite, Texture, Texture2D, Material and Shader. Written from the game's calls. Nothing is drawn: the
// state is kept for the game and the host to read; art is not here, a named blank Sprite stands for it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        // Sorting layers by name; "Default" is 0, other names get ids as they are first used.
        private static readonly Dictionary<string, int> sortingLayerIds = new Dictionary<string, int>();
        private static int lastSortingLayerId;

        private bool enabledField = true;
        private string sortingLayerNameField = "Default";
        private int sortingLayerIdField;
        private Material sharedMaterialField;
        private bool localBoundsSet;
        private Bounds localBoundsField;
        [NonSerialized] private Material instanceMaterial;
        [NonSerialized] private bool lastVisible;
        [NonSerialized] private int lastVisibilityFrame = -10;

        public bool enabled { get { return enabledField; } set { enabledField = value; } }

        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get { return sortingLayerNameField; }
            set
            {
                sortingLayerNameField = value ?? "";
                sortingLayerIdField = SortingLayerId(sortingLayerNameField);
            }
        }

        public int sortingLayerID
        {
            get { return sortingLayerIdField; }
            set
            {
                sortingLayerIdField = value;
                sortingLayerNameField = "";
                foreach (var pair in sortingLayerIds) if (pair.Value == value) sortingLayerNameField = pair.Key;
                if (value == 0) sortingLayerNameField = "Default";
            }
        }

        private static int SortingLayerId(string layerName)
        {
            if (layerName == "Default") return 0;
            if (!sortingLayerIds.TryGetValue(layerName, out int id)) sortingLayerIds[layerName] = id = ++lastSortingLayerId;
            return id;
        }

        internal static void ForgetSortingLayers() { sortingLayerIds.Clear(); lastSortingLayerId = 0; }

        public Material sharedMaterial
        {
            get { return sharedMaterialField; }
            set { sharedMaterialField = value; instanceMaterial = null; }
        }

        /// <summary>This renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (instanceMaterial == null)
                {
                    instanceMaterial = sharedMaterialField != null ? new Material(sharedMaterialField) : new Material(Shader.Find("Sprites/Default"));
                    sharedMaterialField = instanceMaterial;
                }
                return instanceMaterial;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>The box of what is drawn, in the object's own space (a sprite's bounds for a SpriteRenderer).</summary>
        public Bounds localBounds
        {
            get { return localBoundsSet ? localBoundsField : DefaultLocalBounds(); }
            set { localBoundsField = value; localBoundsSet = true; }
        }

        internal virtual Bounds DefaultLocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        // Whether there is anything to draw (a SpriteRenderer needs a sprite).
        internal virtual bool HasContent { get { return true; } }

        /// <summary>The world-space box around localBounds as placed by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 lo = local.min, hi = local.max;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z));
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        /// <summary>True while the renderer is enabled, active, has something to draw and its bounds fall in a live camera's view.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabledField || go == null || !go.activeInHierarchy || !HasContent) return false;
                return Camera.AnySees(bounds);
            }
        }

        // Sends OnBecameVisible / OnBecameInvisible to the object's scripts when visibility changes.
        internal override void EngineUpdate()
        {
            bool hasScripts = false;
            foreach (var c in go.components)
                if (c is MonoBehaviour && (Host.FindMethod(c.GetType(), "OnBecameVisible", 0) != null || Host.FindMethod(c.GetType(), "OnBecameInvisible", 0) != null))
                { hasScripts = true; break; }
            if (!hasScripts) { lastVisible = false; return; }
            bool wasVisible = lastVisible && lastVisibilityFrame == Time.frameCount - 1;
            bool visible = isVisible;
            lastVisible = visible;
            lastVisibilityFrame = Time.frameCount;
            if (visible != wasVisible) Host.SendToScripts(go, visible ? "OnBecameVisible" : "OnBecameInvisible");
        }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        internal override Bounds DefaultLocalBounds() { return sprite != null ? sprite.bounds : base.DefaultLocalBounds(); }

        internal override bool HasContent { get { return sprite != null; } }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;
    }

    public sealed partial class Sprite : Object
    {
        private Rect rectField;
        private Vector2 pivotField;
        private float pixelsPerUnitField = 100f;

        private Sprite() { }

        /// <summary>Not in the engine: a blank named sprite of 100 x 100 pixels at 100 pixels a unit, standing for art.</summary>
        public Sprite(string name) : this(name, 100f, 100f) { }

        /// <summary>Not in the engine: a blank named sprite of the given pixel size, pivot at its centre.</summary>
        public Sprite(string name, float width, float height, float pixelsPerUnit = 100f)
        {
            this.name = name;
            rectField = new Rect(0f, 0f, width, height);
            pivotField = new Vector2(width * 0.5f, height * 0.5f);
            pixelsPerUnitField = pixelsPerUnit;
        }

        /// <summary>pivot is given normalized (0..1 of the rect), as the engine takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                name = texture != null ? texture.name : "",
                texture = texture,
                rectField = rect,
                pivotField = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnitField = pixelsPerUnit,
            };
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get { return rectField; } }

        public Rect textureRect { get { return rectField; } }

        /// <summary>In pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get { return pivotField; } }

        public float pixelsPerUnit { get { return pixelsPerUnitField; } }

        /// <summary>In world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                float ppu = pixelsPerUnitField == 0f ? 1f : pixelsPerUnitField;
                var size = new Vector3(rectField.width / ppu, rectField.height / ppu, 0f);
                var center = new Vector3((rectField.width * 0.5f - pivotField.x) / ppu, (rectField.height * 0.5f - pivotField.y) / ppu, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture : Object
    {
        internal int widthField, heightField;

        public virtual int width { get { return widthField; } }

        public virtual int height { get { return heightField; } }
    }

    /// <summary>Keeps its pixels in memory: SetPixel / GetPixel really store and read them.</summary>
    public sealed partial class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative");
            widthField = width;
            heightField = height;
            format = textureFormat;
            pixels = new Color[width * height];
            name = "";
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= widthField || y >= heightField) return;
            pixels[y * widthField + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            if (widthField == 0 || heightField == 0) return new Color(0f, 0f, 0f, 0f);
            x = Math.Max(0, Math.Min(widthField - 1, x));
            y = Math.Max(0, Math.Min(heightField - 1, y));
            return pixels[y * widthField + x];
        }

        /// <summary>The upload to the graphics card: nothing to do here, the pixels are already stored.</summary>
        public void Apply() { }
    }

    public sealed partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader(string name) { this.name = name; }

        /// <summary>Any name is found: the stand-in has no shader code, only names and render queues.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!shaders.TryGetValue(name, out var shader)) shaders[name] = shader = new Shader(name);
            return shader;
        }

        internal static void Forget() { shaders.Clear(); }

        /// <summary>2000 (opaque geometry), or 3000 (transparent) for the "UI/" and "Sprites/" shaders.</summary>
        public int renderQueue
        {
            get { return name != null && (name.StartsWith("UI/") || name.StartsWith("Sprites/")) ? 3000 : 2000; }
        }
    }

    /// <summary>Keeps the values set on it by property name, for the game and the host to read back.</summary>
    public partial class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private int renderQueueField = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueueField = source.renderQueueField;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Shader shader { get; set; }

        /// <summary>The shader's queue until one is set.</summary>
        public int renderQueue
        {
            get { return renderQueueField >= 0 ? renderQueueField : shader != null ? shader.renderQueue : 2000; }
            set { renderQueueField = value; }
        }

        public void SetInt(string name, int value) { floats[name] = value; }

        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

        public void SetVector(string name, Vector4 value) { vectors[name] = value; }

        public Vector4 GetVector(string name) { return vectors.TryGetValue(name, out var v) ? v : new Vector4(0f, 0f, 0f, 0f); }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var t) ? t : null; }
    }
}
