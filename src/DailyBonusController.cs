/*
 * Runs the daily bonus chest in a level. It loads two parameter records: one holds the streak
 * date, day count and claimed flag, the other the generated award's item GUID and count. From the
 * date it decides whether the streak continues or resets. It places the chest at a random x inside
 * a package range other than the one the dog is in. CheckAndMaybeGenerateBonus must run before
 * GetItem, GetItemCount or OnGetBonus, since they read Item1Data, and Save writes the records only
 * when needSave is set.
 */
using System.Collections.Generic;
using System.Linq;
using SeventyOneSquared;
using UnityEngine;

/// <summary>
/// Award settings for one streak day. When wear is set, an unsold wear item matching wearBuff is
/// tried first; when beacon is set, an unsold beacon is tried next; otherwise item with count is
/// used.
/// </summary>
[System.Serializable]
public class  DailyBonusAwrdEntry
{
    public BuffType wearBuff;
    public bool wear;
    public bool beacon;
    public AbstractItem item;
    public int count;
}

public class DailyBonusController : MonoBehaviour
{
    /// <summary>
    /// A day count at or above this value gets goldCountAfterMAXDAY gold instead of an Award entry,
    /// so Award needs entries for indexes 0 to MAX_DAY - 1.
    /// </summary>
    public const int MAX_DAY = 11;
    /// <summary>
    /// Set in Start; Open and DailyBonusWindow reach the controller through it.
    /// </summary>
    public static DailyBonusController instance;
    /// <summary>
    /// Cleared by OnGetBonus, so a second call in the same scene does nothing even before the
    /// claimed flag is saved.
    /// </summary>
    bool canOpenToday = true; //если небыли открыты сегодня

    public AudioSource source;
    public DailyBonusTrigger trigger;
    public DailyBonusAwrdEntry[] Award;
    public int goldCountAfterMAXDAY;
    public Animation animator;
    public PDUnity particles;

    public RollAwardScreen AwardScreen;

    public GameObject sticker;

    [SerializeField]
    bool openingNow = false;
    /// <summary>
    /// Persisted award: StringValue holds the item GUID string and IntValue the count. It is null
    /// until generated, and again after a claim or a reset.
    /// </summary>
    DBParametrData Item1Data;
    /// <summary>
    /// Persisted streak record: DateTimeValue is the last visit or claim time, IntValue the
    /// consecutive-day count and BoolValue whether the day's bonus was taken.
    /// </summary>
    DBParametrData data; // {itemID, itemCount}
    /// <summary>
    /// Save writes nothing unless this is set; Load, ResetDaily, OnGetBonus and award generation
    /// set it.
    /// </summary>
    [SerializeField] bool needSave;
	 
	public SpriteRenderer sr;
	public SpriteRenderer srShadow;
	  
	 
	public Sprite spriteOpened;

    public bool openAnim;

    /// <summary>
    /// Records achievement progress, makes sure an award exists, disables the trigger and plays the
    /// chest animation. Any exception is logged, wrapped in one whose message is the day count.
    /// </summary>
    public void Open()
    {
        try
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GET_DAILY_BONUS, 1f);
            DailyBonusController.instance.CheckAndMaybeGenerateBonus();
                    
            trigger.enabled = false;
                    
