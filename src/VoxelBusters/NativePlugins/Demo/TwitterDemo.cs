/*
 * Holds an inspector-set share image, message and link on top of the disabled-feature demo base,
 * with no behaviour of its own.
 */
using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
    public class TwitterDemo : NPDisabledFeatureDemo
    {
        #region Fields

        [SerializeField]
        private Texture2D   m_shareImage;

        [SerializeField]
        private string m_shareMessage     = "this is what I wanted to share";

        [SerializeField]
        private string m_shareURL = "http://www.voxelbusters.com";


        #endregion
    }

}
