/*
 * Popup for entering a status. Start hands the enter and cancel buttons to optional listeners,
 * which must be assigned before Start runs, so callers can wire them up. OK and Cancel both hide
 * the popup, and closing destroys it.
 */
using UnityEngine;

public class ProfileInputStatusPopup : Popup
{
    public UIInput statusText;
    public UIButton buttonEnterText;
    public UIButton buttonCancel;
    public UIButton buttonOk;

    public delegate void doClickButton(UIButton button);
    public doClickButton btnEnterListener;
    public doClickButton btnCancelListener;

	// Use this for initialization
	void Start ()
    {
        if(btnEnterListener != null)
            btnEnterListener(this.buttonEnterText);
        if(btnCancelListener != null)
            btnCancelListener(this.buttonCancel);
        UIEventListener.Get(this.buttonOk.gameObject).onClick += (go) =>
        {
            this.Hide(null);
        };
        UIEventListener.Get(this.buttonCancel.gameObject).onClick += (go) =>
       {
           this.Hide(null);
       };
	}
	
	// Update is called once per frame
	void Update ()
    {

	}

    protected override void Close()
    {
        Destroy(this.gameObject);
    }
}
