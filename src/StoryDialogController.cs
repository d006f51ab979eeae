/*
 * Plays a story dialog of scenes, narrations and up to two character avatars. ShowStory builds a
 * StoryClip around this controller and scales the board in with iTween; the completion callback
 * OnStartStory fades three panels in and resets the clip. While the board is shown and a scene is
 * set up, Update steps the clip and copies its text to textBox. The IClipEventHandler methods
 * react to progress by swapping avatars, toggling the arrow and skip label, and calling optional
 * delegates. Once the clip finishes, HideStoryBoard fades out, destroys the controller through
 * ViewsManager and reports completion.
 */
using System.Collections;

using UnityEngine;

public class StoryDialogController : GUIController
{
	public delegate void DelegateFinishNarration(GlobalStory story, int sceneIndex, int narrationIndex);

	public delegate void DelegateFinishScene(GlobalStory story, int sceneIndex);

	public delegate void DelegateBeginFinishStory(GlobalStory story);

	public delegate void DelegateFinishStory(GlobalStory story);

	public delegate void OnAction();

	private StoryClip clip;

	private GlobalStoryScene lastScene = null;

	/// <summary>
	/// Example at 60 frames per second: the first frame adds about 0.0167 to lastUpdateTime, still
	/// under 0.02; the second frame reaches about 0.0333, so the clip steps and the timer resets,
	/// giving one text step every other frame.
	/// </summary>
	private const float DELAY_TEXT_TIME = 0.02f;

	private float lastUpdateTime = 0;

	private float skipTextAlpha;

	public UILabel monsterName;
	public UILabel textBox;
	public GameObject avatarCharacter1;
	public GameObject avatarCharacter2;
	public GameObject storyBoard;
	public GameObject arrow;
	public UILabel skipStory;
	public bool isArrowMoveUp = false;

	private Vector3 scaleInTallSize;
	private Vector3 scaleInSmallSize;
	private Vector3 scaleOutSize;

	/// <summary>
	/// This flag gates both text stepping in Update and taps: OnStartScene clears it, FinishSetup
	/// sets it again after a delay, and Stop clears it without restoring it.
	/// </summary>
	private bool isFinishSetupBoard = true;

	private bool isHiding = false;

	public UIPanel panel1;
	public UIPanel panel2;
	public UIPanel panel3;
 
	private bool isChangeCharacter = false;
 
	private bool isStartArrowAnimation = false; 
   
	public DelegateFinishNarration delegateFinishNarration = null;
	public DelegateFinishScene delegateFinishScene = null;
	public DelegateFinishScene delegateStartScene = null;
	public DelegateBeginFinishStory delegateBeginFinishStory = null;
	public DelegateFinishStory delegateFinishStory = null;
	public OnAction delegateTapNext = null;
	public OnAction delegateTapArrow = null;
	public OnAction delegateTapSkip = null;
	const float k_DesignWidth = 640f;
	const float k_DesignHeight = 200f;

	public bool IsFinish
	{
		get { return isFinish; }
	}

	/// <summary>
	/// This stays false from ShowStory until the story ends; FinishStory sets it at once, while the
	/// Next path sets it only after HideStoryBoard finishes fading.
	/// </summary>
	private bool isFinish = true;
	private bool isEnableSkip = true;
	private bool isFadeIn = true;

	const float k_MoveOffset = 1f;

	private Hashtable scaleInCfg = new Hashtable();
	private Hashtable animArrowCfg = new Hashtable();
	private Hashtable characterScaleInCfg = new Hashtable();
	private Hashtable characterScaleOutCfg = new Hashtable();

	private float animationTime = 0.5f;
	private float leftMonsterBaseOffset = 108;
	private float rightMonsterBaseOffset = 52;
	private float hideStoryboardDuration = 0.5f;
	private bool isHideWithTransitionAlpha = true;

	private float showStoryboardDuration = 0.75f;

