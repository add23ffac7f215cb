using UnityEngine;

/// <summary>
/// The unlimited energy offer in a donation window element (the element then skips its item
/// set-up). It shows activeObjects while unlimited energy is on and offerObjects otherwise, and
/// follows EnergyController.OnUnlimEnergyChange while enabled.
/// </summary>
public class UnlimEnergyBehaviour : MonoBehaviour
{
    public GameObject[] activeObjects;
    public GameObject[] offerObjects;

    private void OnEnable()
    {
        EnergyController.OnUnlimEnergyChange += OnUnlimEnergyChange;
        OnUnlimEnergyChange(EnergyController.IsUnlimEnergyEnabled);
    }

    private void OnDisable()
    {
        EnergyController.OnUnlimEnergyChange -= OnUnlimEnergyChange;
    }

    private void OnUnlimEnergyChange(bool enabled)
    {
        if (activeObjects != null)
        {
            foreach (var go in activeObjects)
            {
                if (go != null)
                    go.SetActive(enabled);
            }
        }
        if (offerObjects != null)
        {
            foreach (var go in offerObjects)
            {
                if (go != null)
                    go.SetActive(!enabled);
            }
        }
    }
}