            animator.Play();
        }
        catch (System.Exception ex)
        {
            Debug.LogException(new System.Exception(this.GetDayCombo().ToString(), ex));
        }
    }
	 
	/// <summary>
	/// Swaps the chest sprite to the opened one and shows the bonus popup.
	/// </summary>
	public void ChangeIcon()
	{
		sr.sprite = spriteOpened;
		 
		Singleton<DonatPopup>.Instance.Show(DonatType.BONUS);
	}


    /// <summary>
    /// The chest is removed on additive locations and during the tutorial before instance is
    /// assigned, so instance is not updated in those scenes.
    /// </summary>
    void Start()
    {
        if (LevelController.currentLevelData.IsAdditiveLocation || LevelController.ISTutorialStarted())
        {
            Destroy(gameObject);

            return;
        }
        instance = this;
		
        // Must run before CanGetBonus so the date logic and claimed flag are applied first.
        Load();

        if (!CanGetBonus()) // если уже пользывались бонусом
        {
            sticker.gameObject.SetActive(false); // делаем неактивным значок бонуса
            Destroy(gameObject); // в принципе можно удалить, т.к. мы больше не можем его использовать       
        }
        else
        {

            if (data == null)
            {
                // A fresh x is picked from GenerateXPos and the current y is kept.
                this.transform.position = new Vector3(GenerateXPos(), transform.position.y); // если не был сгенерирован позицию раньше - генерируем
            }
            else // если была позиция сгененирована
            {
                this.transform.position = new Vector3(GenerateXPos(), transform.position.y); // если сгененирирована - то выставляем позицию
            }
            sticker.gameObject.SetActive(true); // делаем активным его в мире
            particles.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// The award record is written only while the bonus is unclaimed and an award exists; after a
    /// claim it stays out because OnGetBonus queued it for deletion.
    /// </summary>
    public void Save()
    {
        if (needSave)
        {
            if (CanGetBonus() && Item1Data != null)
            {
                Singleton<DBController>.Instance.AddObject(Item1Data, false);
            }
            Singleton<DBController>.Instance.AddObject(data, false);
        }
    }
    /// <summary>
    /// Reads both records with id 0. A missing streak record is created with the current unbiased
    /// time, so its date equals today and neither branch below changes it.
    /// </summary>
    public void Load()
    {
        Item1Data = Singleton<DBController>.Instance.GetParamData((int)WorldEntityType.DailyBonusItem1, 0);
        data = Singleton<DBController>.Instance.GetParamData((int)WorldEntityType.DailyBonusDate, 0);

        if (data == null)
        {
            data = new DBParametrData((int)WorldEntityType.DailyBonusDate, 0);
            data.DateTimeValue = UnbiasedTime.Now();
        }

        // Dates are compared by calendar day. A last visit on Monday checked on Wednesday gives 2
        // days and resets the streak; Monday to Tuesday gives 1 day and falls to the next branch.
        // The absolute value means a clock set back more than a day also resets.
        if (Mathf.Abs((float)(this.data.DateTimeValue.Date - UnbiasedTime.Now().Date).TotalDays) > 1) // если минимум сутки не заходил сюда
        {
            ResetDaily(); // то сбрасываем количество дней
        }
        else if (this.data.DateTimeValue.Date != UnbiasedTime.Now().Date) // если не один и тотже день
        {
            // Exactly one calendar day later: the streak grows by one and the claimed flag clears.
            // The old award is dropped in memory so a new one is generated for the new day.
            this.data.DateTimeValue = UnbiasedTime.Now(); // на сейчас
            this.data.IntValue += 1; // к ежедневному бонусу прибавляем дни
            needSave = true; // сохраняем
            this.data.BoolValue = false; // на самом деле сброс возможности открыть
            // попробуем сбросить состояние награды
            Item1Data = null;
        }

    }

    /// <summary>
    /// Starts the streak over at day 0 with the current time and an unclaimed bonus; dropping the
    /// award makes the next generation use Award[0].
    /// </summary>
    private void ResetDaily()
    {// сбрасываем данные
        data.IntValue = 0; // количество дней
        data.DateTimeValue = UnbiasedTime.Now(); // сбрасываем время
        data.BoolValue = false; // ибо можно брать бонус каждый раз
                                // попробуем сбросить состояние награды
        Item1Data = null;
        needSave = true; // сохраняем        
    }

    /// <summary>
    /// Requires a generated award. The item and count are read before Item1Data is nulled; after
    /// that, GetItem and GetItemCount cannot be used until a new award is generated.
    /// </summary>
    public void OnGetBonus()
    {
        if (!canOpenToday)
        {
            return;
        }
        canOpenToday = false;

        var item = GetItem();
        GetItem().OnGetByRoll(GetItemCount());

		// Gold shows its own sprite field on the award screen; other items use GetIcon.
		if (item is GoldAsGoods)
		{
			AwardScreen.Show((item as GoldAsGoods).sprite, GetItemCount());
		}
		else
		{
			AwardScreen.Show(item.GetIcon(), GetItemCount());
		}
        
        // The award row is queued for deletion and the streak record is marked claimed. After
        // Save, the next Load on the same day sees BoolValue true, and Start removes the chest.
        Singleton<DBController>.Instance.AddToDeletableList(Item1Data);
        Item1Data = null;
        if (data == null)
            data = new DBParametrData((int)WorldEntityType.DailyBonusDate, 0);

        data.DateTimeValue = UnbiasedTime.Now();
        data.BoolValue = true; // именно это будет запрещать дальнейшие использования бонуса
        needSave = true;

        sticker.gameObject.SetActive(false); // делаем НЕактивным значок бонуса
        this.gameObject.SetActive(false); // делаем неактивным на сцене объект
    }

    /// <summary>
    /// Setting openAnim plays the ChestOpen clip on the next frame and clears the flag, so the clip
    /// plays once.
    /// </summary>
    void Update()
    {
        if(openAnim)
        {
            openAnim = false;
            animator.Play("ChestOpen");
        }
    }

    /// <summary>
    /// Generates an award when none exists; otherwise checks the stored one. A wear item whose
    /// state is no longer NotExist, or a beacon the inventory already has, is queued for deletion
    /// and replaced by one recursive call. That call cannot recurse again because Item1Data is then
    /// null.
    /// </summary>
    public void CheckAndMaybeGenerateBonus()
    {
        if (Item1Data == null || Item1Data.StringValue == null)
        {
            needSave = true;
            if (data == null)
                data = new DBParametrData((int)WorldEntityType.DailyBonusDate, 0);
            Item1Data = new DBParametrData((int)WorldEntityType.DailyBonusItem1, 0);

            // A day count of 3 uses Award[3]; a day count of 11 or more skips Award and gives
            // gold.
            var index = GetDayCombo();
            if (index >= MAX_DAY)
            {
                Item1Data.StringValue = Singleton<InventoryItemsController>.Instance.GoldAsGood.GuidForObject.ItemGUIDString;
                Item1Data.IntValue = goldCountAfterMAXDAY;
            }
            else
            {
                AbstractItem item = null;
                // Wear and beacon awards always get count 1 and return early. If neither finds an
                // unsold item, the entry's fixed item and count are used.
                if (Award[index].wear)
                {
                    item = Singleton<WearController>.Instance.GetNotSoldItemByBuff(Award[index].wearBuff);
                    if (item != null)
                    {
                        Item1Data.StringValue = item.ItemGUID.ToString();
                        Item1Data.IntValue = 1;
                        return;
                    }
                }
                if (item == null && Award[index].beacon)
                {
                    item = Singleton<InventoryItemsController>.Instance.GetNotSoldBeacons();
                    if (item != null)
                    {
                        Item1Data.StringValue = item.ItemGUID.ToString();
                        Item1Data.IntValue = 1;
                        return;
                    }
                }
                if (item == null)
                    item = Award[index].item;
                Item1Data.StringValue = item.ItemGUID.ToString();
                Item1Data.IntValue = Award[index].count;
            }
        }
        else
        {
            var item = GetItem();
            if (item is WearBehaviour)
            {
                if (Singleton<WearController>.Instance.GetStateOfWear(item as WearBehaviour) != WearingState.NotExist)
                {
                    Singleton<DBController>.Instance.AddToDeletableList(Item1Data);
                    Item1Data = null;
                }
            }
            if (item is BeaconBehaviour)
            {
                if (Singleton<InventoryItemsController>.Instance.HaveBeacon(item as BeaconBehaviour))
                {
                    Singleton<DBController>.Instance.AddToDeletableList(Item1Data);
                    Item1Data = null;
                }
            }
            if (Item1Data == null)
                CheckAndMaybeGenerateBonus();
        }
    }

    /// <summary>
    /// Resolves the GUID string in Item1Data by checking, in order, the crystal item, inventory
    /// prefabs and wear behaviours. It falls back to the gold item, so an unknown GUID yields gold
    /// rather than null; Item1Data itself must not be null.
    /// </summary>
    public AbstractItem GetItem()
    {
        if (Singleton<InventoryItemsController>.Instance.crystalItem.GuidForObject.ItemGUIDString == Item1Data.StringValue)
        {
            return Singleton<InventoryItemsController>.Instance.crystalItem;
        }

        AbstractItem result = Singleton<InventoryItemsController>.Instance.GetItemPrefab(Item1Data.StringValue) as AbstractItem;
        if (result != null)
            return result;
        result = Singleton<WearController>.Instance.GetWearBehaviour(Item1Data.StringValue) as AbstractItem;
        if (result != null)
            return result;
        return Singleton<InventoryItemsController>.Instance.GoldAsGood.useableItem;
    }

    /// <summary>
    /// Each package position is a range with x as its left edge and y as its right edge. The range
    /// holding the dog's x is removed so the chest appears in another package, then a random
    /// remaining range and a random x inside it are picked. For example, ranges (0,10) and (20,30)
    /// with the dog at 5 leave only (20,30).
    /// </summary>
    float GenerateXPos()
    {
        Vector2[] pakages = LevelController.currentLevelData.bgData.packagePositions;
        Vector2 curPack = Vector2.zero;
        foreach (Vector2 pos in pakages)
        {
            // With overlapping ranges the last one containing the dog wins. If none contains it,
            // curPack stays zero and only an exact (0,0) entry would be removed.
            if (DogBehaviour.instance.transform.position.x >= pos.x)
                if (DogBehaviour.instance.transform.position.x <= pos.y)
                    curPack = pos;
        }
        if (pakages.Contains(curPack))
        {
            var pakageList = pakages.ToList();
            pakageList.Remove(curPack);
            pakages = pakageList.ToArray();
        }
        // At least one range must remain after the removal. Unity's integer Random.Range excludes
        // the upper bound, while the float overload includes both ends.
        Vector2 chosenPack = pakages[UnityEngine.Random.Range(0, pakages.Length)];
        return UnityEngine.Random.Range(chosenPack.x, chosenPack.y);
    }

    public int GetItemCount() // returns Int value of item1
    {
        return Item1Data.IntValue;
    }

    /// <summary>
    /// True only while the day is unclaimed, or no streak record exists, and OnGetBonus has not run
    /// in this scene.
    /// </summary>
    public bool CanGetBonus()
    {
        // если нет записи о времени, или запись есть и false (не бралось еще сегодня)
        return (data == null || data.BoolValue == false) && canOpenToday;
    }

    /// <summary>
    /// Returns 0 when there is no streak record.
    /// </summary>
    public int GetDayCombo() // вернет сколько дней изо дня в день
    {
        if (data == null)
            return 0;
        return data.IntValue;
    }

}
