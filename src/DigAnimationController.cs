/*
 * Picks the dig animation controller from the map by depth and activates it.
 */
using UnityEngine;

public class DigAnimationController : MonoBehaviour
{
    public Animator animator;

    void Start()
    {
        // Depth is the absolute world y truncated to an int, so y = -12.7 gives 12.
        animator.runtimeAnimatorController = Singleton<MapController>.Instance.GetDigAnimation((int)Mathf.Abs(transform.position.y));
        animator.gameObject.SetActive(true);
        // Update(0) applies the new controller's first frame right away, without advancing time.
        animator.Update(0f);
    }
}
