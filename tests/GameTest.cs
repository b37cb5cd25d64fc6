using System;
using System.IO;
using System.Reflection;
using Bloop;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test starts on the example's game scene, with a save folder of its own and a ready video.
/// </summary>
public abstract class GameTest {
	protected GameTest() {
		Application.persistentDataPath = Directory.CreateTempSubdirectory ("game-tests").FullName;
		Game.AutoStart = false;
		IronSource.Agent.rewardedVideoReady = true;
		IronSource.Agent.closesBeforeReward = false;
		Restart ();
	}

	/// <summary>Destroys everything, so that Game wakes again and loads the save.</summary>
	protected static void Restart() {
		Engine.Reset ();
		Scenes.Load ("Game");
	}

	protected static GameController C { get { return Object.FindObjectOfType<GameController> (); } }
	protected static float Progress { get { return Get<float> (C, "_levelProgression"); } }
	protected static float Objective { get { return Get<float> (C, "_levelObjective"); } }
	protected static Obstacle[] Lines { get { return Object.FindObjectsOfType<Obstacle> (); } }

	protected static T Get<T>(object p_object, string p_field) {
		return (T)p_object.GetType ().GetField (p_field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (p_object);
	}

	/// <summary>Spawns a line 14 away through the game's own GenerateLine.</summary>
	protected static void Line(float p_angle, int p_type, float p_reverse = 0f) {
		typeof (GameController).GetMethod ("GenerateLine", BindingFlags.Instance | BindingFlags.NonPublic).Invoke (C, new object[] { p_angle, 6f, 14f, p_type, p_reverse });
	}

	/// <summary>Reloads the game scene: Game and the save stay.</summary>
	protected static void Reload() {
		Scenes.Load ("Game");
	}

	/// <summary>A run restored to p_progress ends on a line of the wrong colour.</summary>
	protected static void Lose(float p_progress = 0f) {
		Game.User.m_continue = p_progress;
		Reload ();
		Line (90, 1);
		Scenes.Wait (3f);
	}

	/// <summary>A run one line short of its objective catches that line.</summary>
	protected static void Win() {
		Game.User.m_continue = 0.99f;
		Reload ();
		Line (90, 0);
		Scenes.Wait (3f);
	}

	protected static StringWriter Capture() {
		StringWriter log = new StringWriter ();
		Console.SetOut (log);
		return log;
	}
}
