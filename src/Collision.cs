using UnityEngine;
using Bloop;

public class KillEvent { }

public class DestroyShieldEvent { }

public class DestroyLineEvent {
	public int m_type;

	public DestroyLineEvent(int p_type) {
		m_type = p_type;
	}
}

/// <summary>
/// One half of the player, of colour type m_type. A line of its colour is caught; a line of the other
/// colour uses up the shield, or ends the run.
/// </summary>
public class Collision : MonoBehaviour
{
	public int m_type;

	public void SetSkinSetting(int p_skinId) {
		GetComponent<SpriteRenderer> ().sprite = Game.Data.m_skinAtlas.GetSprite (string.Format ("skin_{0:00}", p_skinId));
	}

	private void OnTriggerEnter2D(Collider2D p_other) {
		Obstacle obstacle = p_other.GetComponent<Obstacle> ();
		if (obstacle == null) {
			return;
		}
		if (obstacle.Type == m_type) {
			NotificationSystem.Publish (new DestroyLineEvent (m_type));
			p_other.GetComponent<Destroyable> ().TriggerDestroy ();
		} else if (GameController.IsShield) {
			NotificationSystem.Publish (new DestroyShieldEvent ());
			GameController.IsShield = false;
			Game.User.m_shield = false;
		} else {
			NotificationSystem.Publish (new KillEvent ());
		}
	}
}
