/// <summary>
/// The kinds of haptic feedback that HapticFeedback.Generate takes.
/// </summary>
public enum UIFeedbackType {
	Selection,
	ImpactLight,
	ImpactMedium,
	ImpactHeavy,
	Success,
	Warning,
	Failure
}
