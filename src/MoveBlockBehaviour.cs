using UnityEngine;

/// <summary>
/// The copy of a block being dug. It is eaten away from the digger's side as the dig goes on
/// (SetMoveBlockValue 0..1); by default the digger comes from the left, SetScaleX(-1) mirrors
/// that and SetRotation(-1) turns it for a dig from above. The optional pieces cover the seams
/// with empty (anti-cutoff) or filled (inner border) neighbours.
/// </summary>
public class MoveBlockBehaviour : MonoBehaviour
{
    public SpriteRenderer Body;
    public SpriteRenderer AntiCutoffTop;
    public SpriteRenderer AntiCutoffBottom;
    public SpriteRenderer TopLeftInnerBorder;
    public SpriteRenderer TopRightInnerBorder;
    public SpriteRenderer LeftTopInnerBorder;
    public SpriteRenderer LeftBottomInnerBorder;

    public void SetRotation(float direction)
    {
        transform.localRotation = Quaternion.Euler(0f, 0f, 90f * direction);
    }

    public void SetScaleX(float scale)
    {
        Vector3 s = transform.localScale;
        s.x = scale;
        transform.localScale = s;
    }

    public void SetAntiCutoffTop()
    {
        Show(AntiCutoffTop);
    }

    public void SetAntiCutoffBottom()
    {
        Show(AntiCutoffBottom);
    }

    public void SetTopLeftInnerBorder()
    {
        Show(TopLeftInnerBorder);
    }

    public void SetTopRightInnerBorder()
    {
        Show(TopRightInnerBorder);
    }

    public void SetLeftTopInnerBorder()
    {
        Show(LeftTopInnerBorder);
    }

    public void SetLeftBottomInnerBorder()
    {
        Show(LeftBottomInnerBorder);
    }

    /// <summary>
    /// value 0 = whole block, 1 = dug through: the body shrinks toward the far side.
    /// </summary>
    public void SetMoveBlockValue(float value)
    {
        if (Body == null)
            return;
        float left = Mathf.Clamp01(1f - value);
        Body.transform.localScale = new Vector3(left, 1f, 1f);
        Body.transform.localPosition = new Vector3((1f - left) * 0.5f, 0f, 0f);
    }

    /// <summary>
    /// Called right before the part is destroyed: hides every piece at once.
    /// </summary>
    public void OnForceDestroy()
    {
        foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>())
            r.enabled = false;
    }

    static void Show(SpriteRenderer r)
    {
        if (r != null)
            r.enabled = true;
    }
}
