/*
 * Lets the user enter a friend code and send it as an invitation. The Popup component on the same
 * object does the showing and hiding, and IsValidateFriend reports whether the last attempt
 * succeeded.
 */
using UnityEngine;

public class InvitePopup : GUIController
{
    public UILabel friendInput;
    public UILabel validateNotification;
    public GameObject OKButton;
    public GameObject CancelButton;
    private bool isValideFriend;
	void Start () 
    {
        UIEventListener.Get(OKButton).onClick = OnOKClicked;
        UIEventListener.Get(CancelButton).onClick = OnCancelClicked;
	}

	void Update () {
	
	}

    private void internalShow(bool show)
    {
        Popup p = this.gameObject.GetComponent<Popup>();
        p.hideOnTapBackground = false;

        if (show)
        {
            p.Show();
        }
        else
        {
            // Clears any click handler left on the shared overlay background before hiding.
            UIEventListener.Get(ViewsManager.Instance.OverlayBackground).onClick = null;
            p.Hide(null);
        }
    }

    public bool IsValidateFriend
    {
        get
        {
            return this.isValideFriend;
        }
    }

    public void Show()
    {
        // Each show resets the result and hides the error notice.
        this.isValideFriend = false;
        this.validateNotification.gameObject.SetActive(false);
        this.internalShow(true);
    }
    public void Hide()
    {
        this.internalShow(false);
    }
    private void OnOKClicked(GameObject go)
    {
        if (!string.IsNullOrEmpty(this.friendInput.text))
        {
            this.validateNotification.gameObject.SetActive(false);

            // The input text becomes the code value in the JSON body, which is POSTed to the
            // invitation endpoint.
            string json = "{\"code\":\"" + this.friendInput.text + "\"}";
        
            ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(
                ApiSocial.Invitation, 
                json, 
                error => {
                    // A failed request keeps the popup open and shows the notice; success marks
                    // the friend valid and hides the popup.
                    this.isValideFriend = false;
                    validateNotification.gameObject.SetActive(true);
                    Debug.Log(error.ToString());
                }, 
                response => { 
                    this.isValideFriend = true;
                    this.internalShow(false);
                },
                RequestType.POST);
        }
        else
        {
            this.validateNotification.gameObject.SetActive(true);
        }
    }

    private void OnCancelClicked(GameObject go)
    {
        this.isValideFriend = false;
        this.internalShow(false);
    }
}
