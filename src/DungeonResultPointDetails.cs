using UnityEngine;

/// <summary>
/// Empty component; it has no behaviour.
/// </summary>
public class DungeonResultPointDetails : MonoBehaviour {

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
