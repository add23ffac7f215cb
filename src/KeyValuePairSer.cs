using System;

/// <summary>
/// A template parameter of a placed object, e.g. "position" = "left".
/// </summary>
[Serializable]
public class KeyValuePairSer
{
    public string key;
    public string value;
}
