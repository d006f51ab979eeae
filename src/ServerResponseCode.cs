/*
 * Explicit status codes: OK is 200, and the rest cover authorization, server, user-data and
 * event-time failures.
 */
using UnityEngine;

public enum ServerResponseCode
{
	OK = 200,

	MOBAGE_UNAUTHORIZED = 401,
	SERVER_UNAVAILABLE = 500,
	SERVER_EXCEPTION = 501,
	SERVER_ERROR = 502,

	SERVER_UNAUTHORIZED = 490,
	SERVER_ACCESS_DENIED = 491,
	
	USER_NOT_REGISTERED = 606,
	USER_DATA_WRONG = 600,

	INVALID_EVENT_TIME = 10000,
}
