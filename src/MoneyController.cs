/*
 * Holds the player's coin balance. It is read from a database parameter row in Awake, with 500 as
 * the fallback when no row exists, and Save writes it back only when it differs from the stored
 * value. SetMoney updates the text at once, while the add methods set Money and raise MoneyChanged
 * immediately but animate the displayed number in a coroutine that raises MoneyCoroutineChanged
 * along the way. CreateMoneyAnimation reuses pooled floating labels placed over the player.
 */
using Assets.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class MoneyController : Singleton<MoneyController>, ICurrencyController
{
    public MoneyController()
    {
        Singleton<MoneyController>.Instance = this;
    }

    public List<Text> MoneyText;
    public Transform FlyGoldTarget;
    public Sprite Icon;

    private int DefaultValue = 500;

    private DBParametrData data;

    public GameObject moneyAnimation;
    public Transform UiCamera;
    public Canvas canvas;
    private List<TextMesh> moneyAnimationObjects = new List<TextMesh>();

    [Serializable]
    private class SerializedMoney
    {
        public const string NAME = "MoneyController";

        [SerializeField]
        public int Money;
    }
    public int Money { get; private set; }
    public event EventHandler<MoneyChangedArgs> MoneyChanged;
    public event EventHandler<MoneyChangedArgs> MoneyCoroutineChanged;
    public class MoneyChangedArgs : EventArgs
    {
        public string Value;
    }

    void WriteValue(string value)
    {
        MoneyText.ForEach(t => t.text = value);
    }

    void Start()
    {
        WriteValue(Money.ToString());
    }

    public void Awake()
    {
        // The code treats a null result as meaning no saved row exists.
        data = DBController.Instance.GetParamData(SaveController.MONEY_COUNT, 0);
        if (data != null)
        {
            SetMoney(data.IntValue);
        }
        else
        {
            SetMoney(DefaultValue);
        }    
    }

    /// <summary>
    /// Looks the row up again, or creates one, if none was loaded. It writes only when the stored
    /// value differs from Money.
    /// </summary>
    public void Save()
    {
        if(data == null)
        {
            data = DBController.Instance.GetParamData(SaveController.MONEY_COUNT, 0);
        }
        if (data == null)
        {
            data = new DBParametrData(SaveController.MONEY_COUNT, 0);
        }
        if(data.IntValue == Money)
        {
            return;
        }
        data.IntValue = Money;
        DBController.Instance.AddObject<DBParametrData>(data);
    }

    public void SetMoney(int value)
    {
        Money = value;
        WriteValue(Money.ToString());
        RaiseEvent(MoneyChanged, Money.ToString());
    }

    public void AddMoney(int value)
    {
        if (value > 0)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GET_MONEY, value);
        }
        // Cancels the running count animation. The new one starts from Money, which already holds
        // the previous target, so the displayed text jumps to that target first.
        StopAllCoroutines();
        // Clamps the result at zero. Example: Money 100 plus −250 gives 0.
        int newMoney = Money + value > 0 ? Money + value : 0;
        StartCoroutine(CurrencyControllerEnumerator.
            Coroutine(
            Money, 
            newMoney, 
            s => WriteValue(s),
            m => RaiseEvent(MoneyCoroutineChanged, m.ToString())));
        Money = newMoney;
        RaiseEvent(MoneyChanged, (Money).ToString());
        if (value > 0)
        {
            SoundsController.instance.PlaySoundUI(AudioTypes.GOLD_GET);
        }
    }

    public void AddMoneyWithoutSound(int value)
    {
        StopAllCoroutines();
        int newMoney = Money + value > 0 ? Money + value : 0;
        if (value > 0)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GET_MONEY, value);
        }
        StartCoroutine(CurrencyControllerEnumerator.
            Coroutine(
            Money,
            newMoney,
            s => WriteValue(s),
            m => RaiseEvent(MoneyCoroutineChanged, m.ToString())));
        Money = newMoney;
        RaiseEvent(MoneyChanged, Money.ToString());
    }

    void RaiseEvent(EventHandler<MoneyChangedArgs> handler, string value)
    {
        handler?.Invoke(this, new MoneyChangedArgs() { Value = value });
    }

    public void CreateMoneyAnimation(string s)
    {
        // A pooled label is free when its TextMesh object is inactive. Activation is done on its
        // parent, the instantiated root.
        var label = moneyAnimationObjects.FirstOrDefault(t => !t.gameObject.activeInHierarchy);
        if (label == null)
        {
            var go = Instantiate(moneyAnimation);
            go.transform.SetParent(UiCamera);
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            label = go.transform.GetChild(0).GetComponent<TextMesh>();
            moneyAnimationObjects.Add(label);
        }
        label.transform.parent.gameObject.SetActive(true);
        Vector3 playerPos = Camera.main.WorldToViewportPoint(PlayerController.Instance.transform.position);
        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();
        // Converts the viewport position (0 to 1) to canvas-local coordinates centred on the
        // canvas. Example: with a canvas width of 1080, viewport x 0.75 becomes 270.
        Vector3 position = new Vector3
        {
            x = CanvasRect.rect.width * playerPos.x - CanvasRect.rect.width / 2,
            y = CanvasRect.rect.height * playerPos.y - CanvasRect.rect.height / 2,
            z = 0
        };
        label.transform.parent.localPosition = position;
        label.text = s;
    }

    public bool CanBuy(int value)
    {
        return Money >= value;
    }

    public void Buy(int value)
    {
        // Does nothing if the balance is too low, so callers should check CanBuy first if they
        // need to know.
        if (CanBuy(value))
        {
            AddMoney(-value);
        }
    }

    public void NewSave()
    {
        Save();
    }

    public void Load()
    {
        // Reruns Awake, which reads the database again and overwrites Money through SetMoney.
        Awake();
    }
}
