/*
 * A "help the developer" donation button's offer: buying it is a real-money purchase of its store
 * product, started through BillingController.
 */
using UnityEngine;

public class MoneyHelpBehaviour : MonoBehaviour
{
    public string storeID;

    public void OnBuy()
    {
        BillingController.instance.BuyItem(storeID);
    }
}
