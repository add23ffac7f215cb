/*
 * Snaps a horizontal ScrollRect to evenly spaced child pages. When a drag ends, or OnScroll sees
 * the speed drop below 300, SnapRect eases horizontalNormalizedPosition along curve to the nearest
 * page or a requested index, using unscaled time, then raises onScrollFinish with that index.
 * Starting a drag stops any running snap and raises onScrollBegin. isDragging and isSnapping keep
 * OnScroll from starting a snap during a drag or while one is already running.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.UI;
using System;

public class HorizontalScrollSnap : UIBehaviour, IEndDragHandler, IBeginDragHandler
{
    public ScrollRect scrollRect;
    public RectTransform scrollParent;
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
    public float speed;

    private int count;
    private Vector2 preVelocity = new Vector2();
    private bool isDragging;
    private int target;
    public bool isSnapping;

    /// <summary>
    /// Notify that the position of scroll rect has changed over the snap.
    /// </summary>
    public event Action< int> onScrollFinish;
    public event Action onScrollBegin;
    
    private void OnDestroy()
    {
        // Clearing the events drops references to subscribers when this object is destroyed.
        onScrollFinish = null;
        onScrollBegin = null;
    }

    public void ResetScroll()
    {
        StopAllCoroutines();
        StartCoroutine(SnapRect(0));
        OnScroll();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        StopAllCoroutines();
        if (onScrollBegin != null) onScrollBegin();
        isSnapping = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
        StartCoroutine(SnapRect());
    }

    public void ScrollTo(int target)
    {
        StopAllCoroutines();
        StartCoroutine(SnapRect(target));
    }

    /// <summary>
    /// The default of -50 tells SnapRect to pick the nearest page.
    /// </summary>
    public void StartSnap(int target = -50)
    {
        StartCoroutine(SnapRect(target));
    }

    public IEnumerator SnapRect(int target = -50)
    {
        // Indexes one step outside the range, -1 and childCount, are pulled back to the first and
        // last pages.
        if (target == -1)
            target = 0;

        if (target == scrollParent.childCount)
            target = scrollParent.childCount - 1;

        isSnapping = true;

        if (scrollRect == null)
            throw new Exception("Scroll Rect can not be null");

        var startNormal = scrollRect.horizontalNormalizedPosition;
        // Example with 5 children: delta is 0.25, a start of 0.6 gives 0.6/0.25 = 2.4, which
        // rounds to page 2, so endNormal is 0.5.
        var delta = 1f / (scrollParent.childCount - 1);
        target = target == -50 ? Mathf.RoundToInt(startNormal / delta) : target;
        var endNormal = delta * target;

        // speed is in normalized units per second; a distance of 0.1 at speed 2 takes 0.05 s.
        var duration = Mathf.Abs((endNormal - startNormal) / speed);
        float timer = 0f;
        while (timer < 1f)
        {
            timer = Mathf.Min(1f, timer + Time.unscaledDeltaTime / duration);

            // NaN appears when the duration and the frame delta are both zero; that frame is
            // skipped and retried.
            if (float.IsNaN(timer))
            {
                yield return new WaitForEndOfFrame();
                continue;
            }
            var val = Mathf.Lerp(startNormal, endNormal, this.curve.Evaluate(timer));
            scrollRect.horizontalNormalizedPosition = val;
            OnScroll();
            yield return new WaitForEndOfFrame();
        }
        if (onScrollFinish != null)
            onScrollFinish(target);
        isSnapping = false;
    }

    public void OnScroll()
    {
        if (!isDragging && Vector2.Distance(scrollRect.velocity, Vector2.zero) < 300f && !isSnapping)
            StartCoroutine(SnapRect());
        preVelocity = scrollRect.velocity;
    }
}
