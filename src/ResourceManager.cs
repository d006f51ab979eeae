using UnityEngine;

/// <summary>
/// Loads the game's art and data from Resources, by path (local resources) or by folder and
/// resource id, and hands it to the caller's handlers.
/// </summary>
public class ResourceManager
{
	/// <summary>
	/// Folder of the local resources under Resources.
	/// </summary>
	public static string localResourcePath = "Local";

	public static void Load<T>(string path, ResultHandler onResult) where T : Object
	{
		Load<T>(path, null, onResult);
	}

	/// <summary>
	/// Loads path, or defaultPath when path has nothing; onResult gets null when neither has.
	/// </summary>
	public static void Load<T>(string path, string defaultPath, ResultHandler onResult) where T : Object
	{
		Object data = Resources.Load(path, typeof(T));
		if (data == null && defaultPath != null) {
			data = Resources.Load(defaultPath, typeof(T));
		}
		onResult(path, data);
	}

	public static void Load<T>(string folder, string resourceId, ResultHandler onResult, FaultHandler onFault) where T : Object
	{
		Load<T>(folder, resourceId, new Responder(onResult, onFault));
	}

	/// <summary>
	/// Loads the resource folder/resourceId: Result with it, or Fault when there is none.
	/// </summary>
	public static void Load<T>(string folder, string resourceId, Responder responder) where T : Object
	{
		string path = folder + "/" + resourceId;
		Object data = Resources.Load(path, typeof(T));
		if (data != null) {
			responder.Result(path, data);
		} else {
			responder.Fault(path, "Resource not found: " + path);
		}
	}
}
