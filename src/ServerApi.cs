/*
 * Turns relative API paths into versioned URLs and sends them through HttpRequest, deserializing
 * each JSON reply into ServerApiResponse<V> and handing its data to the caller. The shared
 * Instance holds the base URL, the last server time and its offset from the device clock, and a
 * count of requests in flight that IsLoading reads. UpdateHeader, run by the constructor, installs
 * the common request headers. The ReadObject overloads wrap their input as a "data" parameter and
 * meet in the dictionary overload, which consults SimpleApiCache, sends, and routes failures to
 * logging, a retry prompt, or the caller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx;
using JsonFx.Json;

/// <summary>
/// Generic Api structure.
/// </summary>
public class ServerApi
{    
	private static ServerApi _instance;
	private Version _version;
	private Mode _mode;
	
	/// <summary>
	/// The base service that depends on 'version' and 'mode' enums
	/// </summary>
	private string _baseService;
		
	/// <summary>
	/// Last current_time from a non-cached reply, exposed through ServerTime.
	/// </summary>
	private long serverTime;
	/// <summary>
	/// Sent as the data parameter when a request has no payload.
	/// </summary>
	public static string EMPTY_JSON = "{}";
	
	/// <summary>
	/// Read only by UpdateHeader in this class, so new values reach the header table on its next
	/// run.
	/// </summary>
	public static String mobageUid = null;
    public static String mobageNick = null;

	private GelfLog.IGrayLog internalLog;
	
	private int numberOfApiCall;
	
	/// <summary>
	/// Server time minus device time, recomputed on each non-cached reply.
	/// </summary>
	private double diffTime;
	
	/// <summary>
	/// Created lazily and recreated whenever the held logger is null or not a GrayLog, each time
	/// tagged with the device's unique id.
	/// </summary>
	public GelfLog.IGrayLog ServerLog {
		get {
			if(internalLog == null || !(internalLog is GelfLog.GrayLog)) {
				internalLog = GelfLog.GrayLogManager.GetLogger(typeof(ServerApi));
				internalLog.SetUUID(Utility.GetUniqueID());
			}
			return internalLog;
		}
	}
	
	/// <summary>
	/// Built on first access from the DevelopmentSettings version and mode; later callers share
	/// this instance and its counters.
	/// </summary>
	public static ServerApi Instance {
		get {
			if(_instance == null) {
				_instance = new ServerApi(DevelopmentSettings.version, DevelopmentSettings.mode);
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// The enum name forms the URL version segment, for example v1.
	/// </summary>
	public enum Version
	{
		v1
	}
	
	public enum Mode 
	{
		production,
		stage,
		dev,
		local
	}
	// Constructor
	public ServerApi (Version v, Mode m) {
		
		_version = v;
		_mode = m;
		
		// Generate a string for sending requests 
		_baseService = DevelopmentSettings.rootUrl + "/" + _version.ToString() ;
		
		// Headers are installed here, so creating the instance is enough for later requests to
		// carry the common headers.
		UpdateHeader();
	}
	
	/// <summary>
	/// Example: with root URL R and version v1 the base is R/v1, so "/user" yields R/v1/user; api
	/// must begin with a slash.
	/// </summary>
	public string GetApiUrl(string api) {
		return _baseService + api;
	}
	
	
	/// <summary>
	/// Values are read when this runs, and the uid, nick and social token headers are added only
	/// when non-empty; Hashtable.Add throws on a repeated key, so each header name appears once.
	/// </summary>
	public void UpdateHeader() {
		
		Hashtable Header = new Hashtable();
		
		Header.Add ("ZERO-ACCEPT-LANGUAGE", "en");
		Header.Add ("ZERO-UUID",Utility.GetUniqueID());
		Header.Add ("ZERO-DEVICE-TYPE", Utility.GetDeviceType().ToString());
		
		Header.Add ("ZERO-DEVICE-MODEL", SystemInfo.deviceModel);
		Header.Add ("ZERO-DEVICE-SYSTEM-VERSION",SystemInfo.operatingSystem);
		Header.Add ("ZERO-DEVICE-NAME", SystemInfo.deviceName);
		
		Header.Add ("ZERO-APP-VERSION",DevelopmentSettings.APP_VERSION);
		Header.Add ("ZERO-APP-KAGI","123456789AZ");
		Header.Add ("AUTHORIZATION", SessionManager.Instance.GetOauth2AccessToken());
		if(!string.IsNullOrEmpty(mobageUid))
		{
			Header.Add ("ZERO-UID", mobageUid);
		}
        if (!string.IsNullOrEmpty(mobageNick))
        {
            Header.Add("ZERO-NICK", mobageNick);
        }
		
		if(!String.IsNullOrEmpty(SessionManager.Instance.FacebookAccessToken))
		{
			Header.Add("ZERO-FACEBOOK-ACCESS-TOKEN", SessionManager.Instance.FacebookAccessToken);
		}
		
		HttpRequest.AddHeader(Header);
	}
	
	public double DiffTime {
		get { return diffTime; }
	}
	
	public long ServerTime {
		get { return serverTime; }
	}
	
    public void ReadObject<T, V>(string api, string jsonParam, HttpRequest.OnFailure onFailure = null,
	 HttpRequest.OnSuccess onSuccess = null, RequestType requestType = RequestType.POST)
		where T : ServerApiResponse<V>
		where V : class
	{
		// Each call builds its own parameter dictionary, so a pending request keeps its own
		// contents.
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// Within this overload a null or empty jsonParam becomes the empty JSON object, so data is
		// never empty.
		if(string.IsNullOrEmpty(jsonParam))
		{
			dict.Add("data",EMPTY_JSON);
		}
		else
		{
			dict.Add("data",jsonParam);
		}
		ReadObject<T,V>(api,onFailure,onSuccess,dict,requestType);
	}
	
	public void ReadObject<T, V>(string api, Model postData, HttpRequest.OnFailure onFailure = null,
	 HttpRequest.OnSuccess onSuccess = null, RequestType requestType = RequestType.POST)
		where T : ServerApiResponse<V>
		where V : class
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// A null model is sent as the empty JSON object; otherwise the model's string form is
		// sent.
		if(postData != null)
		{
			dict.Add("data",postData.ToString());	
		}
		else
		{
			dict.Add("data",EMPTY_JSON);	
		}
		ReadObject<T,V>(api,onFailure,onSuccess,dict,requestType);
	}
	
	
	/// <summary>
	/// Reads the API response.
	///  Deserializes the response to the specified class
	/// </summary>
	/// <param name='api'>
	/// Api String.
	/// </param>
	/// <typeparam name='T'>
	/// The 1st type parameter.
	/// </typeparam>
	/// <typeparam name='V'>
	/// The 2nd type parameter.
	/// </typeparam>
    public void ReadObject<T, V>(string api, HttpRequest.OnFailure onFailure = null, 
        HttpRequest.OnSuccess onSuccess = null,
		Dictionary<string, string> paramters = null,
		RequestType requestType = RequestType.POST)
		where T : ServerApiResponse<V>
		where V : class
    {
		// The cache key pairs the api path with a hash of the parameter contents; a null
		// dictionary uses 0.
		int hashCode = 0;
		// XOR combines one hash per key/value pair, so the result does not depend on enumeration
		// order; an empty dictionary also gives 0. Example: the single pair data/{} hashes the
		// text data, a newline, then {}.
		if(paramters != null) {
			foreach(KeyValuePair<string, string> kv in paramters) {
				hashCode ^= (kv.Key + "\n" + kv.Value).GetHashCode();
			}
		}
		
		// On a cache hit the success callback gets the cached object at once, no request is
		// counted, and server time is not updated.
		if(DevelopmentSettings.ENABLE_API_CACHE)
		{
			V cacheObject = SimpleApiCache.Instance.GetCacheObject<V>(api, hashCode);
			if(cacheObject != null) {
				if(onSuccess != null) 
					onSuccess(cacheObject);
				return;
			}
		}
		
		
		// Counted before sending so IsLoading reports true until a callback counts it back down.
		++numberOfApiCall;
		
		string url = GetApiUrl (api);
		new HttpRequest ().AsyncRequest (url, (obj) => {
			if (obj is string)
			{
					T data = JsonReader.Deserialize<T>((string)obj);
					
					// The reply is cached under the captured api and hashCode, and the server
					// clock recorded, before app_status is checked.
					SimpleApiCache.Instance.SetCache(api, hashCode, data.data as Model);
					serverTime = data.extra.current_time;
					
					long appTime = (long) Utility.ConvertToUnixTimestamp(DateTime.Now);
					// Example: server 1000 and device 990 give 10, a positive value meaning the
					// server clock is ahead.
					diffTime =  (double) (serverTime - appTime);
				
					
					// Check if the version of the app is still valid
					if(data.app_status == 401 ) {
						// App status 401 shows the upgrade prompt instead of calling onSuccess.
						ShowUpgradeMessageBox(data.extra.app_url);
					} else if(data.app_status == 490) {
						// Status 490 formats the localized text with the floored offset as its
						// first argument and, on OK, sends the user to the main menu; onSuccess is
						// not called.
						string message = LocalizationText.GetText ("INVALID_ACCESS_TOKEN");
						object[] replacements = {(long) Math.Floor(diffTime) };
						message = string.Format(message, replacements);
						ShowInvalidEventTimeMessage(message);
					}
					else {
						if(onSuccess != null) 
							onSuccess (data.data);
					}
					--numberOfApiCall;
			}
			
		}, (error) => {
			--numberOfApiCall;
			
			// The failure object is cast directly to ApiError.
			ApiError apierr = (ApiError)error;
			
			
			//if internet its a server error then
			if(apierr.IsServerError() || (apierr.IsClientError() 
				&& !apierr.IsInternetConnectionError())) {
				
				// Server errors, and client errors that are not connection errors, reach the
				// caller's onFailure and are also logged.
				NotifyError(onFailure, api, paramters, apierr);
				
			} else if(apierr.IsInternetConnectionError() && 
				api != ApiBundleList.resource) {
				
				// A lost connection on any route but the bundle list shows a prompt whose OK
				// reruns ReadObject with the same arguments, so the cache is checked again and the
				// counter increments afresh.
				ShowErrorMessage(LocalizationText.GetText(
					"NO_INTERNET_CONNECTION"), () => {
					ReadObject<T, V>(api, 
						onFailure,
						onSuccess, 
						paramters,
						requestType);					
				});
			} else {
				// Remaining failures, including connection errors on the bundle list route, only
				// reach onFailure and are not logged.
				if(onFailure != null)	 onFailure(error);
			}
			
		}, paramters, requestType);
    }
	
	public bool IsLoading()
	{
		// Cache hits return before the counter is raised, so they never affect this.
		return numberOfApiCall > 0;
	}
		
	/// <summary>
	/// Guards ShowErrorMessage so only one connection prompt is open at a time.
	/// </summary>
	private bool isShowingErrorMsg = false;
	
	private void NotifyError(HttpRequest.OnFailure cbfn, string url, 
		Dictionary<string, string> param, ApiError error) {
		
		// The caller's failure handler runs first, then the error is logged.
		if(cbfn != null) cbfn(error);
		LogError(url, param, error);
		
	}
	
	private void LogError(string url, Dictionary<string, string> param, ApiError error) {
				
		string logData = "Api Error";
		logData += "\nUrl: " + url;
		// Copies the shared header table so removing the authorization and social token entries
		// leaves the live headers intact.
		Hashtable logHeader = new Hashtable(HttpRequest.Header);
		logHeader.Remove("AUTHORIZATION");
		logHeader.Remove("ZERO-FACEBOOK-ACCESS-TOKEN");
		logData += "\nHeader: " + JsonWriter.Serialize(logHeader);
		
		if(param != null)
			logData += "Params: " + JsonWriter.Serialize(param);
			
		logData += "\nError: " + error.ToString();
		ServerLog.Error(logData);
		
	}
	
	/// <summary>
	/// Hides the spinner and shows a box whose OK opens the update URL taken from the response.
	/// </summary>
	private void ShowUpgradeMessageBox(string appurl) {
		ViewsManager.Instance.HideLoadingSpiner(false);
		
		MessageBox.Show ("Did you know?", "New version now available with updates!",
			"OK", null, false, 
			()=>{Application.OpenURL(appurl);}, null,null);
	
	}
	/// <summary>
	/// Shows some message to the user when their internet connection is unavailable or something
	/// that prevent from doing server socket connections is failed
	/// </summary>
	private void ShowErrorMessage(string message, System.Action callback) {

		// Overlay state is saved and the spinner hidden before the guard check, so both happen
		// even when a prompt is already open and the new callback is dropped.
		ViewsManager.Instance.SaveOverlayState();
		ViewsManager.Instance.HideLoadingSpiner(false);
		
		if(isShowingErrorMsg) {
			return;
		} else {
			isShowingErrorMsg = true;
		}
		
		// Shown one frame later; OK restores the saved overlay only if the loading overlay is
		// current, clears the guard, then runs the retry callback.
		SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() => {
			MessageBox.Show ("Whoops", message,
			"OK", null, false, () => {
				
				if(ViewsManager.Instance.CurrentOverlayType == OverlayController.OverlayType.Loading) {
					ViewsManager.Instance.RestoreOverlayState();	
				}
				
				isShowingErrorMsg = false;
				if(callback != null) {callback();}
				
			}, null,null);
		});
	}

	/// <summary>
	/// Hides the spinner and, on OK, switches to the main menu state.
	/// </summary>
	private void ShowInvalidEventTimeMessage(string message){
		ViewsManager.Instance.HideLoadingSpiner(false);
		MessageBox.Show ("Whoops", message,
		                 "OK", null, false, 
		                 () => {
			State.setState(MainMenuState.Instance, null, false, false);
		}, null,null);
	}
	
	/// <summary>
	/// Gets the API URL, including event-specific prefixes
	/// </summary>
	/// <returns>The API URL, including event-specific prefixes.</returns>
	/// <param name="type">The type of API</param>
	public static string GetApiUrl(ServerApiType type) {
		
		// Types without a case leave the path empty, so only the event prefix is returned.
		string partialUrl = String.Empty;
		switch(type) {
		case ServerApiType.Adventure:
			partialUrl = ApiAdventure.Api;
			break;
		case ServerApiType.AdventureArea:
			partialUrl = ApiAdventure.ApiArea;
			break;
		case ServerApiType.AdventureStage:
			partialUrl = ApiAdventure.ApiStage;
			break;
		case ServerApiType.AdventureDungeon:
			partialUrl = ApiDungeonData.Api;
			break;
		case ServerApiType.DungeonExplore:
			partialUrl = ApiDungeonFinishedBox.Api;
			break;
		case ServerApiType.DungeonEscape:
			partialUrl = ApiDungeonEscape.Api;
			break;
		case ServerApiType.DungeonClear:
			partialUrl = ApiDungeonFinished.Api;
			break;
		case ServerApiType.DungeonAwakenSkill:
			partialUrl = ApiAwakenSkillConfirmation.Api;
			break;
		case ServerApiType.EventInfo:
			partialUrl = ApiEventInfo.Info;
			break;
		case ServerApiType.EventReward:
			partialUrl = ApiEventInfo.Reward;
			break;
		}
		
		// Every type except Adventure passes true as the second argument. Example: DungeonEscape
		// returns the current event's prefix followed by /adventure/dungeon/escape.
		string prefix = EventManager.Instance.GetEventApiUrlPrefix(
			EventManager.Instance.GetCurrentEventType(), 
			!(type == ServerApiType.Adventure));
		
		partialUrl = prefix + partialUrl;
		
		return partialUrl;
	}
}
