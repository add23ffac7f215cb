/*
 * Describes something the player can buy: its price, currency, icon and description. When it is
 * bought, the purchase is handed to the first IBuyAble component on the same object.
 */
using UnityEngine;
using System;

public class BuyAbleItem : MonoBehaviour, IGuidObject
{

    #region Guid

    public Guid ItemGUID { get { return GuidForObject.ItemGUID; } }
    public string ItemGUIDString { get { return GuidForObject.ItemGUIDString; } }

    private GuidForObject guidForObject;
    /// <summary>
    /// Looked up lazily with GetComponent and then cached. It stays null while no GuidForObject is
    /// attached.
    /// </summary>
    private GuidForObject GuidForObject
    {
        get
        {
            if (guidForObject == null)
            {
                guidForObject = GetComponent<GuidForObject>();
            }
            return guidForObject;
        }

        set { guidForObject = value; }
    }

    #endregion

    /// <summary>
    /// Throws at startup, so a missing GuidForObject shows up before any GUID property is read.
    /// </summary>
    void Awake()
    {
        if (GuidForObject == null)
        {
            throw new NullReferenceException("GuidForObject is null, attach it.");
        }
    }

    #region Data

    public int Cost;
    public CurrencyType Currency;
    public Sprite Icon;
    public String description;

    public enum CurrencyType
    {
        Gold = 0,
        Crystal,
        Real
    }

    public bool puttingInSlot = true;

    #endregion

    #region Functions

    /// <summary>
    /// Calls OnBuy, with its default argument, only on the first IBuyAble component found, and then
    /// returns. If none is found it logs a warning.
    /// </summary>
    public void Bought()
    {
        var comps = GetComponents<MonoBehaviour>();
        foreach (var comp in comps)
        {
            var buyAble = comp as IBuyAble;
            if (buyAble != null)
            {
                buyAble.OnBuy();
                return;
            }
        }
        Debug.LogWarning("No IBuyAble attached!");
    }

    #endregion

}
