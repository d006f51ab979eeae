/*
 * Exposes a gift row's NGUI sprites, texture and labels for other code to fill.
 */
using UnityEngine;

public class GiftCell : MonoBehaviour
{
    public UISprite bg;
    public UISprite receivedIcon;
    public UISprite giftImageSprite;
	public UITexture giftImageTexture;
	public UILabel giftName;
    public UILabel description;
    public UILabel date;

	void Start () {
	
	}

	void Update () {
	
	}
}
