/*
 * Owns which location is played. currentLevel is the SaveID of the loaded location and keys every
 * per-location record; currentMainLevel is the main location the task chain, keys and collections
 * belong to (an additive location keeps the main location it leads back to). The location -1 is the
 * tutorial, during which the save is left alone. The host hands the location data over in
 * `locations`, each found by its SaveID. Save keeps the current location in LOCATION_ID, which
 * LoadCurrentLevel reads to bring the player back there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelController : Singleton<LevelController>
{
    public const int TUTORIAL_LEVEL = -1;
    public const int FIRST_LEVEL = 0;

    public static int currentLevel;
    public static int currentMainLevel;
    public static AbstractLocationData currentLevelData;

    /// <summary>
    /// Every location of the game, the tutorial (SaveID -1) included.
    /// </summary>
    public List<AbstractLocationData> locations = new List<AbstractLocationData>();

    private bool switching;

    public LevelController()
    {
        Instance = this;
    }

    /// <summary>
    /// True when the next load is the tutorial: the tutorial location is chosen, or the menu asked for
    /// it through LoadingScreen.ToTutorial (SceneChanger copies this value back there).
    /// </summary>
    public static bool toTutorial
    {
        get { return currentLevel == TUTORIAL_LEVEL || LoadingScreen.ToTutorial; }
    }

    public static bool ISTutorialStarted()
    {
        return currentLevel == TUTORIAL_LEVEL;
    }

    protected override void Awake()
    {
        base.Awake();
        // The menu scene holds this object; the loader and the game still need it.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // The save is opened before the menu, whose tutorial button wipes it.
        if (Singleton<DBController>.Instance != null)
            StartCoroutine(Singleton<DBController>.Instance.InitDB());
    }

    public AbstractLocationData FindLocation(int id)
    {
        foreach (var location in locations)
        {
            if (location != null && location.SaveID == id)
                return location;
        }
        return null;
    }

    public void SetLocation(AbstractLocationData data)
    {
        currentLevelData = data;
        currentLevel = data.SaveID;
        if (!data.IsAdditiveLocation)
            currentMainLevel = data.SaveID;
        else if (data.nextLocation != null)
            currentMainLevel = data.nextLocation.SaveID;
    }

    /// <summary>
    /// From the menu: the tutorial for a new player who did not skip it, else the saved location.
    /// </summary>
    public void LoadCurrentLevel()
    {
        if (switching || LoadingScreen.IS_LOADING_NOW)
            return;
        StartCoroutine(LoadCurrentLevelCoroutine());
    }

    IEnumerator LoadCurrentLevelCoroutine()
    {
        switching = true;
        bool tutorialPassed = ISTutorialStarted() || PlayerPrefs.GetString("SkipTutorial") == "true";
        AbstractLocationData data = null;
        if (ISTutorialStarted())
        {
            // Leaving the tutorial: the save can be read again only outside of it.
            data = FindLocation(FIRST_LEVEL);
            if (data != null)
                SetLocation(data);
        }

        yield return Singleton<DBController>.Instance.InitDB();

        bool hasSave = Singleton<DBController>.Instance.GetParamData(SaveController.MAP_GENERATED, 0) != null;
        DBParametrData savedLocation = Singleton<DBController>.Instance.GetParamData(SaveController.LOCATION_ID, 0);

        data = null;
        if (!hasSave && !tutorialPassed)
            data = FindLocation(TUTORIAL_LEVEL);
        if (data == null && savedLocation != null)
            data = FindLocation(savedLocation.IntValue);
        if (data == null)
            data = FindLocation(FIRST_LEVEL);

        switching = false;
        if (data == null)
        {
            Debug.LogError("No location data for the level to load");
            yield break;
        }
        SetLocation(data);
        OpenLoader();
    }

    public void GoToLocation(int id)
    {
        AbstractLocationData data = FindLocation(id);
        if (data == null)
        {
            Debug.LogError("No location with id " + id);
            return;
        }
        GoToLocation(data);
    }

    /// <summary>
    /// Saves the location being left in full, then loads the given one.
    /// </summary>
    public void GoToLocation(AbstractLocationData data)
    {
        if (data == null || switching || LoadingScreen.IS_LOADING_NOW)
            return;
        StartCoroutine(GoToLocationCoroutine(data));
    }

    /// <summary>
    /// Leaves an additive location for the location it leads to, or for the main location.
    /// </summary>
    public void GoToNextLocation()
    {
        AbstractLocationData next = currentLevelData != null ? currentLevelData.nextLocation : null;
        if (next == null)
            next = FindLocation(currentMainLevel);
        if (next == null)
            next = FindLocation(FIRST_LEVEL);
        GoToLocation(next);
    }

    IEnumerator GoToLocationCoroutine(AbstractLocationData data)
    {
        switching = true;
        // Keeps the autosave and the pause save away while the location is left.
        LoadingScreen.IS_LOADING_NOW = true;

        DBController db = Singleton<DBController>.Instance;
        if (!ISTutorialStarted() && db != null)
        {
            while (db.autoSavingNow)
                yield return null;
            db.autoSavingNow = true;
            // Save flushes the dug cells and deleted objects; SaveFull writes every object.
            IEnumerator save = db.Save();
            while (MoveNextLogged(save))
                yield return save.Current;
            db.StartTransaction();
            IEnumerator<int> full = db.SaveFull();
            while (MoveNextLogged(full))
                yield return null;
            db.FinishTransaction(true);
            while (SQLiteController.Commiting)
                yield return null;
            db.autoSavingNow = false;
        }

        SetLocation(data);
        Save();
        switching = false;
        OpenLoader();
    }

    private static bool MoveNextLogged(IEnumerator routine)
    {
        try
        {
            return routine.MoveNext();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    // The location's scene loads afresh: the objects of the one left go with the old scene.
    private void OpenLoader()
    {
        LoadingScreen.ToTutorial = toTutorial;
        SceneManager.LoadScene("Loading");
    }

    public void Save()
    {
        if (ISTutorialStarted())
            return;
        DBParametrData data = Singleton<DBController>.Instance.GetParamData(SaveController.LOCATION_ID, 0);
        if (data == null)
            data = new DBParametrData(SaveController.LOCATION_ID, 0);
        data.IntValue = currentLevel;
        Singleton<DBController>.Instance.AddObject<DBParametrData>(data);
    }
}
