using UnityEngine;

/// <summary>
/// One map cell. This base is an empty (dug) cell; FilledBlockController is a ground cell and
/// TopBlockController a dug surface cell. Element is the cell's saved row.
/// </summary>
public class BlockController : MonoBehaviour
{
    public DBDataUBlock Element;
    public SpriteRenderer Renderer;
    public SpriteRenderer SubFill;

    private ContainObjectType containType;

    /// <summary>
    /// Cell position in world units: x to the right, y = 0 for the top row and negative below.
    /// </summary>
    public Vector2 Position
    {
        get { return new Vector2(Element.PositionX, -Element.PositionY); }
    }

    public virtual bool IsEmpty
    {
        get { return true; }
    }

    public virtual bool IsDigable
    {
        get { return !IsEmpty && Element.IsDigable; }
        set { Element.IsDigable = value; }
    }

    public virtual bool IsTopDoor
    {
        get { return false; }
    }

    public bool IsFloorFall
    {
        get { return !IsEmpty && Element.IsFloorFall; }
    }

    public virtual GameObject ContainObject { get; set; }

    public ContainObjectType ContainType
    {
        get { return containType; }
        set { containType = value; }
    }

    /// <summary>
    /// A crumbling floor gives way under the dog.
    /// </summary>
    public void FloorDestroy()
    {
        if (!IsFloorFall)
            return;
        Element.IsFloorFall = false;
        Singleton<MapController>.Instance.ExplodeZone(0, Position, true, false);
    }

    /// <summary>
    /// While a neighbour is dug, the side facing it fades with the remaining part (1..0).
    /// </summary>
    public void UpdateSubFill(float value)
    {
        if (SubFill == null)
            return;
        SubFill.enabled = true;
        Color c = SubFill.color;
        c.a = Mathf.Clamp01(value);
        SubFill.color = c;
    }

    public void UnsetSubFill()
    {
        if (SubFill != null)
            SubFill.enabled = false;
    }

    /// <summary>
    /// Redraws the cell after its neighbours changed.
    /// </summary>
    internal virtual void Refresh()
    {
        LocationGraphicPack pack = MapController.CurrentGraphicPack;
        if (Renderer == null || pack == null || pack.DarkSprites == null || pack.DarkSprites.Length == 0)
            return;
        int index;
        if (!int.TryParse(Element.RndSprites, out index) || index < 0 || index >= pack.DarkSprites.Length)
        {
            index = Random.Range(0, pack.DarkSprites.Length);
            Element.RndSprites = index.ToString();
        }
        Renderer.sprite = pack.DarkSprites[index];
    }
}
