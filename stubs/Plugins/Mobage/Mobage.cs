// Stand-in for the Mobage SDK (sign-in, people, auth, notifications, balance): answers a local user at once.
using System;
using UnityEngine;

namespace Mobage
{
	public enum ServerEnvironment { Staging }
	public enum SimpleAPIStatus { Success, Failed, SUCCESS = Success }
	public enum CancelableAPIStatus { Success, Canceled, Failed }

	public class Error
	{
		public int code;
		public string localizedDescription;
		public string description;

		public Error(int code, string text)
		{
			this.code = code;
			localizedDescription = description = text;
		}
	}

	public class User
	{
		public string uid;
		public string nickname;
	}

	public static class Mobage
	{
		/// <summary>
		/// Only logs the call: the client key and secret are ignored, while the real SDK sets
		/// itself up with them.
		/// </summary>
		public static void initializeMobageWithStandardParameters(ServerEnvironment environment, string appId, string version, string clientKey, string clientSecret)
		{
			Debug.Log("Mobage: initialized " + appId + " " + version + " (" + environment + ")");
		}
	}

	public static partial class SocialService
	{
		public delegate void executeLogin_onCompleteCallback(CancelableAPIStatus status, Error error);
		public delegate void executeLogout_onCompleteCallback(SimpleAPIStatus status, Error error);
		public delegate void getCurrentBalanceDetails_onCompleteCallback(SimpleAPIStatus status, Error error, int imageWidth, string currencyName, string currencyIconUrl, string balanceImageUrl);

		public class BalanceUpdateNotification
		{
		}

		// A 1x1 PNG: the balance text image is drawn by the platform, which is not here.
		const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

		internal static User current;

		/// Signs in the local user: uid and nickname from MOBAGE_UID / MOBAGE_NICKNAME.
		public static void executeLogin(executeLogin_onCompleteCallback onComplete)
		{
			// Signs in at once with no sign-in screen, unlike the real SDK, which shows the
			// platform's login.
			current = new User {
				uid = Environment.GetEnvironmentVariable("MOBAGE_UID") ?? "1000001",
				nickname = Environment.GetEnvironmentVariable("MOBAGE_NICKNAME") ?? "Player"
			};
			onComplete(CancelableAPIStatus.Success, null);
		}

		public static void executeLogout(executeLogout_onCompleteCallback onComplete)
		{
			current = null;
			onComplete(SimpleAPIStatus.Success, null);
		}

		public static void _showCommunityUI()
		{
			Debug.Log("Mobage: community UI requested");
		}

		public static void getCurrentBalanceDetails(int missionId, getCurrentBalanceDetails_onCompleteCallback onComplete)
		{
			if (current == null)
			{
				onComplete(SimpleAPIStatus.Failed, new Error(401, "Not logged in"), 0, null, null, null);
				return;
			}
			onComplete(SimpleAPIStatus.Success, null, 1, "MobaCoin", string.Empty, "data:image/png;base64," + BlankPng);
		}
	}

	public static class People
	{
		public delegate void getCurrentUser_onCompleteCallback(SimpleAPIStatus status, Error error, User user);

		public static void getCurrentUser(getCurrentUser_onCompleteCallback onComplete)
		{
			if (SocialService.current == null)
				onComplete(SimpleAPIStatus.Failed, new Error(401, "Not logged in"), null);
			else
				onComplete(SimpleAPIStatus.Success, null, SocialService.current);
		}
	}

	public static class Auth
	{
		public delegate void authorizeToken_onCompleteCallback(SimpleAPIStatus status, Error error, string verifier);

		/// The verifier for a request token is "verifier-" followed by the token.
		public static void authorizeToken(string token, authorizeToken_onCompleteCallback onComplete)
		{
			if (SocialService.current == null || string.IsNullOrEmpty(token))
				onComplete(SimpleAPIStatus.Failed, new Error(401, "Token not authorized"), null);
			else
				onComplete(SimpleAPIStatus.Success, null, "verifier-" + token);
		}
	}

	public static class RemoteNotification
	{
		public delegate void setRemoteNotificationsEnabled_onCompleteCallback(SimpleAPIStatus status, Error error);

		static bool enabled = true;

		public static void setRemoteNotificationsEnabled(bool enabled, setRemoteNotificationsEnabled_onCompleteCallback onComplete)
		{
			// Only stores the flag and answers Success at once; unlike the real SDK, it contacts
			// no notification server.
			RemoteNotification.enabled = enabled;
			onComplete(SimpleAPIStatus.Success, null);
		}
	}
}
