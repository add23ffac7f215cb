/*
 * Plays the splash video when the scene starts and then hands over to the menu. After playback it
 * activates the controllers object, hides its own game object and enables the main menu window.
 */
using System.Collections;
using UnityEngine;

public class LogoVideoController : MonoBehaviour
{
    public SplashController splash;
    public MainMenuWindow mainMenuController;
    public GameObject controllers;
    void Start()
    {
        StartCoroutine(PlayStreamingVideo());
        useGUILayout = false;
    }
    IEnumerator PlayStreamingVideo()
    {
        yield return null;
        yield return null;
        Handheld.PlayFullScreenMovie("Splash_NorvaRio_S.mp4", Color.white, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
        // Handheld.PlayFullScreenMovie returns only after the movie ends or input cancels it, so
        // the steps below run after playback.
        yield return new WaitForEndOfFrame();
        controllers.SetActive(true);
        gameObject.SetActive(false);
        mainMenuController.enabled = true;
    }


    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
