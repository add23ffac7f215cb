/*
 * One item's bonus: its type, the amount BuffController sums, and its text.
 */
using System;
using UnityEngine;

[Serializable]
public class BuffEntry
{
    public BuffType buff;
    public float value;
    public string description;
}
