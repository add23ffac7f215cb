/*
 * Makes a lighter's flames flicker: StartFault stores the LighterBehaviour and starts a coroutine
 * that runs while the light stays active. Each pass waits 1.5 to 2.5 seconds, then fades the alpha
 * of one random fireEffect sprite to zero and back.
 */
using UnityEngine;
using System.Collections;

public class LightFault : MonoBehaviour {
    private LighterBehaviour LightBehaviour;

    public void StartFault(LighterBehaviour lighterBehaviour) {
        LightBehaviour = lighterBehaviour;
        StartCoroutine(FaultEnumerator());
    }

    IEnumerator FaultEnumerator() {
        // The condition is checked only between cycles, so a light that goes out mid-fade still
        // finishes fading back in.
        while (LightBehaviour.IsLightActive()) {
            yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
            var render = LightBehaviour.fireEffect[Random.Range(0, LightBehaviour.fireEffect.Count)].GetComponent<SpriteRenderer>();

            float t = 0;
            float time = 0.4f;
            while (t < 1) {
                // Dividing by time makes t reach 1 after about 0.4 seconds. At 60 fps each frame
                // adds about 0.042, so each fade takes roughly 24 frames.
                t += Time.deltaTime / time;
                var color = render.color;
                color.a = Mathf.Lerp(1, 0, t);
                render.color = color;
                yield return null;
            }

            t = 0;

            while (t < 1) {
                t += Time.deltaTime / time;
                var color = render.color;
                color.a = Mathf.Lerp(0, 1, t);
                render.color = color;
                yield return null;
            }
            yield return null;
        }
    }
}
