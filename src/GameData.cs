/*
 * Defines the data stored in the GameData asset: skins, colour pairs per level and line patterns.
 * Each pattern element gives an angle offset, colour type, extra distance, speed modifier and
 * reverse time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

[System.Serializable]
public class Level {
	public int m_levelThreshold;
	public Color m_color1;
	public Color m_color2;
}

[System.Serializable]
public class PatternElement {
	[Range(0f, 360f)] public float m_offset;
	[Range(0f,1f)] public int m_type;
	public float m_distanceOffset;
	public float m_speedModifier;
	public float m_reverse;
}

[System.Serializable]
public class Pattern {
	public List<PatternElement> m_elements;

	/// <summary>
	/// The spawn distance of the farthest element divided by the slowest positive speed modifier,
	/// with both bounded by the defaults. For example, offsets 0 and 4 with modifiers 0.5 and 2
	/// give 18 / 0.5 = 36, and modifiers above 1 leave the speed at 1.
	/// </summary>
	public float Duration {
		get {
			float result = 14f;
			float speed = 1f;
			for (int j = 0; j < m_elements.Count; j++) {
				PatternElement element = m_elements [j];
				result = System.Math.Max (result, 14f + element.m_distanceOffset);
				if (element.m_speedModifier > 0) {
					speed = Mathf.Min (speed, element.m_speedModifier);
				}
			}
			return result / speed;
		}
	}
}

[CreateAssetMenu]
public class GameData : ScriptableObject
{
	public SpriteAtlas m_skinAtlas;
	public List<SkinSetting> m_skins;
	public List<Level> m_level;
	public List<Pattern> m_patterns;
	public AnimationCurve m_tryCounterDefault;
}
