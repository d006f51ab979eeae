using System;

/// <summary>
/// Server api structure.
/// </summary>
[Serializable]
public class ServerApiResponse<T> 
{
	/// <summary>
	/// The HTTP status code is kept apart from app_status, which carries the API status.
	/// </summary>
	public int code; // HTTP Status code
	public string error;
	public int app_status; // API status code
	public string app_message;
	
	public ExtraData extra;
	public string message;
	public T data; // To be serialized
	
}

public class ExtraData {
	public string app_url; // app update url
	/// <summary>
	/// Server time in seconds; each response stores it as ServerTime.
	/// </summary>
	public long current_time;
}
