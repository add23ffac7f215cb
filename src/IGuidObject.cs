using System;

/// <summary>
/// An object identified by the GUID of its GuidForObject.
/// </summary>
public interface IGuidObject
{
    Guid ItemGUID { get; }

    string ItemGUIDString { get; }
}
