using UnityEngine;
using Bloop;

public class SelectSkinEvent { }

/// <summary>
/// A skin in the collection; only an owned skin can be chosen.
/// </summary>
public class CollectionItem : MonoBehaviour
{
	public int m_id;

	public void Select() {
		if (Game.HasSkin (m_id)) {
			Game.User.m_skinSelected = m_id;
			Game.SaveUser ();
			NotificationSystem.Publish (new SelectSkinEvent ());
		}
	}
}
