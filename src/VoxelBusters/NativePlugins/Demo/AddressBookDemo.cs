/*
 * Declares layout and contact fields for a contacts demo screen built on the disabled-feature demo
 * base.
 */
using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins.Demo
{
	public class AddressBookDemo : NPDisabledFeatureDemo
	{
		#region Fields
		
		private float						m_eachColumnWidth;

		/// <summary>
		/// Rows default to 150 units tall.
		/// </summary>
		private float						m_eachRowHeight						= 150f;
	
		private AddressBookContact[]		m_contactsInfo;

		private Texture[]					m_contactPictures;

		private GUIScrollView				m_contactsScrollView;

		/// <summary>
		/// The default limit is 50 contacts.
		/// </summary>
		private int							m_maxContactsToRender				= 50;

		#endregion
	}
}
