// Stand-in for the Siaqodb object database: the field/property markers the game's data classes carry.
// The store keeps and writes whole objects, so these only mark members and change nothing.
using System;

namespace Sqo.Attributes
{
    /// <summary>Marks a member that is not stored.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class IgnoreAttribute : Attribute
    {
    }

    /// <summary>Marks a member that is indexed for look-ups.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class IndexAttribute : Attribute
    {
    }

    /// <summary>Marks a string member of unlimited length.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class TextAttribute : Attribute
    {
    }
}
