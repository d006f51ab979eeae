/// <summary>
/// Monster, Crystal and Seed take 0 to 2, while Candy jumps to 100.
/// </summary>
public enum GachaAnimationType
{
	Monster = 0,
	Crystal,
	Seed,

	Candy = 100,
}
