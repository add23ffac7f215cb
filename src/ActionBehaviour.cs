using UnityEngine;

/// <summary>
/// A real-money special offer (SpecialActionsController's weekly offer, shown by DonatPopup):
/// crystals plus, by type, the featured wear, a full energy bar or some days of unlimited energy.
/// It is bought through BillingController and never lies in the inventory.
/// </summary>
public class ActionBehaviour : AbstractItem
{
    public SPECIAL_ACTION_TYPES type;

    public int crystalsCount;

    public int energyDays;

    public Sprite icon;

    public override Sprite GetIcon()
    {
        return icon;
    }

    public override bool ClickFromPanel()
    {
        return false;
    }

    public override void FinishBuy(bool withEvent)
    {
        Singleton<CrystalController>.Instance.AddCrystals(crystalsCount);
        switch (type)
        {
            case SPECIAL_ACTION_TYPES.CRYSTAL_WEAR:
                WearBehaviour wear = Singleton<SpecialActionsController>.Instance.GetWearForAction();
                if (wear != null)
                {
                    Singleton<WearController>.Instance.SetWearAsBoughtAndPutOn(wear);
                }
                break;
            case SPECIAL_ACTION_TYPES.ENERGY:
                Singleton<EnergyController>.Instance.AddEnergy(Singleton<EnergyController>.Instance.Upgrader.GetMaxValue(), false);
                break;
            case SPECIAL_ACTION_TYPES.UNLIM_ENERGY_CRYSTALS:
                Singleton<EnergyController>.Instance.OnBuyUnlimEnergy(energyDays);
                break;
        }
    }
}
