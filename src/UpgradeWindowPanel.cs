/*
 * One upgrade row of the upgrade window. It keeps an upgrade level, shows it as a row of progress
 * pips with the next price and currency, and charges crystals or gold to raise it. Level n indexes
 * all three arrays: CostPerUpgrade[n] and CurrencyPerUpgrade[n] are the price and currency for
 * reaching n, and ValuePerUpgrade[n] is the value it grants. Load reads the level stored under key
 * plus UPGRADER1. Upgrade raises it in memory only, and Save writes it back when it differs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeWindowPanel : MonoBehaviour, ISaveObjectOnPause
{
    #region FIELDS

    public Animation animation;
    public List<Animation> progressAnimations;
    public GameObject moneyIcon;
    public GameObject maxTxt;
    public GameObject titleTxt;

    public int[] CostPerUpgrade;
    public int[] ValuePerUpgrade;
    public BuyAbleItem.CurrencyType[] CurrencyPerUpgrade;

    public Text priceText;
    public Image currency;
    public AspectRatioFitter aspect;

    public GameObject buyButton;

    /// <summary>
    /// Raised after a successful upgrade, once the new level is set, so listeners already see it
    /// through GetMaxValue and GetUpgradeLevel.
    /// </summary>
    public System.Action OnUpgrade;

    private int loadKey;
    private DBParametrData data;

    #endregion

    #region

    public void Show()
    {
        animation.Play("In");
        // Replays the In clip on each earned pip when the window opens; the level must not exceed
        // progressAnimations.Count.
        for (int i = 0; i < UpgradeValue; i++)
        {
            progressAnimations[i].Play("In");
            progressAnimations[i].Sample();
        }
    }

    public void Hide()
    {
        animation.Play("Out");
    }

    #endregion

    public void Buy()
    {
        Upgrade();
    }

    /// <summary>
    /// Static, so it holds the time of the last upgrade bought on any panel.
    /// </summary>
    public static System.DateTime lastClickDateTime;

    private int UpgradeValue { get; set; }

    #region PUBLIC_FUNCTIONS

    public float GetMaxValue()
    {
        // ValuePerUpgrade needs an entry for every reachable level, or this indexes out of range.
        return ValuePerUpgrade[UpgradeValue];
    }

    public int GetUpgradeLevel()
    {
        return UpgradeValue;
    }

    public void Load(int key)
    {
        loadKey = key;
        data = Singleton<DBController>.Instance.GetParamData(loadKey + SaveController.UPGRADER1, 0);
        // A missing record is treated as level 0.
        if (data != null)
        {
            SetValue(data.IntValue);
        }
        else
        {
            SetValue(0);
        }
    }

    public void SetValue(int val)
    {
        UpgradeValue = val;
        ProgressBarSetValue(val);
        // A level at the last index shows the max state, and a lower level shows the price of the
        // next one. A null cost array, or a level past the array, also shows the max state. With
        // four costs, level 1 shows CostPerUpgrade[2] and level 3 shows max.
        if (CostPerUpgrade != null && CostPerUpgrade.Length > val)
        {
            if (val == CostPerUpgrade.Length - 1)
            {
                buyButton.SetActive(false);
                moneyIcon.SetActive(false);
                priceText.gameObject.SetActive(false);
                maxTxt.SetActive(true);
                titleTxt.SetActive(false);
            }
            else
            {
                priceText.text = CostPerUpgrade[val + 1].ToString();
                
                if(CurrencyPerUpgrade[val+1] == BuyAbleItem.CurrencyType.Crystal)
                {
                    currency.sprite = Singleton<CrystalController>.Instance.Icon;
                }
                else
                {
                    currency.sprite = Singleton<MoneyController>.Instance.Icon;
                }
                // Keeps the currency icon at the new sprite's own width-to-height ratio.
                aspect.aspectRatio = currency.sprite.bounds.size.x / currency.sprite.bounds.size.y;

                buyButton.SetActive(true);
                moneyIcon.SetActive(true);
                priceText.gameObject.SetActive(true);
                maxTxt.SetActive(false);
                titleTxt.SetActive(true);
            }
        }
        else
        {
            buyButton.SetActive(false);
            moneyIcon.SetActive(false);
            priceText.gameObject.SetActive(false);
            maxTxt.SetActive(true);
            titleTxt.SetActive(false);
        }
    }

    private void ProgressBarSetValue(int val)
    {
        // Shows the first val pips and hides the rest. Only the newest pip replays In, and Sample
        // applies its first frame at once. A val of 0 hides every pip.
        for (int i = 0; i < val; i++)
        {
            progressAnimations[i].gameObject.SetActive(true);
            if(i == val-1)
            {
                progressAnimations[i].Play("In");
                progressAnimations[i].Sample();
            }
        }
        for (int i = val; i < progressAnimations.Count; i++)
        {
            progressAnimations[i].gameObject.SetActive(false);
        }
    }

    public void Save()
    {
        // Fetches the record lazily and creates one if the database has none, so Save also works
        // without a prior Load.
        if (data == null)
        {
            data = Singleton<DBController>.Instance.GetParamData(loadKey + SaveController.UPGRADER1, 0);
        }
        if (data == null)
        {
            data = new DBParametrData(loadKey + SaveController.UPGRADER1, 0);
        }
        if (data.IntValue == UpgradeValue)
        {
            return;
        }
        data.IntValue = UpgradeValue;
        Singleton<DBController>.Instance.AddObject<DBParametrData>(data, false);
    }

    #endregion

    public void Upgrade()
    {
        int nextValue = UpgradeValue + 1;
        // At the top level, nextValue falls outside CostPerUpgrade and nothing happens.
        if (CostPerUpgrade != null && CostPerUpgrade.Length > nextValue)
        {
            if(CurrencyPerUpgrade[nextValue] == BuyAbleItem.CurrencyType.Crystal)
            {
                // Checks the balance before deducting, then sets the level, notifies listeners and
                // plays the buy feedback; the new level is not saved here.
                if (Singleton<CrystalController>.Instance.Crystals >= CostPerUpgrade[nextValue])
                {
                    Singleton<CrystalController>.Instance.AddCrystals(-CostPerUpgrade[nextValue]);

                    SetValue(nextValue);
                    if (OnUpgrade != null)
                    {
                        OnUpgrade();
                    }

                    animation.Play("Buy");
                    SoundsController.instance.PlaySoundSecondary(AudioTypes.MEDAL_GET, 0.75f);
                    SoundsController.instance.PlaySoundUI(AudioTypes.CLICK, 0);

                    lastClickDateTime = UnbiasedTime.UtcNow();
                }
                else
                {
                    // Too few crystals opens the donation popup instead of upgrading.
                    Singleton<DonatPopup>.Instance.ForceShow(DonatType.DONAT);
                }
            }
            else
            {
                if (Singleton<MoneyController>.Instance.Money >= CostPerUpgrade[nextValue])
                {
                    Singleton<MoneyController>.Instance.AddMoney(-CostPerUpgrade[nextValue]);

                    SetValue(nextValue);
                    if (OnUpgrade != null)
                    {
                        OnUpgrade();
                    }
                    
                    animation.Play("Buy");
                    SoundsController.instance.PlaySoundSecondary(AudioTypes.MEDAL_GET, 0.75f);
                    SoundsController.instance.PlaySoundUI(AudioTypes.CLICK, 0);

                    lastClickDateTime = UnbiasedTime.UtcNow();
                }
                else
                {
                    // Too little gold opens an alert for the cost, whose callback calls Upgrade
                    // again and so rechecks the balance.
                    InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotGold((float)CostPerUpgrade[nextValue], () => Upgrade());
                }
            }
        }
    }
    public void OnEndHide()
    {
        Singleton<UpgradeWindow>.Instance.ContinueHide();
    }

    public void NewSave()
    {
        Save();
    }

    public void Load()
    {
    }
}
