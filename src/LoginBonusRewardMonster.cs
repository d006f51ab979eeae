/// <summary>
/// Monster granted as a login bonus reward, with its id, size and name.
/// </summary>
public class LoginBonusRewardMonster : Model
{
	public int monster_id;
	public int size;
	public string name;
}
