/*
 * Doubly linked list of CellPathfind.PathNode that stores the links in the nodes' own nextPathNode
 * and prePathNode fields, so adding a node relinks it. first and last mark the ends. Count and the
 * indexer walk from first each time. AddBefore, Count and the indexer share one static cursor
 * across all instances.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class OptimizedPathLinkedList
{
    private CellPathfind.PathNode first;
    private CellPathfind.PathNode last;

    public CellPathfind.PathNode First { get { return first; } }

    /// <summary>
    /// Clears the node's links first; when the list is empty the node becomes both ends.
    /// </summary>
    public void AddFirst(CellPathfind.PathNode first)
    {
        first.nextPathNode = null;
        first.prePathNode = null;

        if (this.first == null)
            this.first = first;
        else
        {
            this.first.prePathNode = first;
            first.nextPathNode = this.first;
            this.first = first;
        }

        if (first.nextPathNode == null)
            last = first;
    }

    /// <summary>
    /// On an empty list it defers to AddFirst, which also sets last.
    /// </summary>
    public void AddLast(CellPathfind.PathNode last)
    {
        last.nextPathNode = null;
        last.prePathNode = null;

        if (this.last == null)
            AddFirst(last);
        else
        {
            this.last.nextPathNode = last;
            last.prePathNode = this.last;
            this.last = last;
        }
    }

    /// <summary>
    /// Expects a non-empty list, because first is dereferenced; removing the only node empties both
    /// ends.
    /// </summary>
    public void RemoveFirst()
    {
        if (first.nextPathNode != null)
        {
            first = first.nextPathNode;
            first.prePathNode = null;
        }
        else
        {
            first = null;
            last = null;
        }
    }

    /// <summary>
    /// Expects a non-empty list; removing the only node empties both ends.
    /// </summary>
    public void RemoveLast()
    {
        if (last.prePathNode != null)
        {
            last.prePathNode.nextPathNode = null;
            last = last.prePathNode;
        }
        else
        {
            first = null;
            last = null;
        }
    }

    static CellPathfind.PathNode indexSearchNode;
    /// <summary>
    /// Searches linearly from first; if target is not in this list, nothing is added, and a target
    /// at the head goes through AddFirst.
    /// </summary>
    public void AddBefore(CellPathfind.PathNode target, CellPathfind.PathNode node)
    {
        indexSearchNode = first;

        node.prePathNode = null;
        node.nextPathNode = null;

        var i = 0;

        while (indexSearchNode != null && indexSearchNode != target)
        {
            i++;
            indexSearchNode = indexSearchNode.nextPathNode;
        }


        if (indexSearchNode == null)
        {
            return;
        }

        if (indexSearchNode.prePathNode == null)
            AddFirst(node);
        else
        {
            var element = indexSearchNode.prePathNode;
            element.nextPathNode = node;
            node.nextPathNode = indexSearchNode;
            node.prePathNode = element;
            indexSearchNode.prePathNode = node;
        }
    }

    /// <summary>
    /// Walks index steps from first, so the cost grows with index; an index past the end walks into
    /// null.
    /// </summary>
    public CellPathfind.PathNode this[int index]
    {
        get
        {
            indexSearchNode = first;
            for (var i = 0; i < index; i++)
            {
                indexSearchNode = indexSearchNode.nextPathNode;
            }

            return indexSearchNode;
        }
    }

    /// <summary>
    /// Counted by a full walk on every read, not stored.
    /// </summary>
    public int Count
    {
        get
        {
            indexSearchNode = first;
            var count = 0;
            while (indexSearchNode != null)
            {
                count++;
                indexSearchNode = indexSearchNode.nextPathNode;
            }

            return count;
        }
    }
}
