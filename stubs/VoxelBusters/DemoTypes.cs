// Stand-in for VoxelBusters Native Plugins: the types the plugin's demo scripts (src/VoxelBusters/
// NativePlugins/Demo) declare fields of or derive from. The disabled-feature demo draws its panel (a note and a
// back button) and keeps what it drew; the other types are only declared, as the demos do nothing with them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the demo components of features that are turned off: each GUI pass draws a panel saying that the
/// feature is off and is turned on in NPSettings, and a back button. What it drew is kept in drawn, a line an element.
/// </summary>
public class NPDisabledFeatureDemo : MonoBehaviour
{
    private readonly List<string> drawnField = new List<string>();

    /// <summary>Not in the plugin: what the last GUI pass drew.</summary>
    public IList<string> drawn { get { return drawnField.AsReadOnly(); } }

    protected virtual void OnGUI()
    {
        string feature = GetType().Name.Replace("Demo", "");
        drawnField.Clear();
        drawnField.Add("Box: " + feature + " is disabled. Enable it in NPSettings to try its demo.");
        drawnField.Add("Button: Back");
    }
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
