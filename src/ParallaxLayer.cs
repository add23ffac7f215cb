/*
 * Shifts a background layer against a camera delta scaled by parallaxFactor. For example, with
 * delta −2 (camera moved right by 2) and factor 0.5, Move adds 1 to x. OnEnable sets x to offset,
 * and PreMove first resets x to 0.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
    public float offset;

    public float parallaxFactor;

    private void OnEnable()
    {
        Vector3 position = transform.position;
        position.x = offset;
        transform.position = position;
    }

    public void Move(float delta)
    {
        Vector3 position = transform.position;
        position.x -= delta * parallaxFactor;
        transform.position = position;
    }

    public void PreMove(float delta)
    {
        Vector3 position = transform.position;
        position.x = 0f;
        position.x -= delta * parallaxFactor;
        transform.position = position;
    }
}
