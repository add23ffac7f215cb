/*
 * A shop row that shows an item's icon, localized name and crystal amount, takes a price from
 * whichever billing source has one, and buys the item through the inventory controller when
 * pressed. Init runs from the popup's Awake and again on each enable. Rows with a custom
 * unlimited-energy component skip the visual setup. Buying plays a press animation first, and a
 * failure for lack of slots or money opens the matching alert.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using SmartLocalization;
using AmazonApi;


using com.dataeye.apptutti.supersdk;
using Spine.Unity;

public class DonatWindowElement : MonoBehaviour
{
	public AbstractItem item;
	public Image icon;
	public Image currency;
	public AspectRatioFitter icon_fitter;
	public AspectRatioFitter currency_fitter;
	public Animator animator;

	public Text lbl_name;
	public Text lbl_price;
	public Text lbl_descr;
	public Button elementButtonOpened;
    public float heightInCloseState;
	public float heightInOpenedState;
	public LayoutElement layoutElement;
	public UnlimEnergyBehaviour customUnlimEnergy;

	private bool opened = false;
	public Sprite crystallSprite;
	public Sprite readSprite;

	private bool wasSounded = false;
	public float soundYPos;
	private float lastPos = 0;
    public List<GameObject> hideObjects; 


	private bool hided;

	public void Init(AbstractItem item)
	{
		this.item = item;
		if (item == null || customUnlimEnergy!=null)
		{
			return;
		}
		if (icon != null)
		{
			icon.sprite = item.GetIcon();
			// The aspect is sprite width over height; for example, bounds of 2 by 1 give 2.
			icon_fitter.aspectRatio = icon.sprite.bounds.size.x / icon.sprite.bounds.size.y;
		}
		lbl_name.text = LanguageManager.Instance.GetTextValue(item.Name);
		// The item must be a CrystalsAsGoods, since the money of the cast result is read directly.
		lbl_descr.text = (item as CrystalsAsGoods).money.ToString();
	}
	void OnEnable()
	{
		Init(item);
	}
	public void Buy()
	{
	  
        animator.Play(opened ? "BuyOpen" :"BuyClose",0,0);
		
	    try
		{
		    Singleton<InventoryItemsController>.Instance.BuyItem(item);
		}
		catch (NotEnoughEmptySlotsException)
		{
			InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotSlot();
			return;
		}
		catch (NotEnoughMoneyException)
		{
			// Gold shortages open an alert for this item, and every other currency opens the
			// crystal alert.
			if (item.GetBuyAbleParams().Currency == CURRENCY_TYPES.Gold)
			{
				InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotGold(item);
			}
			else
			{

				InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotCrystal();
			}
			return;
		}
		// Reached only when BuyItem returned without one of the two caught exceptions.
		SoundsController.instance.PlaySound(AudioTypes.BUY);
	}


	public void SetBillingInfo(Product regProducts)
	{
		lbl_price.text = regProducts.metadata.localizedPrice.ToString() + " " + regProducts.metadata.isoCurrencyCode;
		// Setting a price also activates the row, so rows whose product is never matched keep
		// their previous active state.
		this.gameObject.SetActive(true);
	}

	public void SetBillingInfo(BillingProdict regProducts)
	{
		lbl_price.text = regProducts.price;
		this.gameObject.SetActive(true);

	}

	public void SetBillingInfo(BillingProducts regProducts)
	{
		lbl_price.text = regProducts.price;
		this.gameObject.SetActive(true);

	}


}
