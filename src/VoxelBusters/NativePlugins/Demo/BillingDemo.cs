/*
 * Empty billing demo that only inherits the disabled-feature demo base.
 */
using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins.Demo
{
	public class BillingDemo : NPDisabledFeatureDemo
	{
	}
}
