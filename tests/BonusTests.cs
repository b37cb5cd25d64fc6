/*
 * Tests the bonus offered on the game-over screen. Lose and Win from GameTest set up a run, reload
 * the scene and wait out its end. Each assertion then reads the newly found controller C. Free
 * bonuses depend on the counters in Game.User, and paid ones on the IronSource stub's ready and
 * early-close switches.
 */
using Bloop;
using UnityEngine;
using Xunit;

public class BonusTests : GameTest {
	[Fact]
	public void LossAtHalfOffersAContinueThatIsWithdrawnAfterFourSeconds() {
		Lose (0.6f);
		Assert.Equal ("Continue?", C.m_bonusText.text);
		Assert.True (C.m_bonus.activeSelf);
		Assert.True (C.m_watchAdIcon.gameObject.activeSelf);
		// Lose has already waited three seconds, and three more must see the continue offer
		// hidden.
		Scenes.Wait (3f);
		Assert.False (C.m_bonus.activeSelf);
	}

	[Fact]
	public void LossBelowHalfGivesTwoFreeBurstsThenOffersOneByAd() {
		// With the counter at one, the first loss grants the burst for free. Clearing m_burst
		// afterwards lets the second loss fall back to the ad offer.
		Game.User.m_burstCounter = 1;
		Lose ();
		Assert.Equal ("You won a burst!", C.m_bonusText.text);
		Assert.False (C.m_watchAdIcon.gameObject.activeSelf);
		Assert.True (Game.User.m_burst);
		Game.User.m_burst = false;
		Lose ();
		Assert.Equal ("Free burst bonus?", C.m_bonusText.text);
		Assert.True (C.m_watchAdIcon.gameObject.activeSelf);
		Assert.False (Game.User.m_burst);
	}

	[Fact]
	public void FreeBonusRestartsAtOnceWithIt() {
		Lose ();
		GameController lost = C;
		Scenes.Run ("press bonus");
		Scenes.Wait (0.1f);
		// C is looked up again, so a different instance shows the scene was reloaded rather than
		// resumed.
		Assert.NotEqual (lost, C);
		Assert.True (GameController.IsGameStarted);
		Assert.True (GameController.IsBurst);
	}

	[Fact]
	public void RewardedVideoAppliesTheBonusAndRestarts() {
		Lose (0.6f);
		float share = Progress / Objective;
		Scenes.Run ("press bonus");
		Scenes.Wait (0.1f);
		Assert.True (GameController.IsGameStarted);
		Assert.Equal (share, Progress / Objective, 0.001);
		// The continue share is spent by the restart and is not kept for a later reload.
		Assert.Equal (0f, Game.User.m_continue);

		Game.User.m_burstCounter = 2;
		Lose ();
		Scenes.Run ("press bonus");
		Scenes.Wait (0.1f);
		Assert.True (GameController.IsBurst);

		Game.AddSkin (1);
		Game.User.m_shieldCounter = 2;
		Win ();
		Scenes.Run ("press bonus");
		Scenes.Wait (0.1f);
		Assert.True (GameController.IsShield);
		Assert.True (GameController.IsGameStarted);
	}

	[Fact]
	public void VideoClosedEarlyBringsTheGameOverScreenBack() {
		IronSource.Agent.closesBeforeReward = true;
		Lose (0.6f);
		GameController lost = C;
		C.GetBonus ();
		Assert.False (C.m_gameOver.activeSelf);
		// One frame lets the closed video's callback run. The same controller must then show the
		// game-over screen again, with no continue share left stored.
		Engine.Step (Scenes.Frame);
		Assert.Equal (lost, C);
		Assert.True (C.m_gameOver.activeSelf);
		Assert.True (C.m_bonus.activeSelf);
		Assert.Equal (0f, Game.User.m_continue);
	}

	[Fact]
	public void NoVideoAndNoFreeBonusHidesTheBonus() {
		IronSource.Agent.rewardedVideoReady = false;
		Lose (0.6f);
		Assert.True (C.m_gameOver.activeSelf);
		Assert.False (C.m_bonus.activeSelf);
	}
}
