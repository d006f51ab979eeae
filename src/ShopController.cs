using UnityEngine;

/// <summary>
/// Shop screen with no behaviour of its own yet.
/// </summary>
public class ShopController : GUIController 
{

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}

}
