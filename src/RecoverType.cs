/// <summary>
/// None is 0, so a default-initialized RecoverType reads as None.
/// </summary>
public enum RecoverType
{
	None = 0,
	Recover,
	Revive,
}
