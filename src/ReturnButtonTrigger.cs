using UnityEngine;

/// <summary>
/// Zone around a placed beacon: tells its target when the player walks in and out.
/// </summary>
public class ReturnButtonTrigger : MonoBehaviour
{
    public MonoBehaviour target;

    private IReturableToBag Returable
    {
        get { return target as IReturableToBag; }
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (Returable != null && other.GetComponent<PlayerController>() != null)
        {
            Returable.OnTriggerOn();
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (Returable != null && other.GetComponent<PlayerController>() != null)
        {
            Returable.OnTriggerOff();
        }
    }
}
