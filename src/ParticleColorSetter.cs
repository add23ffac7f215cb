/*
 * Fills the legacy particle animator's five colour keys with an even blend from colors[0] to
 * colors[1]; key 2 gets the midpoint, with t = 2/4.
 */
using UnityEngine;

public class ParticleColorSetter : MonoBehaviour
{
    public ParticleAnimator animator;

    public Color[] colors;

    private void Start()
    {
        Color[] colorAnimation = animator.colorAnimation;
        colorAnimation[0] = colors[0];
        colorAnimation[4] = colors[1];
        for (int i = 1; i < 5; i++)
        {
            colorAnimation[i] = Color.Lerp(colors[0], colors[1], i / 4f);
        }
        animator.colorAnimation = colorAnimation;
    }
}
