/*
 * Central audio hub kept alive across scene loads. Awake registers a static instance and builds a
 * lookup from AudioTypes codes to clips, which every play method uses. One-shot effects come from
 * a pool of sources that grows on demand, and UI sounds from a second pool with a click throttle.
 * A single sourceRun carries the dog's state sounds, driven by a polling coroutine that PlayIdle
 * restarts. Mixer snapshots switch the mix for windows, comics, loading, sleep, slow motion and
 * mute, and most switches fall back through SetSlowSound. Ambient on-ground and underground
 * volumes crossfade each physics step from the dog's height, and the mute flags persist in
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class SoundsController : MonoBehaviour
{
    /// <summary>
    /// Inspector rows. Awake copies them into soundsDict and then empties this list, so at runtime
    /// all lookups go through the dictionary.
    /// </summary>
    public List<AudioEntry> sounds;

    /// <summary>
    /// Assigned in Awake; other classes reach the controller through it.
    /// </summary>
    public static SoundsController instance;

    /// <summary>
    /// Pool for one-shot effects. GetSource clones source[0] when no source is idle, so the list
    /// needs at least one entry and only grows.
    /// </summary>
    public List<AudioSource> source;
    /// <summary>
    /// Pool for UI sounds, grown by GetSourceUI the same way, except that clones are not parented
    /// under this object.
    /// </summary>
    public List<AudioSource> sourceUI;
    public AudioSource sourceUISecondary;
    /// <summary>
    /// Shared channel for the dog's state sounds (steps, digging, jetpack, falling, sleep, fear,
    /// idle barks); each new clip replaces the previous one.
    /// </summary>
    public AudioSource sourceRun;
    public AudioSource damageSource;
    public AudioSource ambOnGroundSource;
    public AudioSource ambUnderGroundSource;
    public AudioSource comicsAudioSource;
    public AudioMixerSnapshot FrameTutorialSnapShot;
    public AudioClip comicsBGSound;
    public AudioClip[] comics1;

    public AudioClip[] comics2;
    public AudioClip[] comics3;
    public AudioClip FallingAudioClip;

    /// <summary>
    /// States read by IdleCoroutine to choose what plays on sourceRun. IDLE only waits, and FEAR
    /// and NONE choose no clip of their own there.
    /// </summary>
    public enum IdleTypes
    {
        IDLE,
        FEAR,
        JET_PACK,
        RUN,
        DIG,
        SMELL,
        FLYING_TO_HOLE,
        SLEEP,
        FALLING,
        NONE
    }

    /// <summary>
    /// Filled in Awake; when two rows share a code, the first one wins.
    /// </summary>
    private Dictionary<AudioTypes, AudioEntry> soundsDict;
    /// <summary>
    /// Set when the comics snapshot is turned off, which lets Update play the queued comic voice
    /// lines one after another.
    /// </summary>
    private bool checkComicsSound;
    public AudioSource loaderSource;
    public AudioMixerSnapshot LoaderSnapshot;
    public AudioMixerSnapshot comicsSnapshot;
    public AudioSource needAnySource;
    public bool isMuted;
    public bool isMutedMusic;
    public AudioClip loaderSound;
    public AudioSource mainMenuSource;
    /// <summary>
    /// Voice clips of the current comic, refilled when the comics snapshot is enabled and drained
    /// one clip at a time by Update.
    /// </summary>
    private Queue<AudioClip> comicsClips = new Queue<AudioClip>();
    /// <summary>
    /// Time of the last accepted CLICK or CUSTOMIZATION_SCROLL. MinValue lets the next one play at
    /// once, and OnApplicationPause resets it to MinValue.
    /// </summary>
    private DateTime clickScrollTime = DateTime.MinValue;
    /// <summary>
    /// Lazily cached clips that PlaySoundUI compares against to play scroll sounds at 0.65 volume.
    /// </summary>
    private AudioClip scrollEntryCached;
    private AudioClip customizationScrollEntryCached;

    public AudioTypes[] sniffArr = {AudioTypes.SNIFF, AudioTypes.SNIFF2, AudioTypes.SNIFF3};
    private AudioTypes[] runArr = {AudioTypes.DOG_STEP_1, AudioTypes.DOG_STEP_2, AudioTypes.DOG_STEP_3, AudioTypes.DOG_STEP_4};
    private AudioTypes[] fearArr = {AudioTypes.DOG_FEARS_1, AudioTypes.DOG_FEARS_2, AudioTypes.DOG_FEARS_3, AudioTypes.DOG_FEARS_4};
    private AudioTypes[] idleArr = {AudioTypes.DOG_IDLE_1, AudioTypes.DOG_IDLE_2, AudioTypes.DOG_IDLE_3};

    private DateTime lastFearSound = DateTime.MinValue;
    public float waitFearSound = 0f;
    /// <summary>
    /// Shared by PlayDamageFear, PlayFear and IdleCoroutine. It holds the time of the last damage
    /// reaction or, after PlayFear, the future time when the fear clip ends. It is cleared to
    /// MinValue when a "Fear" clip is replaced within its first 0.1 s.
    /// </summary>
    private DateTime damageCooldown = DateTime.MinValue;
    /// <summary>
    /// True while IdleCoroutine is running; cleared by StopIdle or when the coroutine breaks out
    /// after GO_TO_HOLE.
    /// </summary>
    private bool isIdle;
    private IdleTypes currentIdleType = IdleTypes.IDLE;
    Coroutine idleCoroutine;
    public Transform DogTransform;
    public float minOnGroundAmbientY;
    public float minUndergroundAmbientYWithMinValue;
    public float minUndergroundAmbientYWithMaxValue;
    public float undergroundMinValue;
    public float undergroundMaxValue;
    public AudioSource thirdSource;
    public AudioMixerSnapshot inWindowSnapshot;
    public AudioMixerSnapshot inGameSnapshot;
    public AudioMixerSnapshot inGameSlowSnapshot;
    public AudioMixerSnapshot MutedSnapshot;
    public AudioMixerSnapshot sleepSnapshot;
    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so any index from 0 to Length-1 can
    /// be picked. With no arguments it yields 0, and args[0] throws.
    /// </summary>
    public AudioTypes GetRandomSoundType(params AudioTypes[] args)
    {
        var n = Random.Range(0, args.Length);
        return args[n];
    }

    /// <summary>
    /// Leaves audio null for unregistered codes, so callers test for null before use.
    /// </summary>
    void GetAudioClip(AudioTypes type, out AudioEntry audio)
    {
        soundsDict.TryGetValue(type, out audio);
    }

    public void Update()
    {
        // The next comic clip starts only after the previous one has finished; a null clip is
        // dequeued and skipped, and the following clip waits for a later frame.
        if (checkComicsSound && !comicsAudioSource.isPlaying && comicsClips.Any())
        {
            var clip = comicsClips.Dequeue();
            if (clip != null)
            {
                comicsAudioSource.clip = clip;
                comicsAudioSource.Play();
            }
        }

        // Fades the falling loop in from the fall time. SetVolumeSourceRun starts FALLING at 0,
        // and Lerp clamps the factor: fallTimer 0.9 gives 0, 1.45 gives 0.5, and 2.0 or more gives
        // 1.
        if (sourceRun.clip == FallingAudioClip && sourceRun.isPlaying)
        {
            sourceRun.volume = Mathf.Lerp(0, 1, (DogBehaviour.fallTimer - 0.9f) / 1.1f);
        }
    }


    /// <summary>
    /// Enabling jumps to the comics mix, loads the comic's voice lines, and swaps loaderSource to
    /// the comics background in step with the grandfather source. Disabling re-arms voice playback
    /// and fades back to the window or game mix. While muted it returns before changing anything.
    /// Exceptions are logged together with which references were null.
    /// </summary>
    public void EnableComicsSnapshot(bool enable)
    {
        try
        {
            if (!enable)
            {
                if (isMuted)
                {
                    return;
                }

                checkComicsSound = true;

                if (InterfaceController.instance != null && InterfaceController.instance.IsAnyWindowsOpened())
                {
                    inWindowSnapshot.TransitionTo(1f);
                }
                else
                {
                    SetSlowSound(SlowDogController.IsSlowDog(), 1.5f);
                }
            }
            else
            {
                if (isMuted)
                {
                    return;
                }

                checkComicsSound = false;
                comicsSnapshot.TransitionTo(0f);
                if (ComicsController.IsComicsActive())
                {
                    // The comic's own voice lines, comics1 for the first comic and so on, played once it closes.
                    var voice = new[] {comics1, comics2, comics3}.ElementAtOrDefault(ComicsController.instance.comics.indexInMetrica - 1);
                    // ElementAtOrDefault returns null for any index outside 1 to 3, which leaves
                    // an empty queue; for example, indexInMetrica 2 selects comics2.
                    comicsClips = new Queue<AudioClip>(voice ?? new AudioClip[0]);
                }
                // If the background is already loaded, it is not reassigned or restarted, so it
                // does not jump back.
                if (loaderSource.clip == comicsBGSound)
                {
                    return;
                }

                loaderSource.clip = comicsBGSound;
                // Without a grandfather source the music starts from 0; otherwise it continues
                // from that source's playback position.
                if (ComicsController.instance == null || ComicsController.instance.grandFatherAudioSource == null)
                {
                    loaderSource.time = 0;
                }
                else
                {
                    loaderSource.time = ComicsController.instance.grandFatherAudioSource.time;
                }

                loaderSource.Play();
            }
        }
        catch (Exception)
        {
            Debug.LogException(new Exception("EnableComicsSnapShot " + enable + " | " +
                                             (ComicsController.instance == null
                                                 ? "null"
                                                 : (ComicsController.instance.grandFatherAudioSource == null) +
                                                   string.Empty) + " | " + (loaderSource == null)));
        }
    }

    public void Awake()
    {
        instance = this;
        // The first row for each code wins, and later duplicates are skipped.
        soundsDict = new Dictionary<AudioTypes, AudioEntry>(new SoundEntryComparer());
        for (var i = 0; i < sounds.Count; i++)
        {
            if (soundsDict.ContainsKey(sounds[i].code))
                continue;
            soundsDict.Add(sounds[i].code, sounds[i]);
        }

        sounds.Clear();

        // Keeps the controller and its child sources across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void DestroyMainMenuSource()
    {
        mainMenuSource.gameObject.SetActive(false);
    }

    public void EnableMainMenuSource()
    {
        mainMenuSource.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fades to the loader mix over 1 s, and restarts loaderSound only if it is not already the
    /// clip playing.
    /// </summary>
    public void StartLoaderMusic()
    {
        if (isMuted)
        {
            return;
        }

        LoaderSnapshot.TransitionTo(1f);
        if (loaderSource.isPlaying && loaderSource.clip == loaderSound)
        {
            return;
        }

        loaderSource.Stop();
        loaderSource.clip = loaderSound;
        loaderSource.Play();
    }

    /// <summary>
    /// Does nothing while a comic is active, so the comics background on loaderSource keeps
    /// playing. The loader stops even when muted, but the mixer is only changed when unmuted,
    /// choosing the sleep mix or the normal or slow game mix.
    /// </summary>
    public void StopLoaderMusic()
    {
        if (ComicsController.IsComicsActive())
        {
            return;
        }

        loaderSource.Stop();
        if (isMuted)
        {
            return;
        }

        if (!Singleton<SleepController>.Instance.IsSleeping)
        {
            SetSlowSound(SlowDogController.IsSlowDog(), 0.5f);
        }
        else
        {
            sleepSnapshot.TransitionTo(0.5f);
        }
    }

    private void Start()
    {
        if (PlayerPrefs.HasKey("SoundsMuted"))
        {
            // Values are written with bool.ToString, so "True" means muted. A missing key keeps
            // the inspector value.
            isMuted = PlayerPrefs.GetString("SoundsMuted").Equals("True");
            SetMuted(isMuted);
        }

        if (PlayerPrefs.HasKey("MusicMuted"))
        {
            isMutedMusic = PlayerPrefs.GetString("MusicMuted").Equals("True");
            SetMutedMusic(isMutedMusic);
        }

        // Unscaled time lets snapshot transitions progress while Time.timeScale is 0.
        comicsSnapshot.audioMixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
    }

    /// <summary>
    /// Mutes these sources directly; the pooled, UI, damage and loader sources are left alone here
    /// and only follow the snapshot. On unmute it picks the window mix if a window is open or time
    /// is stopped, and otherwise the game mix, slow only when not loading and a SlowDogController
    /// exists.
    /// </summary>
    public void SetMuted(bool muted)
    {
        isMuted = muted;
        sourceRun.mute = isMuted;
        thirdSource.mute = isMuted;

        ambOnGroundSource.mute = isMuted;
        ambUnderGroundSource.mute = isMuted;

        needAnySource.mute = isMuted;

        if (isMuted)
        {
            MutedSnapshot.TransitionTo(0f);
        }
        else
        {
            if (InterfaceController.instance != null &&
                (InterfaceController.instance.IsAnyWindowsOpened() || Time.timeScale == 0f))
            {
                inWindowSnapshot.TransitionTo(0f);
            }
            else
            {
                SetSlowSound(!LoadingScreen.IS_LOADING_NOW && SlowDogController.instance != null && SlowDogController.IsSlowDog(), 0f);
            }
        }

        PlayerPrefs.SetString("SoundsMuted", isMuted.ToString());
    }

    /// <summary>
    /// Covers only the music sources and, unlike SetMuted, does not touch any snapshot.
    /// </summary>
    public void SetMutedMusic(bool muted)
    {
        isMutedMusic = muted;
        loaderSource.mute = isMutedMusic;
        mainMenuSource.mute = isMutedMusic;

        PlayerPrefs.SetString("MusicMuted", isMutedMusic.ToString());
    }

    /// <summary>
    /// The implicit Unity bool test treats a null or destroyed source as absent. A new clone is
    /// stopped so it starts silent before being added to the pool.
    /// </summary>
    private AudioSource GetSource()
    {
        var aS = source.FirstOrDefault(audioSource => !audioSource.isPlaying);
        if (aS)
        {
            return aS;
        }

        aS = Instantiate(source[0].gameObject).GetComponent<AudioSource>();
        aS.Stop();
        aS.transform.SetParent(transform);
        source.Add(aS);
        return aS;
    }

    /// <summary>
    /// CLICK, SCROLL and CUSTOMIZATION_SCROLL are rerouted to the UI path with its throttle.
    /// Unknown codes play nothing, DOG__LANDED plays at 0.6 and everything else at full volume.
    /// </summary>
    public void PlaySound(AudioTypes code, bool loop = false)
    {
        var aS = GetSource();
        if (code == AudioTypes.CLICK || code == AudioTypes.SCROLL || code == AudioTypes.CUSTOMIZATION_SCROLL)
        {
            PlaySoundUI(code);
            return;
        }

        AudioEntry entry;
        GetAudioClip(code, out entry);
        if (entry == null)
        {
            return;
        }

        aS.volume = code == AudioTypes.DOG__LANDED ? 0.6f : 1f;
        aS.clip = entry.sound;
        aS.loop = loop;
        aS.Play();
    }

    public void PlayRandomSound(AudioTypes[] types, bool loop = false)
    {
        var n = Random.Range(0, types.Length);
        PlaySound(types[n], loop);
    }

    /// <summary>
    /// This overload plays through the pooled path, unlike the delayed overload, which uses the
    /// single sourceUISecondary.
    /// </summary>
    public void PlaySoundSecondary(AudioTypes code)
    {
        PlaySound(code, false);
    }

    AudioSource GetSourceUI()
    {
        // Null entries are skipped, so destroyed UI sources are never returned.
        var aS = sourceUI.FirstOrDefault(audioSource => audioSource != null && !audioSource.isPlaying);
        if (aS != null)
        {
            return aS;
        }

        aS = Instantiate(sourceUI[0].gameObject).GetComponent<AudioSource>();
        aS.Stop();
        sourceUI.Add(aS);
        return aS;
    }

    /// <summary>
    /// Counts down scaled Time.deltaTime, so the delay does not elapse while Time.timeScale is 0.
    /// </summary>
    IEnumerator UIDelay(AudioTypes code, float d)
    {
        while (d > 0)
        {
            d -= Time.deltaTime;
            yield return null;
        }

        PlaySoundUI(code);
    }

    /// <summary>
    /// A positive delay only schedules a later call with delay 0. CLICK and CUSTOMIZATION_SCROLL
    /// share one 0.35 s throttle, while SCROLL is never throttled. For example, a click at t plays,
    /// one at t+0.2 is dropped, and one at t+0.4 plays.
    /// </summary>
    public void PlaySoundUI(AudioTypes code, float delay = 0f)
    {
        if (delay > 0)
        {
            StartCoroutine(UIDelay(code, delay));
            return;
        }

        if (code == AudioTypes.CLICK || code == AudioTypes.CUSTOMIZATION_SCROLL)
        {
            if ((UnbiasedTime.UtcNow() - clickScrollTime).TotalSeconds < 0.35f)
            {
                return;
            }

            clickScrollTime = UnbiasedTime.UtcNow();
        }

        // Only the SCROLL cache is tested, so if SCROLL is not registered both lookups are
        // repeated on every call.
        if (scrollEntryCached == null)
        {
            AudioEntry scroll, custScroll;
            GetAudioClip(AudioTypes.SCROLL, out scroll);
            if (scroll != null)
            {
                scrollEntryCached = scroll.sound;
            }

            GetAudioClip(AudioTypes.CUSTOMIZATION_SCROLL, out custScroll);
            if (custScroll != null)
            {
                customizationScrollEntryCached = custScroll.sound;
            }
        }

        AudioEntry entry;
        GetAudioClip(code, out entry);
        if (entry == null)
        {
            return;
        }

        var aS = GetSourceUI();
        aS.clip = entry.sound;
        aS.Play();
        // Applying the volume after Play still affects the clip that just started.
        aS.volume = aS.clip == scrollEntryCached || aS.clip == customizationScrollEntryCached ? 0.65f : 1f;
    }
    /// <summary>
    /// One dedicated source, so a new call replaces any pending or playing clip; PlayDelayed takes
    /// the delay in seconds.
    /// </summary>
    public void PlaySoundSecondary(AudioTypes code, float delay)
    {
        AudioEntry entry;
        GetAudioClip(code, out entry);
        if (entry == null)
        {
            return;
        }

        sourceUISecondary.clip = entry.sound;
        sourceUISecondary.PlayDelayed(delay);
    }

    /// <summary>
    /// Polls every frame but only acts when sourceRun has gone quiet, so a clip is never cut off
    /// here. Sleeping forces the SLEEP state. FEAR waits out 3 s from damageCooldown, and IDLE just
    /// waits. RUN plays a random step every 0.17 s plus the clip's length. FLYING_TO_HOLE plays
    /// GO_TO_HOLE once, then the loop breaks and isIdle is cleared.
    /// </summary>
    IEnumerator IdleCoroutine()
    {
        isIdle = true;
        var firstStep = true;
        var waitSec = 0f;
        while (true)
        {
            if (!sourceRun.isPlaying)
            {
                waitSec = 0;
                AudioEntry entry = null;
                if (Singleton<SleepController>.Instance.IsSleeping)
                {
                    currentIdleType = IdleTypes.SLEEP;
                }

                if (currentIdleType == IdleTypes.FEAR)
                {
                    if ((UnbiasedTime.UtcNow() - damageCooldown).TotalSeconds < 3f)
                    {
                        yield return new WaitForEndOfFrame();
                        continue;
                    }
                }
                else if (currentIdleType == IdleTypes.IDLE)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                if (currentIdleType == IdleTypes.RUN)
                {
                    yield return new WaitForSeconds(0.17f);

                    var n = Random.Range(0, runArr.Length);
                    GetAudioClip(runArr[n], out entry);
                }

                if (currentIdleType == IdleTypes.SMELL)
                {
                    var n = Random.Range(0, sniffArr.Length);
                    GetAudioClip(sniffArr[n], out entry);
                }

                if (currentIdleType == IdleTypes.DIG)
                {
                    GetAudioClip(AudioTypes.DOG_DIG, out entry);
                    sourceRun.loop = true;
                }

                if (currentIdleType == IdleTypes.SLEEP)
                {
                    yield return new WaitForSeconds(0.765f);
                    GetAudioClip(AudioTypes.DOG_SLEEP, out entry);
                    sourceRun.loop = true;
                }

                if (currentIdleType == IdleTypes.FLYING_TO_HOLE)
                {
                    if (firstStep)
                    {
                        GetAudioClip(AudioTypes.GO_TO_HOLE, out entry);
                    }
                    else
                    {
                        // firstStep is only reset when PlayIdle restarts the coroutine, so once
                        // the first clip has played, any later pass in this state ends the
                        // coroutine.
                        break;
                    }
                }

                if (currentIdleType == IdleTypes.JET_PACK)
                {
                    GetAudioClip(AudioTypes.JET_LOOP, out entry);
                    sourceRun.loop = true;
                }

                if (currentIdleType == IdleTypes.FALLING)
                {
                    GetAudioClip(AudioTypes.FALLING, out entry);
                    sourceRun.loop = true;
                }

                if (currentIdleType != IdleTypes.JET_PACK && currentIdleType != IdleTypes.FALLING)
                {
                    sourceRun.loop = false;
                }

                // Leaving the jetpack state overrides the chosen clip with JET_END once. For
                // example, switching from JET_PACK to RUN first plays JET_END, and steps follow on
                // the next pass.
                if (currentIdleType != IdleTypes.JET_PACK && sourceRun.clip == GetSoundClip(AudioTypes.JET_LOOP))
                {
                    GetAudioClip(AudioTypes.JET_END, out entry);
                    sourceRun.loop = false;
                }


                // Volume comes from the AudioTypes overload; with no clip chosen it is reset to 1.
                if (entry != null)
                {
                    SetVolumeSourceRun(entry.code);
                }
                else
                {
                    sourceRun.volume = 1f;
                }

                if (entry != null)
                {
                    // A fear clip replaced within its first 0.1 s clears damageCooldown, so the
                    // skipped fear does not block later fear or damage sounds.
                    if (sourceRun.clip != null && sourceRun.clip.name.Contains("Fear") && sourceRun.time < 0.1f)
                    {
                        damageCooldown = DateTime.MinValue;
                    }

                    sourceRun.clip = entry.sound;
                    sourceRun.Play();
                    firstStep = false;
                    if (waitSec != 0)
                    {
                        yield return new WaitForSeconds(waitSec);
                    }
                    else
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // Yields once per iteration so the loop never spins within a single frame.
            yield return null;
        }

        isIdle = false;
    }

    /// <summary>
    /// Jetpack at 0.65, falling at 0 (Update raises it as the fall goes on), digging and footsteps
    /// at 0.8, and everything else at 1.
    /// </summary>
    void SetVolumeSourceRun(AudioTypes type)
    {
        if (type == AudioTypes.JET_LOOP || type == AudioTypes.JET_END)
        {
            sourceRun.volume = 0.65f;
        }
        else if (type == AudioTypes.FALLING)
        {
            sourceRun.volume = 0f;
        }
        else if (type == AudioTypes.DOG_DIG || runArr.Contains(type))
        {
            sourceRun.volume = 0.8f;
        }
        else
        {
            sourceRun.volume = 1f;
        }
    }

    void SetVolumeSourceRun(IdleTypes type)
    {
        if (type == IdleTypes.RUN)
        {
            sourceRun.volume = 0.7f;
        }
        else
        {
            sourceRun.volume = 1f;
        }
    }

    /// <summary>
    /// A repeated DIG request is ignored so the dig sound is not restarted. Any other request, even
    /// for the current state, stops sourceRun and restarts the coroutine with firstStep reset. The
    /// state is stored first because StopIdle leaves it untouched.
    /// </summary>
    public void PlayIdle(IdleTypes type)
    {
        if (currentIdleType == type && type == IdleTypes.DIG)
        {
            return;
        }

        currentIdleType = type;
        if (isIdle)
        {
            StopIdle();
        }

        // Also clears a handle left over after the coroutine ended on its own, when isIdle is
        // already false and StopIdle skipped it.
        if (idleCoroutine != null)
        {
            StopCoroutine(idleCoroutine);
            idleCoroutine = null;
        }

        idleCoroutine = StartCoroutine(IdleCoroutine());
    }

    /// <summary>
    /// Always silences sourceRun, even when no coroutine is running.
    /// </summary>
    public void StopIdle()
    {
        if (isIdle && idleCoroutine != null)
        {
            StopCoroutine(idleCoroutine);
            idleCoroutine = null;
        }

        sourceRun.Stop();
        isIdle = false;
    }

    /// <summary>
    /// Runs on both pause and resume, since the flag is not read. When sleeping on pause is
    /// allowed, a grounded, living dog starts the sleep loop; otherwise the state sound stops.
    /// </summary>
    void OnApplicationPause(bool value)
    {
        clickScrollTime = DateTime.MinValue;
        if (!SleepController.CanSleepOnPause())
        {
            return;
        }

        if (DogBehaviour.instance != null && !DogBehaviour.instance.InAir() && Singleton<DeathContoller>.Instance.IsAlive)
        {
            PlayIdle(IdleTypes.SLEEP);
        }
        else
        {
            StopIdle();
        }
    }

    public void StopSound()
    {
        StopIdle();
    }

    /// <summary>
    /// Stops only the first pooled source holding that clip; other copies and the UI pool keep
    /// playing.
    /// </summary>
    public void StopSound(AudioTypes code)
    {
        AudioEntry entry;
        GetAudioClip(code, out entry);
        if (entry == null)
        {
            return;
        }


        var clipSource = source.FirstOrDefault(audioSource => audioSource.clip == entry.sound);
        if (clipSource == null)
        {
            return;
        }

        clipSource.Stop();
    }

    public void StartAmbient(Transform t)
    {
        DogTransform = t;
        // Called directly so the ambient volumes match the dog's height before playback begins.
        // The underground source keeps whatever clip it already has.
        FixedUpdate();
        AudioEntry entry;
        GetAudioClip(AudioTypes.AMB_ONGROUND, out entry);
        ambOnGroundSource.clip = entry.sound;
        ambOnGroundSource.Play();
        ambUnderGroundSource.Play();
    }

    /// <summary>
    /// Piecewise crossfade by height, with the underground volume as the complement. For example, y
    /// 0.5 gives 0.9 on ground, y -0.5 gives 0.65, y -1.5 gives 0.35, and y -3 or lower gives 0,
    /// because Lerp clamps its factor. The segments meet at 1, 0.8, 0.5 and 0.2.
    /// </summary>
    void FixedUpdate()
    {
        if (DogTransform == null)
        {
            return;
        }

        var y = DogTransform.position.y;
        if (y >= 1f)
        {
            ambOnGroundSource.volume = 1f;
        }
        else if (y < -5f)
        {
            ambOnGroundSource.volume = 0f;
        }
        else if (y > 0f)
        {
            ambOnGroundSource.volume = Mathf.Lerp(1f, 0.8f, (1f - Mathf.Abs(y)));
        }
        else if (y > -1f)
        {
            ambOnGroundSource.volume = Mathf.Lerp(0.8f, 0.5f, (Mathf.Abs(y)));
        }
        else if (y > -2f)
        {
            ambOnGroundSource.volume = Mathf.Lerp(0.5f, 0.2f, Mathf.Abs(y) - 1f);
        }
        else
        {
            ambOnGroundSource.volume = Mathf.Lerp(0.2f, 0f, Mathf.Abs(y) - 2f);
        }

        ambUnderGroundSource.volume = 1f - ambOnGroundSource.volume;
    }

    /// <summary>
    /// Dedicated source, so a new call interrupts the previous third-channel clip.
    /// </summary>
    public void PlaySoundThird(AudioTypes code)
    {
        AudioEntry entry;
        GetAudioClip(code, out entry);
        if (entry == null)
        {
            return;
        }

        thirdSource.clip = entry.sound;
        thirdSource.Play();
    }

    /// <summary>
    /// Skipped while any window is open. The bark plays once on sourceRun, replacing its clip, and
    /// IdleCoroutine waits until it ends.
    /// </summary>
    public void PlayIdleOfOf()
    {
        if (InterfaceController.instance.IsAnyWindowsOpened())
        {
            return;
        }

        var type = idleArr[Random.Range(0, idleArr.Length)];

        AudioEntry entry;
        GetAudioClip(type, out entry);
        if (sourceRun.clip != null && sourceRun.clip.name.Contains("Fear") && sourceRun.time < 0.1f)
        {
            damageCooldown = DateTime.MinValue;
        }

        sourceRun.clip = entry.sound;
        sourceRun.loop = false;
        sourceRun.Play();
    }

    /// <summary>
    /// Does not restart the pee clip while it is already playing.
    /// </summary>
    public void PlayIdlePee()
    {
        AudioEntry entry;
        GetAudioClip(AudioTypes.DOG_PEE, out entry);

        if (sourceRun.clip == entry.sound && sourceRun.isPlaying)
        {
            return;
        }

        sourceRun.clip = entry.sound;
        sourceRun.loop = false;
        sourceRun.Play();
    }

    /// <summary>
    /// Blocked while a reaction plays or within 3 s after damageCooldown. A cooldown set in the
    /// future by PlayFear also blocks it: a 2 s fear started at t moves the cooldown to t+2, so
    /// damage stays muted until t+5.
    /// </summary>
    public void PlayDamageFear()
    {
        if (damageSource.isPlaying)
        {
            return;
        }

        if ((UnbiasedTime.UtcNow() - damageCooldown).TotalSeconds < 3f)
        {
            return;
        }

        damageCooldown = UnbiasedTime.UtcNow();

        AudioEntry entry;
        GetAudioClip(AudioTypes.DOG_REACTION_1, out entry);
        damageSource.clip = entry.sound;
        damageSource.loop = false;
        damageSource.Play();
    }

    public AudioClip GetRandomSoundClip(AudioTypes[] args)
    {
        var n = Random.Range(0, args.Length);
        AudioEntry entry;
        GetAudioClip(args[n], out entry);
        if (entry == null)
        {
            return null;
        }

        return entry.sound;
    }

    /// <summary>
    /// Fades to the window mix over 1 s; force changes nothing here.
    /// </summary>
    public void OnWindowOrPauseOpen(bool force = false)
    {
        if (isMuted)
        {
            return;
        }

        inWindowSnapshot.TransitionTo(1f);
    }

    /// <summary>
    /// Plays once or loops according to whatever loop flag sourceRun already has.
    /// </summary>
    public void PlayRunSound(AudioTypes type)
    {
        AudioEntry entry;
        GetAudioClip(type, out entry);
        if (sourceRun.clip != null && sourceRun.clip.name.Contains("Fear") && sourceRun.time < 0.1f)
        {
            damageCooldown = DateTime.MinValue;
        }

        SetVolumeSourceRun(entry.code);
        sourceRun.clip = entry.sound;
        sourceRun.Play();
    }

    public void OnWindoworPauseClose(bool force = false)
    {
        if (isMuted)
        {
            return;
        }

        // force shortens the fade back to the game mix from 1 s to 0.5 s.
        SetSlowSound(SlowDogController.IsSlowDog(), force ? 0.5f : 1f);
    }

    public void StopRunSound()
    {
        if (sourceRun.isPlaying)
        {
            sourceRun.Stop();
        }
    }

    /// <summary>
    /// Ignored during loading unless ignoreLoader is set, which also slows both fades to 2 s.
    /// SetSlowSound still refuses during loading, so turning the sleep mix off while loading
    /// changes nothing.
    /// </summary>
    public void SleepSnapshotActive(bool b, bool ignoreLoader = false)
    {
        if (isMuted || (LoadingScreen.IS_LOADING_NOW && !ignoreLoader))
        {
            return;
        }

        if (b)
        {
            sleepSnapshot.TransitionTo(ignoreLoader ? 2f : 0.7f);
        }
        else
        {
            SetSlowSound(SlowDogController.IsSlowDog(), ignoreLoader ? 2f : 0.7f);
        }
    }

    public void SleepSoundForce()
    {
        if (isMuted)
        {
            return;
        }

        sleepSnapshot.TransitionTo(0);
    }

    /// <summary>
    /// Common way back to the game mix; does nothing while muted or loading. The slow mix is not
    /// applied while sleeping, so the current snapshot stays.
    /// </summary>
    public void SetSlowSound(bool value, float speed = 0.7f)
    {
        if (isMuted || LoadingScreen.IS_LOADING_NOW)
        {
            return;
        }

        if (!value)
        {
            inGameSnapshot.TransitionTo(speed);
        }
        else
        {
            if (!Singleton<SleepController>.Instance.IsSleeping)
            {
                inGameSlowSnapshot.TransitionTo(speed);
            }
        }
    }

    public void PlayFear()
    {
        // Skips only within 3 s after a past cooldown. For example, damage at t blocks fear until
        // t+3. While an earlier fear is still playing the cooldown lies in the future, so a new
        // fear is allowed and restarts the clip.
        if ((UnbiasedTime.UtcNow() - damageCooldown).TotalSeconds < 3f && UnbiasedTime.UtcNow() > damageCooldown)
        {
            return;
        }

        var n = Random.Range(0, fearArr.Length);
        sourceRun.loop = false;
        AudioEntry entry;
        GetAudioClip(fearArr[n], out entry);
        if (entry == null)
        {
            return;
        }

        sourceRun.clip = entry.sound;
        // Sets the cooldown to the clip's end, so the 3 s waits in PlayDamageFear and
        // IdleCoroutine count from when the fear finishes.
        damageCooldown = UnbiasedTime.UtcNow().AddSeconds(sourceRun.clip.length);
        sourceRun.Play();
    }

    public void SetTutorialSnapShot(bool b)
    {
        if (isMuted)
        {
            return;
        }

        if (b)
        {
            FrameTutorialSnapShot.TransitionTo(0f);
        }
        else
        {
            SetSlowSound(SlowDogController.IsSlowDog(), 0f);
        }
    }

    /// <summary>
    /// Returns 0 for unregistered codes instead of throwing.
    /// </summary>
    public float GetSoundLength(AudioTypes type)
    {
        AudioEntry entry;
        GetAudioClip(type, out entry);
        if (entry == null)
        {
            return 0;
        }

        return entry.sound.length;
    }

    public AudioClip GetSoundClip(AudioTypes code)
    {
        AudioEntry entry;
        GetAudioClip(code, out entry);
        if (entry == null)
        {
            return null;
        }

        return entry.sound;
    }
}

/// <summary>
/// Compares codes by enum value and hashes them by their integer value, so each code is a single
/// dictionary key.
/// </summary>
internal struct SoundEntryComparer : IEqualityComparer<AudioTypes>
{
    public bool Equals(AudioTypes x, AudioTypes y)
    {
        return x == y;
    }

    public int GetHashCode(AudioTypes obj)
    {
        return (int) obj;
    }
}

[Serializable]
public class AudioEntry
{
    public AudioTypes code;
    public AudioClip sound;
    public string description;
}
