/*
 * Marks one child of this object as the current page and every other child as another page. An
 * index at or past the child count leaves all sprites unchanged.
 */
using UnityEngine;

public class PageIndicator : GUIController
{
	public void setPage(int page)
	{
        if (page < gameObject.transform.childCount)
        {
            foreach (Transform t in gameObject.transform) {

                GUIHelper.SetUISprite(t.gameObject, "page_other", true);

            }

            GUIHelper.SetUISprite(gameObject.transform.GetChild(page).gameObject, "page_current", true);
        }
    }
}
