/*
 * Adds its key to the bag each time a collider with a PlayerController enters the trigger, and
 * leaves the key object where it is.
 */
using UnityEngine;

public class KeyPickupTrigger : ItemPickupTrigger {
    
    public KeyBehaviour key;

    public void OnTriggerEnter2D(Collider2D other)
    {
        PlayerController pc = other.gameObject.GetComponent<PlayerController>();
        if (pc)
        {
            Singleton<InventoryItemsController>.Instance.AddKeyInBag(key);
        }
    }
}
