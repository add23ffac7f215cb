/*
 * Animates a whole-number counter from start to end over TIME_TO_UPDATE seconds of unscaled time,
 * writing the rounded text every frame, and then always writes the exact end value once more, so
 * the final display matches the target even when frames skip.
 */
using System.Collections;
using UnityEngine;

public static class CurrencyControllerEnumerator
{
    public const float TIME_TO_UPDATE = 1;

    public static IEnumerator Coroutine(int start, int end, System.Action<string> WriteValue, System.Action<int> actionOnYield = null)
    {

        float startTime = Time.unscaledTime;
        float speed = (end - start) / TIME_TO_UPDATE;
        float endTime = startTime + TIME_TO_UPDATE;

        while (Time.unscaledTime < endTime)
        {
            float current = start + speed * (Time.unscaledTime - startTime);
            int c = Mathf.RoundToInt(current);
            WriteValue(c.ToString());

            if (actionOnYield != null)
                actionOnYield(c);

            yield return null;

        }

        WriteValue(Mathf.RoundToInt(end).ToString());

        if (actionOnYield != null)
            actionOnYield(end);

    }
}
