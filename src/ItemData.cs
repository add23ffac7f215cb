using System;

/// <summary>
/// One inventory or chest slot: the item and how many of it lie there.
/// </summary>
[Serializable]
public class ItemData
{
    public AbstractItem item;
    public int count;

    public ItemData()
    {
    }

    public ItemData(AbstractItem item, int count)
    {
        this.item = item;
        this.count = count;
    }
}
