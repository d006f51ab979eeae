/*
 * Lazily creates one GameObject named _ServerRequestPO carrying this component and marks it
 * DontDestroyOnLoad, so the same instance survives scene loads.
 */
using UnityEngine;

public class ServerProtocolPersistentObject : MonoBehaviour {

	private static ServerProtocolPersistentObject _instance;
	
	
	public static ServerProtocolPersistentObject Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("_ServerRequestPO");
				_instance = go.AddComponent<ServerProtocolPersistentObject>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}
}
