/*
 * Shows a damage image and hides it once more than maxTime seconds have passed since it was
 * enabled. Time is counted unscaled, so the timer keeps running when the time scale is 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageAnimation : MonoBehaviour
{
    public Image damagImage;

    public float time;

    public float maxTime;

    private void OnEnable()
    {
        time = 0;
        damagImage.gameObject.SetActive(true);
    }

    public void EnableAnimation()
    {
        time = 0;
        damagImage.gameObject.SetActive(true);
      
    }

    public void DisableAnimation()
    {
        damagImage.gameObject.SetActive(false);
    }

    void Update()
    {
        time += Time.unscaledDeltaTime;
        if (time > maxTime)
        {
            DisableAnimation();
        }
    }
}
