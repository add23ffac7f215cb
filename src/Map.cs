using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The block grid, indexed by column and depth (depth = -world y, 0 for the top row). Its
/// transform is the parent of the blocks and of other objects placed in the map.
/// </summary>
public class Map : Singleton<Map>
{
    private BlockController[,] blocks = new BlockController[0, 0];

    public Map()
    {
        Singleton<Map>.Instance = this;
    }

    public BlockController GetBlockController(int x, int depth)
    {
        if (x < 0 || depth < 0 || x >= blocks.GetLength(0) || depth >= blocks.GetLength(1))
            return null;
        return blocks[x, depth];
    }

    /// <summary>
    /// Filled blocks in columns x0..x1-1 and rows from world y yTop down to (not including)
    /// yBottom, skipping the given columns, that pass the filter.
    /// </summary>
    public List<FilledBlockController> GetBlocks(int x0, int x1, int yTop, int yBottom, List<int> skipColumns, Func<FilledBlockController, bool> filter)
    {
        List<FilledBlockController> result = new List<FilledBlockController>();
        for (int depth = Mathf.Max(0, -yTop); depth < -yBottom; depth++)
        {
            for (int x = x0; x < x1; x++)
            {
                if (skipColumns != null && skipColumns.Contains(x))
                    continue;
                FilledBlockController b = GetBlockController(x, depth) as FilledBlockController;
                if (b != null && (filter == null || filter(b)))
                    result.Add(b);
            }
        }
        return result;
    }

    /// <summary>
    /// Before a save on exit: a block the dog is still digging is saved as dug.
    /// </summary>
    public void FixSaveOnDig()
    {
        if (Singleton<MapController>.Instance != null)
            Singleton<MapController>.Instance.FinishPendingDigs();
    }

    internal void Clear(int width, int height)
    {
        foreach (BlockController b in blocks)
        {
            if (b != null)
                Destroy(b.gameObject);
        }
        blocks = new BlockController[width, height];
    }

    internal void Set(int x, int depth, BlockController block)
    {
        if (x < 0 || depth < 0 || x >= blocks.GetLength(0) || depth >= blocks.GetLength(1))
            return;
        blocks[x, depth] = block;
    }

    internal IEnumerable<BlockController> All()
    {
        foreach (BlockController b in blocks)
        {
            if (b != null)
                yield return b;
        }
    }
}
