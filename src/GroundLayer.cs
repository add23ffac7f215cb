using System;

/// <summary>
/// One ground layer of a location; the layers follow each other downward at the
/// location's colorPositions depths.
/// </summary>
[Serializable]
public class GroundLayer
{
    public GroundType type;
}
