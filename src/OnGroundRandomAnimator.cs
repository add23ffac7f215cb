/*
 * Every 5 to 10 seconds, plays a random one-shot clip from notloopAnim on track 1, above track 0,
 * and then schedules itself again. The array needs at least one entry.
 */
using Spine.Unity;
using UnityEngine;

public class OnGroundRandomAnimator : MonoBehaviour
{
    public SkeletonAnimation anim;

    public string[] notloopAnim;

    private void Awake()
    {
        Invoke("PlayRandom", Random.Range(5f, 10f));
    }

    private void PlayRandom()
    {
        anim.state.SetAnimation(1, notloopAnim[Random.Range(0, notloopAnim.Length)], loop: false);
        Invoke("PlayRandom", Random.Range(5f, 10f));
    }
}
