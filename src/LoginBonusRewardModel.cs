/// <summary>
/// One login bonus reward: crystal and seed amounts, a login count and an optional monster.
/// </summary>
public class LoginBonusRewardModel : Model
{
	public int crystal;
	public int login_num;
	public int seed;
	public LoginBonusRewardMonster monster;
}