	/// <summary>
	/// Reads the avatars' positions and scales from the scene before shrinking them, so
	/// leftMonsterBaseOffset and rightMonsterBaseOffset come from the layout rather than the
	/// numeric defaults. The board scale-in calls OnStartStory on this object when its one-second
	/// tween completes.
	/// </summary>
	void Awake()
	{
		this.leftMonsterBaseOffset = this.avatarCharacter1.transform.localPosition.y;
		this.rightMonsterBaseOffset = this.avatarCharacter2.transform.localPosition.y;

		this.scaleInCfg["time"] = 1f;
		this.scaleInCfg["oncompletetarget"] = this.gameObject;
		this.scaleInCfg["oncomplete"] = "OnStartStory";

		this.scaleInSmallSize = this.avatarCharacter1.transform.localScale;
		this.scaleInTallSize = this.avatarCharacter2.transform.localScale;
		this.scaleOutSize = new Vector3(0.01f, 0.01f, 10f);

		this.avatarCharacter1.transform.localScale = this.scaleOutSize;
		this.avatarCharacter2.transform.localScale = this.scaleOutSize;

		panel1.alpha = 0f;
		panel2.alpha = 0f;
		panel3.alpha = 0f;

		// Ensure event handles
		UIEventListener.Get(this.panel1.transform.GetChild(0).gameObject).onClick = this.OnTapBackground; // Transparent background
		UIEventListener.Get(this.storyBoard).onClick = this.OnTapTextBox;
		UIEventListener.Get(this.arrow).onClick = this.OnTapArrow;
		UIEventListener.Get(this.skipStory.gameObject).onClick = this.OnTapSkipStory;

	}
	void Start()
	{
		this.arrow.SetActive(false);
		this.skipStory.alpha = 0f;
		this.skipStory.gameObject.SetActive(false);

		UIRoot uiroot = ViewsManager.Instance.popupUIRoot;
		// Converts screen pixels to UI units and subtracts the label's x offset on both sides; for
		// example, a width of 1280, an adjustment of 0.5 and an x of 20 give 640 - 40 = 600.
		this.textBox.lineWidth = (int)(Screen.width * uiroot.pixelSizeAdjustment - this.textBox.cachedTransform.localPosition.x * 2f);
	}

	/// <summary>
	/// Scales the controller uniformly in x and y, keeping z, and stores the board's current scale
	/// as the target of the scale-in tween that ShowClipBoard starts.
	/// </summary>
	public void SetScale(float scale)
	{
		this.gameObject.transform.localScale = new Vector3(scale, scale, this.transform.localScale.z);

		Vector3 boardScale = new Vector3(this.storyBoard.transform.localScale.x, this.storyBoard.transform.localScale.y, this.storyBoard.transform.localScale.z);
		this.scaleInCfg["scale"] = boardScale;
	}

	bool enableSkipAnimation = false;

    void Update()
    {
        if ( this.clip != null && this.isShow )
        {
            if ( this.isFinishSetupBoard && !this.clip.IsFinish() )
            {
                this.lastUpdateTime += Time.deltaTime;
                if ( this.lastUpdateTime >= DELAY_TEXT_TIME )
                {
                    this.lastUpdateTime = 0;
                    this.clip.Update();

                    textBox.text = this.clip.CurrentScene.DisplayText;
                }
            }
        }

		// The skip label blinks: it fades in over animationTime (0.5 s) and out at one unit per
		// second (1 s), reversing direction when alpha reaches 1 or 0.
		if(enableSkipAnimation)
		{
			if (isFadeIn) 
			{
				this.skipStory.alpha += Time.deltaTime / animationTime;
			} 
			else 
			{
				this.skipStory.alpha -= Time.deltaTime;	
			}

			if (this.skipStory.alpha >= 1f)
			{
				this.isFadeIn = false;
				this.skipStory.alpha = 1f;
			}
			else if (this.skipStory.alpha <= 0f)
			{
				this.isFadeIn = true;
				this.skipStory.alpha = 0f;
			}
			
		}
    }

	private bool isShow = false;

    /// <summary>
    /// Resets the skip blink and records whether skipping is allowed. A null or empty story, or
    /// ENABLE_GLOBAL_STORY being false, finishes without showing anything.
    /// </summary>
    public void ShowStory( GlobalStory story, bool enableSkip = false )
    {
        this.isFinish = false;
        this.enableSkipAnimation = false;
        this.isEnableSkip = enableSkip;
        Debug.Log("isEnableSkip " + this.isEnableSkip);
		if ( story == null || story.global_story.Length <= 0 || !DevelopmentSettings.ENABLE_GLOBAL_STORY )
        {
			if ( this.delegateFinishStory != null )
            {
				// The delegate runs one frame later, and isFinish becomes true only after it
				// returns, so IsFinish reads false during that frame.
				SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(()=>{ 
					this.delegateFinishStory( story );
                    this.isFinish = true;
				});
            }
            else
            {
                this.isFinish = true;
            }
        }
        else
        {
            this.clip = new StoryClip( story, this );
            this.ShowClipBoard();
        }
    }

