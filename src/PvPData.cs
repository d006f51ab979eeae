/// <summary>
/// The fright club's data as the screens name it. The page data itself is PvPMainPageModel (held by
/// PvPState.pvpData); this keeps the weekly phase codes its int `status` takes.
/// </summary>
public class PvPData
{
	/// <summary>
	/// Weekly phases, in order: PREPARE (team page, deck choice), FIGHTING (pre-battle, 3 h), LOCK
	/// (battle, 48 h), then PREPARE again.
	/// </summary>
	public enum PvPStatus
	{
		PREPARE = 1,
		FIGHTING = 2,
		LOCK = 3,
	}
}
