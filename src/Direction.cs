using System;

/// <summary>
/// Direction from a cell. Undefined is the cell itself; diagonals combine two sides.
/// </summary>
[Flags]
public enum Direction
{
    Undefined = 0,
    Up = 1,
    Down = 2,
    Left = 4,
    Right = 8,
    UpLeft = Up | Left,
    UpRight = Up | Right,
    DownLeft = Down | Left,
    DownRight = Down | Right
}
