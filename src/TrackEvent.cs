using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Logs analytics events: each becomes an AnalyticObject (with this run's session id) posted
/// through AnalyticAPI, when DevelopmentSettings.ENALBLE_ANALYTIC is on.
/// </summary>
public class TrackEvent
{
	private static TrackEvent _instance;

	public static TrackEvent Intance {
		get {
			if (_instance == null) {
				_instance = new TrackEvent();
			}
			return _instance;
		}
	}

	private string sessionId = Utility.GetDeviceTimerUniqueID();
	private AnalyticAPI api = new AnalyticAPI();

	/// <summary>
	/// The event is serialized before this returns, so callers may reuse their dictionaries.
	/// </summary>
	public void LogEvent(string eventName, AnalyticPositionConstant positionId,
		Dictionary<string, object> inputParams = null, Dictionary<string, object> outputParams = null)
	{
		if (!DevelopmentSettings.ENALBLE_ANALYTIC) return;

		AnalyticObject analyticObject = new AnalyticObject(eventName, positionId, inputParams, outputParams);
		analyticObject.sessionId = sessionId;
		api.ReadObject<ServerApiResponse<object>, object>(eventName, JsonWriter.Serialize(analyticObject),
			(error) => { Debug.Log("*** Analytic event not logged: " + error); });
	}
}
