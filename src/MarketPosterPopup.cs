/*
 * Hides the poster when a held press falls outside a band HEIGHT units tall centred vertically on
 * screen, with both the press and the screen height scaled by the UIRoot pixel size adjustment.
 */
using UnityEngine;

public class MarketPosterPopup : Popup
{
	private const int HEIGHT = 820;
	private Vector3 mousePosition;
	
	void Update ()
	{
		if (Input.GetMouseButton (0)) {
			mousePosition = Input.mousePosition;
			mousePosition.y = mousePosition.y * ViewsManager.Instance._UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment;
			
			float realHeight = Screen.height * ViewsManager.Instance._UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment;
			float marginBottom = (realHeight - HEIGHT) / 2;
			
			if (mousePosition.y < marginBottom || mousePosition.y > HEIGHT + marginBottom){
				Hide (null);
			}
		}
	}
	
}
