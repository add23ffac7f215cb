/*
 * Additively loads the _Begin scene from Start while the device activity indicator spins, polling
 * once per frame until loading is done.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class FirstSceneGameLoader : MonoBehaviour {

	void Start () {
        StartCoroutine(LoadMainMenu());
	}

    IEnumerator LoadMainMenu()
    {
        Handheld.StartActivityIndicator();
        AsyncOperation operation = SceneManager.LoadSceneAsync("_Begin", LoadSceneMode.Additive);
        while (!operation.isDone)
        {
            yield return null;
        }

        // Destroy takes effect at the end of the frame, so the next line still runs.
        Destroy(gameObject);

        Handheld.StopActivityIndicator();
    }
}
