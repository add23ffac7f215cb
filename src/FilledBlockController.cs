using UnityEngine;

/// <summary>
/// A ground cell. It may hold an item, a box, a stone or an enemy (ContainObject). The corner
/// fills are square corners; a corner is rounded (fill off) where both sides next to it are open.
/// </summary>
public class FilledBlockController : BlockController
{
    public SpriteRenderer LeftTopFill;
    public SpriteRenderer RightTopFill;
    public SpriteRenderer LeftBottomFill;
    public SpriteRenderer RightBottomFill;
    public SpriteRenderer Stones;
    public SpriteRenderer TopShadow;
    public SpriteRenderer TopShadowMask;

    private GameObject containObject;

    public override bool IsEmpty
    {
        get { return false; }
    }

    public override GameObject ContainObject
    {
        get { return containObject; }
        set { containObject = value; }
    }

    public bool IsContainItem
    {
        get { return containObject != null; }
    }

    public void SetLeftTopFill(bool fill)
    {
        SetFill(LeftTopFill, fill);
    }

    public void SetRightTopFill(bool fill)
    {
        SetFill(RightTopFill, fill);
    }

    public void SetLeftBottomFill(bool fill)
    {
        SetFill(LeftBottomFill, fill);
    }

    public void SetRightBottomFill(bool fill)
    {
        SetFill(RightBottomFill, fill);
    }

    /// <summary>
    /// Small stones drawn in the block (under a round stone).
    /// </summary>
    public void SetStones(Sprite sprite)
    {
        if (Stones == null)
            return;
        Stones.sprite = sprite;
        Stones.enabled = sprite != null;
    }

    /// <summary>
    /// Removes the dug block; the map already holds the empty cell in its place.
    /// </summary>
    public void Destroy()
    {
        Singleton<MapController>.Instance.OnBlockDestroyed(this);
        Object.Destroy(gameObject);
    }

    static void SetFill(SpriteRenderer corner, bool fill)
    {
        if (corner != null)
            corner.enabled = fill;
    }

    internal override void Refresh()
    {
        Vector2 p = Position;
        bool up = IsSolid(p + Vector2.up);
        bool down = IsSolid(p + Vector2.down);
        bool left = IsSolid(p + Vector2.left);
        bool right = IsSolid(p + Vector2.right);
        SetLeftTopFill(up || left);
        SetRightTopFill(up || right);
        SetLeftBottomFill(down || left);
        SetRightBottomFill(down || right);
        if (TopShadow != null)
            TopShadow.enabled = Element.PositionY > 0 && !up;
        if (TopShadowMask != null)
            TopShadowMask.enabled = false;
    }

    static bool IsSolid(Vector2 pos)
    {
        // Outside the map counts as solid ground, above the surface as open air.
        if (pos.y > 0.5f)
            return false;
        BlockController bc = MapController.getBC(pos);
        return bc == null || !bc.IsEmpty;
    }
}
