/*
 * Plays a sprite sequence on the renderer at one frame per 0.05 seconds after an optional start
 * delay. Each enable restarts it from the first frame, and it either loops or switches its own
 * object off after one full pass.
 */
using UnityEngine;
using System.Collections;

public class DogSleepAnim : MonoBehaviour {

    public Sprite[] sprites;
    public SpriteRenderer spriteRenderer;
    int currIndex;

    public float delay;

    public bool disableAfterFirstPlay;


    void OnEnable()
    {
        currIndex = 0;
        StartCoroutine(Coloutine());
    }

    void OnDisable()
    {
    }

    IEnumerator Coloutine()
    {
        if(delay!=0)
        yield return new WaitForSeconds(delay);
        // The loop ends by itself once the component or object is disabled, because the condition
        // is checked before each frame.
        while (isActiveAndEnabled)
        {
            spriteRenderer.sprite = sprites[currIndex];
            currIndex++;
            if (currIndex >= sprites.Length)
            {
                currIndex = 0;
                if (disableAfterFirstPlay)
                {
                    gameObject.SetActive(false);
                    break;
                }
            }
            yield return new WaitForSeconds(0.05F);
        }
    }
}
