/*
 * Confirmation popup. On Start it hands its gacha and quit buttons to the assigned listeners, and
 * on Close it runs CloseCallback and then destroys itself.
 */
using UnityEngine;

public class MarketConfirmPopup : Popup
{
	public delegate void doClickButton(GameObject button);

	public UILabel      txtCost;
	public UITexture    imgMarketItem;

	public GameObject   btnGacha;
	public GameObject   btnQuit;

	public doClickButton    	btnGachaListener;
	public doClickButton    	btnQuitListener;

    public System.Action CloseCallback;

    void Start()
    {
		// Each listener is called once with its button, so listeners must be assigned before Start
		// runs.
		if (btnGachaListener != null)
		{
			btnGachaListener(this.btnGacha);
		}

		if (btnQuitListener != null)
		{
			btnQuitListener(this.btnQuit);
		}
    }
    
    // Update is called once per frame
	void Update () {

	}

    protected override void Close()
    {
        if (CloseCallback != null)
        {
            CloseCallback();
        }
		Destroy(this.gameObject);
		return;
    }
}
