/*
 * Drives one market tile. SetActive fills the description from the assigned item, loads the tagged
 * item image, and binds taps on the image to OnClick. marketItem and OnClick must be set before
 * SetActive is called.
 */
using System;
using UnityEngine;

public class FarmerMarketItemController : MonoBehaviour {

    public GameObject description;
    public GameObject image;
    public MarketItemModel marketItem;

    /// <summary>
    /// Read when the tap happens rather than when SetActive binds it, so reassigning this later
    /// still takes effect.
    /// </summary>
    public Action<MarketItemModel> OnClick;

    public void SetActive()
    {
        description.GetComponent<UILabel>().text = marketItem.description;
        description.GetComponent<UILabel>().font.verticalSpacing = -10;
        // A description containing a newline moves the label to y = -107 to make room for the
        // second line.
        if (marketItem.description.IndexOf("\n") != -1)
        {
            Vector3 descriptionPosition = description.transform.localPosition;
            descriptionPosition.y = -107;
            description.transform.localPosition = descriptionPosition;
        }
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(marketItem.IconTag,
                               DevelopmentSettings.GetDefaultResourcePath("market"),
                               delegate(string url, System.Object data)
                               {

                                   if (data != null)
                                   {

                                       image.GetComponent<UITexture>().mainTexture = (Texture)(data as Texture2D);

                                   }
                               }
                );
        }
        else
        {
            GUIHelper.SetTexture(image, "FarmerMarket_PumpkinTag", marketItem.ResourceId, SetTexture.MarketItemPlaceHolder);
        }
        UIEventListener.Get(image).onClick = delegate(GameObject go)
        {
            // Throws if OnClick was never assigned.
            OnClick(marketItem);
        };
    }
}
