/*
 * Generate takes a feedback type and has an empty body.
 */
using UnityEngine;

public class HapticFeedback {
	public static void Generate(UIFeedbackType type) {}
}
