/*
 * A singleton pop-up serving several modes chosen by DonatType: crystal shop, energy, special
 * action, end-game offer, daily bonus and scroll offer. While enabled it freezes the game with a
 * time scale of zero and drives its Spine intro and outro by hand with unscaled time. Store prices
 * from in-app purchasing products or the Tutti SDK list are pushed into the DonatWindowElement
 * rows. A finished purchase comes back through the static FinishBuy, which routes it to the open
 * scroll offer, an inventory item or special actions. It also toggles a rewarded-ad slot by ad
 * readiness and the crystal cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AmazonApi;
using UnityEngine;
using System.Collections;
using SmartLocalization;
using Spine.Unity;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;



using com.dataeye.apptutti.supersdk;


/// <summary>
/// Window modes; SetMode activates the content object matching the value, sets the title, and
/// throws for any other value.
/// </summary>
public enum DonatType
{
	DONAT,
	ENERGY,
	ACTION,
	END_GAME,
	BONUS,
    SCROll_ACTION
}
public class DonatPopup : AbstractWindow<DonatPopup>
{
	public SkeletonAnimation animation;
	public Animator closeButton;
	/// <summary>
	/// The mode last passed to SetMode; force close, app pause and scroll purchase handling branch
	/// on SCROll_ACTION.
	/// </summary>
	public DonatType currentMode{get;protected set;}
	public DonatWindowElement[] elements;
	public AbstractItem[] items;
	public GameObject energyContent;
	public GameObject donatContent;
	public GameObject actionContent;
	public GameObject endGameContent;
	public GameObject bonusContent;
	public GameObject scrollActionContent;

	public Text endGamePriceOne;
	public Text endGamePriceTwo;

	public Text title;

	public Text actionCrystalsCount;
	public Text actionPrice;

	public Image actionWear;
	public GameObject actionWearPanel;
	public GameObject actionEnergyPanel;

	public GameObject screenBlocker;

	/// <summary>
	/// Set by ShowAsAction; BuyAction starts a purchase of this action's storeID.
	/// </summary>
	private ActionBehaviour action;
    [Header("Scroll actions")]
    public GameObject sa_doubleAward;
    public GameObject sa_singleAward;
    public Transform sa_doubleParentTop;
    public Transform sa_doubleParentBottom;

    public GameObject sa_doubleWear;
    public Image sa_doubleWearImage;

    public GameObject sa_doubleEnergy;
    public Text sa_doubleEnergyText;

    public GameObject sa_doubleCrystals;
    public Text sa_doubleCrystalsText;

    public Text sa_doublePrice;
    public Image sa_doubleScrollImage;


    public GameObject sa_singleCrystals;
    public Text sa_singleCrystalsText;

    public GameObject sa_singleEnergy;
    public Text sa_singleEnergyText;

    public Text sa_singlePrice;
    public Image sa_singlebigScrollImage;

    /// <summary>
    /// Scroll offer state from ShowAsScroll: the scroll, the unsold wear item resolved for its buff
    /// (null if none), and a crystal count that is both shown and later granted.
    /// </summary>
    private ActionScrollBehaviour currentScroll;
    private AbstractItem scrollWear;
    private int crystalsRandomCount; 

	private Product[] billingProducts;
	/// <summary>
	/// Filled by FillBillingProductsTutti and also read by UpdateInfoScroll to price the scroll
	/// offer.
	/// </summary>
	private List<BillingProducts> billingProductsTutti;
	private List<BillingProdict> billingProductsAmazon;
	/// <summary>
	/// ContinueShow sets this true and ForceShow clears it afterwards. When it is false, OnHide
	/// skips the base hide and an app pause simply deactivates the window.
	/// </summary>
	private bool aswindows = true;



	[Header("ADsPanel")]
	public GameObject[] donatAvailable;
	public GameObject[] donatNotAvailable;
	public GameObject[] donatNotEnabled;

	public Sprite crystalSprite;

	/// <summary>
	/// Registers itself in the singleton at construction, so the static FinishBuy and other callers
	/// can reach it before Awake runs.
	/// </summary>
	public DonatPopup()
	{
		Singleton<DonatPopup>.Instance = this;
	}

	private void Awake()
	{
		// Pairs items and elements by index, so elements must be at least as long as items.
		// ShowAsScroll and ShowAsAction call this again to re-init the rows.
		for (var i = 0; i < items.Length; i++)
		{
			elements[i].Init(items[i]);
		}
        BillingController.instance.FillDonatSettings(this);
    }

    /// <summary>
    /// Static, so it is shared by every instance; it is cleared on each disable, and
    /// BuyScrollAction refuses to buy while it is true.
    /// </summary>
    private static bool buyedInLastOPen = false; 

    public override void OnEnable()
    {
		base.OnEnable();
        // Subscribed here and removed in OnDisable, so the static event reaches the popup only
        // while it is enabled.
        BillingController.OnChangePurchaisenowProperty += OnChangePurchaisenowProperty;
        BillingController.instance.FillDonatSettings(this);
        // Time scale 0 stops scaled updates, so PauseEnum advances the Spine state by hand while
        // the window is open.
        StartCoroutine(PauseEnum());
        PausePanel.SpeedRaiseUp = false;
        Time.timeScale = 0F;
	}

    private IEnumerator PauseEnum()
    {
        while (true)
        {
            yield return 0;
            if (animation.state != null)
            {
                // The step is unscaled delta times (1 - timeScale): the full frame time while
                // paused at 0, and nothing at time scale 1, when normal updates already run. For
                // example, a 0.016 s frame at scale 0 advances 0.016 s.
                animation.state.Update(Time.unscaledDeltaTime*(1.0F - Time.timeScale));
            }
        }
    }


	public override void OnDisable()
	{
		base.OnDisable();
        // Undoes OnEnable: clears the purchase flag, drops the event, hides the blocker and
        // spinner, stops PauseEnum, and restores normal speed and time.
        buyedInLastOPen = false;
        BillingController.OnChangePurchaisenowProperty -= OnChangePurchaisenowProperty;
        screenBlocker.SetActive(false);
        Handheld.StopActivityIndicator();
        StopAllCoroutines();

        PausePanel.SpeedRaiseUp = true;
        Time.timeScale = 1F;
    }


	private void OnChangePurchaisenowProperty(bool b)
	{
	    // Blocks the screen and shows the device activity indicator while a purchase is in
	    // progress, and removes both when it ends.
	    screenBlocker.SetActive(b);
	    if (b)
	    {
	        Handheld.StartActivityIndicator();
	    }
	    else
	    {
	        Handheld.StopActivityIndicator();
	    }
	}


	protected override void ContinueShow()
	{
	    aswindows = true;
		gameObject.SetActive(true);
	    // With an existing state, the track is cleared and In_big is set at time zero, and a zero
	    // update applies its first pose at once. Without a state, the skeleton is initialized
	    // first and the animation is set by name.
	    if (animation.state != null)
	    {
	        animation.state.ClearTrack(0);
	        animation.state.SetAnimation(0, "In_big", false);
	        animation.state.GetCurrent(0).TrackTime = 0;
            animation.state.Update(0.0F);
        }
	    else
	    {
            animation.Initialize(true);
			animation.AnimationName = "In_big";
			animation.Update(0.01F);
			
	    }
		
        // The ad panels are refreshed on every open, because readiness and cooldown may have
        // changed.
        InitADSlot();
	}

	protected override void OnForceClose()
	{
        PausePanel.SpeedRaiseUp = true;
        Time.timeScale = 1F;
	    // A force-closed scroll offer only restores time; the animation reset and the base close
	    // are skipped.
	    if (currentMode == DonatType.SCROll_ACTION)
	    {
            return;
        }

        // Rewinds the skeleton to the first pose of In_big before the base close, so the next open
        // starts from that frame.
        animation.Initialize(true);
        animation.state.SetAnimation(0, "In_big", false);
        animation.state.GetCurrent(0).TrackTime = 0;
        animation.state.Update(0.0F);
        animation.Initialize(true);
        base.OnForceClose();
	}

	public override void Hide()
	{
        // Hide is ignored while In_big or Out_big is still playing, so a close tap during a
        // transition does nothing. A null animation name skips this check.
        if (animation.AnimationName != null)
	    {
	        if (animation.AnimationName.Equals("In_big") || animation.AnimationName.Equals("Out_big"))
	        {
	            if (!animation.state.GetCurrent(0).IsComplete)
	            {
	                return;
	            }
	        }
	    }
        PausePanel.SpeedRaiseUp = true;
        Time.timeScale = 1F;
        base.Hide();
        closeButton.Play("Out");
        animation.state.ClearTrack(0);
        animation.state.SetAnimation(0, "Out_big", false);

        // Disable runs one second later through Invoke, which follows scaled time; that is why the
        // time scale is set back to 1 above before this call.
        Invoke("Disable", 1F);
	}


	private void SetMode(DonatType type)
	{
		// For the six listed modes exactly one content object stays active.
		currentMode = type;
		energyContent.SetActive(type == DonatType.ENERGY);
		donatContent.SetActive(type == DonatType.DONAT);
		actionContent.SetActive(type == DonatType.ACTION);
		endGameContent.SetActive(type == DonatType.END_GAME);
		bonusContent.SetActive(type == DonatType.BONUS);
        scrollActionContent.SetActive(type == DonatType.SCROll_ACTION);

        switch (type)
		{
			case DonatType.DONAT:
				title.text = LanguageManager.Instance.GetTextValue("UI.Donat.Title");
				break;
			case DonatType.ENERGY:
				title.text = LanguageManager.Instance.GetTextValue("UI.Donat.TitleEnergy");
				break;
			case DonatType.ACTION:
				title.text = LanguageManager.Instance.GetTextValue("UI.Donat.Action");
				break;
			case DonatType.END_GAME:
				title.text = LanguageManager.Instance.GetTextValue("UI.MoneyForNL.Title");
				break;
			case DonatType.BONUS:
				// The title shows the combo day plus one; for example, combo 2 shows day 3. The
				// bonus panel is filled here as well.
				title.text = string.Format(LanguageManager.Instance.GetTextValue("UI.DailyBonus.Title"), DailyBonusController.instance.GetDayCombo() + 1);
				UpdateBonusInfo();
				break;
		    case DonatType.SCROll_ACTION:
                title.text = LanguageManager.Instance.GetTextValue("UI.Kennel.Sticker6");
		        break;
			default:
				throw new ArgumentOutOfRangeException("type", type, null);
		}
	}

    public void ShowAsScroll(ActionScrollBehaviour scroll)
    {
        // Stops the dog first. Show sets DONAT mode, and SetMode then switches to the scroll mode,
        // so the mode ends as SCROll_ACTION only because of this order.
        DogBehaviour.instance.StopDog(DogStopReason.Just, false);
        currentScroll = scroll;
        // Captured once here, so the crystal amount shown matches the amount OnFinishBuyScroll
        // grants.
        crystalsRandomCount = currentScroll.crystalsCountSize;
        Awake(); //INIT ITEMS
        Show();
        SetMode(DonatType.SCROll_ACTION);
        UpdateInfoScroll();
    }

    private void UpdateInfoScroll()
    {
        // Each reward is a flag bit in the scroll type, tested by masking.
        bool energy = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.ENERGY) == ActionScrollBehaviour.ActionScrollTypes.ENERGY;
        bool wear = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.WEAR) == ActionScrollBehaviour.ActionScrollTypes.WEAR;
        bool crystals = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.CRYSTALS) == ActionScrollBehaviour.ActionScrollTypes.CRYSTALS; 
        if (wear)
        {
            // Wear only counts when the controller finds an unsold item for the scroll's buff.
            scrollWear = Singleton<WearController>.Instance.GetNotSoldItemByBuff(currentScroll.buff);
            wear = scrollWear != null;
        }

        // Two rewards, such as energy plus crystals, use the double layout; one or none use the
        // single layout.
        if ((wear && energy) || (wear && crystals) || (crystals && energy)) // показываем вариант с 2мя скроллами
        {
            sa_doubleAward.SetActive(true);
            sa_singleAward.SetActive(false);
            sa_doubleEnergy.SetActive(energy);
            sa_doubleCrystals.SetActive(crystals);
            sa_doubleWear.SetActive(wear);

            if (energy)
            {
                // Energy goes under the bottom parent when crystals are also shown, and otherwise
                // under the top one. After reparenting, its local position and scale are reset.
                sa_doubleEnergy.transform.SetParent(crystals ? sa_doubleParentBottom : sa_doubleParentTop);
                sa_doubleEnergy.transform.localPosition = Vector3.zero;
                sa_doubleEnergy.transform.localScale = new Vector3(100,100,1);
                // A single day uses the singular text; any other count fills the plural format
                // with energyDays.
                if (currentScroll.energyDays == 1)
                {
                    sa_doubleEnergyText.text = string.Format(LanguageManager.Instance.GetTextValue("Scrolls.DayOne"), 1);
                }
                else
                {
                    sa_doubleEnergyText.text = String.Format(LanguageManager.Instance.GetTextValue("Scrolls.DayMany"),
                        currentScroll.energyDays);
                }
            }

            if (crystals)
            {
                sa_doubleCrystalsText.text = crystalsRandomCount.ToString();
            }

            if (wear)
            {
                sa_doubleWearImage.sprite = scrollWear.GetIcon();
                // The fitter's aspect is sprite width over height; for example, bounds of 2 by 1
                // give 2.
                sa_doubleWearImage.gameObject.GetComponent<AspectRatioFitter>().aspectRatio = sa_doubleWearImage.sprite.bounds.size.x / sa_doubleWearImage.sprite.bounds.size.y;
            }

            // The price comes from the Tutti entry with a matching storeId, and the last match
            // wins. With no list or no match, the previous price text stays.
            if (billingProductsTutti != null)
            {
                for (int j = 0; j < billingProductsTutti.Count; j++)
                {
                    if (billingProductsTutti[j].storeId == currentScroll.storeID)
                    {
                        sa_doublePrice.text = billingProductsTutti[j].price;
                    }
                }
            }

            sa_doubleScrollImage.sprite = currentScroll.icon;
        }
        else // с 1 
        {
            sa_doubleAward.SetActive(false);
            sa_singleAward.SetActive(true);

            sa_singleEnergy.SetActive(energy);
            sa_singleCrystals.SetActive(crystals);

            sa_singlebigScrollImage.sprite = currentScroll.icon;

            if (energy)
            {
                if (currentScroll.energyDays == 1)
                {
                    sa_singleEnergyText.text = string.Format(LanguageManager.Instance.GetTextValue("Scrolls.DayOne"), 1);
                }
                else
                {
                    sa_singleEnergyText.text = String.Format(LanguageManager.Instance.GetTextValue("Scrolls.DayMany"),
                        currentScroll.energyDays);
                }
            }


            if (crystals)
            {
                sa_singleCrystalsText.text = crystalsRandomCount.ToString();
            }

            if (billingProductsTutti != null)
            {
                for (int j = 0; j < billingProductsTutti.Count; j++)
                {
                    if (billingProductsTutti[j].storeId == currentScroll.storeID)
                    {
                        sa_singlePrice.text = billingProductsTutti[j].price;
                    }
                }
            }
        }


    }


    public void BuyScrollAction()
    {
        if(buyedInLastOPen)
        {
            return;
        }
        // This only starts the purchase; the rewards are granted later when FinishBuy routes the
        // matching storeID to OnFinishBuyScroll.
        currentScroll.OnBuy();
    }


    /// <summary>
    /// Grants each reward that the scroll type includes, then closes the window. Wear is granted
    /// only if an item was resolved when the offer was shown.
    /// </summary>
    private void OnFinishBuyScroll()
    {
        bool energy = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.ENERGY) == ActionScrollBehaviour.ActionScrollTypes.ENERGY;
        bool wear = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.WEAR) == ActionScrollBehaviour.ActionScrollTypes.WEAR;
        bool crystals = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.CRYSTALS) == ActionScrollBehaviour.ActionScrollTypes.CRYSTALS;
        if (wear)
        {
            wear = scrollWear != null;
           
        }
        if (crystals)
        {
            Singleton<CrystalController>.Instance.AddCrystals(crystalsRandomCount);
        }
        if (wear)
        {
            Singleton<WearController>.Instance.SetWearAsBoughtAndPutOn(scrollWear as WearBehaviour);
        }
        if (energy)
        {
            Singleton<EnergyController>.Instance.OnBuyUnlimEnergy(currentScroll.energyDays);
        }

        Hide();
    }

    public void Share()
    {
    }


    public void ShareResult()
    {
    }

	public void RateUs()
	{

        // The button labels, title and message are each looked up as localization keys taken from
        // the rate-my-app settings.
        NPBinding.Utility.RateMyApp.AskForReviewNow(LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.RateItButtonText),
            LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.RemindMeLaterButtonText),
            LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.DontAskButtonText),
            LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.Title),
            LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.Message));
	}

	public override void OnHide()
	{
	    // After ForceShow the base OnHide is skipped, because the window did not open through the
	    // usual Show path.
	    if (!aswindows)
	    {
	        return;
	    }
		base.OnHide();
	}

	/// <summary>
	/// Runs one second after Hide. Deactivating here triggers OnDisable, which releases the event,
	/// stops PauseEnum and restores time.
	/// </summary>
	void Disable()
	{
        OnHide();
        gameObject.SetActive(false);
	}

    /// <summary>
    /// Opens without going through Show: it sets the mode, plays the intro and the open sound, then
    /// clears aswindows so that later hide and pause handling differ.
    /// </summary>
    public void ForceShow(DonatType type)
    {
        SetMode(type);
	    ContinueShow();
	    if (openSound != AudioTypes.NONE) SoundsController.instance.PlaySoundUI(openSound);
        aswindows = false;
    }


	public override void OnApplicationPause(bool val)
	{
	    // Pause handling is ignored for scroll offers, on resume, and while an ad or a purchase is
	    // running. Otherwise a window-opened popup uses the base handling and a force-shown one is
	    // just deactivated.
	    if (currentMode == DonatType.SCROll_ACTION)
	    {
	        return;
	    }
	    if (!val)
	    {
	        return;
	    }

        if (InGameAdController.IsADShowing() || BillingController.PurchaseNow)
        {
            return;
        }

        if (aswindows)
            base.OnApplicationPause(val);
        else
            gameObject.SetActive(false);
    }

	public void FillBillingProducts(Product[] regProductsList)
	{
		try
		{

			DonatWindowElement billingItem = null;

			// Null or empty lists return before anything is stored.
			if (regProductsList == null || regProductsList.Length == 0 || elements == null)
			{
				return;
			}

			billingProducts = regProductsList;

			for (int i = 0; i < regProductsList.Length; i++)
			{
				// Each product is matched to the first row whose item storeID equals the product
				// id; products with no row are skipped. Any exception is logged and stops the
				// remaining products.
				billingItem = elements.FirstOrDefault(element => element.item.storeID.Equals(regProductsList[i].definition.id));

				if (billingItem != null)
				{
					billingItem.SetBillingInfo(regProductsList[i]);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}


	public void FillBillingProductsTutti()
	{
		try
		{
			DonatWindowElement billingItem = null;

			// Stored even when null or empty, because UpdateInfoScroll and ShowAsAction read the
			// same source.
			billingProductsTutti = Singleton<TuttiApi>.Instance.billingProducts;

			if (billingProductsTutti == null || billingProductsTutti.Count == 0)
			{
				return;
			}


			for (int i = 0; i < billingProductsTutti.Count; i++)
			{
				billingItem = elements.FirstOrDefault(element => element.item.storeID.Equals(billingProductsTutti[i].storeId));

				if (billingItem != null)
				{
					billingItem.SetBillingInfo(billingProductsTutti[i]);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void FillBillingProductsAmazon()
	{
    }

    /// <summary>
    /// Static entry point for completed or restored purchases. The open scroll offer with this
    /// storeID takes the purchase first. Otherwise a donat item that is not an ActionBehaviour
    /// finishes itself, and anything else goes to special actions and closes the popup.
    /// </summary>
    public static void FinishBuy(string storeID,bool withEvent, bool isRestore = false)
	{

	    if (Singleton<DonatPopup>.Instance.currentScroll != null && Singleton<DonatPopup>.Instance.currentScroll.storeID == storeID)
	    {
	        Singleton<DonatPopup>.Instance.OnFinishBuyScroll();
            return;
	    }

        AbstractItem buyItem = Singleton<InventoryItemsController>.Instance.GetDonatItems().FirstOrDefault(item => storeID.Equals(item.storeID));

		if (buyItem != null && !(buyItem is ActionBehaviour))
		{
            buyItem.FinishBuy(withEvent);
		}
		else
		{
            Singleton<SpecialActionsController>.Instance.OnFinish(storeID, withEvent,isRestore);
            Singleton<DonatPopup>.Instance.Hide();
		}
	}

	/// <summary>
	/// Replays each restored id through FinishBuy as a restore without an event, then empties the
	/// caller's list, so a repeat call grants nothing.
	/// </summary>
	public void FinishRestore(List<string> restoredPurchases)
	{
		if (restoredPurchases != null)
		{
			for (int i = 0; i < restoredPurchases.Count; i++)
			{
				FinishRestore(restoredPurchases[i]);
			}
			restoredPurchases.Clear();
		}
	}

	public void FinishRestore(string id)
	{
		FinishBuy(id, false, true);
	}

	/// <summary>
	/// Returns the scroll's GUID for the open offer's storeID, or an item's GUID. Actions and
	/// unknown ids return null.
	/// </summary>
	public string GetGuidOfDonatObject(string storeID)
	{
        if (Singleton<DonatPopup>.Instance.currentScroll != null && Singleton<DonatPopup>.Instance.currentScroll.storeID == storeID)
        {
            return currentScroll.GuidForObject.ItemGUIDString;
        }

        AbstractItem buyItem = Singleton<InventoryItemsController>.Instance.GetDonatItems().FirstOrDefault(item => storeID.Equals(item.storeID));

		if (buyItem != null)
		{
		    if ( buyItem is ActionBehaviour)
		    {
		        return null;
		    }
		    return buyItem.ItemGUID.ToString();
		}
	    return null;
	}

	public void BuyHelpDev(MoneyHelpBehaviour help)
	{
		help.OnBuy();
	}


	

	public void InitADSlot()
	{
		
		// When ads are ready, either the available panels or the cooldown panels show, depending
		// on CanShowDonatAD. When ads are not ready, only the not-enabled panels show.
		bool showAd = Singleton<CrystalController>.Instance.CanShowDonatAD();
		
		if(InGameAdController.IsReady())
		{
			for (int i = 0; i < donatAvailable.Length; i++)
			{
				donatAvailable[i].SetActive(showAd);
			}
			
			for (int i = 0; i < donatNotAvailable.Length; i++)
			{
				donatNotAvailable[ i].SetActive(!showAd);
			}
			
			 for (int i = 0; i < donatNotEnabled.Length; i++)
			{
				donatNotEnabled[i].SetActive(false);
			}
		}else
		{
			for (int i = 0; i < donatAvailable.Length; i++)
			{
				donatAvailable[i].SetActive(false);
			}
			
			for (int i = 0; i < donatNotAvailable.Length; i++)
			{
				donatNotAvailable[ i].SetActive(false);
			}

		for (int i = 0; i < donatNotEnabled.Length; i++)
			{
				donatNotEnabled[ i].SetActive(true);
			}
				
		}

	}
	
	public void ShowAd()
	{
		// The outcome arrives in ResultCallback.
		InGameAdController.ShowAd(ResultCallback);
	}
	
	
	private void ResultCallback(bool showResult)
	{
	    // Every view is reported with whether it was awarded. Only an awarded view credits the
	    // crystal controller, shows the award screen with the crystal sprite and refreshes the
	    // slot.
	    Debug.Log(showResult);

	    string eventId = "VIDEO_SHOW";
	    Hashtable eventData = new Hashtable();
	    eventData.Add("Awarded", showResult);
	    GameCenterController.ReportEvent(eventId, eventData);

        if (showResult)
		{
			Singleton<CrystalController>.Instance.OnShowAD();
			InterfaceController.instance.awardScreen.Show(crystalSprite, 1);
			InitADSlot();
        }            
	}
	
	////////////// COMMON MENAGMENT/////////////////	

	public void ShowAsEnergy()
	{
		// Goes through ForceShow, so this opening is not treated as a window.
		ForceShow(DonatType.ENERGY);
	}

	public void ShowAsAction(ActionBehaviour action)
	{
		// As with scrolls, Show first sets DONAT and SetMode then overrides it with ACTION.
		this.action = action;
		Awake(); //INIT ITEMS
		Show();
		SetMode(DonatType.ACTION);
		switch (action.type)
		{
			// Chooses the wear or energy panel by action type. Any other type throws after the
			// window is already shown.
			case SPECIAL_ACTION_TYPES.CRYSTAL_WEAR:
				actionWearPanel.SetActive(true);
				actionEnergyPanel.SetActive(false);
				actionWear.sprite = Singleton<SpecialActionsController>.Instance.GetWearForAction().icon;
				actionWear.GetComponent<AspectRatioFitter>().aspectRatio = actionWear.sprite.bounds.size.x / actionWear.sprite.bounds.size.y;
				break;
			case SPECIAL_ACTION_TYPES.ENERGY:
                actionWearPanel.SetActive(false);
                actionEnergyPanel.SetActive(true);
				break;
			case SPECIAL_ACTION_TYPES.UNLIM_ENERGY_CRYSTALS:
				actionEnergyPanel.SetActive(true);
				actionWearPanel.SetActive(false);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		actionCrystalsCount.text = action.crystalsCount.ToString();

		// Defaults to 0$ and is replaced by the Tutti price for the action's storeID when an entry
		// is found.
		actionPrice.text = "0$";
		BillingProducts item = Singleton<TuttiApi>.Instance.billingProducts.Find(x => x.storeId == action.storeID);
		if (item == null)
		{
			return;
		}

		actionPrice.text = item.price;
	}

	public void Show(DonatType type)
	{
		// Show applies DONAT first, and the requested mode then overrides it.
		Show();
		SetMode(type);
	}

    public override void Show()
	{
	    // Nothing opens while ItemPanelController.blockAnything is set.
	    if (ItemPanelController.blockAnything)
	    {
	        return;
	    }
		base.Show();
		SetMode(DonatType.DONAT);
	}

    public void BuyAction()
	{
	    // The purchase is ignored while the Out_big outro is still playing.
	    if (animation.AnimationName == "Out_big")
	    {
	        if (!animation.state.GetCurrent(0).IsComplete)
	        {
	            return;
	        }
	    }
        
		BillingController.instance.BuyItem(action.storeID);
	}

	public void GetDailyBonus()
	{
		DailyBonusController.instance.OnGetBonus();
		Hide();
	}

	public override bool IsPopupCanvasPopup()
	{
		return false;
	}

	#region Bonus

	public Sprite BonusPBACtiveSprite;

	public Image[] pbElements;
	public Image dailyBonusItem;
	public GameObject dailyBonusCountGO;
	public Text dailyBonusItemCount;

	/// <summary>
	/// Lights pips 0 through combo, capped at 11; for example, combo 3 lights four pips.
	/// </summary>
	private void UpdatePB()
	{

		var combo = DailyBonusController.instance.GetDayCombo();
		for (int i = 0; i < 11 && i <= combo; i++)
		{
			pbElements[i].sprite = BonusPBACtiveSprite;
		}
	}


	private void UpdateBonusInfo()
	{
		var item = DailyBonusController.instance.GetItem();
		dailyBonusItem.sprite = item.GetIcon();
		dailyBonusItem.GetComponent<AspectRatioFitter>().aspectRatio = dailyBonusItem.sprite.bounds.size.x / dailyBonusItem.sprite.bounds.size.y;
		// The count badge shows only for more than one unit, and only when the item is crystals or
		// gold.
		dailyBonusCountGO.SetActive(DailyBonusController.instance.GetItemCount() > 1 && (item == Singleton<InventoryItemsController>.Instance.crystalItem || item == Singleton<InventoryItemsController>.Instance.GoldAsGood.useableItem));
		dailyBonusItemCount.text = DailyBonusController.instance.GetItemCount().ToString();

		UpdatePB();

	}

	#endregion
}
