/*
 * Tracks each line's life in GameController.DestroyableCount: Start counts it in, and OnDestroy
 * counts it out and publishes DestroyableCountUpdateEvent so the controller can check for level
 * completion. EndLevelEvent destroys it. DestroyShieldEvent first publishes DestroyLineEvent with
 * its type, which counts as progress. TriggerDestroy spawns m_fx tinted by that same type.
 */
using UnityEngine;

public class DestroyableCountUpdateEvent { }

public class Destroyable : MonoBehaviour
{
	public GameObject m_fx;
	public int m_type = 0;

	public void Start() {
		GameController.DestroyableCount++;
		NotificationSystem.Subscribe(this);
	}

	public void HandleEvent(EndLevelEvent p_event) {
		TriggerDestroy();
	}

	public void HandleEvent(DestroyShieldEvent p_event) {
		NotificationSystem.Publish(new DestroyLineEvent(m_type));
		TriggerDestroy();
	}

	public void SetType(int p_type) {
		m_type = p_type;
	}

	public void TriggerDestroy() {
		GameObject fx = Instantiate(m_fx, transform.position, transform.rotation);
		SkinColorDisplay skin = fx.GetComponent<SkinColorDisplay> ();
		skin.SetType(m_type);
		Destroy (gameObject);
	}

	public void OnDestroy() {
		GameController.DestroyableCount--;
		NotificationSystem.Publish (new DestroyableCountUpdateEvent ());
	}
}
