public enum BonusType {
	Life,
	Shield,
	Burst
}
