/*
 * Serializable pair of integer cell coordinates, convertible to and from Vector2; converting from
 * Vector2 rounds each axis with Mathf.RoundToInt.
 */
using System;
using UnityEngine;

/// <summary>
/// Integer cell coordinates.
/// </summary>
[Serializable]
public struct IVector2
{
    public int x;
    public int y;

    public IVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public IVector2(Vector2 v)
    {
        x = Mathf.RoundToInt(v.x);
        y = Mathf.RoundToInt(v.y);
    }

    public Vector2 GetVector2()
    {
        return new Vector2(x, y);
    }
}
