/*
 * Turns the player around the z axis from pointer drags. The first press starts the level and
 * takes the angle from the player's current rotation. Pointer positions are divided by the canvas
 * scale so that sensitivity does not depend on screen resolution. During a burst, drags are
 * ignored and Update turns the player by m_curve instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour, IPointerDownHandler, IDragHandler
{
	private float _lastPosX;
	private float _lastPosY;
	public CanvasScaler m_canvasScaler;
	public Transform m_player;
	public float m_angle;
	public float m_coefSensitivity;
	private Vector2 _anchor;
	private Vector2 _screenSize;
	private float _time;
	public AnimationCurve m_curve;

	public void Start() {
		_screenSize = new Vector2 (Screen.width, Screen.height);
		_anchor = UnscaleEventDelta (new Vector2 (Screen.width / 2, Screen.height / 2));
	}

	/// <summary>
	/// The scale lies between the width and height ratios, weighted by matchWidthOrHeight; a
	/// 1080x1920 screen with a 540x960 reference gives 2, so positions are halved.
	/// </summary>
	public Vector2 UnscaleEventDelta(Vector2 vec) {
		Vector3 scale = m_canvasScaler.referenceResolution;
		float widthScale = _screenSize.x / scale.x;
		float heightScale = _screenSize.y / scale.y;
		float realScale = Mathf.Lerp (widthScale, heightScale, m_canvasScaler.matchWidthOrHeight);
		
		return vec / realScale;
	}
	
	public void OnPointerDown(PointerEventData ped) {
		if (!GameController.IsGameOver) {
			if (!GameController.IsGameStarted) {
				GameController.StartGame ();
				m_angle = m_player.rotation.eulerAngles.z;
			}
			Vector2 pos = UnscaleEventDelta (ped.position);
			_lastPosX = pos.x;
			_lastPosY = pos.y;
		}
	}
	
	public void OnDrag(PointerEventData ped) {
		if (!GameController.IsGameOver && !GameController.IsBurst) {
			Vector2 pos = UnscaleEventDelta (ped.position);
			float movementX = (pos.x - _lastPosX) * m_coefSensitivity;
			float movementY = (pos.y - _lastPosY) * m_coefSensitivity;
			// The sign flips make a drag around the screen centre turn the player the same way:
			// moving counter-clockwise around the centre raises m_angle on every side.
			if (pos.x < _anchor.x) {
				movementY *= -1;
			}
			if (pos.y >= _anchor.y) {
				movementX *= -1;
			}
			m_angle = m_angle + movementX + movementY;
			_lastPosX = pos.x;
			_lastPosY = pos.y;
		}
	}

	/// <summary>
	/// The rotation is reapplied every frame; during a started burst, the angle also grows at the
	/// rate m_curve gives for the time elapsed since the burst began.
	/// </summary>
	public void Update() {
		if (GameController.IsBurst && GameController.IsGameStarted) {
			_time += Time.deltaTime;
			m_angle += Time.deltaTime * m_curve.Evaluate(_time);
		}
		m_player.rotation = Quaternion.Euler (0, 0, m_angle);
	}
}
