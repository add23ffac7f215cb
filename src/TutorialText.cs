/*
 * The hint text of the in-game tutorial. StartScale grows it in from nothing; StartReverseScale
 * shrinks it away and then lets IngameTutorial finish the tutorial that was shown. Both run on
 * unscaled time so they also play while the game is paused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialText : MonoBehaviour
{
    public Text text;
    public float scaleTime = 0.3f;

    public void StartScale()
    {
        StopAllCoroutines();
        StartCoroutine(Scale(0f, 1f, false));
    }

    public void StartReverseScale()
    {
        StopAllCoroutines();
        if (!gameObject.activeInHierarchy)
        {
            OnReverseScaleEnd();
            return;
        }
        StartCoroutine(Scale(transform.localScale.x, 0f, true));
    }

    IEnumerator Scale(float from, float to, bool reverse)
    {
        float t = 0f;
        while (t < 1f)
        {
            float value = Mathf.Lerp(from, to, t);
            transform.localScale = new Vector3(value, value, 1f);
            yield return null;
            t += Time.unscaledDeltaTime / scaleTime;
        }
        transform.localScale = new Vector3(to, to, 1f);
        if (reverse)
            OnReverseScaleEnd();
    }

    void OnReverseScaleEnd()
    {
        if (IngameTutorial.instance != null)
            IngameTutorial.instance.Invoke("FinishTutorialDelayed", 0f);
        else
            gameObject.SetActive(false);
    }
}
