using UnityEngine;
using System;

/// <summary>
/// Wraps the device extras: sharing on Facebook and showing web pages.
/// </summary>
public class EtcWrapper
{
	private const string kFacebookShareUrl = "https://www.facebook.com/sharer/sharer.php?u=";

	private static EtcWrapper _instance;
	private ApiSocial.ShareBundle pendingShare;
	private bool initialized = false;

	public static EtcWrapper Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new EtcWrapper();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Listens for the Facebook session, so a share asked for before login goes out once the user
	/// has logged in.
	/// </summary>
	public void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		FacebookManager.sessionOpenedEvent += OnFacebookSessionOpened;
		FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
	}

	/// <summary>
	/// Shares the bundle's link on Facebook, logging in first when there is no session.
	/// </summary>
	public void PostFacebook(ApiSocial.ShareBundle share)
	{
		if (share == null)
		{
			return;
		}
		pendingShare = share;
		if (FacebookAndroid.isSessionValid())
		{
			OnFacebookSessionOpened();
		}
		else
		{
			FacebookAndroid.loginWithReadPermissions(new string[] { "email" });
		}
	}

	private void OnFacebookSessionOpened()
	{
		if (pendingShare == null)
		{
			return;
		}
		ApiSocial.ShareBundle share = pendingShare;
		pendingShare = null;
		Debug.Log("Share on Facebook: " + share.caption + " / " + share.message);
		OpenWebView(kFacebookShareUrl + Uri.EscapeDataString(share.link ?? string.Empty), true);
	}

	private void OnFacebookLoginFailed(string error)
	{
		Debug.Log("Facebook login failed: " + error);
		pendingShare = null;
	}

	/// <summary>
	/// There is no in-app web view here, so the page opens through the system either way.
	/// </summary>
	public static void OpenWebView(string url, bool external)
	{
		Application.OpenURL(url);
	}
}
