using UnityEngine;

/// <summary>
/// The master key from the shop, bought once: it waits in an inventory slot until a closed chest
/// is opened with it (ChestBehaviour), which uses it up.
/// </summary>
public class MasterKey : AbstractItem, IBuyAble
{
    public Sprite UIIcon;

    public override Sprite GetIcon()
    {
        return UIIcon;
    }

    public override bool ClickFromPanel()
    {
        return false;
    }

    public void OnBuy(bool b)
    {
        Singleton<InventoryItemsController>.Instance.SaveBuyInfoMasterKey();
        try
        {
            Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, b, -1);
        }
        catch (NotEnoughEmptySlotsException)
        {
            Vector3 v = DogBehaviour.instance.rigidbody2D.position;
            Singleton<ItemsController>.Instance.SpawnFreeUseableItems(ItemGUID.ToString(), v.x, v.y);
        }
    }
}