    /// <summary>
    /// Wraps the scenes in a new GlobalStory; the durations and the alpha choice stay set for later
    /// calls of the other overload too.
    /// </summary>
    public void ShowStory(GlobalStoryScene[] scenes, float showDuration = 0.5f, float hideDuration = 0.5f, bool hideWithTransitionAlpha = true, bool enableSkip = false)
    {
        this.showStoryboardDuration = showDuration;
        this.hideStoryboardDuration = hideDuration;
        this.isHideWithTransitionAlpha = hideWithTransitionAlpha;
        GlobalStory story = new GlobalStory();
        story.global_story = scenes;
        this.ShowStory(story, enableSkip);
    }

	private void ShowClipBoard()
	{
		this.ClearStoryBoard();

		// When the board is already shown, the new clip replaces the old one without a new
		// scale-in, so OnStartStory and clip.Reset do not run for it.
		if (!this.isShow)
		{
            this.gameObject.SetActive( true );
            
            iTween.ScaleTo(this.storyBoard, this.scaleInCfg);
		}
	}

	void ClearStoryBoard()
	{
		this.textBox.text = string.Empty;
		this.monsterName.text = string.Empty;
		GUIHelper.SetUITexture(this.avatarCharacter1, string.Empty, this.avatarCharacter1.transform.localScale);
		GUIHelper.SetUITexture(this.avatarCharacter2, string.Empty, this.avatarCharacter2.transform.localScale);
		this.avatarCharacter1.GetComponent<UITexture>().enabled = true;
		this.avatarCharacter2.GetComponent<UITexture>().enabled = true;
	}

