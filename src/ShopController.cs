/*
 * Runs a tabbed shop with inventory, wear and crystal scroll lists. Awake spawns one
 * ShopItemBehaviour per inventory and wear prefab from ItemSample, then subscribes to the three
 * Switch controls; each switch's StateChanged shows or hides its own scroll view. Show and Hide
 * fire Animator triggers and broadcast ConstrictIfNotThis with ItemSample to the whole hierarchy;
 * Hide deactivates the object 0.6 seconds later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class ShopController : Singleton<ShopController>
{
    public Animator Animator;
    public ShopItemBehaviour ItemSample;
    public ScrollRect InventoryScroll;
    public ScrollRect WearScroll;
    public ScrollRect CrystalScroll;
    public GameObject InventoryList;
    public GameObject WearList;
    public GameObject CrystalList;

    public BuyAbleItem[] ItemPrefabs;
    public BuyAbleItem[] WearPrefabs;

    public Switch InvSwitch;
    public Switch WearSwitch;
    public Switch CrystalSwitch;

    private List<ShopItemBehaviour> invertoryList;
    private List<ShopItemBehaviour> wearList;
    private List<ShopItemBehaviour> crystalList;

    /// <summary>
    /// The lists are created here so that Awake's Count checks find them empty.
    /// </summary>
    public ShopController()
    {
        Instance = this;
        invertoryList = new List<ShopItemBehaviour>();
        wearList = new List<ShopItemBehaviour>();
        crystalList = new List<ShopItemBehaviour>();
    }

    void Awake()
    {
        if (invertoryList.Count == 0)
            foreach (var buyAbleItem in ItemPrefabs)
            {
                var isb = SpawnItem(InventoryList.transform);
                isb.SetToItem(buyAbleItem);
                invertoryList.Add(isb);
            }
        if (wearList.Count == 0)
            foreach (var buyAbleItem in WearPrefabs)
            {
                var isb = SpawnItem(WearList.transform);
                isb.SetToWear(buyAbleItem);
                wearList.Add(isb);
            }

        Canvas.ForceUpdateCanvases();
        // The same handler serves all three switches and tells them apart by sender; OnDestroy
        // removes these subscriptions.
        InvSwitch.StateChanged += Switch_StateChanged;
        CrystalSwitch.StateChanged += Switch_StateChanged;
        WearSwitch.StateChanged += Switch_StateChanged;
    }

    private ShopItemBehaviour SpawnItem(Transform parent)
    {
        // SetParent with false keeps the clone's local position, rotation and scale relative to
        // its new parent.
        var go = Instantiate(ItemSample.gameObject);
        var sib = go.GetComponent<ShopItemBehaviour>();
        go.SetActive(true);
        go.transform.SetParent(parent, false);
        return sib;
    }

    void Start()
    {
        // Awake has already subscribed the handlers, so any state change raised by this click
        // reaches Switch_StateChanged.
        InvSwitch.Click();
    }

    void OnDestroy()
    {
        InvSwitch.StateChanged -= Switch_StateChanged;
        CrystalSwitch.StateChanged -= Switch_StateChanged;
        WearSwitch.StateChanged -= Switch_StateChanged;
    }

    /// <summary>
    /// Senders are compared by reference; anything that is not one of the three switches is
    /// ignored.
    /// </summary>
    private void Switch_StateChanged(object sender, EventArgs e)
    {
        Switch changed = sender as Switch;
        if (changed != null)
        {
            if (changed == InvSwitch)
            {
                SetScroll(InventoryScroll.gameObject, InvSwitch.State);
            }
            else if (changed == CrystalSwitch)
            {
                SetScroll(CrystalScroll.gameObject, CrystalSwitch.State);
            }
            else if (changed == WearSwitch)
            {
                SetScroll(WearScroll.gameObject, WearSwitch.State);
            }
        }
    }

    private void SetScroll(GameObject scroll, bool value)
    {
        scroll.SetActive(value);
    }

    /// <summary>
    /// Calls ConstrictIfNotThis on every component of this object and its children that has it,
    /// passing sib; Show and Hide pass ItemSample, which is none of the spawned items.
    /// </summary>
    public void CloseOther(ShopItemBehaviour sib)
    {
        if (sib == null)
        {
            throw new NullReferenceException("ShopItemBehaviour is null, use sample!");
        }
        Instance.BroadcastMessage("ConstrictIfNotThis", sib, SendMessageOptions.DontRequireReceiver);
    }

    public void Hide()
    {
        Animator.SetTrigger("Hide");
        CloseOther(ItemSample);
        // Deactivation is delayed 0.6 seconds via Invoke by name, so Disable must keep its name.
        Invoke("Disable", 0.6f);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Animator.SetTrigger("Show");
        CloseOther(ItemSample);
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
