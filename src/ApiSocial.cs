/// <summary>
/// Social.
/// </summary>
public class ApiSocial{
	
	/// <summary>
	/// The mobage request token.
	/// </summary>
	public static string GetMobageRequestToken = "/oauth/start_session";
	
	/// <summary>
	/// The mobage access token.
	/// </summary>
	public static string GetMobageAccessToken = "/oauth/request_credential";
	
	/// <summary>
	/// The oauth2 request auth.
	/// </summary>
	public static string Oauth2RequestAuth = "/oauth2/auth";
	
	/// <summary>
	/// The oauth2 get token.
	/// </summary>
	public static string Oauth2GetToken = "/oauth2/token";
	
	/// <summary>
	/// The invitation.
	/// </summary>
	public static string Invitation = "/social/invite";
	
	/// <summary>
	/// The get reward.
	/// </summary>
	public static string GetReward = "/social/invite/reward";
	
	/// <summary>
	/// The share.
	/// </summary>
	public static string Share = "/social/share";

	/// <summary>
	/// This is the editor login path.
	/// </summary>
	public static string EditorLogin = "/editor/continue_login";
	public static string InitUser = "/user/guest";
	public static string RegisterUser = "/user/register";

	#region Models
	
	/// <summary>
	/// Share bundle.
	/// </summary>
	public class ShareBundle : Model {
		public string caption;
		public string message;
		public string link;
		public string image;
	}

	#endregion	
}
