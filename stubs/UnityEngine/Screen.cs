// Stand-in for the Unity engine's Screen, Camera and SystemInfo, written from the game's calls. The screen is
// 1280 x 720 pixels until the host calls Screen.SetResolution; cameras convert between world, viewport and
// screen points for real (orthographic or perspective) from their transform and the screen size.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        /// <summary>The host sets the screen size here, as a player window would.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Screen size must be positive");
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset() { width = 1280; height = 720; }
    }

    public static class SystemInfo
    {
        /// <summary>The machine's product name where the system tells it, else the machine's name.</summary>
        public static string deviceModel
        {
            get
            {
                try
                {
                    const string product = "/sys/class/dmi/id/product_name";
                    if (File.Exists(product))
                    {
                        string model = File.ReadAllText(product).Trim();
                        if (model.Length > 0) return model;
                    }
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                return Environment.MachineName;
            }
        }
    }

    public sealed partial class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        private float? aspectOverride;

        public Camera() { cameras.Add(this); }

        // Whether a live camera (enabled, active, not destroyed) sees any of the box.
        internal static bool AnySees(Bounds b)
        {
            cameras.RemoveAll(c => c.destroyed);
            foreach (var c in cameras) if (c.go != null && c.isActiveAndEnabled && c.Sees(b)) return true;
            return false;
        }

        internal static void Forget() { cameras.Clear(); }

        /// <summary>The first live camera tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                foreach (var c in cameras) if (c.go != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public bool orthographic { get; set; }

        /// <summary>Half the view's height in world units, for an orthographic camera.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>Vertical, in degrees, for a perspective camera.</summary>
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public int pixelWidth { get { return Screen.width; } }

        public int pixelHeight { get { return Screen.height; } }

        /// <summary>Width over height: the screen's, until set.</summary>
        public float aspect
        {
            get { return aspectOverride ?? (float)pixelWidth / pixelHeight; }
            set { aspectOverride = value; }
        }

        public void ResetAspect() { aspectOverride = null; }

        // Half the view's height at a distance in front of the camera.
        private float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
        }

        /// <summary>z of the result is the distance in front of the camera, in world units.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            if (halfHeight == 0f) halfHeight = 1e-6f;
            return new Vector3(local.x / (2f * halfHeight * aspect) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
        }

        /// <summary>z of the point is the distance in front of the camera, in world units.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        // Whether any of a box falls inside the view rectangle (depth is not checked, beyond being in front
        // of a perspective camera).
        internal bool Sees(Bounds b)
        {
            Vector3 lo = b.min, hi = b.max;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            bool any = false;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
                Vector3 v = WorldToViewportPoint(corner);
                if (!orthographic && v.z <= 0f) continue;
                any = true;
                minX = Math.Min(minX, v.x); maxX = Math.Max(maxX, v.x);
                minY = Math.Min(minY, v.y); maxY = Math.Max(maxY, v.y);
            }
            return any && maxX >= 0f && minX <= 1f && maxY >= 0f && minY <= 1f;
        }
    }
}
