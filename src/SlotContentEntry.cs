/*
 * Serializable data for the roll wheel: per-level reward options with win-probability bounds, and
 * the resolved content of each slot.
 */
using System;

[Serializable]
public class SlotAllContentEntry
{
    public AbstractItem[] itemsByLevel;
    public int[] countByLevel;
    public float winProbabilityMinBorder;
    public float winProbabilityMaxBorder;
}

[Serializable]
public class SlotContentEntry
{
    public AbstractItem item;
    public int count;
    public bool itWillBeWin;
}
