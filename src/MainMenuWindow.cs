/*
 * Runs the main menu scene: an opening Animation, a looping throw-and-fetch scene between the
 * man's Animator and the Spine dog, and the entry into the game. ThrowTimer starts a throw after
 * half of animationStartWait and then every animationStartWait. Throw sends the dog off to the
 * left, StartRunningIn brings it back carrying a toy, and the dog's Spine event DogDropEvent
 * leaves the toy on the ground. currState records the stage of that cycle. StartLoad works only
 * after Idle has cleared waitOpenTrigger; it plays the hide clip, whose finish in
 * OnCloseAnimFinish loads the level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine.Unity;
using Spine;

public class MainMenuWindow : MonoBehaviour
{
    public enum MainWindowAnimationStates
    {
        None,
        Throw,
        DogRunningIn,
        DogRunningOut,
        DogRunningOutIdle,
        DropToy
    }

    public Animator manAnimation;
    public SkeletonAnimation dogAnimation;

    public Rigidbody2D dogRigidBody;

    public SpriteRenderer manItem;
    public SpriteRenderer flyingItem;
    public SpriteRenderer dogItem;
    public SpriteRenderer dropItem;

    public Sprite ballSprite;
    public Sprite[] sprites;

    public Vector3[] dogToyPositions, dogToyScale, dogToyRotations;

    public GameObject logoChine;
    public GameObject logoDefault;
    public Text text;

    private float timer = 0;
    public GameObject delayableStartObject;
    public GameObject moreGamesIcon;
    private bool waitCloseTrigger = false;
    private bool waitOpenTrigger = true;

    public int dogPosXStart;
    public int dogPosXLeft;
    public Vector3 dogSize;
    public GameObject screenGO;

    AsyncOperation async = null;
    float loadingComplete = 0f;
    public GameObject progressBar;
    public Image progressBarSprite;
    public BlurEffect blur;
    public GameObject camera;

    public Button button;
    /// <summary>
    /// Percentage chance, out of 100, that the dog brings back the same sprite the man threw.
    /// </summary>
    public float dublicateChance = 5f;
    public float animationStartWait = 30f;

    public void MoreGames()
    {
        PausePanel.OpenMoreGames();
    }

    private MainWindowAnimationStates currState;

    // Use this for initialization
    void Start()
    {

        moreGamesIcon.SetActive(false);
        logoChine.SetActive(true);
        logoDefault.SetActive(false);

        // Both handlers listen to the dog's Spine animation state; Event fires for every event on
        // any track.
        dogAnimation.state.End += DogStateOnEnd;
        dogAnimation.state.Event += DogDropEvent;

        StartCoroutine(ThrowTimer());

        anim.Play("MainWindowShow");
        // Play, Sample and Stop pose the window on the first frame of the show clip without
        // running it; the clip is then played by the Invoke call just below.
        anim.Sample();
        anim.Stop();
        Invoke("EnableAnimator", 0f);
        Invoke("EnableDelayableObjects", 0.1f);
        text.gameObject.SetActive(false);
    }

    private void EnableDelayableObjects()
    {
        delayableStartObject.SetActive(true);
    }

    private void EnableAnimator()
    {
        anim.Play("MainWindowShow");
        anim.Sample();
    }

    public void OnCloseAnimFinish()
    {
        if (SceneChanger.instance == null)
        {
            return;
        }
        // Loads only when StartLoad has armed waitCloseTrigger, and never when SceneChanger is
        // missing.
        if (waitCloseTrigger)
        {
            LoadGame();
        }
    }


    private void DogDropEvent(TrackEntry trackEntry, Spine.Event @event)
    {
        // Copies position, rotation and sprite to dropItem so the toy appears to stay where the
        // dog let go, while the carried copy is hidden.
        dropItem.transform.position = dogItem.transform.position;
        dropItem.transform.rotation = dogItem.transform.rotation;
        dropItem.sprite = dogItem.sprite;

        dropItem.gameObject.SetActive(true);
        dogItem.gameObject.SetActive(false);
        dogAnimation.state.SetAnimation(0, "Idle", true);
        currState = MainWindowAnimationStates.None;
    }

    private void ManStateOnEnd(Spine.AnimationState state, int trackindex)
    {
        Debug.Log("ManStateOnEnd" + currState);
        switch (currState)
        {
            case MainWindowAnimationStates.None:
            case MainWindowAnimationStates.Throw:
                break;
            case MainWindowAnimationStates.DropToy:
                dogAnimation.AnimationName = "Idle";
                break;
        }

    }

    public void Throw()
    {
        //Внешний метод, вызывается когда нужно работать

        flyingItem.transform.position = manItem.transform.position;
        flyingItem.transform.rotation = manItem.transform.rotation;

        currState = MainWindowAnimationStates.DogRunningOut;

        // Only X changes, so the dog runs horizontally to dogPosXLeft over 2 seconds, and
        // StartRunningIn is scheduled 3 seconds after it arrives.
        Vector3 pos = dogAnimation.transform.localPosition;
        pos.x = dogPosXLeft;

        StartCoroutine(MoveFromTo(dogAnimation.transform.localPosition, pos, 2, () =>
        {
            currState = MainWindowAnimationStates.DogRunningOutIdle;
            Invoke("StartRunningIn", 3f);
        }));
        dogAnimation.state.SetAnimation(0, "Run", true);

        // Restores the unflipped scale; StartRunningIn negates X so the dog faces the other way
        // when it returns.
        dogAnimation.transform.localScale = dogSize;

        flyingItem.sprite = manItem.sprite;
        flyingItem.gameObject.SetActive(true);
    }


    private void DogStateOnEnd(TrackEntry trackEntry)
    {
        // End events from Idle are ignored, so re-entering the looping Idle cannot trigger this
        // switch again.
        if (trackEntry.animation.name.Equals("Idle"))
        {
            return;
        }
        switch (currState)
        {
            case MainWindowAnimationStates.None:
            case MainWindowAnimationStates.Throw:
                break;
            case MainWindowAnimationStates.DropToy:
                dogAnimation.state.SetAnimation(0, "Idle", true);
                break;
        }
    }

    IEnumerator MoveFromTo(Vector3 start, Vector3 end, float time, System.Action callback)
    {
        float t = 0;
        while (t < 1)
        {
            // t grows by deltaTime / time each frame. For time 2 at 60 fps that is about 0.0083
            // per frame, so the move takes about 120 frames. Vector3.Lerp clamps t, so
            // overshooting 1 still ends exactly at end before the callback runs.
            t += Time.deltaTime / time;
            dogAnimation.transform.localPosition = Vector3.Lerp(start, end, t);
            yield return 0;
        }
        callback();
    }

    public void DropItem()
    {
        //Внешний метод

        dogAnimation.loop = false;
        dogAnimation.state.SetAnimation(0, "DropToy", false);

    }


    Sprite GetRandomSprite()
    {
        // The int overload of Random.Range excludes the upper bound, so any index of a non-empty
        // array can be picked.
        return sprites[Random.Range(0, sprites.Length)];
    }

    void StartRunningIn()
    {
        //Запустить собаку
        currState = MainWindowAnimationStates.DogRunningIn;

        Vector3 size = dogSize;
        size.x *= -1;
        dogAnimation.transform.localScale = size;

        // A roll above dublicateChance picks a random sprite; with the default 5, about 5% of
        // returns bring back the man's own sprite. A random pick can still match it if that sprite
        // is in the array.
        dogItem.sprite = Random.Range(0f, 100f) > dublicateChance ? GetRandomSprite() : manItem.sprite;
        dogItem.gameObject.SetActive(true);
        int spriteIndex = 0;
        // Keeps the last matching index and falls back to 0 when the sprite is not in the array.
        // The three toy transform arrays must have an entry at every possible index.
        for (int i = 0; i < sprites.Length; i++)
        {
            if (dogItem.sprite == sprites[i])
            {
                spriteIndex = i;
            }
        }
        dogItem.transform.localPosition = dogToyPositions[spriteIndex];
        dogItem.transform.localScale = dogToyScale[spriteIndex];
        dogItem.transform.localRotation = Quaternion.Euler(dogToyRotations[spriteIndex]);

        Vector3 pos = dogAnimation.transform.localPosition;
        pos.x = dogPosXStart;

        StartCoroutine(MoveFromTo(dogAnimation.transform.localPosition, pos, 2, () =>
        {
            currState = MainWindowAnimationStates.DropToy;
            // Happy plays only when the dog returned the same sprite the man holds.
            manAnimation.Play(dogItem.sprite == manItem.sprite ? "Happy" : "IdleAction");
            dogAnimation.loop = true;
            dogAnimation.state.SetAnimation(0, "Idle", true);
        }));
    }

    void OnDisable()
    {
        // Also stops ThrowTimer; Start runs only once, so re-enabling the object does not restart
        // the throw loop.
        StopAllCoroutines();
    }

    public void SkipTutorial()
    {
        PlayerPrefs.SetString("SkipTutorial", "true");
        PlayerPrefs.Save();
    }

    public void LoadGame()
    {
        // Disabling the button stops a second load request.
        button.enabled = false;
        Singleton<LevelController>.Instance.LoadCurrentLevel();
    }
    public void StartTutorial()
    {
        // Drops the stored data before the loading scene starts, with the tutorial flag set for
        // the loading screen.
        Singleton<DBController>.Instance.DropDB(false);
        LoadingScreen.ToTutorial = true;
        SceneChanger.instance.GoToLoadinScene();
    }

    void OnGUI()
    {
        if (async != null)
        {
            loadingComplete = async.progress;
            if (loadingComplete >= 1f)
            {
                Destroy(gameObject);
                Destroy(camera);
            }
        }
        else
        {
            loadingComplete = 0f;
            return;
        }

        progressBarSprite.fillAmount = loadingComplete;
        Debug.Log(loadingComplete);
    }

    void SwitchScene()
    {
        if (async != null)
        {
            async.allowSceneActivation = true;
        }
    }

    IEnumerator ThrowTimer()
    {
        yield return new WaitForSeconds(animationStartWait / 2f);
        while (true)
        {
            ThrowToyStart();
            yield return new WaitForSeconds(animationStartWait);
        }
    }

    void ThrowToyStart()
    {
        SoundsController.instance.PlaySound(AudioTypes.THROW_MAIN_MENU, false);
        dogAnimation.AnimationName = "IdleOfOf";
        dogAnimation.loop = true;
        manAnimation.Play("Throw");
        currState = MainWindowAnimationStates.Throw;
        // The man's held sprite is reset to the ball before each throw, and Throw copies it to the
        // flying item.
        manItem.sprite = ballSprite;
    }

    public Animation anim;
    public GameObject [] flyingObjects;

    public void StartLoad()
    {
        // Requests before Idle has run are ignored, because waitOpenTrigger starts true; requests
        // are also ignored when SoundsController is missing.
        if (waitOpenTrigger)
        {
            return;
        }
        if (SoundsController.instance == null) return;
        anim.Play("MainWindowHide");
        waitCloseTrigger = true;
    }

    public void Idle()
    {
        // Acts only the first time: it switches to the idle clip, unlocks StartLoad and reparents
        // the flying objects under this window.
        if (waitOpenTrigger)
        {
            anim.Play("MainWindowIdle");
            waitOpenTrigger = false;
            foreach (GameObject go in flyingObjects)
            {
                go.transform.SetParent(transform);
            }
        }
    }
}
