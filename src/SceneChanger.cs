/*
 * Sends the game to the loading screen, passing on whether the tutorial should be loaded.
 */
using UnityEngine;

public class SceneChanger : MonoBehaviour {

    public static SceneChanger instance;

    public SceneChanger()
    {
        instance = this;
    }

    public GameObject[] objectsToDelete;

    public void GoToLoadinScene()
    {
        // The flag is copied before either path, so a freshly loaded scene and a restarted
        // LoadingScreen both read it.
        LoadingScreen.ToTutorial = LevelController.toTutorial;
        if (LoadingScreen.instance == null)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
            return;
        }
        LoadingScreen.instance.Start();
    }
}
