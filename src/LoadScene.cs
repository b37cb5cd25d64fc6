/*
 * Loads m_sceneName inside a SceneSystem fade, either when a caller asks or automatically
 * m_autoLoad seconds after Start if that value is positive.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
	public string m_sceneName;
	public float m_autoLoad;

	public void Start() {
		if (m_autoLoad > 0f) {
			Invoke ("Load", m_autoLoad);
		}
	}

	public void Load() {
		SceneSystem.StartFadeInOut(() => {
			SceneManager.LoadScene(m_sceneName);
		});
	}

}
