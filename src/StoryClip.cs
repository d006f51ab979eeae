/*
 * Plays a GlobalStory scene by scene through SceneClip objects and passes scene and narration
 * events on to a StoryDialogController. Update starts the first scene on its first call and
 * finishes the story after the last scene ends; OnTapNext advances one step per tap. curSceneIndex
 * always holds the index of the next scene to create.
 */
using UnityEngine;

public class StoryClip
{
	public StoryClip(GlobalStory story, StoryDialogController controller)
	{
		_story 				= story;
		storyController 	= controller;

		Reset();
	}

	/// <summary>
	/// A story that is null counts as finished, so NextScene never dereferences it.
	/// </summary>
	public bool IsFinish()
	{
		return isFinishStory || _story == null;
	}

	public void FinishStory()
	{
		_FinishStory ();
	}

	/// <summary>
	/// Returns false when the story is finished or has no scenes left; OnStartScene receives the
	/// index before it is incremented.
	/// </summary>
	public bool NextScene()
	{
		bool bSuccess = false;
		if(!IsFinish() && curSceneIndex < _story.global_story.Length) {
			bSuccess = true;
			storyController.OnStartScene(curSceneIndex);

			curScene  = new SceneClip(_story.global_story[curSceneIndex++], this);
		}

		return bSuccess;
	}

	public void Update()
	{
		if(curScene == null) {
			NextScene();
		}

		// If no scene could be started, for example when the story has no scenes, the else branch
		// finishes the story.
		if(curScene != null && curSceneIndex <= _story.global_story.Length) {
			if( curScene.Update() && curSceneIndex >= _story.global_story.Length) {
				_FinishStory();
			}
		}
		else {
			_FinishStory();
		}
	}

	private void _FinishStory ()
	{
		if(_story != null) {
			// Moving the index to the end makes NextScene refuse any further scene.
			curSceneIndex = _story.global_story.Length;
		}
		isFinishStory = true;
		
		if(storyController != null) {
			storyController.OnFinishStory();
		}
	}

	/// <summary>
	/// Each tap takes one step: to the next scene if the scene is done, to the next narration if
	/// the narration is done, and otherwise it reveals the current narration.
	/// </summary>
	public void OnTapNext()
	{
		if(!isFinishStory && curScene != null) {
			if(curScene.IsFinish) {
				if(!NextScene()) {
					// This path marks the story finished without calling OnFinishStory on the
					// controller.
					isFinishStory = true;
				}
			}else if(curScene.IsFinishNarration) {
				curScene.NextNarration();
			}else {
				curScene.SeekNarrationToEnd();
			}
		}
	}

	/// <summary>
	/// curSceneIndex already points one past the running scene when this is reported.
	/// </summary>
	public void OnFinishScene()
	{
		if(storyController != null) {
			storyController.OnFinishScene(curSceneIndex);
		}
	}

	public void OnFinishNarration(int narrationIndex)
	{
		if(storyController != null) {
			storyController.OnFinishNarration(curSceneIndex, narrationIndex);
		}
	}

	public void OnNextNarration(int narrationIndex)
	{
		storyController.OnNextNarration(narrationIndex);
	}

	public void Reset()
	{
		curScene = null;
		isFinishStory = false;
		curSceneIndex = 0;
	}

	// Properties access to variables
	public	SceneClip	CurrentScene 	{ get { return curScene; } }
	public	string		StoryText 		{ get { 
			string resultText = string.Empty;
			if(curScene != null) {
				resultText = curScene.DisplayText;
			}

			return resultText;
			} }

	public	GlobalStory	Story 			{ get { return _story; } }

	// Private variables
	private SceneClip			curScene;
	private GlobalStory			_story;
	private bool				isFinishStory;
	
	private int					curSceneIndex;

	private StoryDialogController storyController;

	private string strProcessed = string.Empty;
}