	/// <summary>
	/// Unless a hide is already running, this calls delegateBeginFinishStory, fades out or waits
	/// for hideStoryboardDuration, destroys the controller through ViewsManager and calls
	/// delegateFinishStory. Both Next and FinishStory can start it, and isHiding keeps a second run
	/// from repeating the work. It reads clip.Story, so a clip must exist.
	/// </summary>
	public IEnumerator HideStoryBoard()
	{
		this.skipStory.alpha = 0f;
		this.skipStory.gameObject.SetActive(false);
		
		if (!isHiding)
		{
			isHiding = true;
			
			if ( this.delegateBeginFinishStory != null )
			{
				this.delegateBeginFinishStory( this.clip.Story );
				this.delegateTapSkip = null;
			}
            // Example: with hideStoryboardDuration 0.5 at 60 frames per second, alpha drops by
            // about 0.033 per frame and reaches 0 after about 15 frames; panels 2 and 3 follow
            // panel1.
            if ( this.isEnableSkip || this.isHideWithTransitionAlpha )
            {
                while (panel1.alpha > 0f)
                {
                    panel1.alpha -= Time.deltaTime / hideStoryboardDuration;
                    panel2.alpha = panel1.alpha;
                    panel3.alpha = panel1.alpha;
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForSeconds( hideStoryboardDuration );
            }

            // Destroy GUIController
            ViewsManager.Instance.DestroyViewController<StoryDialogController>();

			if ( this.delegateFinishStory != null )
            {
                this.delegateFinishStory( this.clip.Story );
                this.delegateTapSkip = null;
            }
            
            // delegateTapSkip is cleared whenever either finish delegate is present, so it fires
            // only when both were null, as after OnTapSkipStory.
            if ( this.isEnableSkip && this.delegateTapSkip != null )
            {
                this.delegateTapSkip();
            }

            this.isFinish = true;
            isHiding = false;
        }
		this.isShow = false;
    }

	/// <summary>
	/// Example: with showStoryboardDuration 0.75, alpha reaches 1 after about 0.75 s; isShow is set
	/// only then, so Update does not step the text during the fade-in.
	/// </summary>
	public IEnumerator ShowStoryBoard()
	{
		panel1.alpha = 0f;
		panel2.alpha = 0f;
		panel3.alpha = 0f;

		while (panel1.alpha < 1f)
		{
			panel1.alpha += Time.deltaTime / showStoryboardDuration;
			panel2.alpha = panel1.alpha;
			panel3.alpha = panel1.alpha;
			yield return null;
		}

		this.isShow = true;
	}
    /// <summary>
    /// iTween runs this as the oncomplete of scaleInCfg; the clip is reset immediately, while the
    /// panels are still fading in.
    /// </summary>
    void OnStartStory()
    {
        isShow = false;
        StartCoroutine(ShowStoryBoard());

        clip.Reset();
    }

	private void OnTapTextBox(GameObject textBox)
	{
		// Taps are ignored while a scene is being set up; delegateTapNext, when set, replaces the
		// default Next.
		if (this.isFinishSetupBoard) {
			if( this.delegateTapNext != null ) {
				this.delegateTapNext();
			}
			else
			{
				this.Next();
			}
			return;
		}

	}

	private void OnTapBackground(GameObject go)
	{
		this.OnTapTextBox(null);
	}

	/// <summary>
	/// Clearing the finish delegates before FinishStory means HideStoryBoard skips them and calls
	/// delegateTapSkip instead.
	/// </summary>
	private void OnTapSkipStory(GameObject go)
	{
		if ( this.isEnableSkip )
		{
			this.delegateFinishStory = null;
			this.delegateBeginFinishStory = null;
			this.FinishStory();
		}
	}

	public void FinishStory()
	{
		this.isFinish = true;
		this.enableSkipAnimation = false;
		this.clip.FinishStory();
		StartCoroutine(HideStoryBoard());
	}

	/// <summary>
	/// Returns true when the clip had already finished and the hide was started; otherwise the tap
	/// goes to the clip and false is returned.
	/// </summary>
	private bool Next()
	{
		bool isFinishStory = false;
		if (this.clip.IsFinish())
		{
			isFinishStory = true;

			StartCoroutine(HideStoryBoard());
		}
		else
		{
			this.clip.OnTapNext();
		}

		return isFinishStory;
	}

	private void OnTapArrow(GameObject arrow)
	{
		this.OnTapTextBox(null);
	}

	#region IClipEventHandler implementation

	/// <summary>
	/// Shows the arrow once a narration is finished and, when skipping is allowed, activates the
	/// skip label and starts its blink in Update.
	/// </summary>
	public void OnFinishNarration(int sceneIndex, int narrationIndex)
	{
		if (this.delegateFinishNarration != null)
		{
			this.delegateFinishNarration(this.clip.Story, sceneIndex, narrationIndex);
		}


		this.arrow.SetActive(true);
		if (this.isEnableSkip) 
		{
			this.enableSkipAnimation = true;
			this.skipStory.gameObject.SetActive(true);
		} 
	}

	public void OnNextNarration(int narrationIndex)
	{
		this.arrow.SetActive(false);
	}

	public void OnFinishScene(int sceneIndex)
	{
		if (this.delegateFinishScene != null)
		{
			this.delegateFinishScene(this.clip.Story, sceneIndex);
		}
	}

	public void OnFinishStory()
	{
	}

	/// <summary>
	/// Stops text stepping and taps by clearing isFinishSetupBoard, drops the progress and finish
	/// delegates, and sets isStartArrowAnimation so that OnAnimArrow stops rescheduling itself. The
	/// tap and skip delegates are kept.
	/// </summary>
	public void Stop()
	{
		this.isFinishSetupBoard = false;
		this.delegateFinishNarration = null;
		this.delegateFinishScene = null;
		this.delegateBeginFinishStory = null;
		this.delegateFinishStory = null;
		this.isStartArrowAnimation = true;
	}

	public void OnStartScene(int sceneIndex)
	{
		if (this.delegateStartScene != null)
		{
			this.delegateStartScene(this.clip.Story, sceneIndex);
		}

		this.OnAnimArrow();

		this.arrow.SetActive(false);

		this.isChangeCharacter = false;

		this.isFinishSetupBoard = false;
	 
		this.textBox.text = string.Empty;
		this.monsterName.text = string.Empty;
		int characterCount = 0;
		GlobalStoryScene scene = this.clip.Story.global_story[sceneIndex];

		// Each narration is passed through textBox and replaced in place with the label's
		// processedText, so the story data keeps the processed form; backup is empty here because
		// textBox.text was just cleared.
		string backup = textBox.text;
		for(int i=0; i < scene.narrations.Length; i++){
			textBox.text = scene.narrations[i];
			scene.narrations[i] = textBox.processedText;
		} 

		textBox.text = backup;

		if (this.clip.Story.global_story[sceneIndex].characters != null) {
			characterCount = scene.characters.Length;
		} 

		// Character slot 0 drives the left avatar and slot 1 the right. A value of main == 1 shows
		// the avatar in white and puts its name in monsterName; otherwise the avatar is tinted
		// grey. If both characters are main, the name from slot 1 wins.
		if ( characterCount > 0 && scene.characters[0] != null)
		{ 
			StartCoroutine(ChangeCharacterAvatar(this.avatarCharacter1, this.clip.Story.global_story[sceneIndex].characters[0]));
 

			if (scene.characters[0].main == 1)
			{
				this.avatarCharacter1.GetComponent<UITexture>().color = Color.white;
				this.monsterName.text = scene.characters[0].name;
			}
			else
			{
				this.avatarCharacter1.GetComponent<UITexture>().color = Color.grey;
			}
			
			Vector3 localPos = this.avatarCharacter1.transform.localPosition;
			localPos.y = this.leftMonsterBaseOffset + scene.characters[0].offset;
			this.avatarCharacter1.transform.localPosition = localPos;
		}
		else
		{
			this.HideCharacter(this.avatarCharacter1);
		}

		if (characterCount > 1 && scene.characters[1] != null)
		{
			StartCoroutine(ChangeCharacterAvatar(this.avatarCharacter2, this.clip.Story.global_story[sceneIndex].characters[1]));
 
			if (scene.characters[1].main == 1)
			{
				this.avatarCharacter2.GetComponent<UITexture>().color = Color.white;
				this.monsterName.text = scene.characters[1].name;
			}
			else
			{
				this.avatarCharacter2.GetComponent<UITexture>().color = Color.grey;
			}
			
			Vector3 localPos = this.avatarCharacter2.transform.localPosition;
			localPos.y = this.rightMonsterBaseOffset + scene.characters[1].offset;
			this.avatarCharacter2.transform.localPosition = localPos;
		}
		else
		{
			this.HideCharacter(this.avatarCharacter2);
		}
		
		// StartCoroutine runs ChangeCharacterAvatar up to its first yield at once, so
		// isChangeCharacter is already set here when an avatar is being swapped; the wait is 1.2 s
		// during a swap and 0.5 s otherwise.
		if (this.isChangeCharacter)
		{
			StartCoroutine(FinishSetup(1.2f));
		}
		else
		{
			StartCoroutine(FinishSetup(0.5f));
		}
	}

	#endregion

	/// <summary>
	/// Loops through iTween's oncomplete: each call moves the arrow over 0.3 s by k_MoveOffset *
	/// Screen.height / k_DesignHeight, alternating up and down. Example: a height of 1080 gives 1 *
	/// 1080 / 200 = 5.4 units.
	/// </summary>
	void OnAnimArrow()
	{
		if (!this.isStartArrowAnimation) {
			this.animArrowCfg ["time"] = 0.3f;
			this.animArrowCfg ["oncomplete"] = "OnAnimArrow";
			this.animArrowCfg ["oncompletetarget"] = this.gameObject;
			this.animArrowCfg ["islocal"] = true;
			this.animArrowCfg ["y"] = this.arrow.transform.localScale.y;
			if (this.isArrowMoveUp) {
				this.animArrowCfg ["y"] = this.arrow.transform.localPosition.y + k_MoveOffset * (Screen.height/k_DesignHeight);
			} else {
				this.animArrowCfg ["y"] = this.arrow.transform.localPosition.y - k_MoveOffset * (Screen.height/k_DesignHeight);
			}

			this.isArrowMoveUp = !this.isArrowMoveUp;
			iTween.MoveTo (arrow, animArrowCfg);
		}
	}

	void ShowCharacter(GameObject character, GlobalStoryCharacter gtCharacter)
	{
		bool isResourceChangeNow = true;
		int characterId = gtCharacter.monster_id;
		int lastCharacterId = 0;
		// character.name stores the id of the monster it shows, so the same id skips reloading the
		// texture; an empty or non-numeric name counts as a change.
		if(int.TryParse(character.name,out lastCharacterId)){
			if(lastCharacterId == characterId){
				isResourceChangeNow = false;
			}		
			
		}

		character.name = characterId.ToString();

		if(isResourceChangeNow){
			string ResouceName = string.Empty;
			ResouceName =  DevelopmentSettings.sMonsterImagePath + Utility.StringNumber(characterId, 4);
			if (DevelopmentSettings.USE_LOCAL_RESOURCE) 
			{
				ResourceManager.Load<Texture2D>(ResouceName, DevelopmentSettings.GetDefaultResourcePath("monster"), delegate(string url, object data) 
				{
					if (data != null) 
					{
						
						Texture2D loadTexture2dData = (data as Texture2D);

						//Assign to new material  
						var characterTexture = character.GetComponent<UITexture>();
						characterTexture.material.mainTexture = loadTexture2dData;
					}
				});
			} 
			else 
			{
				GUIHelper.SetTexture(character, "Monster", Utility.StringNumber(characterId, 4), SetTexture.MonsterPlaceHolder);
			}
	 
			character.SetActive(true);
			character.transform.localScale = this.scaleOutSize;

			Transform firstChild = character.transform.GetChild(0);
			firstChild.gameObject.SetActive(true);
			firstChild.GetComponent<MeshRenderer>().enabled = true;
			NcSpriteAnimation anim = firstChild.GetComponent<NcSpriteAnimation>();
			if (anim != null)
			{
				anim.ResetAnimation();
			}
			
			// Example: a character size of 1 gives a target scale of 1.2 in x and y, and a size of
			// 0.5 gives 0.6.
			Vector3 scale = new Vector3(gtCharacter.size * DevelopmentSettings.sMonsterScaleMedium, gtCharacter.size * DevelopmentSettings.sMonsterScaleMedium, 1f);
			
			this.characterScaleInCfg = new Hashtable();
			this.characterScaleInCfg["time"] = 0.5f;
			this.characterScaleInCfg["scale"] = scale;
			this.characterScaleInCfg["oncomplete"] = "OnShowCharacter";
			this.characterScaleInCfg["oncompletetarget"] = this.gameObject;
			this.characterScaleInCfg["oncompleteparams"] = character;
			
			StartCoroutine(ScaleCoroutine(character, characterScaleInCfg, 0.5f)); 
		}
	}

	/// <summary>
	/// If the avatar shows a different id, it hides, waits 0.5 s and shows the new one; the same id
	/// does nothing; an unparsable name, as left by HideCharacter, makes the avatar show at once.
	/// </summary>
	IEnumerator ChangeCharacterAvatar(GameObject character, GlobalStoryCharacter gtCharacter)
	{
		int characterId = gtCharacter.monster_id;
		int lastCharacterId = 0;
		if(int.TryParse(character.name,out lastCharacterId)){
			if(lastCharacterId != characterId){
				this.isChangeCharacter = true;
				
				// 1. Hide Character
				this.HideCharacter(character);
				
				yield return new WaitForSeconds(0.5f);
				
				// 2. Show Character
				this.ShowCharacter(character, gtCharacter);
			}
		}else{
			ShowCharacter(character, gtCharacter);	
		} 
	}

	/// <summary>
	/// Clearing the name makes the next ShowCharacter reload its texture. The shrink starts after
	/// 0.5 s and lasts 0.5 s, then OnHideCharacter deactivates the avatar.
	/// </summary>
	void HideCharacter(GameObject character)
	{
		character.name = string.Empty;
		Transform firstChild = character.transform.GetChild(0);
		firstChild.GetComponent<MeshRenderer>().enabled = true;
		NcSpriteAnimation anim = firstChild.GetComponent<NcSpriteAnimation>();
		if (anim != null)
		{
			anim.ResetAnimation();
		}
		
		this.characterScaleOutCfg = new Hashtable();
		this.characterScaleOutCfg["scale"] = this.scaleOutSize;
		this.characterScaleOutCfg["time"] = 0.5f;
		this.characterScaleOutCfg["oncomplete"] = "OnHideCharacter";
		this.characterScaleOutCfg["oncompletetarget"] = this.gameObject;
		this.characterScaleOutCfg["oncompleteparams"] = character;
		
		StartCoroutine(ScaleCoroutine(character, this.characterScaleOutCfg, 0.5f));
	}

	void OnShowCharacter(GameObject character)
	{
		Transform firstChild = character.transform.GetChild(0);
		firstChild.GetComponent<MeshRenderer>().enabled = false;
	}

	void OnHideCharacter(GameObject character)
	{
		character.SetActive(false);
	}

	IEnumerator FinishSetup(float yieldTime)
	{ 
			yield return new WaitForSeconds(yieldTime);
			this.isFinishSetupBoard = true;
	}

	/// <summary>
	/// Delays the start of the iTween by yieldTime, so a show or hide ends about yieldTime plus the
	/// tween's time after it is requested.
	/// </summary>
	IEnumerator ScaleCoroutine(GameObject character, Hashtable scaleCfg, float yieldTime)
	{
		yield return new WaitForSeconds(yieldTime);
		iTween.ScaleTo(character, scaleCfg);
	}
}
