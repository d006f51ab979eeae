using UnityEngine;

/// <summary>
/// Confirmation that compares the current skill with its awakened form; button1 answers no and
/// button2 yes.
/// </summary>
public class AwakenSkillPopup : Popup
{
	public SkillDetails oldSkill;
	public SkillDetails newSkill;
	public UITexture oldSkillGestureHint;
	public UITexture newSkillGestureHint;
	public UIBaseButton button1;
	public UIBaseButton button2;
	
	public OnButtonClick button1Click;
	public OnButtonClick button2Click;
	
	public UILabel labelTitle;
	public UILabel labelConfirmation;

	public delegate void OnButtonClick();
	
	private OnButtonClick onClickedButton;
	private bool handlersSetUp;
	
	/// <summary> 
	/// Create item popup from prefab 
	/// Parameters: null
	/// Return: AwakenSkillPopup-is the object instance 
	/// </summary>
	private static AwakenSkillPopup Create ()
	{
		AwakenSkillPopup instance = null;
		PopupManager popupManager = PopupManager.Instance;
		if (popupManager != null) {
		  instance = popupManager.CreatePopup<AwakenSkillPopup> (popupManager.awakenSkilPrefab);
		} else {
			Debug.LogError("Null PopupManager");
		}
		return instance;
	}
	
	
    
	public static void Show (AwakenSkill awakenSkill, OnButtonClick btn1Delegate, OnButtonClick btn2Delegate)
	{		
		AwakenSkillPopup instance = Create();
		// The background tap is off, so the player has to pick one of the two buttons.
		instance.hideOnTapBackground = false;
		
		instance.oldSkill.skillInfo = awakenSkill.current_skill;
		instance.newSkill.skillInfo = awakenSkill.awaken_skill;
		
		// button 1
		instance.button1Click = btn1Delegate;
		
		// button 2
		instance.button2Click = btn2Delegate;
		
		instance.button1.textLabel.text = LocalizationText.GetText("AWAKEN_SKILL_NO");
		instance.button2.textLabel.text = LocalizationText.GetText("AWAKEN_SKILL_YES");
		instance.labelTitle.text = LocalizationText.GetText("AWAKEN_TITLE");
		instance.labelConfirmation.text = LocalizationText.GetText("AWAKEN_SKILL_CONFIRMATION");
		// If Resources.Load finds no asset at the hint path, the texture ends up null and the slot
		// is empty.
		instance.oldSkillGestureHint.mainTexture = Resources.Load (awakenSkill.current_skill.SkillHint) as Texture2D;
		instance.newSkillGestureHint.mainTexture = Resources.Load (awakenSkill.awaken_skill.SkillHint) as Texture2D;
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
		if (button2 != null) {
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
		// Only the button pressed decides which delegate Close runs; closing another way runs
		// neither.
		onClickedButton = button1Click;
		Hide (null);
	}
	
	/// <summary> 
	/// Callback event for button 2 
	/// Parameters: btn-is the parameter of button
	/// Return: void
	/// </summary>
	private void OnButton2Click (UIBaseButton btn)
	{
		onClickedButton = button2Click;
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
		// The popup is deactivated before the chosen delegate runs and destroyed after it.
		gameObject.SetActive(false);

		if (onClickedButton != null) {
			onClickedButton();
		}
		
		Destroy(gameObject);
	}
	
	/// <summary> 
	/// Disable swipe up for this popup type.
	/// Parameters: void
	/// Return: void
	/// </summary>
	public override void OnSwipeUp ()
	{
	}
}
