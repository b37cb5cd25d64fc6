/*
 * Tests the persisted user data and the static Game that owns it. The data is saved encrypted,
 * loaded back when Game wakes after Engine.Reset, and kept across scene reloads. The tests also
 * cover skin ownership, the level objective built from patterns, the continue share and the level
 * colours.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Bloop;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SaveTests : GameTest {
	[Fact]
	public void GameWakesOnceAndLoadsTheSave() {
		Game.User.m_level = 6;
		Game.SaveUser ();
		StringWriter log = Capture ();
		Restart ();
		Game game = Object.FindObjectOfType<Game> ();
		// Retry reloads the scene after the capture has started, so any second wake of Game would
		// log its connect and init calls again.
		C.Retry ();
		Scenes.Wait (0.1f);
		Assert.Same (game, Object.FindObjectsOfType<Game> ().Single ());
		Assert.Equal (6, Game.User.m_level);
		// Each service start line must appear exactly once in the captured console output.
		Assert.Single (log.ToString ().Split ('\n'), l => l == "Tenjin: connect");
		Assert.Single (log.ToString ().Split ('\n'), l => l == "Facebook: init");
	}

	[Fact]
	public void SaveIsEncryptedAndLoadsBack() {
		Game.User.m_level = 7;
		Game.User.m_coefDifficulty = 1.5f;
		Game.User.m_shield = true;
		Game.User.m_skins.Add (4);
		Game.SaveUser ();
		// The raw file must not show field names, so the JSON is not stored in plain text.
		Assert.DoesNotContain ("m_level", File.ReadAllText (UserData.Path));
		Restart ();
		Assert.Equal (7, Game.User.m_level);
		Assert.Equal (1.5f, Game.User.m_coefDifficulty);
		Assert.True (Game.User.m_shield);
		// Skin 0 is owned from the start, so adding 4 gives the pair.
		Assert.Equal (new[] { 0, 4 }, Game.User.m_skins);
	}

	[Fact]
	public void LoadOverwritesOnlySavedFieldsAndResetStartsOver() {
		// The save written here holds only m_level, so every other field must keep its default
		// after loading.
		File.WriteAllText (UserData.Path, CryptoSystem.Encryption ("{\"m_level\":4}"));
		Restart ();
		Assert.Equal (4, Game.User.m_level);
		Assert.Equal (1f, Game.User.m_coefDifficulty);
		Assert.Equal (new[] { 0 }, Game.User.m_skins);
		// After ResetUser, LoadUser must no longer bring back level 4.
		Game.ResetUser ();
		Game.LoadUser ();
		Assert.Equal (1, Game.User.m_level);
	}

	[Fact]
	public void EncryptionUsesTheSceneKeyOrTheGivenOneOfThirtyTwoBytes() {
		Assert.Equal (CryptoSystem.EncryptionWithKey ("save", Scenes.Key), CryptoSystem.Encryption ("save"));
		// A different 32-character key must give a different result from the scene key.
		Assert.NotEqual (CryptoSystem.EncryptionWithKey ("save", new string ('k', 32)), CryptoSystem.Encryption ("save"));
		// A five-character key is rejected with a CryptographicException.
		Assert.ThrowsAny<CryptographicException> (() => CryptoSystem.EncryptionWithKey ("save", "short"));
	}

	[Fact]
	public void SkinsAreOwnedOnceAndOnlyAfterGameWakes() {
		Game.AddSkin (5);
		// Adding by SkinSetting uses its m_id, and adding 5 a second time leaves a single entry.
		Game.AddSkin (new SkinSetting { m_id = 5 });
		Game.AddSkin (new SkinSetting { m_id = 6 });
		Assert.Equal (new[] { 0, 5, 6 }, Game.User.m_skins);
		Engine.Reset ();
		// With Game destroyed by Engine.Reset, adding a skin has no effect.
		Game.AddSkin (7);
		Assert.False (Game.HasSkin (7));
	}

	[Fact]
	public void ObjectiveCountsLinesThatDontReverseAndAContinueRestoresItsShareOnce() {
		// Reloads until a chosen pattern holds a reversing element, so the count below actually
		// leaves some out.
		while (!Get<System.Collections.Generic.List<int>> (C, "_levelPatternID").Any (id => Game.Data.m_patterns [id].m_elements.Any (e => e.m_reverse > 0))) {
			Reload ();
		}
		int expected = Get<System.Collections.Generic.List<int>> (C, "_levelPatternID").Sum (id => Game.Data.m_patterns [id].m_elements.Count (e => e.m_reverse <= 0));
		Assert.Equal (expected, Objective);
		Game.User.m_continue = 0.5f;
		Reload ();
		// A 0.5 continue restores half the objective, and the next reload starts again from zero.
		Assert.Equal (Objective / 2, Progress);
		Reload ();
		Assert.Equal (0f, Progress);
	}

	[Fact]
	public void ColoursChangeEveryFiveLevels() {
		Game.User.m_level = 4;
		// Levels 1 to 4 use the first colour entry. Level 5 moves to the second, and level 15
		// wraps back to the first.
		Assert.Equal (Game.Data.m_level [0].m_color2, GameController.SkinColor (1));
		Game.User.m_level = 5;
		Assert.Equal (Game.Data.m_level [1].m_color1, GameController.SkinColor (0));
		Game.User.m_level = 15;
		Assert.Equal (Game.Data.m_level [0].m_color1, GameController.SkinColor (0));
	}
}
