/*
 * Snaps the wear shop's scroll list to one child at a time. It sits on the ScrollRect and works in
 * the list's normalized position, child i of n sitting at i / (n - 1) along the scroll axis (from
 * the top for a vertical list). Setting startSnap makes the next Update scroll to startSnapTarget,
 * quickly when maxSpeed is set; a drag stops any such scroll, and when the dragged list has slowed
 * down it snaps to the nearest child. Each finished snap raises OnFinishAutoScroll with the child's
 * index. ScrollPermament jumps to a child at once, without the event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragSnapperTwo : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Children passed per second while snapping, normally and with maxSpeed.
    /// </summary>
    public float itemsPerSecond = 6f;
    public float maxItemsPerSecond = 30f;
    /// <summary>
    /// Below this scroll speed a released list snaps.
    /// </summary>
    public float settleVelocity = 200f;

    public int startSnapTarget;
    public bool startSnap;
    public bool maxSpeed;

    public bool snapping { get; private set; }

    public event Action<int> OnFinishAutoScroll;

    private ScrollRect scrollRect;
    private Coroutine snapRoutine;
    private bool waitSettle;

    private ScrollRect Scroll
    {
        get
        {
            if (scrollRect == null)
                scrollRect = GetComponent<ScrollRect>();
            return scrollRect;
        }
    }

    private int Count
    {
        get { return Scroll.content == null ? 0 : Scroll.content.childCount; }
    }

    private bool Vertical
    {
        get { return Scroll.vertical || !Scroll.horizontal; }
    }

    private float Position
    {
        get { return Vertical ? Scroll.verticalNormalizedPosition : Scroll.horizontalNormalizedPosition; }
        set
        {
            if (Vertical)
                Scroll.verticalNormalizedPosition = value;
            else
                Scroll.horizontalNormalizedPosition = value;
        }
    }

    private void OnDestroy()
    {
        OnFinishAutoScroll = null;
    }

    private void OnEnable()
    {
        waitSettle = false;
    }

    private void OnDisable()
    {
        snapping = false;
        snapRoutine = null;
        waitSettle = false;
    }

    private float PositionOf(int index)
    {
        int count = Count;
        if (count <= 1)
            return Vertical ? 1f : 0f;
        float p = (float)index / (count - 1);
        return Vertical ? 1f - p : p;
    }

    private int Clamp(int index)
    {
        return Mathf.Clamp(index, 0, Mathf.Max(0, Count - 1));
    }

    /// <summary>
    /// The child nearest to the list's current position.
    /// </summary>
    public int ReturnCurrentItem()
    {
        int count = Count;
        if (count <= 1)
            return 0;
        float p = Mathf.Clamp01(Position);
        if (Vertical)
            p = 1f - p;
        return Clamp(Mathf.RoundToInt(p * (count - 1)));
    }

    public void ScrollPermament(int index)
    {
        StopSnap();
        waitSettle = false;
        Position = PositionOf(Clamp(index));
        Scroll.velocity = Vector2.zero;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        StopSnap();
        waitSettle = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        waitSettle = true;
    }

    private void Update()
    {
        if (startSnap)
        {
            startSnap = false;
            waitSettle = false;
            StartSnap(startSnapTarget, maxSpeed);
            return;
        }
        if (waitSettle && Scroll.velocity.magnitude < settleVelocity)
        {
            waitSettle = false;
            StartSnap(ReturnCurrentItem(), false);
        }
    }

    private void StartSnap(int target, bool fast)
    {
        StopSnap();
        snapping = true;
        snapRoutine = StartCoroutine(Snap(Clamp(target), fast));
    }

    private void StopSnap()
    {
        if (snapRoutine != null)
            StopCoroutine(snapRoutine);
        snapRoutine = null;
        snapping = false;
    }

    private IEnumerator Snap(int target, bool fast)
    {
        yield return null;
        float start = Position;
        float end = PositionOf(target);
        float items = Mathf.Abs(end - start) * Mathf.Max(1, Count - 1);
        float duration = items / (fast ? maxItemsPerSecond : itemsPerSecond);
        float t = 0f;
        while (t < 1f)
        {
            t = duration > 0f ? Mathf.Min(1f, t + Time.unscaledDeltaTime / duration) : 1f;
            Position = Mathf.Lerp(start, end, t * t * (3f - 2f * t));
            Scroll.velocity = Vector2.zero;
            if (t < 1f)
                yield return null;
        }
        snapping = false;
        snapRoutine = null;
        if (OnFinishAutoScroll != null)
            OnFinishAutoScroll(target);
    }
}
