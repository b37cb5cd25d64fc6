using UnityEngine;

/// <summary>
/// Colours its object's sprite with the level's colour for a type (0 or 1).
/// </summary>
public class SkinColorDisplay : MonoBehaviour
{
	public void SetType(int p_type) {
		GetComponent<SpriteRenderer> ().color = GameController.SkinColor (p_type);
	}
}
