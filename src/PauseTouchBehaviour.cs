/*
 * Lets drags on the pause overlay reach the game's input by passing every pointer and drag event
 * to the shared TouchBehaviour. Starting a drag also forces the pause button's icon change, and
 * ending one deactivates the overlay.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseTouchBehaviour : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler, IEndDragHandler, IBeginDragHandler
{
    public TouchBehaviour TouchBehaviour;

    public PauseButtonController button;

    private PointerEventData eventData;

    private void Awake()
    {
        // Replaces any inspector reference with the global instance, so the forwarding target is
        // fixed at Awake.
        TouchBehaviour = global::TouchBehaviour.Instance;
    }

    #region IDragHandler Members

    public void OnDrag(PointerEventData eventData)
    {
        TouchBehaviour.OnDrag(eventData);
    }

    #endregion

    #region IPointerDownHandler Members

    public void OnPointerDown(PointerEventData eventData)
    {
        TouchBehaviour.OnPointerDown(eventData);
    }

    #endregion

    #region IPointerUpHandler Members

    public void OnPointerUp(PointerEventData eventData)
    {
        TouchBehaviour.OnPointerUp(eventData);
    }

    #endregion

    #region IEndDragHandler Members

    public void OnEndDrag(PointerEventData eventData)
    {
        TouchBehaviour.OnEndDrag(eventData);
        gameObject.SetActive(false);
    }

    #endregion

    #region IBeginDragHandler Members

    public void OnBeginDrag(PointerEventData eventData)
    {
        TouchBehaviour.OnBeginDrag(eventData);
        PauseButtonController.change = true;
        button.OnIconChangeForce();
    }

    #endregion
}
