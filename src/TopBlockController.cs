using System.Collections;
using UnityEngine;

/// <summary>
/// A dug cell of the top row: a hole in the surface. Its collider is a lid the dog walks on;
/// it opens when the dog jumps in (until it has dropped through) or digs into the hole, and
/// closes again once the dog has left the hole upward. The hole sprite shows a grass edge on
/// each side that still has ground.
/// </summary>
public class TopBlockController : BlockController, ITriggerListener
{
    public BoxCollider2D Lid;

    private bool holeEdgeLeft = true;
    private bool holeEdgeRight = true;
    private bool playerInside;
    private Coroutine dropWait;

    public override bool IsTopDoor
    {
        get { return true; }
    }

    internal void LoadFlags()
    {
        string flags = Element.Flags ?? string.Empty;
        holeEdgeLeft = flags.Contains("L");
        holeEdgeRight = flags.Contains("R");
    }

    public void SetHoleEdgeLeft(bool edge)
    {
        holeEdgeLeft = edge;
        ApplyHole();
    }

    public void SetHoleEdgeRight(bool edge)
    {
        holeEdgeRight = edge;
        ApplyHole();
    }

    /// <summary>
    /// Edges follow the neighbours: a side keeps its edge while ground is there.
    /// </summary>
    public void UpdateHoleSprite()
    {
        BlockController left = MapController.getBC(Position + Vector2.left);
        BlockController right = MapController.getBC(Position + Vector2.right);
        holeEdgeLeft = left == null || !left.IsEmpty;
        holeEdgeRight = right == null || !right.IsEmpty;
        ApplyHole();
    }

    public void DisableCollider()
    {
        if (Lid != null)
            Lid.enabled = false;
    }

    public void DisableColliderUntilDrop(GameObject dog)
    {
        DisableCollider();
        if (dropWait != null)
            StopCoroutine(dropWait);
        dropWait = StartCoroutine(WaitDrop(dog));
    }

    IEnumerator WaitDrop(GameObject dog)
    {
        // The lid stays open until the dog is below the top row.
        while (dog != null && dog.transform.position.y > Position.y - 0.5f)
            yield return null;
        dropWait = null;
    }

    public void Triggered(string name)
    {
        playerInside = true;
    }

    public void Detriggered(string name)
    {
        playerInside = false;
        UpdateLid();
    }

    /// <summary>
    /// Closes the lid when no dog is inside or falling through the hole.
    /// </summary>
    internal void UpdateLid()
    {
        if (Lid == null || dropWait != null || playerInside)
            return;
        PlayerController player = Singleton<PlayerController>.Instance;
        if (player != null && player.transform.position.y < Position.y + 0.5f
            && Mathf.Abs(player.transform.position.x - Position.x) < 1f)
            return;
        Lid.enabled = true;
    }

    void ApplyHole()
    {
        Element.Flags = (holeEdgeLeft ? "L" : string.Empty) + (holeEdgeRight ? "R" : string.Empty);
        LocationGraphicPack pack = MapController.CurrentGraphicPack;
        if (Renderer == null || pack == null)
            return;
        if (holeEdgeLeft && holeEdgeRight)
            Renderer.sprite = pack.SingleHoleSprite;
        else if (holeEdgeLeft)
            Renderer.sprite = pack.LeftHoleSprite;
        else if (holeEdgeRight)
            Renderer.sprite = pack.RightHoleSprite;
        else
            Renderer.sprite = pack.FullHoleSprite;
    }

    internal override void Refresh()
    {
        UpdateHoleSprite();
    }
}
