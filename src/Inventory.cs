/*
 * Registers this component as the Inventory singleton instance when Unity calls Awake.
 */
using UnityEngine;

public class Inventory : Singleton<Inventory> {

    void Awake ()
    {
        Instance = this;
	}
}
