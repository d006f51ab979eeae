/// <summary>
/// The fusion screen's menu of listings. Its Action codes are the int buttonAction a listing gives
/// its FusionMonsterCell cards: home 0, material picking 1, the confirm listing 2 and the sale
/// page 4.
/// </summary>
public static class FusionFlashMenu
{
	public enum Action
	{
		Home = 0,
		Fusion = 1,
		Evolve = 2,
		Sell = 4
	}
}
