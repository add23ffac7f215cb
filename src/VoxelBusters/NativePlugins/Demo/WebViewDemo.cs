/*
 * Stores inspector strings for a web view demo (a URL, HTML, script text and URL schemes) on the
 * disabled-feature demo base.
 */
using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
	public class WebViewDemo : NPDisabledFeatureDemo {
	
		#region Fields
		
		[SerializeField]
		private string	m_url;
		
		[SerializeField, Multiline(6)]
		private string	m_HTMLString;
		
		[SerializeField]
		private string	m_javaScript;
		
		[SerializeField]
		private string	m_evalString;

        /// <summary>
        /// Defaults to three scheme names; a list set in the inspector replaces them.
        /// </summary>
        [SerializeField]
        private string[]    m_schemeList    = new string[] { "unity", "mailto", "tel" };

        #endregion
    }
}
