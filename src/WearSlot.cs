/*
 * Holds two slot name strings, slot and backSlot, without any behaviour.
 */
using UnityEngine;

public class WearSlot : MonoBehaviour {

    public string slot;
    public string backSlot;

}
