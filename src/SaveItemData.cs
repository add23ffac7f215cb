using System;

/// <summary>
/// The saved form of a slot (XML): the item GUID, the count and the slot number. Keys are saved
/// without a slot.
/// </summary>
[Serializable]
public class SaveItemData
{
    public string item;
    public int count;
    public int pairKey;

    public SaveItemData()
    {
    }

    public SaveItemData(string item, int count)
    {
        this.item = item;
        this.count = count;
    }

    public SaveItemData(string item, int count, int pairKey)
    {
        this.item = item;
        this.count = count;
        this.pairKey = pairKey;
    }
}
