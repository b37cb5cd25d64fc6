/*
 * Keeps one game object alive across scenes that starts the analytics and ad SDKs and holds the
 * player's save data and the GameData asset. The first Awake sets everything up and loads the
 * save, and any later copy destroys itself, so the statics point at the first one. The save is
 * UserData as JSON, encrypted by CryptoSystem and written to UserData.Path and to the keychain.
 * Loading prefers the file and falls back to the keychain.
 */
using System;
using UnityEngine;
using System.IO;
using Facebook.Unity;

namespace Bloop {
public class Game : MonoBehaviour {
	
	private static Game Instance;
	private static string TenjinKey = "YOUR_TENJIN_API_KEY";
	
	public static bool AutoStart = false;

	private static UserData _user;
	public static UserData User { get { return _user; } }

	private GameData _data;
	/// <summary>
	/// Loaded from Resources on first access and then cached; it reads through Instance, so it
	/// needs Awake to have run first.
	/// </summary>
	public static GameData Data {
		get {
			if (Instance._data == null) {
				Instance._data = Resources.Load<GameData> ("GameData");
			}
			return Instance._data;
		}
	}
	
	private void Awake() {
		if (Instance == null) {
			BaseTenjin instance = Tenjin.getInstance(TenjinKey);
			instance.Connect();				
			GameAnalyticsSDK.GameAnalytics.Initialize();
			FB.Init(null, null, null);
			
			Instance = this;
			Application.targetFrameRate = 60;
			DontDestroyOnLoad(gameObject);
			NotificationSystem.Subscribe (this);
			// _user must exist before LoadUser, because FromJsonOverwrite fills an existing
			// object; with no save it keeps its default values.
			_user = new UserData ();
			LoadUser ();
		} else {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Tenjin reconnects only on resume, while IronSource gets both the pause and the resume.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus) {	
		if (!pauseStatus) {	
			BaseTenjin instance = Tenjin.getInstance(TenjinKey);
			instance.Connect();
		}	
		IronSource.Agent.onApplicationPause(pauseStatus);
	}
	
	public static void LoadUser() {
		string value = string.Empty;
		if (File.Exists (UserData.Path)) {
			value = File.ReadAllText (UserData.Path);
		} else {
			value = KeychainWrapper.GetValue ("save");
		}
		// An empty or missing save leaves _user unchanged.
		if (!string.IsNullOrEmpty (value)) {
			string json = CryptoSystem.Decryption (value);
			JsonUtility.FromJsonOverwrite(json, _user);
		}
	}
	
	public static void ResetUser() {
		_user = new UserData ();
		SaveUser ();
	}
	
	public static void SaveUser() {
		// Reset local save
		if (File.Exists (UserData.Path)) {
			File.Delete (UserData.Path);
		}
		string json = JsonUtility.ToJson (_user);
		string final = CryptoSystem.Encryption (json);
		File.WriteAllText (UserData.Path, final);
		KeychainWrapper.SetValue (final, "save");
	}
	
	/// <summary>
	/// Does nothing before the first Awake or when the skin is already owned, so m_skins holds no
	/// duplicates; each new skin is saved at once.
	/// </summary>
	public static void AddSkin(int p_skinId) {
		if (Instance != null && !HasSkin (p_skinId)) {
			_user.m_skins.Add (p_skinId);
			SaveUser ();
		}
	}
	
	public static void AddSkin(SkinSetting p_setting) {
		if (Instance != null && p_setting != null && !HasSkin (p_setting.m_id)) {
			_user.m_skins.Add (p_setting.m_id);
			SaveUser ();
		}
	}
	
	public static bool HasSkin(int p_skinId) {
		return _user.m_skins.Contains (p_skinId);
	}
}
}
