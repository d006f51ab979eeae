/*
 * Popup holding a deck-name input; closing destroys its GameObject.
 */
using UnityEngine;

public class SetDeckNamePopup : Popup
{
	public UIInput deckName;
	
	void Start ()
	{
		
	}
	
	void Update() 
	{
		
	}
	
	protected override void Close()
	{
		Destroy(gameObject);
	}
	
}
