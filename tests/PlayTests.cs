/*
 * Tests a run from first touch to its end, either by catching lines of the matching colour or
 * losing on a wrong one. Lines are spawned directly through the game's GenerateLine with the Line
 * helper, or by the game itself after a touch. Progress and objective are read by reflection from
 * the controller's private fields. Burst and shield are switched on by writing Game.User and
 * reloading, so the new controller picks them up.
 */
using System;
using System.Linq;
using Bloop;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests : GameTest {
	[Fact]
	public void TouchStartsTheRun() {
		Scenes.Run ("touch 540 960");
		Assert.True (GameController.IsGameStarted);
		Assert.False (C.m_menuUI.activeSelf);
		Assert.True (C.m_gameUI.activeSelf);
	}

	[Fact]
	public void DragAroundTheCentreTurnsThePlayerOneWayInEveryQuadrant() {
		PlayerController player = Object.FindObjectOfType<PlayerController> ();
		// The first touch starts the run, so the drags that follow are handled as turns.
		Scenes.Run ("touch 640 960");
		for (int degrees = 20; degrees < 360; degrees += 20) {
			float before = player.m_angle;
			// Each step drags to a point 100 pixels from (540, 960) at the next 20-degree mark. At
			// 20 degrees this is cos 0.9397 and sin 0.342, which gives "drag 634 994". The angle
			// must grow at every step, whatever the quadrant.
			Scenes.Run (string.Format ("drag {0:0} {1:0}", 540 + 100 * Math.Cos (degrees * Math.PI / 180), 960 + 100 * Math.Sin (degrees * Math.PI / 180)));
			Assert.True (player.m_angle > before, "at " + degrees);
		}
		// m_angle keeps growing past 360, so it is compared with the transform's rotation modulo
		// 360.
		Assert.Equal (player.m_angle % 360f, C.m_player.transform.eulerAngles.z, 0.01);
	}

	[Fact]
	public void BurstSpinsThePlayerIgnoresDragsAndFillsHalfTheObjective() {
		Game.User.m_burst = true;
		Reload ();
		PlayerController player = Object.FindObjectOfType<PlayerController> ();
		Scenes.Run ("touch 540 960");
		// The touch uses the stored burst straight away.
		Assert.False (Game.User.m_burst);
		Scenes.Wait (1f);
		float angle = player.m_angle;
		// OnDrag is called directly with a far corner, and the spinning angle must not move.
		player.OnDrag (new PointerEventData { position = new Vector2 (900, 100) });
		Assert.Equal (angle, player.m_angle);
		// An angle above 360 after one second means the player has already made more than a full
		// turn.
		Assert.True (angle > 360f);
		Scenes.Wait (3.1f);
		// After about four seconds the burst has filled half the objective, within 0.02, and has
		// ended.
		Assert.Equal (0.5, Progress / Objective, 0.02);
		Assert.False (GameController.IsBurst);
	}

	[Fact]
	public void LinesComeInAndReversingLinesTurnBackAndGoWithoutCounting() {
		Scenes.Run ("touch 540 960");
		Assert.NotEmpty (Lines);
		float distance = Lines [0].transform.position.magnitude;
		Scenes.Wait (0.5f);
		Assert.True (Lines [0].transform.position.magnitude < distance);

		// Restart clears the run, so only the reversing line spawned next is on screen.
		Restart ();
		Line (90, 1, 1f);
		Scenes.Wait (1.4f);
		distance = Lines [0].transform.position.magnitude;
		Scenes.Wait (0.5f);
		Assert.True (Lines [0].transform.position.magnitude > distance);
		// The reversing line leaves on its own, adds nothing to progress and does not end the run.
		Scenes.Wait (8.2f);
		Assert.Empty (Lines);
		Assert.Equal (0f, Progress);
		Assert.False (GameController.IsGameOver);

		// A reversing line still in play does not hold back the last line of the objective.
		Game.User.m_continue = 0.99f;
		Reload ();
		Line (90, 1, 1f);
		Scenes.Run ("touch 540 960");
		// Even one line short of the objective, with a reversing line present, the touch must
		// still produce a line whose Move has _reverse at zero.
		Assert.Contains (Lines, l => Get<float> (l.GetComponent<Move> (), "_reverse") == 0f);
	}

	[Fact]
	public void MatchingColourIsCaughtWithAnEffectThatGoesAway() {
		Line (90, 0);
		Scenes.Wait (2.1f);
		Assert.Empty (Lines);
		Assert.Equal (1f, Progress);
		// One caught line is shown as the whole percent of the objective. With an objective of 30,
		// this is (int)(100 / 30), giving "3%".
		Assert.Equal ((int)(100 / Objective) + "%", C.m_score.text);
		// A single DestroyAfterDelay effect is created for the catch, and it must be gone half a
		// second later.
		Assert.Single (Object.FindObjectsOfType<DestroyAfterDelay> ());
		Scenes.Wait (0.5f);
		Assert.Empty (Object.FindObjectsOfType<DestroyAfterDelay> ());
	}

	[Fact]
	public void WrongColourEndsTheRunAtItsPercentAndLinesLeftBurst() {
		Game.User.m_continue = 0.3f;
		Reload ();
		Line (90, 1);
		Scenes.Wait (1f);
		Line (0, 0);
		// The wrong-colour line ends the run, and the matching line spawned a second later must
		// not survive it.
		Scenes.Wait (1.6f);
		Assert.True (GameController.IsGameOver);
		Assert.Equal ((int)(Progress / Objective * 100) + "%", C.m_scoreGameOver.text);
		Assert.False (C.m_player.activeSelf);
		Assert.True (C.m_gameOver.activeSelf);
		Assert.Empty (Lines);
		// A loss does not advance the saved level.
		Assert.Equal (1, Game.User.m_level);
	}

	[Fact]
	public void ShieldCatchesEveryLineOnScreenAndIsUsedUp() {
		Game.User.m_shield = true;
		Reload ();
		Line (90, 1);
		Line (0, 0);
		Scenes.Wait (2.1f);
		Assert.Empty (Lines);
		// Both lines count under the shield, including the one of the wrong colour.
		Assert.Equal (2f, Progress);
		Assert.False (GameController.IsShield);
		Assert.False (Game.User.m_shield);
		Assert.False (GameController.IsGameOver);
	}

	[Fact]
	public void WinningUnlocksTheBandsSkinAndSavesTheNextLevel() {
		Win ();
		Assert.Equal ("Level 1 Completed!", C.m_scoreGameOver.text);
		Assert.True (C.m_skin.activeSelf);
		Assert.False (C.m_bonus.activeSelf);
		Assert.True (Game.HasSkin (1));
		Assert.Equal (1, Game.User.m_skinSelected);
		// Restart reloads the save, so the next level must be both stored and shown.
		Restart ();
		Assert.Equal (2, Game.User.m_level);
		Assert.Equal ("2", C.m_levelCurrent.text);
	}

	[Fact]
	public void WinningWithTheSkinOwnedGivesTwoFreeShieldsThenOffersOneByAd() {
		Game.AddSkin (1);
		Win ();
		Assert.Equal ("You won a shield!", C.m_bonusText.text);
		Assert.True (Game.User.m_shield);
		Win ();
		// The second win leaves the shield counter at two, and m_shield is cleared so that the
		// third win falls back to the ad offer.
		Assert.Equal (2, Game.User.m_shieldCounter);
		Game.User.m_shield = false;
		Win ();
		Assert.Equal ("Free shield bonus?", C.m_bonusText.text);
		Assert.True (C.m_watchAdIcon.gameObject.activeSelf);
		Assert.False (Game.User.m_shield);
	}
}
