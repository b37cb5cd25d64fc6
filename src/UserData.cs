using System.Collections.Generic;
using UnityEngine;
using Bloop;

/// <summary>
/// The saved progress of the player; Game loads and saves it encrypted.
/// </summary>
[System.Serializable]
public class UserData
{
	public static string Path { get { return System.IO.Path.Combine (Application.persistentDataPath, "user.sav"); } }

	public int m_level = 1;
	public float m_coefDifficulty = 1f;
	public float m_continue;
	public bool m_shield;
	public bool m_burst;
	public int m_shieldCounter;
	public int m_burstCounter;
	public int m_skinSelected;
	public List<int> m_skins = new List<int> { 0 };

	/// <summary>
	/// A success moves to the next level; the result is saved either way.
	/// </summary>
	public void EndLevel(bool p_success, int p_percent) {
		GameAnalyticsSDK.GAProgressionStatus status = p_success ? GameAnalyticsSDK.GAProgressionStatus.Complete : GameAnalyticsSDK.GAProgressionStatus.Fail;
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (status, "Level " + m_level, p_percent);
		if (p_success) {
			m_level++;
		}
		Game.SaveUser ();
	}
}
