using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a full-screen image in, runs an action such as a scene load, then fades it out. It is kept
/// across scene loads.
/// </summary>
public class SceneSystem : Singleton<SceneSystem>
{
	public Image m_fade;
	public float m_duration = 0.5f;
	private System.Action _action;
	private float _direction;

	private void Awake() {
		DontDestroyOnLoad (gameObject);
	}

	public static void StartFadeInOut(System.Action p_action) {
		Instance._action = p_action;
		Instance._direction = 1f;
	}

	private void Update() {
		Color color = m_fade.color;
		color.a = Mathf.Clamp01 (color.a + _direction * Time.deltaTime / m_duration);
		m_fade.color = color;
		if (color.a >= 1f && _action != null) {
			_action ();
			_action = null;
			_direction = -1f;
		}
	}
}
