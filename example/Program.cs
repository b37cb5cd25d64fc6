// The start: does the engine's part. It builds the scenes, steps frames at 60 a second, turns typed
// lines into touches and button presses, and after each command prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Bloop;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
	public static void Main() {
		Scenes.Load ("Splash");
		Console.WriteLine (Scenes.Show ());
		string line;
		while ((line = Console.ReadLine ()) != null) {
			try {
				Scenes.Run (line);
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
				Console.WriteLine ("commands: wait SECONDS | touch X Y | drag X Y | press retry|bonus|collection|skin N | pause | resume");
			}
			Console.WriteLine (Scenes.Show ());
		}
	}
}

public static class Scenes {
	public const float Frame = 1f / 60f;
	public const string Key = "0123456789abcdef0123456789abcdef";

	/// <summary>Builds the named scene and steps its first frame.</summary>
	public static void Load(string p_scene) {
		Engine.SceneBuilder = Build;
		Engine.Load (p_scene);
		Engine.Step (Frame);
	}

	public static void Wait(float p_seconds) {
		for (int i = 0; i < Math.Round (p_seconds / Frame); i++) {
			Engine.Step (Frame);
		}
	}

	private static T New<T>(string p_name, GameObject p_parent = null) where T : Component, new() {
		return Panel (p_name, p_parent).AddComponent<T> ();
	}

	private static GameObject Panel(string p_name, GameObject p_parent = null, bool p_active = true) {
		GameObject go = new GameObject (p_name);
		go.transform.parent = p_parent?.transform;
		go.SetActive (p_active);
		return go;
	}

	private static void Build(string p_scene) {
		if (p_scene == "Splash") {
			Image fade = New<Image> ("Fade");
			fade.color = new Color (0, 0, 0, 0);
			fade.raycastTarget = false;
			fade.gameObject.AddComponent<SceneSystem> ().m_fade = fade;
			LoadScene load = New<LoadScene> ("Splash");
			load.m_sceneName = "Game";
			load.m_autoLoad = 2f;
			return;
		}
		GameObject kept = new GameObject ("Game");
		kept.AddComponent<CryptoSystem> ().m_keyLocal = Key;
		kept.AddComponent<Game> ();

		GameObject fxPrefab = GameObject.Prefab ("CatchEffect");
		fxPrefab.AddComponent<SpriteRenderer> ();
		fxPrefab.AddComponent<SkinColorDisplay> ();
		fxPrefab.AddComponent<DestroyAfterDelay> ().m_delay = 0.5f;
		GameObject linePrefab = GameObject.Prefab ("Line");
		linePrefab.AddComponent<Move> ();
		linePrefab.AddComponent<Destroyable> ().m_fx = fxPrefab;
		linePrefab.AddComponent<SpriteRenderer> ();
		linePrefab.AddComponent<SkinColorDisplay> ();
		linePrefab.AddComponent<Obstacle> ();
		linePrefab.AddComponent<CircleCollider2D> ().radius = 0.25f;

		GameObject player = Panel ("Player");
		List<Collision> characters = new List<Collision> ();
		for (int type = 0; type < 2; type++) {
			Collision character = New<Collision> ("Character" + type, player);
			character.transform.localPosition = new Vector3 (0, type == 0 ? 1 : -1);
			character.m_type = type;
			character.gameObject.AddComponent<SpriteRenderer> ();
			character.gameObject.AddComponent<CircleCollider2D> ().radius = 1f;
			characters.Add (character);
		}

		GameObject gameOver = Panel ("GameOver", null, false);
		GameObject skin = Panel ("Skin", gameOver);
		GameObject bonus = Panel ("Bonus", gameOver);
		GameObject collection = Panel ("Collection", null, false);
		GameController c = New<GameController> ("GameController");
		c.m_animation = c.gameObject.AddComponent<Animation> ();
		c.m_animationBurst = c.gameObject.AddComponent<Animation> ();
		c.m_animatorBackground = c.gameObject.AddComponent<Animator> ();
		c.m_animatorTuto = c.gameObject.AddComponent<Animator> ();
		c.m_grid = New<SpriteRenderer> ("Grid");
		c.m_grid.color = new Color (1, 1, 1, 0.2f);
		c.m_line = linePrefab;
		c.m_characters = characters;
		c.m_player = player;
		c.m_levelObjective = new AnimationCurve (new Keyframe (1, 20), new Keyframe (25, 60));
		c.m_menuUI = Panel ("Menu");
		c.m_gameUI = Panel ("GameUI", null, false);
		c.m_score = New<TextMeshProUGUI> ("Score", c.m_gameUI);
		c.m_score.text = "0%";
		c.m_levelCurrent = New<Text> ("LevelCurrent");
		c.m_levelNext = New<Text> ("LevelNext");
		c.m_levelProgression = New<Slider> ("LevelProgression");
		c.m_levelProgressionBackground = New<Image> ("LevelProgressionBackground");
		c.m_levelProgressionCircleNext = New<Image> ("LevelProgressionCircleNext");
		c.m_gameOver = gameOver;
		c.m_scoreGameOver = New<TextMeshProUGUI> ("ScoreGameOver", gameOver);
		c.m_gameOverButton = New<Image> ("Retry", gameOver);
		c.m_skin = skin;
		c.m_skinUnlocked = New<Image> ("SkinUnlocked", skin);
		c.m_bonus = bonus;
		c.m_bonusIcon = New<Image> ("BonusIcon", bonus);
		c.m_bonusText = New<TextMeshProUGUI> ("BonusText", bonus);
		c.m_watchAdIcon = New<Image> ("WatchAd", bonus);
		c.m_closeButton = bonus.AddComponent<Animation> ();
		c.m_continueCounter = New<Image> ("ContinueCounter", bonus);
		c.m_collectionUI = collection;
		foreach (SkinSetting setting in Game.Data.m_skins) {
			New<CollectionItem> ("Skin" + setting.m_id, collection).m_id = setting.m_id;
		}

		CanvasScaler canvas = New<CanvasScaler> ("Canvas");
		canvas.referenceResolution = new Vector2 (1080, 1920);
		canvas.matchWidthOrHeight = 0.5f;
		GameObject touch = New<RaycastClaim> ("TouchArea", canvas.gameObject).gameObject;
		PlayerController controller = touch.AddComponent<PlayerController> ();
		controller.m_canvasScaler = canvas;
		controller.m_player = player.transform;
		controller.m_coefSensitivity = 0.5f;
		controller.m_curve = new AnimationCurve (new Keyframe (0, 720), new Keyframe (4, 0));
	}

