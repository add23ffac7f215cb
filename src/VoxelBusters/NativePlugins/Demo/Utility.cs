/*
 * Captures a screenshot when started and builds the path where it is expected.
 */
using UnityEngine;
using System.IO;

namespace VoxelBusters.NativePlugins.Demo
{
    public class Utility : MonoBehaviour
    {
        private void Start()
        {
            Application.CaptureScreenshot("Screenshot.png");
        }

        /// <summary>
        /// Joins the persistent data folder with the same file name that Start captures to.
        /// </summary>
        public static string GetScreenshotPath()
        {
            return Path.Combine(Application.persistentDataPath, "Screenshot.png");
        }
    }
}
