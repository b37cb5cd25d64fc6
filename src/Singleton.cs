using UnityEngine;

/// <summary>
/// Instance is the scene's T; it is looked up on first use, so it does not depend on the order in
/// which objects wake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<T> ();
			}
			return _instance;
		}
	}
}
