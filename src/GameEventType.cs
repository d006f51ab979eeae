public enum GameEventType
{
	/// <summary>
	/// default(GameEventType) is 0, which is neither None nor CandyHunting; check against None
	/// explicitly.
	/// </summary>
	None = -1,	// Not event time
	CandyHunting = 1,
}
