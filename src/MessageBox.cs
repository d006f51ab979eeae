/*
 * A modal dialog with a title, message, optional icon and up to two buttons, built by the static
 * Show factory from the PopupManager's prefab. Show stores the callbacks. A button press, a swipe
 * up or an accepted background tap records which callback to run and hides the popup. That
 * callback runs in Close, after the hide animation and just before the object is destroyed. Before
 * appearing, the box grows downward when the message is taller than the one measured in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(PopupPosition))]
[AddComponentMenu("Zero/UI/Message Box")]
public class MessageBox : Popup {
	public GameObject container;
	public GameObject backgroundCollider;
	public UILabel titleLabel;
	public UILabel messageLabel;
	
	public UISlicedSprite backgroundSprite;
	public GameObject buttonGroup;
	private Vector3 buttonGroupPosition = Vector3.zero;
	
	public UISprite iconSprite;
	
	public UIBaseButton button1;
	public UIBaseButton button2;
	public UIBaseButton buttonClose;
		
	public delegate void OnButtonClick();
	public OnButtonClick button1Click;
	public OnButtonClick button2Click;
	public OnButtonClick buttonCloseClick;
	
	private OnButtonClick onClickedButton;
	/// <summary>
	/// Set on the first Show so the button handlers are subscribed only once.
	/// </summary>
	private bool handlersSetUp = false;
	
	public GameObject icon;
	
	// sizing
	private float textHeight = 0;
	/// <summary>
	/// Together with textHeight, these baselines from the prefab layout are what Show measures
	/// growth against.
	/// </summary>
	private float backgroundHeight = 0;
	
	public UISprite titleIcon;
	public UILabel titleIconText;
	
	
	void Awake() {
		textHeight = messageLabel.relativeSize.y;
		backgroundHeight = backgroundSprite.cachedTransform.localScale.y;
		
		buttonGroupPosition = buttonGroup.transform.localPosition;
	}
	
	/// <summary>
	/// Returns null, after logging an error, when there is no PopupManager instance.
	/// </summary>
	private static MessageBox Create() {
		MessageBox dialog = null;

		PopupManager manager = PopupManager.Instance;
		if (manager != null ) {
			dialog = manager.CreatePopup<MessageBox>(manager.messageBoxPrefab);
		} else {
			Debug.LogError("Null PopupManager");
		}

		return dialog;
	}
	
	// FACTORY METHOD	
	public static MessageBox Show(string title, string message, string button1Text = "OK", string button2Text = null, 
	                              bool showExitButton = false, OnButtonClick btn1Delegate = null, OnButtonClick btn2Delegate = null,
	                              OnButtonClick btnCloseDelegate = null, string spriteIconName = null, bool showOnTopMost = false) {
		
		MessageBox messageBox = Create();
		messageBox.showOnTopMost = showOnTopMost;
		
		// Set properties
		messageBox.titleLabel.text = title;
		messageBox.messageLabel.text = message;

		// The second argument is true only for a non-empty text. With the defaults, button1 gets
		// "OK" and true, and button2 gets null and false.
		messageBox.button1.Init(button1Text,!string.IsNullOrEmpty(button1Text) ,true);
		messageBox.button2.Init(button2Text,!string.IsNullOrEmpty(button2Text), true);
	   
		// When exactly one button has text, that button moves to world x 0 at button1's height.
		if(string.IsNullOrEmpty(button1Text) && !string.IsNullOrEmpty(button2Text)){
			messageBox.button2.transform.position = new Vector3(0,messageBox.button1.transform.position.y,messageBox.button2.transform.position.z);
		}
		if(!string.IsNullOrEmpty(button1Text) && string.IsNullOrEmpty(button2Text)){
			messageBox.button1.transform.position = new Vector3(0,messageBox.button1.transform.position.y,messageBox.button1.transform.position.z);
		}
		if (spriteIconName != null) 
		{
			messageBox.iconSprite.spriteName = spriteIconName;
			// Any given icon is forced to a 160 by 125 scale, whatever the sprite's own size.
			messageBox.iconSprite.transform.localScale = new Vector3(160,125,1);
			messageBox.iconSprite.gameObject.SetActive(true);
		} 
		else 
		{
			messageBox.iconSprite.gameObject.SetActive(false);
		}
		
		messageBox.button1Click = btn1Delegate;
		messageBox.button2Click = btn2Delegate;
		messageBox.buttonCloseClick = btnCloseDelegate;
		// A box built here ignores background taps and hides its close button. It closes through
		// button1, button2 or a swipe up.
		messageBox.hideOnTapBackground = false;
		messageBox.buttonClose.gameObject.SetActive(false);
		
		messageBox.Show();
		return messageBox;
	}
	
	public void SetUpHandlers()
	{
		// Show can run more than once on a box, and each extra subscription would call the handler
		// again per click.
		if (handlersSetUp == true) 
		{
			return;
		}
		
		handlersSetUp = true;
		if (button1 != null) 
		{
			button1.Clicked += OnButton1Click;
		}
		if (button2 != null) 
		{
			button2.Clicked += OnButton2Click;
		}
		if (buttonClose != null) 
		{
			buttonClose.Clicked += OnButtonCloseClick;
		}
	}
	
	private void OnButton1Click(UIBaseButton btn){
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
		// Only the callback is stored here. It runs from Close once the hide animation ends, when
		// the box is already inactive.
		onClickedButton = button1Click;
		Hide();		
	}
	
	private void OnButton2Click(UIBaseButton btn){
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
		onClickedButton = button2Click;
		Hide();
	}
	
	private void OnButtonCloseClick(UIBaseButton btn){
		onClickedButton = buttonCloseClick;
		Hide();		
	}
	
	/// <summary>
	/// Unlike Popup.OnSwipeUp, this hides without checking ready or Locked and doesn't call
	/// onCanel; the close callback runs instead.
	/// </summary>
	public override void OnSwipeUp ()
	{
		onClickedButton = buttonCloseClick;	
		Hide ();
	}
	
	public override void TappedBackground (GameObject go)
	{
		// The close callback is recorded even if the base ignores the tap, but any later button
		// click overwrites it.
		onClickedButton = buttonCloseClick;	
		base.TappedBackground(go);
		
	}
	
	public override void Show() {
		// size calculations

		float actualHeight = messageLabel.relativeSize.y;
		// The label's growth is converted to local units by its y scale. For example,
		// relativeSize.y going from 2 to 3 at scale 30 moves the buttons down by 30 and makes the
		// background 30 taller. A shorter message leaves the prefab layout unchanged.
		float extraHeight = (actualHeight - textHeight) * messageLabel.cachedTransform.localScale.y;
		if(extraHeight > 0){
			Vector3 buttonPos = buttonGroupPosition;
			buttonPos.y -= extraHeight; 
			buttonGroup.transform.localPosition = buttonPos;
			
			Vector3 bgScale = backgroundSprite.cachedTransform.localScale;
			bgScale.y = backgroundHeight + extraHeight;
			backgroundSprite.cachedTransform.localScale = bgScale;
			
			BoxCollider coll = backgroundCollider.GetComponent<BoxCollider>();
			coll.size = bgScale;
			// The collider takes the new background scale and is centered half its height down, so
			// its top edge stays at the background's origin.
			coll.center = new Vector3(0, -coll.size.y / 2.0f, 0);                             
		}
		
		// Handlers are subscribed before the base Show makes the box visible and starts its
		// animation.
		SetUpHandlers();
		
		base.Show();
	}
	
	protected override void Close() {
		// The box is deactivated, then the recorded callback runs, then the object is destroyed. A
		// closed box can't be shown again.
		gameObject.SetActive(false);
		if (onClickedButton != null) 
		{
			onClickedButton();
		}
		
		Destroy(gameObject);
	}
	
	public void SetTitle(string title, string titleSprite = null){
		// An empty sprite name uses the plain title row; otherwise the icon row gets the text and
		// sprite. Each branch turns one row's parent on and the other's off.
		if(string.IsNullOrEmpty(titleSprite)){
			titleLabel.text = title;
			titleLabel.transform.parent.gameObject.SetActive(true);
			titleIcon.transform.parent.gameObject.SetActive(false);
		}else{
			titleIconText.text = title;
			titleIcon.spriteName = titleSprite;
			titleLabel.transform.parent.gameObject.SetActive(false);
			titleIcon.transform.parent.gameObject.SetActive(true);	
		}
	}
}
