/*
 * Measures the frame rate over each window of frequency seconds and writes it into the attached
 * Text. The text's starting content is used as the format pattern.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FpsController : MonoBehaviour
{
    private Text label;
    private string pattern;

    public float frequency = 0.5f;
    public float FramesPerSec { get; protected set; }

    private void Awake()
    {
        label = GetComponent<Text>();
        // The original text is kept as the pattern, so it needs a {0} placeholder for the value to
        // appear.
        pattern = label.text;
    }

    private void Start()
    {
        StartCoroutine(FPS());
    }

    private IEnumerator FPS()
    {
        // Infinite loop executed every "frequency" seconds.
        while (true)
        {

            //Get the frames per second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // Real time is used, so the rate is not affected by the time scale. For example, 30
            // frames over 0.5 s gives 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            //Display it
            FramesPerSec = frameCount / timeSpan;
            label.text = String.Format(pattern, FramesPerSec);
        }
    }
}
