/*
 * Runs the sleep screen energy button in one of three modes, which Init chooses each time the
 * button is enabled: free bonus, rewarded advert, or purchase with crystals. canBeFree takes
 * precedence over canShowAD. The mode flags decide which child objects show and what OnClick does.
 */
using UnityEngine;
using UnityEngine.Advertisements;


public class SleepEnergyBuyButton : MonoBehaviour
{
    public GameObject priceGO;

    public GameObject freeGO;

    public GameObject energyGO;

    public GameObject ADGo;

    public bool canShowAD;

    public new Animation animation;

    public AbstractItem item;

    public int cristalCount;

    public bool canBeFree;

    bool adMode;

    bool freeMode;

    /// <summary>
    /// A purchase adds the upgrader's maximum times the item's EnergyRegenPercent, so item must be
    /// an EnergyBehaviour. Without enough crystals the donation popup opens, unless another window
    /// is open.
    /// </summary>
    public void OnClick()
    {
        if (adMode)
        {
            Singleton<SleepController>.Instance.ShowAd();
            return;
        }
        if (freeMode)
        {
            Singleton<EnergyController>.Instance.OnClicBonusButton();
                // Runs Init again so the button shows whether a further bonus is available.
                Init();
            return;
        }
        if (Singleton<CrystalController>.Instance.CanBuy(cristalCount))
        {
            Singleton<EnergyController>.Instance.AddEnergy(
                Singleton<EnergyController>.Instance.Upgrader.GetMaxValue() * ((EnergyBehaviour)item).EnergyRegenPercent, true);
            Singleton<CrystalController>.Instance.AddCrystals(-cristalCount);
            Singleton<SleepController>.Instance.WakeUp();
        }
        else
        {
            if (InterfaceController.instance.IsAnyWindowsOpened())
                return;
            Singleton<DonatPopup>.Instance.ForceShow(DonatType.DONAT);
        }
    }

    private void Init()
    {
        if (canBeFree)
        {
            // Example: with canBeFree set and a bonus available, freeGO shows and priceGO hides.
            freeMode = Singleton<EnergyController>.Instance.CanGetBonus();
            priceGO.SetActive(!freeMode);
            freeGO.SetActive(freeMode);
            return;
        }
        if (!canShowAD)
        {
            priceGO.SetActive(priceGO != null);
            freeGO.SetActive(false);
            if(ADGo != null)
            {
                ADGo.SetActive(false);
            }
        } else
        {
            // ADGo and energyGO are used here without null checks, so both must be assigned when
            // canShowAD is set.
            adMode = Singleton<SleepController>.Instance.CanShowVideo();
            priceGO.SetActive(!adMode);
            freeGO.SetActive(adMode);
            ADGo.SetActive(adMode);
            energyGO.SetActive(!adMode);
        }
    }

    void OnEnable()
    {
        Init();
    }

    public void Show()
    {
        // The object is activated before the show clip plays.
        gameObject.SetActive(true);
        animation.Play("universalShow");
    }

    public void Hide()
    {
          animation.Play("universalHide");
    }
}
