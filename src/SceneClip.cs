/*
 * Reveals one scene's narrations one character per Update, like a typewriter, and reports to its
 * StoryClip when a narration and then the whole scene are done. Callers drive it with Update and
 * use NextNarration or SeekNarrationToEnd for taps.
 */
using UnityEngine;

public class SceneClip
{
	public SceneClip(GlobalStoryScene scene, StoryClip controller)
	{
		_scene 				= scene;
		displayText 		= string.Empty;
		clipController 		= controller;
	}

	public void Reset()
	{
		curTextIndex 		= 0;
		curNarrationIndex	= 0;
		displayText 		= string.Empty;
		isFinishScene 		= false;
		isFinishNarration 	= false;
	}
	
	/// <summary>
	/// Returns true once the scene is finished. For a narration "Hi", successive calls show "", "H"
	/// and "Hi", and the fourth call marks the narration finished.
	/// </summary>
	public bool Update()
	{
		if(!isFinishScene) {
			UpdateStatus();
			UpdateNarration();
		}

		return isFinishScene;
	}

	/// <summary>
	/// Has no effect on the last narration; the scene ends through UpdateStatus instead.
	/// </summary>
	public void NextNarration()
	{
		if(!isFinishScene && curNarrationIndex < _scene.narrations.Length - 1) {
			curTextIndex = 0;
			curNarrationIndex++;
			isFinishNarration = false;
			clipController.OnNextNarration(curNarrationIndex);
		}
	}

	/// <summary>
	/// Jumps to the last character and runs one Update. For "Hi" this shows "H", and the next
	/// Update shows "Hi".
	/// </summary>
	public void SeekNarrationToEnd ()
	{
		curTextIndex = _scene.narrations[curNarrationIndex].Length - 1;
		Update ();
	}
	
	
	private void UpdateStatus()
	{
		// The index passes the length only after the full text has been shown, so the controller
		// is told once per narration.
		if (curTextIndex > _scene.narrations[curNarrationIndex].Length) {
			if(!IsFinishNarration) {
				clipController.OnFinishNarration(curNarrationIndex);
			}
			isFinishNarration = true;
		}
		
		// The scene finishes only when the last narration is finished; OnFinishScene is reported
		// once because of the isFinishScene check.
		if(isFinishNarration && curNarrationIndex >= _scene.narrations.Length - 1) {
			if(!isFinishScene) {
				clipController.OnFinishScene();
			}
			isFinishScene = true;
		}
	}
	
	private void UpdateNarration()
	{
		if (!IsFinishNarration) {
			if(curTextIndex <= _scene.narrations[curNarrationIndex].Length) {
				// The post-increment advances the reveal by one character per call.
				displayText = _scene.narrations[curNarrationIndex].Substring(0, curTextIndex++);
			}
		}
	}
	
		
	// Properties access to variables
	public	string		DisplayText 	{ get { return displayText; } }
	public	bool		IsFinish	 	{ get { return isFinishScene; } }
	public	bool		IsFinishNarration 	{ get { return isFinishNarration; } }
	
	// Private variables
	private	string				displayText;
	private bool				isFinishScene;
	private bool				isFinishNarration;
	private StoryClip			clipController;
	
	private GlobalStoryScene	_scene;
	
	private int					curNarrationIndex;
	private int					curTextIndex;
}
