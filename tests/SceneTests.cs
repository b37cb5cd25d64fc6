/*
 * Tests scene loading and reloading, skin selection, the pause hooks and the notification system.
 * It also checks stubs of the touch area and device. The splash and retry tests step the Engine
 * frame by frame to watch the fade and to see controllers replaced while the single Game survives.
 */
using System;
using System.IO;
using Bloop;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class SceneTests : GameTest {
	/// <summary>
	/// Event type with no other subscribers, used to reach Listener.
	/// </summary>
	private class Ping { }

	private class Listener : MonoBehaviour {
		public int m_count;
		/// <summary>
		/// Returns the new count, which the notification system hands to HandlerResultProcessing.
		/// </summary>
		public int HandleEvent(Ping p_event) { return ++m_count; }
	}

	[Fact]
	public void SplashLoadsTheGameByItselfBehindTheFade() {
		Engine.Reset ();
		Scenes.Load ("Splash");
		Image fade = Object.FindObjectOfType<SceneSystem> ().m_fade;
		// After 1.9 seconds the splash must still be the active scene.
		Scenes.Wait (1.9f);
		Assert.Equal ("Splash", SceneManager.GetActiveScene ().name);
		while (SceneManager.GetActiveScene ().name == "Splash") {
			Engine.Step (Scenes.Frame);
		}
		// The fade is fully opaque when the game scene takes over, and clears within a second.
		Assert.Equal (1f, fade.color.a);
		Scenes.Wait (1f);
		Assert.Equal (0f, fade.color.a);
		Assert.NotNull (C);
	}

	[Fact]
	public void RetryReloadsTheLevelWithAFreshController() {
		GameController first = C;
		Game game = Object.FindObjectOfType<Game> ();
		first.Retry ();
		Scenes.Wait (0.1f);
		Assert.NotEqual (first, C);
		// Unity's equality reports a destroyed controller as null.
		Assert.True (first == null);
		Assert.Same (game, Object.FindObjectOfType<Game> ());
	}

	[Fact]
	public void PickingAnOwnedSkinClosesTheCollectionAndDressesBothCharacters() {
		Game.AddSkin (3);
		Scenes.Run ("press collection");
		// Skin 4 is not owned, so pressing it must leave the collection open and the selection
		// unchanged.
		Scenes.Run ("press skin 4");
		Assert.True (C.m_collectionUI.activeSelf);
		Assert.Equal (0, Game.User.m_skinSelected);
		Scenes.Run ("press skin 3");
		Assert.False (C.m_collectionUI.activeSelf);
		Assert.All (C.m_characters, c => Assert.Equal ("skin_03", c.GetComponent<SpriteRenderer> ().sprite.name));
		Restart ();
		Assert.Equal (3, Game.User.m_skinSelected);
	}

	[Fact]
	public void PauseAndResumeReachTenjinAndIronSource() {
		StringWriter log = Capture ();
		Scenes.Run ("pause");
		Scenes.Run ("resume");
		// The exact log order shows that pausing reaches IronSource, while resuming reconnects
		// Tenjin before unpausing IronSource.
		Assert.Equal ("IronSource: pause True\nTenjin: instance\nTenjin: connect\nIronSource: pause False\n", log.ToString ().Replace ("\r", ""));
	}

	[Fact]
	public void NotificationsGoByTypeToLiveSubscribersAndHandOnResults() {
		Listener listener = new GameObject ().AddComponent<Listener> ();
		object result = null;
		NotificationSystem.HandlerResultProcessing = (target, value) => result = value;
		NotificationSystem.Subscribe (listener);
		// Listener has no KillEvent handler, so only the Ping must be counted.
		NotificationSystem.Publish (new KillEvent ());
		NotificationSystem.Publish (new Ping ());
		Assert.Equal (1, listener.m_count);
		Assert.Equal (1, result);
		Object.Destroy (listener.gameObject);
		// One frame lets the destruction take effect, after which the listener no longer receives
		// events.
		Engine.Step (Scenes.Frame);
		NotificationSystem.Publish (new Ping ());
		Assert.Equal (1, listener.m_count);
		Assert.Throws<ArgumentNullException> (() => NotificationSystem.Subscribe (null));
		Assert.Throws<ArgumentNullException> (() => NotificationSystem.Publish (null));
	}

	[Fact]
	public void TouchAreaDrawsNothingAndStubsOfTheDeviceStayEmpty() {
		RaycastClaim area = Object.FindObjectOfType<RaycastClaim> ();
		Assert.True (area.raycastTarget);
		Assert.Equal (0, area.Rebuild ());
		// The touch area builds no vertices, while the bonus icon builds four.
		Assert.Equal (4, C.m_bonusIcon.Rebuild ());
		HapticFeedback.Generate (UIFeedbackType.Success);
		// The keychain stub stores nothing and returns null on read.
		Assert.False (KeychainWrapper.SetValue ("x", "save"));
		Assert.Null (KeychainWrapper.GetValue ("save"));
	}
}
