/*
 * Holds the colour type set by GameController.GenerateLine so that other code can read it.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	private int _type = 0;

	public int Type { get { return _type; } }

	public void SetType(int p_type) {
		_type = p_type;
	}
}
