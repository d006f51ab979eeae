/*
 * Holds an integer code and a message for a failed request. Codes come from ErrorCode, and the
 * checks below sort errors by whether the code is below 500.
 */
using UnityEngine;

public class ApiError
{
	// error code
	public enum ErrorCode
	{
		UNKNOWN = -1,
		TIMEOUT = 1,
		CONNECTION = 2,
		TIME_SYNC = 3,
		BAD_JSON_FORMAT = 20,
		BAD_JSON_CAST_TYPE = 30,
		NATIVE_ERROR = 50,
		APP_STATUS_ABNORMAL = 60,
		INTERNAL_SERVER_ERROR = 500,
		BAD_GATEWAY = 502,
		SERVER_UNKNOWN_ERROR = 900,
	}

	public int code;
	public string message;

	public ApiError(int code)
	{
		this.code = code;
		this.message = string.Empty;
	}

	public ApiError(int code, string message)
	{
		this.code = code;
		this.message = message;
	}

	/// <summary>
	/// Defaults to UNKNOWN (-1), which IsClientError counts as a client error.
	/// </summary>
	public ApiError()
	{
		this.code = (int)ErrorCode.UNKNOWN;
		this.message = string.Empty;
	}

	public override string ToString ()
	{
		// Outside Release mode the code is shown too: code 502 with message "x" gives "Error code:
		// 502", then "Message:x" on a new line.
		if (DevelopmentSettings.mode != DevelopmentSettings.ServerType.Release)
            return string.Format("Error code: {0}\nMessage:{1}", code, message);

        return message;
	}

    /// <summary>
    /// Matches by code: any code of 500 or above counts as a server error.
    /// </summary>
    public bool IsServerError()
    {
		return code >= (int)ErrorCode.INTERNAL_SERVER_ERROR;
    }

	public bool IsClientError()
	{
		return code < (int)ErrorCode.INTERNAL_SERVER_ERROR;
	}

	/// <summary>
	/// Ignores code and message and reads only the device's current reachability.
	/// </summary>
	public bool IsInternetConnectionError () {
		return Application.internetReachability == NetworkReachability.NotReachable;
	}
}
