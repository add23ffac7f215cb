/*
 * Steers the splash-screen dog's Spine animation and sound from a looping animation into Scent,
 * then DontDig, then a looping Run. StopLoop switches to a non-looping Scent that keeps the
 * current track time and subscribes StateOnEnd to Spine's End event. StateOnEnd either schedules
 * PlayDontDig, once while waitRunStop is set, or raises the run flag. Update turns that flag into
 * Run with a looping run sound on the next frame.
 */
using UnityEngine;
using Spine.Unity;

public class DogRunStopTrigger : MonoBehaviour
{
    public SplashController splash;
    public SkeletonAnimation dog;

    public bool waitRunStop;
    private bool run;
    
	void Start ()
    {
	}

    void StateOnEnd(Spine.TrackEntry trackEntry)
    {
        if (waitRunStop && trackEntry.Animation.Name == "Scent")
        {
            waitRunStop = false;
            Invoke("PlayDontDig", 0.0f);
        }
        if (trackEntry.Animation.Name == "DontDig")
            run = true;
    }

    void Update ()
    {
        if (run)
        {
            run = false;
            dog.state.SetAnimation(0, "Run", true);
            splash.audi.clip = splash.dogRun;
            splash.audi.loop = true;
            splash.audi.pitch = 1f;
            splash.audi.Play();
        }
    }

    void PlayRun()
    {
        dog.AnimationName = null;
        dog.loop = true;
        dog.AnimationName = "Run";

        splash.audi.clip = splash.dogRun;
        splash.audi.Play();
    }

    void PlayDontDig()
    {
        // Clearing the name first forces the animation to be set again; the track is then rewound
        // and applied so its first frame shows at once.
        dog.AnimationName = null;
        dog.AnimationName = "DontDig";
        dog.state.GetCurrent(0).trackTime = 0.0f;
        dog.state.Update(Time.deltaTime);
        
        splash.audi.clip = splash.dogDontDig;
        splash.audi.loop = false;
        splash.audi.Play();
    }

    public void StopLoop()
    {
        // Carries the current track time over, so Scent continues from the same point.
        float percentPlayed = dog.state.GetCurrent(0).TrackTime;
        dog.AnimationName = null;
        dog.loop = false;
        dog.AnimationName = "Scent";
        dog.state.GetCurrent(0).TrackTime = percentPlayed;
        dog.state.Update(Time.deltaTime);

        dog.state.End += StateOnEnd;
    }
}
