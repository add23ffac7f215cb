/*
 * Describes what lies next to a map position: a grid block, a falling stone found by a physics
 * point test, or nothing. OverlapBlock builds one by stepping from a point toward the given
 * direction flags and reading both the map grid and the collider there, and the properties then
 * classify the result. As a struct, a default value has both references null and reads as None.
 */
using UnityEngine;

public struct Neighbour
{
    public DropStoneBehaviour Stone;
    public BlockController BC;

    public enum NType
    {
        Stone = 1,
        Block = 2,
        DestroyTrap = 4,
        None = 8
    }

    /// <summary>
    /// Stone is checked first, so a stone that sits in an empty block reports Stone and not Block.
    /// </summary>
    public NType Type
    {
        get
        {
            if (Stone != null)
            {
                return NType.Stone;
            }
            if (BC != null)
            {
                return NType.Block;
            }
            return NType.None;
        }
    }

    public Collider2D Collider
    {
        get
        {
            if (BC != null && !BC.IsEmpty)
            {
                return BC.GetComponent<Collider2D>();
            }
            return null;
        }
    }

    public bool IsEmptyBlockWithStone
    {
        get
        {
            return Type == NType.Stone;
        }
    }

    public bool IsEmptyBlockWithoutStone
    {
        get
        {
            return Type == NType.Block && BC.IsEmpty;
        }
    }

    public bool IsEmptyOrNull
    {
        get
        {
            return Type == NType.None || (Type == NType.Block && BC.IsEmpty);
        }
    }

    public bool IsFloorFall
    {
        get
        {
            return Type == NType.Block && BC.IsFloorFall;
        }
    }

    public bool IsEmptyBlockWithoutStoneOrNull
    {
        get
        {
            return IsEmptyBlockWithoutStone || Type == NType.None;
        }
    }

    public bool IsEmpty
    {
        get
        {
            return BC != null && BC.IsEmpty;
        }
    }

    public bool IsTopDoor
    {
        get
        {
            return BC != null && BC.IsTopDoor;
        }
    }

    public bool IsDigable
    {
        get
        {
            return BC != null && BC.IsDigable;
        }
    }

    public bool CheckFlags(NType flags)
    {
        return (Type & flags) != 0;
    }

    public static Neighbour OverlapBlock(Vector2 position, Direction direction, int _mapLayerMask, float overlap = 0.6f)
    {
        // Each set flag moves the point by overlap on its axis, so diagonal directions combine:
        // from (3, -2) with Right and Down and overlap 0.6 the probe is (3.6, -2.6), which rounds
        // to grid cell (4, -3).
        position.x += (direction & Direction.Right) == Direction.Right ? overlap : 0f;
        position.x -= (direction & Direction.Left) == Direction.Left ? overlap : 0f;
        position.y += (direction & Direction.Up) == Direction.Up ? overlap : 0f;
        position.y -= (direction & Direction.Down) == Direction.Down ? overlap : 0f;
        BlockController blockController = MapController.getBC(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y), withCaching: false);
        Collider2D collider2D = Physics2D.OverlapPoint(position, _mapLayerMask);
        // Above ground, a downward probe that finds no grid block is retried 0.3 lower, so it can
        // reach the block or stone further down.
        if (position.y > 0f && blockController == null && (direction & Direction.Down) == Direction.Down)
        {
            position.y -= 0.3f;
            blockController = MapController.getBC((int)Mathf.Round(position.x), (int)Mathf.Round(position.y), withCaching: false);
            collider2D = Physics2D.OverlapPoint(position, _mapLayerMask);
        }
        // Unity's bool conversion treats a missing or destroyed collider as false, which leaves
        // Stone null.
        return new Neighbour
        {
            BC = blockController,
            Stone = collider2D ? collider2D.GetComponent<DropStoneBehaviour>() : null
        };
    }
}