	/// <summary>One command; a touch or a press takes a frame, and a scene it loads one more.</summary>
	public static void Run(string p_line) {
		string[] words = p_line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		GameController controller = Object.FindObjectOfType<GameController> ();
		switch (words [0]) {
		case "wait":
			Wait (float.Parse (words [1], CultureInfo.InvariantCulture));
			return;
		case "touch":
			Pointer<IPointerDownHandler> (words, (h, e) => h.OnPointerDown (e));
			break;
		case "drag":
			Pointer<IDragHandler> (words, (h, e) => h.OnDrag (e));
			break;
		case "pause":
		case "resume":
			Engine.Broadcast ("OnApplicationPause", words [0] == "pause");
			break;
		case "press" when words [1] == "retry":
			controller.Retry ();
			break;
		case "press" when words [1] == "bonus":
			controller.GetBonus ();
			break;
		case "press" when words [1] == "collection":
			controller.m_collectionUI.SetActive (true);
			break;
		case "press" when words [1] == "skin":
			Object.FindObjectsOfType<CollectionItem> ().FirstOrDefault (i => i.m_id == int.Parse (words [2]))?.Select ();
			break;
		default:
			throw new FormatException ();
		}
		Engine.Step (Frame);
		if (controller != Object.FindObjectOfType<GameController> ()) {
			Engine.Step (Frame);
		}
	}

	/// <summary>A touch reaches the handlers on every raycast target.</summary>
	private static void Pointer<T>(string[] p_words, Action<T, PointerEventData> p_send) {
		PointerEventData data = new PointerEventData { position = new Vector2 (float.Parse (p_words [1], CultureInfo.InvariantCulture), float.Parse (p_words [2], CultureInfo.InvariantCulture)) };
		foreach (Graphic graphic in Object.FindObjectsOfType<Graphic> ().Where (g => g.raycastTarget)) {
			foreach (T handler in graphic.GetComponents<T> ()) {
				p_send (handler, data);
			}
		}
	}

	public static string Show() {
		StringBuilder s = new StringBuilder ("scene " + SceneManager.GetActiveScene ().name);
		SceneSystem scene = Object.FindObjectOfType<SceneSystem> ();
		if (scene != null && scene.m_fade.color.a > 0f) {
			s.AppendFormat (CultureInfo.InvariantCulture, " | fade {0:0.00}", scene.m_fade.color.a);
		}
		GameController c = Object.FindObjectOfType<GameController> ();
		if (c == null) {
			return s.ToString ();
		}
		s.AppendFormat (CultureInfo.InvariantCulture, " | level {0} > {1} | progress {2:0.00} | angle {3:0}", c.m_levelCurrent.text, c.m_levelNext.text, c.m_levelProgression.value, c.m_player.transform.eulerAngles.z);
		if (c.m_menuUI.activeInHierarchy) {
			s.Append (" | menu: touch to start");
		}
		if (c.m_gameUI.activeInHierarchy) {
			s.Append (" | score " + c.m_score.text);
		}
		if (c.m_gameOver.activeInHierarchy) {
			s.Append (" | game over: " + c.m_scoreGameOver.text);
		}
		if (c.m_skin.activeInHierarchy) {
			s.Append (" | new skin " + c.m_skinUnlocked.sprite.name);
		}
		if (c.m_bonus.activeInHierarchy) {
			s.Append (" | bonus: " + c.m_bonusText.text + (c.m_watchAdIcon.gameObject.activeSelf ? " (watch ad)" : ""));
		}
		if (c.m_collectionUI.activeInHierarchy) {
			s.Append (" | collection, skins owned: " + string.Join (" ", Game.User.m_skins));
		}
		foreach (Obstacle line in Object.FindObjectsOfType<Obstacle> ()) {
			Vector3 p = line.transform.position;
			s.AppendFormat (CultureInfo.InvariantCulture, "\n  line type {0} angle {1:0} distance {2:0.0}", line.Type, Math.Atan2 (p.y, p.x) * 180 / Math.PI, p.magnitude);
		}
		return s.ToString ();
	}
}
