// Stand-in for VoxelBusters Native Plugins: the types the plugin's demo scripts (src/VoxelBusters/
// NativePlugins/Demo) declare fields of or derive from. The demos do nothing, so neither do these.
using UnityEngine;

/// <summary>Base of the demo components of features that are turned off.</summary>
public class NPDisabledFeatureDemo : MonoBehaviour
{
}

/// <summary>A contact from the device address book.</summary>
public class AddressBookContact
{
}

/// <summary>The time span of leaderboard scores.</summary>
public enum eLeaderboardTimeScope
{
}

/// <summary>A game-services leaderboard.</summary>
public class Leaderboard
{
}

namespace VoxelBusters.Utility
{
    /// <summary>A scrollable area of the immediate-mode GUI.</summary>
    public class GUIScrollView
    {
    }
}
