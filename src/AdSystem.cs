using UnityEngine;

public class VideoAdCompleteEvent {
	public bool m_complete;

	public VideoAdCompleteEvent(bool p_complete) {
		m_complete = p_complete;
	}
}

/// <summary>
/// Rewarded videos through IronSource. When a video closes, VideoAdCompleteEvent tells whether its
/// reward was earned.
/// </summary>
public static class AdSystem {
	private static bool _rewarded;

	static AdSystem() {
		IronSourceEvents.onRewardedVideoAdRewardedEvent += () => _rewarded = true;
		IronSourceEvents.onRewardedVideoAdClosedEvent += () => NotificationSystem.Publish (new VideoAdCompleteEvent (_rewarded));
	}

	public static bool IsReadyAdVideo() {
		return IronSource.Agent.isRewardedVideoAvailable ();
	}

	public static void DisplayAdVideo(MonoBehaviour p_caller) {
		_rewarded = false;
		IronSource.Agent.showRewardedVideo ();
	}
}
