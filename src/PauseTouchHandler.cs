/*
 * Dragging here forwards the drag to the shared TouchBehaviour and closes the pause panel at once,
 * since Close defaults to force. Presses are only logged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseTouchHandler : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    #region IPointerDownHandler Members

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.LogWarning("ON pinter clik");
    }

    #endregion

    #region IDragHandler Members

    public void OnDrag(PointerEventData eventData)
    {
        Debug.LogWarning("Drag");
        TouchBehaviour.Instance.OnDrag(eventData);
        PausePanel.Instance.Close();
    }

    #endregion
}
