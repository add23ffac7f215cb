/*
 * One inspector entry mapping a button type to its localization key and icon.
 */
using System;
using UnityEngine;

[Serializable]
public class WorldButtonSettings
{
    public WorldButtonsTypes type;
    public string text;
    public Sprite icon;
}
