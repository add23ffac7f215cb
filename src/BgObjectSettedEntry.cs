/*
 * Serializable pairing of a placed object with the TopObjectPlace it occupies, set through the
 * constructor.
 */
using UnityEngine;

[System.Serializable]
public class BgObjectSettedEntry
{
    public GameObject go;
    public TopObjectPlace place;

    public BgObjectSettedEntry(GameObject go, TopObjectPlace place)
    {
        this.go = go;
        this.place = place;
    }
}
