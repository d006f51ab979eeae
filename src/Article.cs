/*
 * Holds a private placeId; Start, Update and GotoScene are empty.
 */
using UnityEngine;

public class Article : MonoBehaviour
{
    private int placeId;

	void Start () {
	
	}

    public void GotoScene(GameObject go)
    {
    }

	void Update () {
	
	}
}
