using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A prefab that a level template can place at a cell.
/// </summary>
public abstract class ICanBeInTemplate : MonoBehaviour
{
    public abstract void Spawn(float i, float j, List<KeyValuePairSer> spawnParam = null);
}
