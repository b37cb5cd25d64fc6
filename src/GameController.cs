/*
 * Runs one level in the current scene. Start builds the level from the saved user state, a random
 * list of pattern indices plus an objective counting the lines to destroy, then waits for
 * StartGame. Update spawns one pattern at a time while each DestroyLineEvent adds progress.
 * Reaching the objective with no Destroyable left ends the level as a success, and a KillEvent
 * ends it as a failure. The game-over screen offers a skin, a free bonus or an ad-rewarded bonus;
 * a granted bonus is stored in Game.User and the scene reloads with Game.AutoStart set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using Bloop;

public class EndLevelEvent {}

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Set in Start; the static properties and StartGame read through it, so they reflect the
	/// controller that last ran Start.
	/// </summary>
	private static GameController Instance;
	/// <summary>
	/// Number of live Destroyable objects, raised in each one's Start and lowered in its OnDestroy;
	/// Start resets it because statics survive scene reloads.
	/// </summary>
	public static int DestroyableCount = 0;

	public Animation m_animation;
	public Animation m_animationBurst;
	public Animator m_animatorBackground;
	public SpriteRenderer m_grid;
	public TextMeshProUGUI m_score;
	public GameObject m_gameOver;
	public GameObject m_line;
	public TextMeshProUGUI m_scoreGameOver;
	public List<Collision> m_characters;
	public GameObject m_menuUI;
	public GameObject m_gameUI;
	public GameObject m_collectionUI;
	public Animator m_animatorTuto;
	public GameObject m_player;
	public AnimationCurve m_levelObjective;
	public Text m_levelCurrent;
	public Text m_levelNext;
	public Slider m_levelProgression;
	public Image m_levelProgressionBackground;
	public Image m_levelProgressionCircleNext;
	public Image m_gameOverButton;
	public Image m_skinUnlocked;
	public Image m_bonusIcon;
	public Image m_watchAdIcon;
	public Animation m_closeButton;
	public Image m_continueCounter;
	private float _continueTime;
	public GameObject m_skin;
	public GameObject m_bonus;
	public TextMeshProUGUI m_bonusText;

	private float _levelProgression;
	private float _levelObjective;
	private bool _gameOver;
	private bool _started;
	private float _delay;
	private float _time;
	/// <summary>
	/// Overlap between patterns: each pattern waits its Duration minus this value, both divided by
	/// the speed coefficient.
	/// </summary>
	private static float OffsetBetweenPattern = 5f;
	private Vector3 _pos;
	private int _indexPattern;
	private List<int> _levelPatternID;
	private bool _shield = false;
	private float _burstTotalTime = 4f;
	private float _burstTime;

	public static bool IsBurst { get { return Instance._burstTime > 0f; } }
	public static bool IsShield { get; set; }
	public static bool IsGameOver { get { return Instance._gameOver; } }
	public static bool IsGameStarted { get { return Instance._started; } }
	private bool _success;
	private BonusType _bonusType;
	private bool _freeBonus;

	/// <summary>
	/// Picks one colour pair per block of five levels, cycling through m_level. For example, level
	/// 12 with three entries gives 12 / 5 = 2 and 2 % 3 = 2, which is the third entry. Type 0 takes
	/// m_color1 and any other type takes m_color2.
	/// </summary>
	public static Color SkinColor(int p_id) {
		Level level = Game.Data.m_level [(Game.User.m_level / 5) % Game.Data.m_level.Count];
		if (p_id == 0) {
			return level.m_color1;
		}
		return level.m_color2;
	}

	/// <summary>
	/// Whole percent of the objective, capped at 100; for example, 7 of 20 lines gives 35.
	/// </summary>
	private int Percent { 
		get { 
			return (int)Mathf.Min((_levelProgression / _levelObjective) * 100f, 100f);
		} 
	}

	public void Retry() {
		SceneManager.LoadScene (SceneManager.GetActiveScene().name);
	}

	private void GenerateLevel() {
		_levelPatternID = new List<int> ();

		// Speed coefficient: m_coefDifficulty times 3 at level 0, rising to 10 at level 25 and
		// beyond because Lerp clamps. Update uses the same formula plus elapsed time.
		float coef = Game.User.m_coefDifficulty * Mathf.Lerp (3f, 10f, Game.User.m_level / 25f);
		float levelTime = m_levelObjective.Evaluate(Game.User.m_level);
		
		float time = 0f;
		_levelObjective = 0;
		// Adds random patterns, drawn from the first 10 + level entries of m_patterns, until their
		// summed spacing reaches the curve's level time. For example, coef 3 and a Duration of 14
		// add (14 - 5) / 3 = 3 seconds per pattern.
		while (time < levelTime) {
			int index = Random.Range(0, Mathf.Min(10 + Game.User.m_level, Game.Data.m_patterns.Count));
			Pattern pattern = Game.Data.m_patterns [index];
			time += (pattern.Duration / coef) - (OffsetBetweenPattern / coef);
			_levelPatternID.Add (index);
			// Only elements with no reverse time count toward the objective; Update likewise
			// leaves reversing lines out of its pending count.
			for (int i = 0; i < pattern.m_elements.Count; i++) {
				if (pattern.m_elements[i].m_reverse <= 0f) {
					_levelObjective++;
				}
			}
		}

		// A continue from an ad restores the saved fraction of progress, so 0.6 of an objective of
		// 30 gives 18; clearing m_continue limits it to one level.
		if (Game.User.m_continue > 0f) {
			_levelProgression = Game.User.m_continue * _levelObjective;
			m_animation.Play();
			UpdateScore();
			Game.User.m_continue = 0f;
		}
	}

	private void BurstEffect() {
		m_animationBurst.Play();
		m_animatorBackground.CrossFade("Burst", 0);
		m_animation.Play();
	}

	/// <summary>
	/// Saved bonuses apply before the level is built: a saved burst sets the 4-second burst timer,
	/// and StartGame later shows its effect.
	/// </summary>
	private void Start() {
		IsShield = Game.User.m_shield;
		_burstTime = Game.User.m_burst ? _burstTotalTime : 0f;
		Instance = this;
		NotificationSystem.Subscribe(this);
		DestroyableCount = 0;
		GenerateLevel ();
		m_levelCurrent.text = Game.User.m_level.ToString ();
		m_levelNext.text = (Game.User.m_level + 1).ToString ();
		Color color = SkinColor(0);
		m_levelProgressionBackground.color = color;
		m_levelCurrent.color = color;
		m_levelNext.color = color;
		m_gameOverButton.color = color;

		m_characters [0].SetSkinSetting (Game.User.m_skinSelected);
		m_characters [1].SetSkinSetting (Game.User.m_skinSelected);

		// Set when the scene was reloaded for a bonus; starting here skips the menu, and clearing
		// the flag sends later reloads back to the menu.
		if (Game.AutoStart) {
			StartGame();
			Game.AutoStart = false;
		}
	}

	public void HandleEvent(SelectSkinEvent p_event) {
		m_collectionUI.SetActive (false);
		m_characters [0].SetSkinSetting (Game.User.m_skinSelected);
		m_characters [1].SetSkinSetting (Game.User.m_skinSelected);
	}

	public void HandleEvent(KillEvent p_event) {
		GameOver (false);
	}

	/// <summary>
	/// Only the first call counts, so a kill after a success, or the reverse, changes nothing; the
	/// screen appears 0.5 seconds later through DisplayGameOver.
	/// </summary>
	private void GameOver(bool p_success) {
		if (!_gameOver) {
			_success = p_success;
			_gameOver = true;
			if (_success) {
				m_scoreGameOver.text = "Level " + Game.User.m_level + " Completed!";
			} else {
				m_scoreGameOver.text = Percent + "%";
			}
			m_levelProgressionCircleNext.enabled = _success;
			UpdateGameOverDisplay ();
			Invoke ("DisplayGameOver", 0.5f);
		}
	}

	private void UpdateGameOverDisplay() {
		bool watchAd = false;
		bool skinUnlocked = false;
		if (_success) {
			// A success unlocks skin level / 5 + 1, capped at 21, so level 7 gives skin 2; if that
			// skin is already owned, the reward becomes a shield bonus.
			int skinID = Mathf.Min (21, (Game.User.m_level / 5) + 1);
			if (!Game.HasSkin (skinID)) {
				Game.AddSkin(skinID);
				Game.User.m_skinSelected = skinID;
				m_skinUnlocked.sprite = Game.Data.m_skinAtlas.GetSprite(string.Format("skin_{0:00}",skinID));
				m_skin.SetActive(true);
				m_bonus.SetActive(false);
				skinUnlocked = true;
			} else {
				_bonusType = BonusType.Shield;
				m_skin.SetActive(false);
				m_bonusIcon.sprite = Game.Data.m_skinAtlas.GetSprite("button_bonus_shield");
				// While m_shieldCounter is 1 or less, the shield is free and the counter goes up;
				// after that the shield needs an ad.
				if (Game.User.m_shieldCounter > 1) {
					m_bonusText.text = "Free shield bonus?";
					watchAd = true;
				} else {
					m_bonusText.text = "You won a shield!";
					_freeBonus = true;
					Game.User.m_shield = true;
					Game.User.m_shieldCounter++;
				}
			}
		} else {
			m_skin.SetActive(false);
			// A failure at half the objective or more offers a continue with a 4-second countdown;
			// below half it offers a burst, free or by ad as for the shield.
			if (_levelProgression / _levelObjective >= 0.5f) {
				_bonusType = BonusType.Life;
				m_bonusIcon.sprite = Game.Data.m_skinAtlas.GetSprite("button_bonus_life");
				m_bonusText.text = "Continue?";
				watchAd = true;
				_continueTime = 4f;
				m_continueCounter.fillAmount = 1f;
			} else {
				_bonusType = BonusType.Burst;
				m_bonusIcon.sprite = Game.Data.m_skinAtlas.GetSprite("button_bonus_burst");
				if (Game.User.m_burstCounter > 1) {
					m_bonusText.text = "Free burst bonus?";
					watchAd = true;
				} else {
					m_bonusText.text = "You won a burst!";
					_freeBonus = true;
					Game.User.m_burst = true;
					Game.User.m_burstCounter++;
				}
			}
		}
		// The bonus panel stays hidden when a skin was unlocked, and otherwise shows only if an ad
		// is ready or the bonus is free.
		m_bonus.SetActive (!skinUnlocked && (AdSystem.IsReadyAdVideo () || _freeBonus));
		m_watchAdIcon.gameObject.SetActive(watchAd);
		if (m_bonus.activeSelf && watchAd) {
			m_closeButton.Play();
		}
	}

	/// <summary>
	/// A free bonus is already stored in Game.User, so this only reloads the scene to start at
	/// once; otherwise the ad's result arrives as VideoAdCompleteEvent.
	/// </summary>
	public void GetBonus () {
		if (_freeBonus) {
			Game.AutoStart = true;
			SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
			return ;
		}
		if (AdSystem.IsReadyAdVideo()) {
			AdSystem.DisplayAdVideo (this);
			m_gameOver.SetActive (false);
		}
	}

	/// <summary>
	/// A watched ad stores the reward and restarts the level, while a skipped one brings back the
	/// game-over screen, with the bonus only if another ad is ready. A continue saves the progress
	/// fraction for GenerateLevel to restore.
	/// </summary>
	public void HandleEvent(VideoAdCompleteEvent p_event) {
		if (p_event.m_complete) {
			if (_bonusType == BonusType.Life) {
				Game.User.m_continue = _levelProgression / _levelObjective;
			} else if (_bonusType == BonusType.Shield) {
				Game.User.m_shield = true;
			} else {
				Game.User.m_burst = true;
			}
			Game.AutoStart = true;
			SceneManager.LoadScene (SceneManager.GetActiveScene().name);
		} else {
			m_gameOver.SetActive (true);
			m_bonus.SetActive(AdSystem.IsReadyAdVideo());
		}
	}

	/// <summary>
	/// Records the result in the save; EndLevelEvent then makes every remaining Destroyable destroy
	/// itself.
	/// </summary>
	public void DisplayGameOver() {
		m_player.SetActive (false);
		m_gameUI.SetActive (false);
		m_gameOver.SetActive (true);
		Game.User.EndLevel (_success, Percent);
		NotificationSystem.Publish(new EndLevelEvent());
	}

	/// <summary>
	/// The colours follow the type of the last destroyed line even after game over; only progress
	/// stops then.
	/// </summary>
	public void HandleEvent(DestroyLineEvent p_event) {
		Color color = SkinColor(p_event.m_type);
		m_score.fontSharedMaterial.EnableKeyword("GLOW_ON");
		m_score.fontSharedMaterial.SetColor(TMPro.ShaderUtilities.ID_GlowColor, color);
		m_levelProgressionBackground.color = color;
		m_levelCurrent.color = color;
		m_levelNext.color = color;
		m_gameOverButton.color = color;
		color.a = m_grid.color.a;
		m_grid.color = color;
		
		if (!_gameOver) {
			_levelProgression++;
			UpdateScore ();

			m_animatorBackground.CrossFade("Flash", 0);
			m_animation.Rewind();
			m_animation.Play();
		}
	}

	private void UpdateScore() {
		m_score.text = Percent + "%";
		m_levelProgression.value = _levelProgression / _levelObjective;
	}

	/// <summary>
	/// Success needs the objective reached and no Destroyable alive, reversing lines included, so
	/// the level ends only after the last line on screen is gone.
	/// </summary>
	public void HandleEvent(DestroyableCountUpdateEvent p_event) {
		if (!_gameOver && _levelProgression >= _levelObjective && DestroyableCount <= 0) {
			GameOver(true);
		}
	}

	/// <summary>
	/// Does nothing without a controller or once the game has started. The saved burst flag is
	/// cleared here so one level spends the burst, while _burstTime, set in Start, still runs it.
	/// </summary>
	public static void StartGame() {
		if (Instance != null && !Instance._started) {
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Start, "Level " + Game.User.m_level);
			Instance.m_animatorTuto.enabled = false;
			Instance.m_menuUI.SetActive(false);
			Instance._started = true;
			Instance.m_gameUI.SetActive(true);
			Game.User.m_burst = false;
			if (IsBurst) {
				Instance.BurstEffect();
			}
		}		
	}

	public void Update() {
		if (_started && !_gameOver) {
			// During a burst no patterns spawn, and progress rises by half the objective over the
			// 4 seconds; an objective of 40 gives 5 per second, 20 in all.
			if (_burstTime > 0f) {
				_burstTime -= Time.deltaTime;
				_levelProgression += _levelObjective * 0.5f / _burstTotalTime * Time.deltaTime;
				UpdateScore();
			} else {
				_time += Time.deltaTime;
				
				_delay -= Time.deltaTime;
				// The next pattern spawns when its delay has run out, the bar is not past full and
				// patterns remain.
				if (_delay <= 0 && m_levelProgression.value <= 1 && _indexPattern < _levelPatternID.Count) {
					Pattern pattern = Game.Data.m_patterns [_levelPatternID[_indexPattern]];
					
					_indexPattern++;
					// The first angle lies roughly 40 to 140 degrees above or below the positive x
					// axis, and each element's offset is added to it.
					float firstAngle = (Random.Range (0, 2) == 0 ? Random.Range (40, 140) : Random.Range (-40, -140));
					// Same coefficient as GenerateLevel plus one for every 20 seconds of play, so
					// later patterns move faster and follow each other sooner.
					float coef = Game.User.m_coefDifficulty * Mathf.Lerp (3f, 10f, Game.User.m_level / 25f) + _time / 20f;
					bool randomLeftRight = Random.Range (0,2) == 0;
					// Only the lines that count are pending: reversing lines never do.
					int pending = DestroyableCount - Move.ReverseCount;

					// An example of the cap: with progress 18, objective 20 and one line pending,
					// the first counting element passes (18 + 1 < 20), the next fails (18 + 2) and
					// so do the rest.
					for (int i = 0; i < pattern.m_elements.Count; i++) {
						PatternElement element = pattern.m_elements [i];
						float angle = firstAngle + element.m_offset;
						float speed = element.m_speedModifier > 0 ? coef * element.m_speedModifier : coef;
						float distance = 14f + element.m_distanceOffset;
						// The left/right swap flips every type in the pattern between 0 and 1.
						int type = randomLeftRight ? (element.m_type + 1) % 2 : element.m_type;
						// Lines that would exceed the objective are skipped; reversing lines are
						// always spawned, and only the others add to the pending ones.
						if (element.m_reverse > 0f || _levelProgression + pending++ < _levelObjective) {
							GenerateLine (angle, speed, distance, type, element.m_reverse);
						}
					}
					
					// The wait before the next pattern uses the current coefficient.
					_delay = (pattern.Duration / coef) - (OffsetBetweenPattern / coef);
				}
			}
		}
		// After a failure the continue ring fills over 4 seconds, and then the offer disappears.
		if (_gameOver && _continueTime > 0f) {
			_continueTime -= Time.deltaTime;
			m_continueCounter.fillAmount = 1f - (_continueTime / 4f);
			if (_continueTime <= 0f) {
				m_bonus.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Places the line on a circle of radius p_distance at p_angle, rotated to that angle, and Move
	/// then carries it toward the centre. The prefab must have Move, Destroyable, SkinColorDisplay
	/// and Obstacle components.
	/// </summary>
	private void GenerateLine(float p_angle, float p_speed, float p_distance, int p_type, float p_reverseTime) {
		_pos.x = Mathf.Cos (p_angle * Mathf.Deg2Rad) * p_distance;
		_pos.y = Mathf.Sin (p_angle * Mathf.Deg2Rad) * p_distance;
		GameObject go = Instantiate (m_line, _pos, Quaternion.Euler (0,0,p_angle));
		go.GetComponent<Move> ().Init (p_speed, p_reverseTime);
		go.GetComponent<Destroyable> ().SetType (p_type);
		go.GetComponent<SkinColorDisplay> ().SetType (p_type);
		go.GetComponent<Obstacle> ().SetType (p_type);
	}
	
}
