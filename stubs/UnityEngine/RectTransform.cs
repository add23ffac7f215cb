// Stand-in for the Unity engine's RectTransform and RectTransformUtility, written from the game's calls: plain
// rectangle geometry in the parent's rectangle (anchors, pivot, sizeDelta, anchoredPosition, rect, world corners).
// There is no layout pass: the local position is what is stored, so a rectangle keeps its local position, not its
// anchored position, when its parent is resized later.
using System;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        private Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        private Vector2 pivotField = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaField = new Vector2(100f, 100f);

        protected RectTransform() { }

        /// <summary>Changing an anchor keeps the anchored position, as in the engine.</summary>
        public Vector2 anchorMin
        {
            get { return anchorMinField; }
            set { Vector2 keep = anchoredPosition; anchorMinField = value; anchoredPosition = keep; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxField; }
            set { Vector2 keep = anchoredPosition; anchorMaxField = value; anchoredPosition = keep; }
        }

        public Vector2 pivot
        {
            get { return pivotField; }
            set { Vector2 keep = anchoredPosition; pivotField = value; anchoredPosition = keep; }
        }

        /// <summary>A root canvas's size is the screen's in canvas units, whatever is set.</summary>
        public Vector2 sizeDelta
        {
            get
            {
                var canvas = gameObject != null ? gameObject.GetComponent<Canvas>() : null;
                return canvas != null && canvas.DrivesRoot ? canvas.CanvasSize : sizeDeltaField;
            }
            set { sizeDeltaField = value; }
        }

        /// <summary>The pivot's position from the anchors' reference point, in the parent's units.</summary>
        public Vector2 anchoredPosition
        {
            get { Vector3 p = localPosition; Vector2 r = AnchorReference(); return new Vector2(p.x - r.x, p.y - r.y); }
            set { Vector2 r = AnchorReference(); localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
        }

        /// <summary>In local units, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect();
                Vector2 sd = sizeDelta;
                float w = parentRect.width * (anchorMaxField.x - anchorMinField.x) + sd.x;
                float h = parentRect.height * (anchorMaxField.y - anchorMinField.y) + sd.y;
                return new Rect(-pivotField.x * w, -pivotField.y * h, w, h);
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        // The parent's rectangle in its own local units; none (a point at the origin) for a plain Transform parent.
        private Rect ParentRect()
        {
            return parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        // Where the pivot sits, in the parent's local units, when anchoredPosition is zero.
        private Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            float ax = anchorMinField.x + (anchorMaxField.x - anchorMinField.x) * pivotField.x;
            float ay = anchorMinField.y + (anchorMaxField.y - anchorMinField.y) * pivotField.y;
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Casts the screen point onto the rectangle's plane, through cam (none for a screen-space overlay canvas, where
        /// world units are pixels), and gives the hit in the rectangle's local units.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        internal static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 origin, direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
                direction = cam.orthographic
                    ? cam.transform.forward
                    : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane + 1f)) - origin;
            }
            Vector3 normal = rect.rotation * Vector3.forward;
            float denominator = Vector3.Dot(direction, normal);
            worldPoint = Vector3.zero;
            if (Math.Abs(denominator) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denominator;
            worldPoint = origin + direction * t;
            return true;
        }
    }
}
