// Stand-ins for the SDKs that the game calls: Tenjin, GameAnalytics, Facebook and IronSource. They are
// not the SDKs: each call writes a line, so a run shows it. IronSource's rewarded video is ready, and
// showing it ends at the end of the frame with the reward; a test may make it not ready, or closed
// before the reward.
using System;
using UnityEngine;

public class BaseTenjin {
	public void Connect() { Console.WriteLine("Tenjin: connect"); }
}

public static class Tenjin {
	public static BaseTenjin getInstance(string p_apiKey) {
		Console.WriteLine("Tenjin: instance");
		return new BaseTenjin();
	}
}

namespace GameAnalyticsSDK {
	public enum GAProgressionStatus { Start, Complete, Fail }

	public static class GameAnalytics {
		public static void Initialize() { Console.WriteLine("GameAnalytics: initialize"); }

		public static void NewProgressionEvent(GAProgressionStatus p_status, string p_progression, int p_score = 0) {
			Console.WriteLine("GameAnalytics: " + p_status + " " + p_progression + " " + p_score);
		}
	}
}

namespace Facebook.Unity {
	public static class FB {
		public static void Init(Action p_onInit, Action<bool> p_onHide, string p_authResponse) { Console.WriteLine("Facebook: init"); }
	}
}

public class IronSource {
	public static readonly IronSource Agent = new IronSource();
	public bool rewardedVideoReady = true;
	public bool closesBeforeReward;

	public void onApplicationPause(bool p_paused) { Console.WriteLine("IronSource: pause " + p_paused); }
	public bool isRewardedVideoAvailable() { return rewardedVideoReady; }

	public void showRewardedVideo() {
		Console.WriteLine("IronSource: rewarded video");
		bool rewarded = !closesBeforeReward;
		Engine.Late.Add(() => IronSourceEvents.End(rewarded));
	}
}

public static class IronSourceEvents {
	public static event Action onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;

	internal static void End(bool p_rewarded) {
		if (p_rewarded) {
			onRewardedVideoAdRewardedEvent?.Invoke();
		}
		onRewardedVideoAdClosedEvent?.Invoke();
	}
}
