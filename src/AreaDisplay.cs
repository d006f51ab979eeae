/*
 * Shows one area's icon as locked or open, and makes its button clickable only when the area is
 * open and no event shuts it off; clicks go on to onAreaClick.
 */
using System;
using UnityEngine;

public class AreaDisplay : MonoBehaviour
{

	public UISprite backgroundSprite;

	public UILabel nameLabel;

	public UISprite nameBackgroundSprite;

	public UISprite lockSprite;

	[HideInInspector]
	public Area areaInfo;

	public UIEventListener.VoidDelegate onAreaClick;

	public void UpdateDisplay(Area area)
	{
		if(area == null) return;
		this.areaInfo = area;

		bool isOpen 	= this.areaInfo.IsOpen();

		// While an event runs, every area other than area 1000 counts as shut off, unless the
		// player is forced to the event area.
		bool hasEvent 	= EventManager.Instance.HasEvent && this.areaInfo.area_id != 1000 && !EventManager.Instance.IsForcedToEventArea;

		GameObject button = transform.FindChild("Button").gameObject;

		if(isOpen && !hasEvent)
		{
			// Removing before adding keeps a single handler when UpdateDisplay runs again for the
			// same button.
			UIEventListener.Get(button).onClick -= OnAreaIconClick;
			UIEventListener.Get(button).onClick += OnAreaIconClick;

			button.GetComponent<BoxCollider>().enabled = true;

			// Only area 1000 turns its Finger object on, and only when the player is not forced to
			// the event area.
			if(this.areaInfo.area_id == 1000 && !EventManager.Instance.IsForcedToEventArea)
			{
				transform.FindChild("Finger").gameObject.SetActive(true);
			}
		}
		else
		{
			UIEventListener.Get(button).onClick -= OnAreaIconClick;
			
			button.GetComponent<BoxCollider>().enabled = false;
		}

		this.nameLabel.text = this.areaInfo.name.ToUpper();

		// The lock shows exactly when the area is closed, whether or not an event runs.
		this.lockSprite.gameObject.SetActive(!isOpen);

		this.nameLabel.gameObject.SetActive(isOpen && !hasEvent);

		if(this.nameBackgroundSprite != null)
			this.nameBackgroundSprite.gameObject.SetActive(isOpen && !hasEvent);

		if(this.backgroundSprite != null)
			this.backgroundSprite.gameObject.SetActive(!isOpen);
	}

	private void OnAreaIconClick(GameObject go)
	{
		if(this.onAreaClick != null)
		{
			this.onAreaClick(go);
		}
	}
}
