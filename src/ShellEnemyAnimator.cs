using Spine.Unity;
using UnityEngine;

/// <summary>
/// Animator of the shell enemy: the shell stays where it lies while the body moves, opens when the
/// enemy wakes and closes when it goes back to sleep. Digging loops until the behaviour ends it.
/// </summary>
public class ShellEnemyAnimator : AbstractEnemyAnimator
{
    public SkeletonAnimation shellAnimation;
    public string shellOpenAnim = "open";
    public string shellCloseAnim = "close";

    bool shellDetached;

    public override void Start()
    {
        base.Start();
        // The shell must not follow the body, so it leaves the moving transform.
        if (shellAnimation != null && behaviour != null && IsUnder(shellAnimation.transform, behaviour.transform))
        {
            shellAnimation.transform.SetParent(behaviour.transform.parent, true);
            shellDetached = true;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (shellDetached && shellAnimation != null)
            Destroy(shellAnimation.gameObject);
    }

    static bool IsUnder(Transform child, Transform parent)
    {
        for (var t = child; t != null; t = t.parent)
        {
            if (t == parent)
                return true;
        }
        return false;
    }

    public override void PlayDig(bool side, bool up = false)
    {
        Play(BODY_TRACK, side ? digSideAnim : (up ? digUpAnim : digDownAnim), true);
    }

    public override void PlayWakeUpAnim()
    {
        PlayShell(shellOpenAnim);
        base.PlayWakeUpAnim();
    }

    public override void PlaySleepAnim()
    {
        PlayShell(shellCloseAnim);
        base.PlaySleepAnim();
    }

    void PlayShell(string anim)
    {
        if (shellAnimation != null && shellAnimation.state != null && !string.IsNullOrEmpty(anim))
            shellAnimation.state.SetAnimation(0, anim, false);
    }

    protected override void OnAnimationComplete(string anim)
    {
        // The dig ends when the body reaches the dug cell (ShellEnemyBehaviour.StopDig).
        if (anim == digSideAnim || anim == digDownAnim || anim == digUpAnim)
            return;
        base.OnAnimationComplete(anim);
    }
}
