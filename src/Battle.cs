/// <summary>
/// Kinds of battle and the tutorial battle's steps, as the battle screen's battleMode and
/// battleTrigger hold them.
/// </summary>
public class Battle
{
	public enum Modes
	{
		Normal,
		Tutorial,
		Dojo,
	}

	/// <summary>
	/// What the tutorial battle waits for in its current step.
	/// </summary>
	public enum BattleTrigger
	{
		None,
		ThreeTimesCorrectGesture,
		EnemyAttack,
	}
}
