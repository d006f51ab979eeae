// Stand-in for the Prime31 Facebook plug-in's FacebookManager: the session events.
using System;

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<string> loginFailedEvent;

	internal static void OnSessionOpened()
	{
		if (sessionOpenedEvent != null)
			sessionOpenedEvent();
	}

	internal static void OnLoginFailed(string error)
	{
		if (loginFailedEvent != null)
			loginFailedEvent(error);
	}
}
