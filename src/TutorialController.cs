/*
 * Runs the tutorial location. The location's steps are set in the scene, in order: each shows its
 * hint text and arrow, says what the player may not do yet (move, dig, open the inventory or the
 * chest, sell to Leo) and waits for one game event (the static On* calls from the game). When the
 * event comes the next step starts; after the last one the player leaves the tutorial for the
 * first location. Outside the tutorial there is no instance and nothing is blocked.
 */
using System;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    public enum TutorialEvent
    {
        NONE,
        DIG_ITEM,
        SELL_BAG,
        CHEST_SHOW,
        OPEN_INVENTORY,
        CLOSE_INVENTORY,
        GO_TO_KENNEL,
        WAKE_UP_ENEMY,
        DEATH,
        RESP
    }

    [Serializable]
    public class TutorialStep
    {
        public string text;
        public GameObject arrow;
        public TutorialEvent waitFor;
        /// <summary>For DIG_ITEM: the GUID of the item to dig; empty means any item.</summary>
        public string itemGuid;
        public bool blockMoving;
        public bool blockDig;
        public bool blockInventory;
        public bool blockChest;
        public bool blockLeo;
        public bool tableTutorial;
    }

    public static TutorialController instance;

    public TutorialStep[] steps;
    public Text hint;

    private int current = -1;
    private LocalizedText localizedHint;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    void Start()
    {
        if (!LevelController.ISTutorialStarted())
        {
            Destroy(this);
            return;
        }
        StartStep(0);
    }

    private static TutorialStep Current
    {
        get
        {
            if (instance == null || instance.steps == null || instance.current < 0 || instance.current >= instance.steps.Length)
                return null;
            return instance.steps[instance.current];
        }
    }

    private void StartStep(int index)
    {
        TutorialStep previous = Current;
        if (previous != null && previous.arrow != null)
            previous.arrow.SetActive(false);

        current = index;
        TutorialStep step = Current;
        if (step == null)
        {
            Finish();
            return;
        }
        if (step.arrow != null)
            step.arrow.SetActive(true);
        if (hint != null)
        {
            hint.gameObject.SetActive(!string.IsNullOrEmpty(step.text));
            if (!string.IsNullOrEmpty(step.text))
            {
                if (localizedHint == null)
                    localizedHint = hint.GetComponent<LocalizedText>();
                if (localizedHint == null)
                    localizedHint = hint.gameObject.AddComponent<LocalizedText>();
                localizedHint.SetKey(step.text);
            }
        }
    }

    private void Finish()
    {
        if (hint != null)
            hint.gameObject.SetActive(false);
        Singleton<LevelController>.Instance.LoadCurrentLevel();
    }

    /// <summary>
    /// Starts the next step when the current one waits for this event.
    /// </summary>
    private static bool Reached(TutorialEvent e, string guid = null)
    {
        TutorialStep step = Current;
        if (step == null || step.waitFor != e)
            return false;
        if (e == TutorialEvent.DIG_ITEM && !string.IsNullOrEmpty(step.itemGuid) && step.itemGuid != guid)
            return false;
        instance.StartStep(instance.current + 1);
        return true;
    }

    public static bool MovingBlocked()
    {
        return Current != null && Current.blockMoving;
    }

    public static bool BlockDig()
    {
        return Current != null && Current.blockDig;
    }

    public static bool CanOpenInventory()
    {
        return Current == null || !Current.blockInventory;
    }

    public static bool ChestBlocked()
    {
        return Current != null && Current.blockChest;
    }

    public static bool LeoBlocked()
    {
        return Current != null && Current.blockLeo;
    }

    public static bool IsTableTutorialNow()
    {
        return Current != null && Current.tableTutorial;
    }

    /// <summary>
    /// True when the chest window must not open now.
    /// </summary>
    public static bool OnChestShow()
    {
        if (ChestBlocked())
            return true;
        Reached(TutorialEvent.CHEST_SHOW);
        return false;
    }

    /// <summary>
    /// True when the bag must not be sold now.
    /// </summary>
    public static bool OnSellBag()
    {
        if (LeoBlocked())
            return true;
        Reached(TutorialEvent.SELL_BAG);
        return false;
    }

    public static void OnOpenInventory()
    {
        Reached(TutorialEvent.OPEN_INVENTORY);
    }

    public static void OnCloseInventory()
    {
        Reached(TutorialEvent.CLOSE_INVENTORY);
    }

    public static void OnDigItem(string guid)
    {
        Reached(TutorialEvent.DIG_ITEM, guid);
    }

    public static void OnGoToKennel()
    {
        Reached(TutorialEvent.GO_TO_KENNEL);
    }

    public static void OnWakeUpEnemy()
    {
        Reached(TutorialEvent.WAKE_UP_ENEMY);
    }

    public static void OnDeath()
    {
        Reached(TutorialEvent.DEATH);
    }

    public static void OnResp()
    {
        Reached(TutorialEvent.RESP);
    }
}
