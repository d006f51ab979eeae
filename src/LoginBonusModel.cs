/// <summary>
/// Login bonus data: the reward list, the current day, a display flag and the share data.
/// </summary>
public class LoginBonusModel : Model
{
	public LoginBonusRewardModel[] rewards;
	public int day;
	public bool show;
	public ApiSocial.ShareBundle share_data;
}
