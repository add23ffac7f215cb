/*
 * Hides the wings object after the base animator setup, so this enemy never shows wings.
 */
using UnityEngine;

public class LineEnemyAnimator : AbstractEnemyAnimator
{
    public override void Start()
    {
        base.Start();
        wings.SetActive(false);
    }
}
