/*
 * Serializable pairing of a scene object with its TopObjectTypes category, editable in the
 * Inspector.
 */
using UnityEngine;

[System.Serializable]
public class BgObjectEntry
{
    public GameObject go;
    public TopObjectTypes type;
}
