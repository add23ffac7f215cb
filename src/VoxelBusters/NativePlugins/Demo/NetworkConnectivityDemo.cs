/*
 * Empty network connectivity demo that only inherits the disabled-feature demo base.
 */
using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
	public class NetworkConnectivityDemo : NPDisabledFeatureDemo 
	{
	}
}
