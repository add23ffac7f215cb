/*
 * Picks up a world item when a player's 2D collider touches it, and routes it by kind. Portal,
 * crystal, gold, roll-ball and task items go through PickupAsItem; usable items claim an inventory
 * slot; keys go to the key bag; action scrolls open a popup; everything else goes to the bag. The
 * static isPicking flag is shared by every trigger, so a trigger starts a pickup only while no
 * other one holds it. When an attempt ends with the flag cleared, the trigger subscribes Refresh
 * to the static refreshTriggeredItems delegate to try again later. FixedUpdate keeps retrying
 * while the player stays inside, and leaving the trigger or disabling the component unsubscribes.
 */
using System;
using UnityEngine;

public class ItemPickupTrigger : MonoBehaviour {
    public ItemBehaviour Item;

    /// <summary>
    /// True while a player overlaps an item that passed the space check. FixedUpdate retries every
    /// physics step while it holds, and failed pickups clear it.
    /// </summary>
    bool triggered;

    /// <summary>
    /// Static, so one flag for all triggers: while true, no trigger starts a new pickup. This class
    /// clears it only on death, on lack of space, or through SetValue.
    /// </summary>
    public static bool isPicking;

    /// <summary>
    /// Static multicast retry list, so it is shared by all triggers. A trigger adds its Refresh
    /// here when its attempt ended with isPicking cleared.
    /// </summary>
    public static Action refreshTriggeredItems = null;

    public virtual void OnTriggerEnter2D (Collider2D other)
    {   
        // Contact is ignored entirely until the item is shown by energy.
        if(!Item.ShowedByEnergy){
            return;
        }

        PlayerController pc = other.gameObject.GetComponent<PlayerController>();
        if (pc) {
            // Only plain items bound for the bag are checked for space up front. Each special kind
            // listed here skips this check, and OnTrigger applies its own rules.
            if( !Item.isPortalItem && !Item.IsUseableItem && !Item.isCrystalItem &&
                !(Item.iteminside != null && Item.iteminside.isTaskItem) && !Item.isGoldItem &&
                !(Item.useableItem != null && Item.useableItem is ActionScrollBehaviour) &&
                !Item.isRollBallItem &&
                !(Item is KeyBehaviour) && !Singleton<BagController>.Instance.IsEnoughSpace() 
               ){
                triggered = false;
                Item.NoSpaceInBag();
            }
            else{
                triggered = true;
                // Take the shared flag before picking, so no other trigger starts a pickup
                // meanwhile.
                if(!isPicking){
                    isPicking = true;
                    OnTrigger();
                }
                // This is false again only if OnTrigger released the flag on failure. Removing
                // before adding keeps at most one Refresh from this trigger in the delegate.
                if(!isPicking){
                    if(refreshTriggeredItems != null){
                        refreshTriggeredItems -= Refresh;
                    }
                    refreshTriggeredItems += Refresh;
                }
            }
        }
    }
    /// <summary>
    /// Retry callback run through refreshTriggeredItems, with the same claim-then-resubscribe steps
    /// as contact.
    /// </summary>
    void Refresh(){
        if(!isPicking){
            isPicking = true;
            OnTrigger();
        }
        if(!isPicking){
            if(refreshTriggeredItems != null){
                refreshTriggeredItems -= Refresh;
            }
            refreshTriggeredItems += Refresh;
        }
    }

    /// <summary>
    /// Acts on portal items only, then disables the component so it stops reacting. Other kinds are
    /// left untouched.
    /// </summary>
    public void ForcePickup(){
        if(Item.isPortalItem){
            Item.PickupAsItem(Vector2.zero, Vector2.zero, null, 0.0f);
            this.enabled = false;
            return;
        }   
    }

    public virtual void OnTriggerExit2D (Collider2D other)
    {
        PlayerController pc = other.gameObject.GetComponent<PlayerController>();
        if (pc) {

            // Stop the per-step retries and drop any pending Refresh once the player leaves.
            triggered = false;
            if(refreshTriggeredItems != null){
                refreshTriggeredItems -= Refresh;
            }
        }
    }

    void FixedUpdate(){
        if(!triggered){
            return;
        }

        if(!isPicking){
            isPicking = true;
            OnTrigger();
        }
        if(!isPicking){
            if(refreshTriggeredItems != null){
                refreshTriggeredItems -= Refresh;
            }
            refreshTriggeredItems += Refresh;
        }
    }

