/*
 * The loader of the "Loading" scene. Start loads the location LevelController holds (the tutorial
 * when ToTutorial is set): it opens the save, raises OnLoad, has MapController load or generate the
 * map, raises InitByLocation, brings back the saved objects, fills a new map from its template and
 * writes it in full, raises OnFinishLoad and OnLevelLoad, lets the in-game hints begin, then starts the autosave. IS_LOADING_NOW stays set meanwhile.
 * Each change of location loads the scene afresh, and this loader with it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen instance;

    public static bool ToTutorial;
    public static bool IS_LOADING_NOW;

    public static event Action OnLevelLoad;

    public GameObject screen;
    public Image progressBar;

    private bool loading;
    // Read once a scene: each location loads its scene afresh.
    private bool sessionLoaded;
    // The save lives across scenes: its autosave is started once.
    private static DBController autoSaveStartedOn;

    public LoadingScreen()
    {
        instance = this;
    }

    // The scene's other scripts read the location in their Start.
    void Awake()
    {
        ChooseLocation();
    }

    private static bool ChooseLocation()
    {
        LevelController levels = Singleton<LevelController>.Instance;
        if (levels == null)
            return false;
        AbstractLocationData data = ToTutorial ? levels.FindLocation(LevelController.TUTORIAL_LEVEL) : LevelController.currentLevelData;
        ToTutorial = false;
        if (data == null)
            data = levels.FindLocation(LevelController.currentLevel);
        if (data == null)
            return false;
        levels.SetLocation(data);
        return true;
    }

    public void Start()
    {
        if (loading)
            return;
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        loading = true;
        IS_LOADING_NOW = true;
        SetProgress(0);
        if (screen != null)
            screen.SetActive(true);

        if (SoundsController.instance != null)
        {
            Try(SoundsController.instance.StartLoaderMusic);
            Try(SoundsController.instance.DestroyMainMenuSource);
        }

        if (SceneChanger.instance != null && SceneChanger.instance.objectsToDelete != null)
        {
            foreach (GameObject go in SceneChanger.instance.objectsToDelete)
            {
                if (go != null)
                    Destroy(go);
            }
        }

        yield return null;

        DBController db = Singleton<DBController>.Instance;
        yield return db.InitDB();
        SetProgress(10);

        if (!ChooseLocation())
        {
            Debug.LogError("No location data for level " + LevelController.currentLevel);
            IS_LOADING_NOW = false;
            loading = false;
            yield break;
        }

        bool tutorial = LevelController.ISTutorialStarted();
        if (!tutorial && !sessionLoaded)
            Try(db.SaveCurrentVersion);

        bool mapSaved = !tutorial && db.GetObjectsAny<DBDataUBlock>(LevelController.currentLevel);

        ApplicationEvents.OnLoad.Call();
        SetProgress(20);
        yield return null;

        Try(MapController.Instance.LoadOrGenerate);
        SetProgress(60);
        yield return null;

        Try(Singleton<StonesController>.Instance.SpawnUnderMap);
        ApplicationEvents.InitByLocation.Call();
        SetProgress(70);
        yield return null;

        if (!tutorial)
        {
            yield return Run(Singleton<ItemsController>.Instance.LoadIfPossible());
            yield return Run(Singleton<StonesController>.Instance.LoadIfPossible());

            if (!sessionLoaded)
            {
                // Values that change while the game is closed.
                Try(Singleton<EnergyController>.Instance.Load);
                Try(Singleton<HealthController>.Instance.Load);
                Try(Singleton<FoodController>.Instance.Load);
                Try(Singleton<MoneyController>.Instance.Load);
                Try(Singleton<CrystalController>.Instance.Load);
                sessionLoaded = true;
            }
        }

        if (!mapSaved)
            Try(MapController.Instance.PlaceTemplate);
        Try(Singleton<PlayerController>.Instance.Init);
        if (Singleton<CellPathfind>.Instance != null)
            Try(Singleton<CellPathfind>.Instance.Init);
        yield return null;

        if (!tutorial && !mapSaved)
        {
            // A new map: everything on it is written now, the generated flag last.
            while (db.autoSavingNow)
                yield return null;
            db.StartTransaction();
            yield return Run(db.SaveFull());
            db.FinishTransaction(true);
            while (SQLiteController.Commiting)
                yield return null;
            db.autoSavingNow = false;
        }

        SetProgress(100);
        ApplicationEvents.OnFinishLoad.Call();
        if (OnLevelLoad != null)
            Try(OnLevelLoad);
        if (!tutorial && IngameTutorial.instance != null)
            Try(IngameTutorial.instance.OnLoadFinish);

        if (!tutorial && autoSaveStartedOn != db)
        {
            db.StartAutoSave();
            autoSaveStartedOn = db;
        }

        if (screen != null)
            screen.SetActive(false);
        IS_LOADING_NOW = false;
        loading = false;

        // The game's mix comes back only once the load is over.
        if (SoundsController.instance != null)
        {
            Try(() => SoundsController.instance.StartAmbient(Singleton<PlayerController>.Instance.transform));
            Try(SoundsController.instance.StopLoaderMusic);
        }
    }

    /// <summary>
    /// Runs a loading routine step by step; the numbers it yields are load percentages.
    /// </summary>
    IEnumerator Run(IEnumerator routine)
    {
        while (true)
        {
            try
            {
                if (!routine.MoveNext())
                    yield break;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                yield break;
            }
            if (routine.Current is int)
            {
                SetProgress((int)routine.Current);
                yield return null;
            }
            else
            {
                yield return routine.Current;
            }
        }
    }

    private void SetProgress(int percent)
    {
        if (progressBar != null)
            progressBar.fillAmount = percent / 100f;
    }

    private static void Try(Action step)
    {
        try
        {
            step();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
