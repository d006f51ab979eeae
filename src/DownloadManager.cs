using UnityEngine;
using System.Collections;

/// <summary>
/// Downloads URLs through WWW and hands the finished request (in an AsyncToken) to a Responder.
/// It lives on a hidden object kept across scenes, made on first use; HttpRequest runs its
/// requests on it too.
/// </summary>
public class DownloadManager : MonoBehaviour
{
	private static DownloadManager _instance;

	public static DownloadManager Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("DownloadManager");
				go.hideFlags = HideFlags.HideInHierarchy;
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<DownloadManager>();
			}
			return _instance;
		}
	}

	public void Load(string url, Responder responder)
	{
		StartCoroutine(Download(url, responder));
	}

	private IEnumerator Download(string url, Responder responder)
	{
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			responder.Result(url, new AsyncToken(www));
		} else {
			responder.Fault(url, www.error);
		}
	}
}
