/*
 * Runs one in-game tutorial at a time. StartTutorial finds the matching entry, shows its localized
 * text and arrows, and marks it STARTED in the keys map; game events then advance it, finish it or
 * reset it. Only FINISHED is written to PlayerPrefs, as 1 under the enum name, so STARTED and
 * stage states are lost on restart. GetKey, StartTutorial, ResetTutorial and FinishTutorial go
 * through the instance set in Start, falling back to saved keys or doing nothing when it is null.
 */
using System.Collections.Generic;
using ExEvent;
using SmartLocalization.Editor;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class IngameTutorial : EventBehaviour
{
    public static IngameTutorial instance;
    const string FOOD_KEY = "TutorialFirstFood";

    public TutorialText text;
    public LocalizedText _localizedText;
    public IngameTutorailEntry[] tutorial;
    private IngameTutorailEntry _currentTutorial;

    public BeaconFlagBehaviour tutorialArrowForScreen;

    public ItemPanelController inventory;
    public InventoryTutorialArrow inventoryArrow;
    public Canvas inventoryCanvas;
    public AbstractItem tnt;
    private int tntIndex;
    public bool refreshInventory;

    /// <summary>
    /// The session state for each tutorial type; an entry here takes precedence over the value
    /// saved in PlayerPrefs.
    /// </summary>
    private Dictionary<IngameTutorialTypes, IngameTutorialState> keys = new Dictionary<IngameTutorialTypes, IngameTutorialState>();

    public LocalizedText localizedText
    {
        get
        {
            // Adds a LocalizedText to the text label on first use if none was assigned.
            if (_localizedText == null)
                _localizedText = text.text.gameObject.AddComponent<LocalizedText>();
            return _localizedText;
        }
    }

    private IngameTutorailEntry currentTutorial
    {
        get { return _currentTutorial; }
        set
        {
            _currentTutorial = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Until Start runs, the static calls use saved keys or do nothing.
        instance = this;
    }

    [ExEventHandler(typeof(UIEvents.OnWindowShow), false)]
    public virtual void OnFrameTutorialShow(UIEvents.OnWindowShow e)
    {
        if (e.type.GetComponent<FrameTutorialWindow>() == null)
            return;
        // A fully transparent colour hides the hint while a FrameTutorialWindow is shown; on hide
        // the colour goes back to white, whatever it was before.
        text.text.color = new Color(0, 0, 0, 0);
    }

    [ExEventHandler(typeof(UIEvents.OnWindowHide), false)]
    public virtual void OnFrameTutorialHide(UIEvents.OnWindowHide e)
    {
        if (e.type.GetComponent<FrameTutorialWindow>() == null)
            return;
        text.text.color = Color.white;
    }

    public void OnLoadFinish()
    {
        CheckOtherTutorials();
    }

    private void FinishTutorialDelayed()
    {
        // Hides the text, then releases the current tutorial so CheckOtherTutorials can start the
        // next one.
        text.gameObject.SetActive(false);
        if (currentTutorial == null)
            return;
        currentTutorial = null;
        CheckOtherTutorials();
    }

    private IngameTutorialState GetKeyNonStatic(IngameTutorialTypes key)
    {
        IngameTutorialState state;
        if (keys.TryGetValue(key, out state))
            return state;
        return GetSavedKey(key);
    }

    public static IngameTutorialState GetKey(IngameTutorialTypes key)
    {
        if (instance == null)
            return GetSavedKey(key);
        return instance.GetKeyNonStatic(key);
    }

    private static IngameTutorialState GetSavedKey(IngameTutorialTypes key)
    {
        // A saved 1 means FINISHED; any other value, or a missing key, means NOT_STARTED.
        return PlayerPrefs.GetInt(key.ToString(), 0) == 1 ? IngameTutorialState.FINISHED : IngameTutorialState.NOT_STARTED;
    }

    public static void StartTutorial(IngameTutorialTypes key)
    {
        if (instance != null)
            instance.StartTutorialNS(key);
    }

    /// <summary>
    /// Pausing hides the hint text; resuming does not show it again.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            text.gameObject.SetActive(false);
        }
    }

    private void StartTutorialNS(IngameTutorialTypes key)
    {
        // Guards: only one tutorial at a time, none already finished, and none while the player is
        // dead or sleeping.
        if (currentTutorial != null)
            return;
        if (GetKey(key) == IngameTutorialState.FINISHED)
            return;
        if (DeathContoller.Instance != null && !DeathContoller.Instance.IsAlive)
            return;
        if (SleepController.Instance != null && SleepController.Instance.IsSleeping)
            return;
        keys[key] = IngameTutorialState.STARTED;
        currentTutorial = tutorial.FirstOrDefault(entry => entry.type == key);


        if (!string.IsNullOrEmpty(currentTutorial.text))
        {
            text.gameObject.SetActive(true);
            localizedText.SetKey(currentTutorial.text);
            text.StartScale();
            // If a frame tutorial window is already open, the text starts transparent, the same as
            // OnFrameTutorialShow makes it.
            if (FrameTutorialWindow.Instance != null && FrameTutorialWindow.Instance.gameObject.activeInHierarchy)
            {
                text.text.color = new Color(0, 0, 0, 0);
            }
        }
        if (currentTutorial.isKennelTutorial)
        {
            // If MultipleTrigger has already been shown, a kennel tutorial starts directly at
            // SECOND_STAGE with its second arrow.
            if (MultipleTrigger.Instance.isShowed)
            {
                currentTutorial.secondArrow.SetActive(true);
                // Animator.Update(0) makes the freshly activated arrow's animator apply its
                // current state at once.
                currentTutorial.secondArrow.transform.GetChild(0).GetComponent<Animator>().Update(0);
                //смена стадии
                SetKey(currentTutorial.type, IngameTutorialState.SECOND_STAGE);
            }
            else
            {
                currentTutorial.arrow.SetActive(true);
                currentTutorial.arrow.transform.GetChild(0).GetComponent<Animator>().Update(0);
            }
        }
        else if (currentTutorial.arrow != null)
        {
            currentTutorial.arrow.SetActive(true);
            currentTutorial.arrow.transform.GetChild(0).GetComponent<Animator>().Update(0);
        }

        if (currentTutorial.arrow != null)
        {
            tutorialArrowForScreen.gameObject.SetActive(true);
            tutorialArrowForScreen.Parent = currentTutorial.arrow.gameObject;
        }
    }

    public void OnDeath()
    {
        if (currentTutorial != null)
            ResetTutorial(currentTutorial.type);
    }

    public static void ResetTutorial(IngameTutorialTypes key)
    {
        if (instance != null)
            instance.ResetTutorialST(key);
    }

    private void ResetTutorialST(IngameTutorialTypes key)
    {
        // Resetting does nothing when there is no current tutorial, when the key differs, or when
        // the tutorial is FINISHED or at THIRD_STAGE.
        if (currentTutorial == null || currentTutorial.type != key || GetKey(key) == IngameTutorialState.FINISHED)
            return;

        if (currentTutorial != null && GetKey(key) == IngameTutorialState.THIRD_STAGE)
            return;
        // Only the in-memory state goes back to NOT_STARTED; currentTutorial is cleared without
        // starting another tutorial.
        keys[key] = IngameTutorialState.NOT_STARTED;
        tutorialArrowForScreen.gameObject.SetActive(false);
        if (currentTutorial.arrow != null)
            currentTutorial.arrow.SetActive(false);
        if (currentTutorial.secondArrow != null)
            currentTutorial.secondArrow.SetActive(false);
        text.StartReverseScale();
        currentTutorial = null;
    }

    public static bool FinishTutorial(IngameTutorialTypes type)
    {
        if (instance == null)
            return false;
        return instance.FinishTutorialST(type);
    }

    private bool FinishTutorialST(IngameTutorialTypes key)
    {
        if (currentTutorial == null)
            return false;
        if (currentTutorial.type != key)
            return false;
        // Saves FINISHED immediately. currentTutorial is left set, so StartTutorialNS refuses new
        // tutorials until it is nulled, as FinishTutorialDelayed does.
        SetKey(key, IngameTutorialState.FINISHED);
        tutorialArrowForScreen.gameObject.SetActive(false);
        if (currentTutorial.arrow != null)
            currentTutorial.arrow.SetActive(false);
        if (currentTutorial.secondArrow != null)
            currentTutorial.secondArrow.SetActive(false);
        inventoryArrow.gameObject.SetActive(false);
        text.StartReverseScale();
        return true;
    }

    public void CheckOtherTutorials()
    {
        if (currentTutorial != null)
            return;
        // MOVE comes first; the second null check keeps BAG from starting right after MOVE has
        // started.
        if (GetKey(IngameTutorialTypes.MOVE) == IngameTutorialState.NOT_STARTED)
            StartTutorial(IngameTutorialTypes.MOVE);
        if (currentTutorial != null)
            return;
        // BAG starts once the bag bar is full, at a value of 1 or more.
        if (BagController.Instance.BagBar.Value >= 1f)
            StartTutorial(IngameTutorialTypes.BAG);
    }

    public void OnAutoEat()
    {
    }

    public void OnStartAutoFood()
    {
    }

    /// <summary>
    /// Requires instance to be set. FINISHED is persisted and saved immediately; every other state
    /// stays in memory only.
    /// </summary>
    public static void SetKey(IngameTutorialTypes key, IngameTutorialState value)
    {
        if (!instance.keys.ContainsKey(key))
            instance.keys.Add(key, value);
        instance.keys[key] = value;
        if (value == IngameTutorialState.FINISHED)
        {
            PlayerPrefs.SetInt(key.ToString(), 1);
            PlayerPrefs.Save();
        }
    }

    public void OnOpenInventory()
    {
    }

    public void OnCloseInventory()
    {
    }

    public bool OnSellBag()
    {
        // Because saved keys are only ever FINISHED or NOT_STARTED, this matches only a BAG
        // tutorial started in this session.
        if (GetKeyNonStatic(IngameTutorialTypes.BAG) == IngameTutorialState.STARTED)
            return FinishTutorial(IngameTutorialTypes.BAG);
        return false;
    }

    public void OnKennel()
    {
        // Entering the kennel moves a STARTED kennel tutorial to SECOND_STAGE; OffKennel moves it
        // back, swapping which arrow is visible.
        if (currentTutorial != null && currentTutorial.isKennelTutorial && GetKeyNonStatic(currentTutorial.type) == IngameTutorialState.STARTED)
            ChangeKennelStage(currentTutorial.arrow, currentTutorial.secondArrow, IngameTutorialState.SECOND_STAGE);
    }

    public void OffKennel()
    {
        if (currentTutorial != null && currentTutorial.isKennelTutorial && GetKeyNonStatic(currentTutorial.type) == IngameTutorialState.SECOND_STAGE)
            ChangeKennelStage(currentTutorial.secondArrow, currentTutorial.arrow, IngameTutorialState.STARTED);
    }

    private void ChangeKennelStage(GameObject from, GameObject to, IngameTutorialState stage)
    {
        from.SetActive(false);
        to.SetActive(true);
        to.transform.GetChild(0).GetComponent<Animator>().Update(0);
        SetKey(currentTutorial.type, stage);
    }

    public void OnSleepByButton()
    {
    }

    public void OnLearnByButton()
    {
    }

    public void OnTntUse(TNTBehaviour tnt)
    {
    }

    public void OnTntExplode(TNTBehaviour tnt)
    {
    }

    public void OnSleep()
    {
        // Sleeping resets an unfinished current tutorial; death does the same through OnDeath.
        if (currentTutorial != null && GetKey(currentTutorial.type) != IngameTutorialState.FINISHED)
            ResetTutorial(currentTutorial.type);
    }

    public static void OnRun()
    {
    }

    public void OnRoll()
    {
    }

    public void FinishPortalTutorial()
    {
    }

    public void OnDogInTntZone()
    {
        // Shows a fixed message independent of the current tutorial, unless the text is already
        // visible.
        if (text.gameObject.activeInHierarchy)
            return;
        text.gameObject.SetActive(true);
        localizedText.SetKey("Tutorial.Message.16");
        text.StartScale();
    }

    public void OnAwardCollcetionGet()
    {
    }
}
