public class ApiFarmerMarket : Model {

	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public static string Load {
		// These are the market paths; the poster and market ids form the body.
		get {
			return "/market";
		}
	}
	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public static string Poster {
		get {
			return "/market/view_poster";
		}
	}
	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public static string Gacha {
		get {
			return "/market/gacha";
		}
	}
	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	
	public static string newest_gacha {
		// The lowercase name is the one callers must use.
		get {
			return "/market/newest_gacha_monsters";
		}
	}
	
	public int[] poster_ids;
	public int poster_id;
	public int market_id;

}
