using UnityEngine;

/// <summary>
/// A click handler on the warning's OK button that hides every network warning.
/// </summary>
public class CloseMessageBox : MonoBehaviour {
	public NetworkStatus netStatusManager;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
	{
		netStatusManager.HideWarningUI();
	}
}
