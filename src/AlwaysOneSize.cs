/*
 * Keeps the object's width in world space the same by undoing its parent's horizontal scale.
 */
using UnityEngine;

public class AlwaysOneSize : MonoBehaviour
{
    private Transform t;
    Vector3 lastParentScale = Vector3.zero;
    private static Vector3 vector = Vector3.one;
    void Start()
    {
        t = transform;
    }

    void LateUpdate()
    {
        // Sets the local x scale to the reciprocal of the parent's, so a parent at 2 gives 0.5; y
        // and z are forced to 1.
        if (t.localScale.x != t.parent.localScale.x)
        {
            // A parent x scale of 0 would divide by zero, so the local x scale becomes 0 instead.
            if (t.parent.localScale.x == 0)
            {
                t.localScale = new Vector3(0, 1, 1);
            }
            else
            {
                t.localScale = new Vector3(1/ t.parent.localScale.x, 1, 1);
            }
            lastParentScale = t.parent.localScale;
        }
    }
}