    public void OnTrigger(){
        // This call is the attempt itself, so any queued retry for this trigger is dropped first.
        if(refreshTriggeredItems != null){
            refreshTriggeredItems -= Refresh;
        }

        if(!Singleton<DeathContoller>.Instance.IsAlive){
            isPicking = false;
            return;
        }

        if(Item.isPortalItem || Item.isCrystalItem || Item.isRollBallItem || Item.isGoldItem ||
            (Item.iteminside != null && Item.iteminside.isTaskItem)
           ){
            Item.PickupAsItem(Vector2.zero, Vector2.zero, null, 0.0f);
        }
        else if (Item.IsUseableItem) {
            if(Item.useableItem != null && Item.useableItem is ActionScrollBehaviour){
                OnScrollGet();
            }
            else{
                // Any exception while claiming the slot or picking up is handled as a full bag.
                // The flag and triggered are cleared, so this item stops retrying.
                try{                    
                    Singleton<InventoryItemsController>.Instance.GetSlotForBuy(Item.useableItem.ItemGUID, true);
                    Item.PickupAsItem(Vector2.zero, Vector2.zero, null, 0.0f);
                    SoundsController.instance.PlaySoundSecondary(AudioTypes.NEW_OBJECT_FIND);
                }
                catch(System.Exception){
                    triggered = false;
                    isPicking = false;
                    Item.NoSpaceInBag();
                }
            }
        } else if(Item is KeyBehaviour){
            Singleton<InventoryItemsController>.Instance.AddKeyInBag(Item as KeyBehaviour, true);
            Item.PickupAsItem(Vector2.zero, Vector2.zero, null, 0.0f);
        }
        else {
            if(Singleton<BagController>.Instance.IsEnoughSpace()){
                Singleton<BagController>.Instance.PlaceToBag(Item, false);
            }
            else{
                triggered = false;
                isPicking = false;
                Item.NoSpaceInBag();
            }
        }   
    }

    /// <summary>
    /// Routes like OnTrigger but returns whether the item was handled, and leaves the Refresh
    /// subscription alone. The order differs: a scroll whose item is not usable returns true
    /// without acting, and task items fall through to the bag branch.
    /// </summary>
    public bool OnTriggerBool(){
        if(!Singleton<DeathContoller>.Instance.IsAlive){
            isPicking = false;
            return false;
        }

        if(Item.isPortalItem){
            Item.PickupAsItem(Vector2.zero, Vector2.zero, null, 0.0f);
            return true;
        }
        else if (Item.IsUseableItem) {
            Debug.Log("UseableItem");
            try{
                if(Item.useableItem is ActionScrollBehaviour){
                    OnScrollGet();
                }
                else {
                    Singleton<InventoryItemsController>.Instance.GetSlotForBuy(Item.useableItem.ItemGUID, true);
                    Item.PickupAsItem(Vector2.zero, Vector2.zero, null, 0.0f);
                    SoundsController.instance.PlaySoundSecondary(AudioTypes.NEW_OBJECT_FIND);
                }
                return true;
            }
            catch(System.Exception){
                triggered = false;
                isPicking = false;
                Item.NoSpaceInBag();
                return false;
            }
        } else if(Item is KeyBehaviour){
            Singleton<InventoryItemsController>.Instance.AddKeyInBag(Item as KeyBehaviour, true);
            Item.PickupAsItem(Vector2.zero, Vector2.zero, null, 0.0f);
            return true;
        } else if(Item.useableItem != null && Item.useableItem is ActionScrollBehaviour){
            return true;
        } else if(Item.isCrystalItem || Item.isGoldItem || Item.isRollBallItem){
            Item.PickupAsItem(Vector2.zero, Vector2.zero, null, 0.0f);
            return true;
        }
        else {
            if(Singleton<BagController>.Instance.IsEnoughSpace()){
                if(!Item.isCrystalItem){
                    if(!Item.isRollBallItem){
                        if(!Item.isGoldItem){
                            Singleton<BagController>.Instance.PlaceToBag(Item, false);
                        }
                    }
                }
                return true;
            }
            else{
                triggered = false;
                isPicking = false;
                Item.NoSpaceInBag();
                return false;
            }
        }
    }

    private void OnScrollGet(){
        // If the popup is already open, only triggered is cleared and the scroll stays in the
        // world.
        if(Singleton<DonatPopup>.Instance != null &&Singleton<DonatPopup>.Instance.isActiveAndEnabled){
            triggered = false;
            return;
        }
        // Release the shared flag before the item is torn down, so other triggers can pick.
        SetValue(false);
        if(Item == null) {
            return;
        }

        Singleton<DonatPopup>.Instance.ShowAsScroll(Item.useableItem as ActionScrollBehaviour);

        // Unregister the item, queue its DbData for deletion, then destroy its GameObject, in that
        // order.
        Singleton<ItemsController>.Instance.useableItemsBehaviour.Remove( Item);
        Singleton<DBController>.Instance.AddToDeletableList(Item.DbData);
        UnityEngine.Object.Destroy (Item.gameObject);
    }

    /// <summary>
    /// Writes the static flag, so it affects every trigger, not just this one.
    /// </summary>
    public void SetValue(bool newValue){
        isPicking = newValue;
    }

    public bool GetValue(){
        return isPicking;
    }

    /// <summary>
    /// Unsubscribe, so the static delegate keeps no reference to a disabled trigger.
    /// </summary>
    void OnDisable(){
        if(refreshTriggeredItems != null){
            refreshTriggeredItems -= Refresh;
        }
    }

}
