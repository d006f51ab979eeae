using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Sends the game's API requests through WWW with the shared header table. The reply text goes to
/// OnSuccess; a failure goes to OnFailure as an ApiError (TIMEOUT, CONNECTION, the HTTP status with
/// the server's message, BAD_JSON_FORMAT).
/// </summary>
public class HttpRequest
{
	public delegate void OnSuccess(object response);
	public delegate void OnFailure(object error);
	/// <summary>
	/// Any HTTP reply: success is a 2xx status, response the body text.
	/// </summary>
	public delegate void OnComplete(bool success, string response);

	/// <summary>
	/// Seconds (real time) before a request is given up as TIMEOUT.
	/// </summary>
	public const float TIMEOUT_SECONDS = 30f;

	private static Hashtable _header = new Hashtable();

	/// <summary>
	/// The headers sent with every request.
	/// </summary>
	public static Hashtable Header {
		get { return _header; }
	}

	/// <summary>
	/// Adds the entries to the header table, replacing those of the same name.
	/// </summary>
	public static void AddHeader(Hashtable header)
	{
		foreach (DictionaryEntry entry in header) {
			_header[entry.Key] = entry.Value;
		}
	}

	/// <summary>
	/// Replaces the whole header table.
	/// </summary>
	public static void SetHeader(Dictionary<string, string> header)
	{
		_header = new Hashtable();
		foreach (KeyValuePair<string, string> entry in header) {
			_header[entry.Key] = entry.Value;
		}
	}

	/// <summary>
	/// POSTs the form fields (none when form is null) to url; the form is read before this returns.
	/// </summary>
	public void AsyncRequest(string url, OnSuccess onSuccess, OnFailure onFailure,
		Dictionary<string, string> form = null, RequestType requestType = RequestType.POST)
	{
		Send(url, form, requestType, onFailure, (www) => {
			ApiError error = string.IsNullOrEmpty(www.error) ? CheckJson(www.text) : HttpError(www);
			if (error == null) {
				if (onSuccess != null) onSuccess(www.text);
			} else if (onFailure != null) {
				onFailure(error);
			}
		});
	}

	/// <summary>
	/// As above, but every HTTP reply goes to onComplete; onFailure gets only timeouts and
	/// connection failures.
	/// </summary>
	public void AsyncRequest(string url, OnComplete onComplete, OnFailure onFailure,
		Dictionary<string, string> form = null, RequestType requestType = RequestType.POST)
	{
		Send(url, form, requestType, onFailure, (www) => onComplete(string.IsNullOrEmpty(www.error), www.text));
	}

	private void Send(string url, Dictionary<string, string> form, RequestType requestType, OnFailure onFailure, Action<WWW> onReply)
	{
		Hashtable headers = new Hashtable();
		byte[] postData = null;
		if (form != null && requestType == RequestType.POST) {
			WWWForm wwwForm = new WWWForm();
			foreach (KeyValuePair<string, string> field in form) {
				wwwForm.AddField(field.Key, field.Value);
			}
			postData = wwwForm.data;
			headers = wwwForm.headers;
		}
		foreach (DictionaryEntry entry in _header) {
			if (entry.Value != null) headers[entry.Key] = entry.Value.ToString();
		}
		WWW www = new WWW(url, postData, headers);
		DownloadManager.Instance.StartCoroutine(Wait(www, onFailure, onReply));
	}

	private IEnumerator Wait(WWW www, OnFailure onFailure, Action<WWW> onReply)
	{
		float start = Time.realtimeSinceStartup;
		while (!www.isDone) {
			if (Time.realtimeSinceStartup - start > TIMEOUT_SECONDS) {
				www.Dispose();
				if (onFailure != null) onFailure(new ApiError((int)ApiError.ErrorCode.TIMEOUT, "Request timed out"));
				yield break;
			}
			yield return null;
		}
		if (!string.IsNullOrEmpty(www.error) && HttpStatus(www) == 0) {
			if (onFailure != null) onFailure(new ApiError((int)ApiError.ErrorCode.CONNECTION, www.error));
		} else {
			onReply(www);
		}
	}

	/// <summary>
	/// WWW's error of an HTTP reply starts with its status, e.g. "404 Not Found"; 0 when there was
	/// no reply.
	/// </summary>
	private static int HttpStatus(WWW www)
	{
		int status;
		if (www.error.Length >= 3 && int.TryParse(www.error.Substring(0, 3), out status)) return status;
		return 0;
	}

	/// <summary>
	/// The server's {code, message} when the body has them, else the HTTP status and WWW's error.
	/// </summary>
	private static ApiError HttpError(WWW www)
	{
		ApiError error = null;
		try {
			error = JsonReader.Deserialize<ApiError>(www.text);
		} catch (Exception) {
		}
		if (error == null) error = new ApiError();
		if (error.code <= 0) error.code = HttpStatus(www);
		if (string.IsNullOrEmpty(error.message)) error.message = www.error;
		return error;
	}

	private static ApiError CheckJson(string text)
	{
		try {
			JsonReader.Deserialize(text, typeof(object));
			return null;
		} catch (Exception) {
			return new ApiError((int)ApiError.ErrorCode.BAD_JSON_FORMAT, "Bad JSON format");
		}
	}
}
