/*
 * Keeps a pool of SpriteRenderer children for reuse. GetSprite takes one from the queue, or
 * creates a new child when the queue is empty, then activates it and applies the color, sorting
 * and default material. DisableObject deactivates a renderer, puts it back under the pool and
 * queues it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class SpritePool : Singleton<SpritePool>
{
    public Material defaultMaterial;
	
	void Awake()
    {
        Singleton<SpritePool>.Instance = this;
        // The queue is static and outlives this object, so Awake empties it of renderers left by
        // an earlier pool.
        queue.Clear();
	}

    public static SpriteRenderer GetSprite(Color color, int sortingOrder, int sortingLayerID)
    {
        var sprite = Singleton<SpritePool>.Instance.EnableObject();
        sprite.gameObject.SetActive(true);
        sprite.color = color;
        sprite.sortingOrder = sortingOrder;
        sprite.sortingLayerID = sortingLayerID;
        sprite.sharedMaterial = Singleton<SpritePool>.Instance.defaultMaterial;
        return sprite;
    }

    public SpriteRenderer InstanceObject()
    {
        var g = new GameObject();
        g.transform.SetParent(transform);

        return g.AddComponent<SpriteRenderer>();

    }

    protected SpriteRenderer EnableObject()
    {
        if (queue.Any())
            return queue.Dequeue();

        return InstanceObject();
    }

    public static void DisableObject(SpriteRenderer target)
    {
        Singleton<SpritePool>.Instance.Disable(target);
    }

    protected void Disable(SpriteRenderer target)
    {
        if (target==null)
            return;
        target.gameObject.SetActive(false);
        // Reparenting brings sprites used elsewhere back under the pool.
        target.transform.SetParent(transform);
        queue.Enqueue(target);
    }
    protected static Queue<SpriteRenderer> queue = new Queue<SpriteRenderer>();
}
