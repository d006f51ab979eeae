using UnityEngine;

/// <summary>
/// Attached to each category row so click handlers can read its item and row position.
/// </summary>
public class HelpItemBehavior : MonoBehaviour {

    public HelpItem helpItem;

    public int index;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
