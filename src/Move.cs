/*
 * Moves a line opposite to the direction it faces, which sends lines from GenerateLine toward the
 * centre. Init reads the transform cached in Awake, so it must be called after Awake. A line with
 * a reverse time turns back outward once that many seconds have passed and is destroyed at 10
 * seconds. Other lines keep moving until something else destroys them.
 */
using UnityEngine;

public class Move : MonoBehaviour
{
	/// <summary>
	/// Counts the reversing lines alive, from Init to OnDestroy.
	/// </summary>
	public static int ReverseCount = 0;
	public float m_speed;
	private Transform _transform;
	private Vector3 _direction;
	private float _reverse;
	private float _time;
	
	public void Init(float p_speed, float p_reverse = 0) {
		_reverse = p_reverse;
		if (_reverse > 0) {
			ReverseCount++;
		}
		m_speed = p_speed;
		float angle = _transform.eulerAngles.z;
		_direction = new Vector3 (-Mathf.Cos (angle * Mathf.Deg2Rad), -Mathf.Sin (angle * Mathf.Deg2Rad), 0);
	}

	private void Awake() {
		_transform = transform;
	}

	private void OnDestroy() {
		if (_reverse > 0) {
			ReverseCount--;
		}
	}

	private void Update() {
		int direction = 1;
		if (_reverse > 0) {
			_time += Time.deltaTime;
			if (_time > _reverse) {
				direction = -1;
			}
			if (_time > 10f) {
				Destroy(gameObject);
			}
		}
		_transform.position += _direction * m_speed * Time.deltaTime * direction;
	}
}
