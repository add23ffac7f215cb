/*
 * A wearable for the dog (hat, bag or accessory). It names the skeleton slot it goes in (its
 * WearSlot, or overridedSlot when overrideSlot is set), the attachment it shows there and on the
 * slot's back part, the slots it empties while worn, and the buff it gives while worn. Its state
 * (not owned / owned / worn) is kept by WearController, keyed by this item's GUID.
 */
using UnityEngine;

public class WearBehaviour : AbstractItem, IBuyAble
{
    public WearSlot slot;
    public bool overrideSlot;
    public string overridedSlot;

    public string attach;
    /// <summary>
    /// Attachment put back in the slot when this item is taken off.
    /// </summary>
    public string defaultSlotAttach;
    public bool haveBackSprite;
    public string backAttach;
    /// <summary>
    /// Skeleton slots emptied while this item is worn.
    /// </summary>
    public string[] disableIfUsing = new string[0];
    public bool disableEars;

    public BuffEntry buff = new BuffEntry();
    public Sprite icon;

    /// <summary>
    /// Not for sale: given only as a quest or collection reward.
    /// </summary>
    public bool onlyQuestAvailable;
    /// <summary>
    /// The reward for sharing the game.
    /// </summary>
    public bool isShareItem;

    /// <summary>
    /// The skeleton slot the item really occupies; one item per RealSlot can be worn.
    /// </summary>
    public string RealSlot
    {
        get { return overrideSlot ? overridedSlot : slot.slot; }
    }

    public override Sprite GetIcon()
    {
        return icon;
    }

    public override bool ClickFromPanel()
    {
        return false;
    }

    /// <summary>
    /// Bought in a shop, the wear is the dog's and is put on, as the wear shop does.
    /// </summary>
    public void OnBuy(bool onlyInventory = true)
    {
        Singleton<WearController>.Instance.SetWearAsBoughtAndPutOn(this);
    }

    /// <summary>
    /// A won or awarded wear is not put in the bag: the dog owns it and wears it at once.
    /// </summary>
    public override void OnGetByRoll(int count, bool sound, Vector2? overridePos = null)
    {
        if (sound)
            SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
        Singleton<WearController>.Instance.SetWearAsBoughtAndPutOn(this);
    }
}
