// Stand-in for the Prime31 Facebook plug-in's FacebookAndroid: a session that is open only when a test opens it.
public static class FacebookAndroid
{
	/// Test hook: the access token of an open Facebook session; null means not logged in.
	public static string TestAccessToken;

	public static bool isSessionValid()
	{
		return !string.IsNullOrEmpty(TestAccessToken);
	}

	public static string getAccessToken()
	{
		return TestAccessToken ?? string.Empty;
	}

	/// Answers at once through FacebookManager's events.
	public static void loginWithReadPermissions(string[] permissions)
	{
		if (isSessionValid())
			FacebookManager.OnSessionOpened();
		else
			FacebookManager.OnLoginFailed("Facebook is not available");
	}
}
