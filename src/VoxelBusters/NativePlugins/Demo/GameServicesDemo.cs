/*
 * Holds leaderboard and achievement demo state. Only the time scope and the maximum number of
 * score results are serialized for the Inspector.
 */
using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins.Demo
{
	public class GameServicesDemo : NPDisabledFeatureDemo
	{
		#region Properties
		
		[SerializeField]	
		[Header("Leaderboard Properties")]		
		private eLeaderboardTimeScope	m_timeScope;
		private Leaderboard				m_curLeaderboard;
		private string					m_curLeaderboardGID;
		private string					m_curAchievementGID;
		[SerializeField]
		private int						m_maxScoreResults		= 20;
		
		/// <summary>
		/// Indices start at -1, with empty ID arrays, before any selection is made.
		/// </summary>
		private int						m_curLeaderboardGIDIndex	= -1;
		private string[]				m_leaderboardGIDList		= new string[0];
		private int						m_curAchievementGIDIndex	= -1;
		private string[]				m_achievementGIDList		= new string[0];

		#endregion

	}
}
