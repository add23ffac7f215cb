/*
 * Loads and runs comics. ShowComics turns a zero-based index into a Resources path, instantiates
 * that prefab stretched over its parent and drawn on top, stores it as the current comic and
 * starts it. DestroyCurrentComics unloads the comic's sprites and clips, destroys it and clears
 * the reference that IsComicsActive checks. At location start the first comic is shown if
 * "comics_1" is unsaved and the tutorial has not started. Pausing the app removes a running comic
 * unless a loading screen is up.
 */
using ExEvent;
using UnityEngine;
using UnityEngine.UI;

public class ComicsController : EventBehaviour {

    public const string COMICSES_PATH = "Comicses";
    
    public static ComicsController instance;
    public Transform comicsesParent;
    public AbstractComics comics;
    Object lastComicsPrefab;

    public AudioSource comicsSource;
    public AudioSource grandFatherAudioSource;

    public ComicsController()
    {
        instance = this;
    }

    [ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
		if (!PlayerPrefs.HasKey("comics_1") && !LevelController.ISTutorialStarted())
        {
            instance.ShowComics(0);
        }
    }
    
    public void ShowComics(int i)
    {
        // Folders are numbered from 1, so index 0 loads "Comicses/1/ComicsPrefab".
        i++;
        lastComicsPrefab = Resources.Load(COMICSES_PATH + "/" + i + "/ComicsPrefab");
        GameObject goComics = Instantiate(lastComicsPrefab) as GameObject;
        goComics.transform.SetParent(comicsesParent);
        goComics.transform.localScale = Vector3.one;
        goComics.transform.localPosition = Vector3.zero;
        RectTransform rectTransform = goComics.GetComponent<RectTransform>();
        // Anchors at 0 and 1 with a zero sizeDelta make the comic fill its parent.
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.sizeDelta = Vector2.zero;
        // As the last sibling it is drawn above the other children of comicsesParent.
        goComics.transform.SetAsLastSibling();
        comics = goComics.GetComponent<AbstractComics>();
        comics.StartComics();
    }

    public static bool IsComicsActive()
    {
        if (instance == null)
            return false;
        return instance.comics != null;
    }

    public void DestroyCurrentComics()
    {
        // A UniversalComics keeps its sprites and voice clips in frames. Other comics keep them in
        // the images and clips arrays.
        if (comics is UniversalComics)
        {
            UniversalComics universalComics = comics as UniversalComics;
            foreach (ComicsEntry entry in universalComics.frames)
            {
                Resources.UnloadAsset(entry.sprite.sprite);
                Resources.UnloadAsset(entry.voiceSound);
            }
        }
        else
        {
            foreach (Image image in comics.images)
            {
                Resources.UnloadAsset(image.sprite);
            }
            foreach (AudioClip clip in comics.clips)
            {
                Resources.UnloadAsset(clip);
            }
        }
        Destroy(comics.gameObject);
        comics = null;
        // Runs after Destroy so that assets used only by the removed comic can be freed.
        Resources.UnloadUnusedAssets();
        lastComicsPrefab = null;
    }

    void OnApplicationPause(bool value)
    {
        if (LoadingScreen.IS_LOADING_NOW)
            return;
        if (value)
        {
            if (comics != null)
            {
                DestroyCurrentComics();
            }
        }
    }

}
