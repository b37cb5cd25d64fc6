/*
 * Destroys its game object once m_delay seconds of frame time have passed since its first Update.
 */
using UnityEngine;

public class DestroyAfterDelay : MonoBehaviour
{
	public float m_delay;
	private float _time;

	private void Update() {
		_time += Time.deltaTime;
		if (_time >= m_delay) {
			Destroy (gameObject);
		}
	}
}
