using UnityEngine;

/// <summary>
/// Difficulty picker; each button's object name holds its level number, 1 to 3.
/// </summary>
public class DungeonLevelPopup : GUIController {
	
	public GameObject wgtEasy;
	
	public GameObject wgtNormal;
	
	public GameObject wgtDifficult;
	
	public DungeonStatus selectLevel;
	
	public GameObject background;
	
	public delegate void OnDidSelected(int level);
	
	public delegate void OnDidCancel ();

	public OnDidSelected onDidSelected;
	
	public OnDidCancel onDidCancel;
	
	void Start ()
	{
		// OnSelectedLevel reads the level back from these names, so renaming these objects breaks
		// the parse.
		wgtEasy.name = 1.ToString ();
		
		wgtNormal.name = 2.ToString ();
		
		wgtDifficult.name = 3.ToString ();
		
		UIEventListener.Get (wgtEasy).onClick = OnSelectedLevel;
		
		UIEventListener.Get (wgtNormal).onClick = OnSelectedLevel;
		
		UIEventListener.Get (wgtDifficult).onClick = OnSelectedLevel;
		
		UIEventListener.Get (background).onClick = OnTouchBackground;
	}
	
	/// <summary> 
	/// Method to bind the data from API to UI 
	/// Parameters: void
	/// Return: void
	/// </summary>
	public void BindData(Dungeon dungeon)
	{
		// A level is enabled only when dungeon.status is above that level minus one. Example:
		// status 2 enables easy and normal only.
		GUIHelper.EnableWidgetButton(wgtEasy, dungeon.status > 0, false);
		
		GUIHelper.EnableWidgetButton(wgtNormal, dungeon.status > 1, false);
		
		GUIHelper.EnableWidgetButton(wgtDifficult, dungeon.status > 2, false);
	}
	
	/// <summary> 
	/// Method handles when touch the level button
	/// Parameters: void
	/// Return: void
	/// </summary>
	private void OnSelectedLevel(GameObject go)
	{
		// int.Parse throws if the name is not a number; Start assigns the names before any click.
		int level = int.Parse(go.name);

		if (onDidSelected != null) {
			onDidSelected(level);
		}	
	}
	
	/// <summary> 
	/// Method handles when user touch on screen
	/// Parameters: void
	/// Return: void
	/// </summary>
	public void OnSwipeUp ()
	{
		if (onDidCancel != null) {
			onDidCancel();
		}
		
		HidePopup ();
	}
	
	private void internalShow(bool show)
	{
		PopupScale popup = gameObject.GetComponent<PopupScale>();
		popup.Show(show);
		
		// The background goes on and off with the panel, so outside taps only cancel while it is
		// shown.
		background.SetActive(show);
	}
	
	private void OnHidePopup ()
	{
	}
		
	/// <summary> 
	/// Method to hide panel
	/// Parameters: void
	/// Return: void
	/// </summary>
	public void HidePopup ()
	{
		internalShow(false);
	}
	
	/// <summary> 
	/// Method to show panel
	/// Parameters: void
	/// Return: void
	/// </summary>
	public void ShowPopup()
	{			
		internalShow(true);
	}
	
	/// <summary>
	/// Handles the touch on the background.
	/// </summary>
	/// <param name='go'>
	/// Go.
	/// </param>
	public void OnTouchBackground(GameObject go)
	{
		if (onDidCancel != null) {
			onDidCancel();
		}
		
		HidePopup ();
	}
}
