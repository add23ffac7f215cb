/*
 * Inspector data for one tutorial: its type, arrows, localization key and kennel flag.
 */
using UnityEngine;
using System;

[Serializable]
public class IngameTutorailEntry
{
    public IngameTutorialTypes type;
    public GameObject arrow;
    public GameObject secondArrow;
    public string text;
    public bool isKennelTutorial;
}
