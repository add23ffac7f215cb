/*
 * One reward: an item and a serialized count, exposed read-only through countSize.
 */
using UnityEngine;

[System.Serializable]
public class AchivementAwardEntry
{
    public AbstractItem item;
    [SerializeField]
    private int count;
    public int countSize
    {
        get
        {
            return count;
        }
    }
}
