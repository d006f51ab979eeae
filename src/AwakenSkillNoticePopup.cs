using UnityEngine;

/// <summary>
/// Single-button notice that shows a monster picture and runs the given delegate once it closes.
/// </summary>
public class AwakenSkillNoticePopup : Popup
{
	public UITexture monsterTexture;
	public UILabel messageLabel;
	public UIBaseButton button1;
	
	public OnButtonClick button1Click;
	
	public delegate void OnButtonClick();
	
	private OnButtonClick onClickedButton;
	private bool handlersSetUp;
	
	/// <summary> 
	/// Create item popup from prefab 
	/// Parameters: null
	/// Return: AwakenSkillNoticePopup-is the object instance 
	/// </summary>
	private static AwakenSkillNoticePopup Create ()
	{
		AwakenSkillNoticePopup instance = null;
		PopupManager popupManager = PopupManager.Instance;
		if (popupManager != null) {
		  instance = popupManager.CreatePopup<AwakenSkillNoticePopup> (popupManager.awakenSkillNoticePrefab);
		} else {
			Debug.LogError("Null PopupManager");
		}
		return instance;
	}
	
	
    
	public static void Show (string message, MonsterStats ms, OnButtonClick btn1Delegate)
	{		
		AwakenSkillNoticePopup instance = Create();
		
		// update text label
		instance.messageLabel.text = message;
		
		// update monster pic
		if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
			// A missing local texture falls back to the default monster image.
			Texture t = Resources.Load(ms.LargeIcon) as Texture2D;
			if (t == null)
				t = Resources.Load(DevelopmentSettings.GetDefaultResourcePath("monster")) as Texture2D;
			instance.monsterTexture.mainTexture = t;
		}
		else {
			GUIHelper.SetTexture(instance.monsterTexture.gameObject, "Monster", ms.ResourceId, SetTexture.MonsterPlaceHolder);
		}
		
		
		// button 1
		instance.button1.Init(LocalizationText.GetText("AWAKEN_SKILL_NOTICE_BUTTON"), true, true);
		// This must be set before Show, because SetUpHandlers copies button1Click into
		// onClickedButton at that point; setting it later has no effect.
		instance.button1Click = btn1Delegate;
		
		
		instance.animationType = AnimationType.ScaleAlpha;
		instance.Show();
	}
	
	/// <summary> 
	/// Method setup handler for button
	/// Parameters: null
	/// Return: void
	/// </summary>
	public void SetUpHandlers()
	{
		if (handlersSetUp) return;
		handlersSetUp = true;
		
		if (button1 != null) {
			button1.Clicked += OnButton1Click;
		}
		// The callback is chosen up front, so any way of closing, not only the button, runs it.
		onClickedButton = button1Click;
	}	
	
	/// <summary> 
	/// Callback event for button 1 
	/// Parameters: btn-is the parameter of button
	/// Return: void
	/// </summary>
	private void OnButton1Click (UIBaseButton btn)
	{
		Hide (null);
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
		// Deactivating before the callback lets the callback open another popup without this one
		// on screen.
		gameObject.SetActive(false);

		if (onClickedButton != null) {
			onClickedButton();
		}
		
		Destroy(gameObject);
	}
}
