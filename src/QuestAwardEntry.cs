/*
 * Pairs an item with a count in a serializable form, so the pair can be edited in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class QuestAwardEntry {
    public AbstractItem item;
    public int count;     
}
