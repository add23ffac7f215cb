using System;

/// <summary>
/// Bit set of sprite options, read and written through SpriteFlagsExt.
/// </summary>
[Flags]
public enum SpriteFlags
{
}
