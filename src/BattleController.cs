using UnityEngine;

/// <summary>
/// Empty placeholder; the battle screen adds no behaviour of its own.
/// </summary>
public class BattleController : GUIController
{

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
