/*
 * Disable options whose signs match Direction: after forward 1, after reverse -1.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DoNotDisable = 0,
		DisableAfterForward = 1,
		DisableAfterReverse = -1,
	}
}
