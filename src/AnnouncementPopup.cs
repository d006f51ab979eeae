using System;
using UnityEngine;

public class AnnouncementPopup: Popup {
	
	public UILabel lblDescription;
	public Action ClosePopupCallback;
	
	public string description;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	protected override void Close()
	{
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Swiping up only raises the callback; it does not close the popup itself.
	/// </summary>
	void OnSwipeUp()
	{
		if (ClosePopupCallback != null) ClosePopupCallback();
	}
}
