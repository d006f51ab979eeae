using UnityEngine;

/// <summary>
/// Popup with up to two buttons; a button whose text is empty is hidden, and the remaining one is
/// moved to the horizontal centre.
/// </summary>
public class MarketErrorPopup : Popup
{
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel crystalLabel;
	public UIBaseButton button1;
	public UIBaseButton button2;
	public OnButtonClick button1Click;
	public OnButtonClick button2Click;
	public UISprite icon;
	
	[HideInInspector]
	public string message;
	[HideInInspector]
	public string crystal;
	[HideInInspector]
	public string button1Text;
	[HideInInspector]
	public string button2Text;
	
	private OnButtonClick onClickedButton;
	private bool handlersSetUp;

	public delegate void OnButtonClick();
	
	//*****************************//
	//		    GAME METHOD		 //
	//*****************************//
	
	/// <summary> 
	/// Start method
	/// Parameters: null
	/// Return: void
	/// </summary>
	private void Start()
	{
		messageLabel.text = message;
		
		button1.Init(button1Text, !string.IsNullOrEmpty(button1Text), true);
		button2.Init(button2Text, !string.IsNullOrEmpty(button2Text), true);
		
		// Only the second button is shown, so it takes the centre on the first button's row.
		if (string.IsNullOrEmpty(button1Text) && !string.IsNullOrEmpty(button2Text))
			button2.transform.localPosition = new Vector3(0, button1.transform.localPosition.y, button2.transform.localPosition.z);
		
		if (!string.IsNullOrEmpty(button1Text) && string.IsNullOrEmpty(button2Text))
			button1.transform.localPosition = new Vector3(0, button1.transform.localPosition.y, button1.transform.localPosition.z);
		
		// Start runs after Show, so this overrides the true that SetUpHandlers set; the background
		// tap stays off while visible.
		hideOnTapBackground = false;
		animationType = Popup.AnimationType.ScaleAlpha;
	}
	
	public void UpdateMessage (string crystal)
	{
		
	}
	
	/// <summary> 
	/// Method setup handler for button
	/// Parameters: null
	/// Return: void
	/// </summary>
	public void SetUpHandlers()
	{
		// Show can run more than once; the flag keeps each click from being subscribed twice and
		// firing its callback twice.
		if (handlersSetUp) return;
		handlersSetUp = true;
		hideOnTapBackground = true;
		if (button1 != null)
		{
			button1.Clicked += OnButton1Click;
		}
		if (button2 != null)
		{
			button2.Clicked += OnButton2Click;
		}
	}
	
	
	/// <summary> 
	/// Callback event for button 1 
	/// Parameters: btn-is the parameter of button
	/// Return: void
	/// </summary>
	private void OnButton1Click (UIBaseButton btn)
	{
		// The callback is only stored here and runs from Close, after the hide finishes.
		onClickedButton = button1Click;
		
		Hide(null);
	}
	
	
	/// <summary> 
	/// Callback event for button 2 
	/// Parameters: btn-is the parameter of button
	/// Return: void
	/// </summary>
	private void OnButton2Click (UIBaseButton btn)
	{
		onClickedButton = button2Click;
		
		Hide(null);
	}
	
	
	//*****************************//
	//		    FOR POPUP		 //
	//*****************************//
	
	
	/// <summary> 
	/// Override for show in popup
	/// Parameters: null
	/// Return: void
	/// </summary>
	public override void Show ()
	{
		SetUpHandlers();
		base.Show ();
	}
	
	/// <summary> 
	/// Override method close in popup
	/// Parameters: null
	/// Return: void
	/// </summary>
	protected override void Close ()
	{
		// Deactivating first means nothing the callback does can see this popup as still on
		// screen.
		gameObject.SetActive(false);

		if (onClickedButton != null) {
			onClickedButton();
		}
		
		Destroy(gameObject);
	}
}
