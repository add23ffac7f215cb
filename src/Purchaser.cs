/*
 * Holds an item array and registers itself as the singleton instance.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : Singleton<Purchaser> {

    public AbstractItem[] items;

    public Purchaser() {
        Instance = this;
    }
}
