/*
 * Shows a strip of localized tips while loading. It fades the strip in, swaps to another random
 * tip every ten seconds with a slide-out and slide-in of the label, then fades out and destroys
 * itself. The static Display is the entry point: it builds the instance from a prefab on first use
 * and only sets nextState. Update applies that state on its next frame and stamps stateStartTime.
 * The tip texts are loaded once into a static array, and each instance draws from them without
 * repeats until all have been shown.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LoadingTips : MonoBehaviour {
	private const int NUMBER_RANDOM_TIPS = 8;
	private const float APPEARING_ANIM_TIME = 1.0f;
	private const float UPDATE_TIP_FREQUENCY = 10.0f;
	private const float TEXT_CHANGE_ANIM_TIME = 1.0f;

	private static string[] randomTips;
	/// <summary>
	/// The single live instance, shared by every Display call.
	/// </summary>
	private static LoadingTips currentLoading;

	private enum State { Idle, Appearing, Showing, Disappearing }
	private State currentState = State.Idle;
	/// <summary>
	/// Requests go into nextState and become currentState only in Update, so a change made between
	/// frames takes effect one frame later.
	/// </summary>
	private State nextState = State.Idle;
	private float stateStartTime = 0.0f;

	private enum ShowingState { Idle, HidingOld, ShowingNew }
	private ShowingState showingState = ShowingState.Idle;
	private float showingStartTime = 0.0f;

	public UILabel textLabel = null;
	public UITexture backgroundTexture = null;
	public UIPanel contentPanel = null;

	private List<string> displayedTips = new List<string>();
	/// <summary>
	/// Tips not yet shown in this round. displayedTips holds the ones already used, and the two
	/// lists swap when this one runs out.
	/// </summary>
	private List<string> availableTips = new List<string>();
	private float delayTime = 0.0f;

	private float textChangeDisance = 0.0f;
	private Vector3 startTextPosition = Vector3.zero;
	private Vector3 endTextPosition = Vector3.zero;
	private Vector3 distanceSize = Vector3.zero;


	public static void Display(bool display) {
		if (display) {
			currentLoading = GetComponent();
			// Only Idle or Disappearing start a fade-in, so repeated show calls don't restart it.
			// Coming from Disappearing, the fade restarts from alpha 0 rather than the current
			// alpha.
			if (currentLoading.currentState == State.Idle || currentLoading.currentState == State.Disappearing) {
				currentLoading.StartDisplay( display );
			}
		}else {
			if( currentLoading ) {
				// A hide that arrives before Update has applied a pending Appearing just cancels
				// it, so the strip never appears.
				if (currentLoading.currentState == State.Idle && currentLoading.nextState == State.Appearing) {
					currentLoading.nextState = State.Idle;
				} else if (currentLoading.currentState == State.Appearing || currentLoading.currentState == State.Showing || currentLoading.nextState == State.Appearing) {
					currentLoading.StartDisplay( display );
				}
			}
		}
	}

	private static LoadingTips GetComponent() {
		// A destroyed instance compares equal to null in Unity, so a show after a finished
		// fade-out builds a fresh one.
		if (currentLoading == null) {
			GameObject loadingTipsPrefab = Resources.Load("prefabs/LoadingTips") as GameObject;
			GameObject loadingTips = NGUITools.AddChild(PopupManager.Instance.bottomContainer,loadingTipsPrefab);
			loadingTips.transform.localPosition = new Vector3(0,55.0f,0.0f);
			currentLoading = loadingTips.GetComponent<LoadingTips>();

			Texture2D blackTexture = new Texture2D(1,1);
			blackTexture.SetPixel(0,0,Color.black);
			blackTexture.Apply();
			currentLoading.backgroundTexture.mainTexture = blackTexture;
			Debug.Log("Screen.width: "+ Screen.width);
			// Line width is 95% of the screen width, scaled by the root's pixelSizeAdjustment. For
			// example, a 1080-pixel screen with adjustment 1 gives 1026.
			currentLoading.textLabel.lineWidth = (int)(Screen.width  *0.95 * ViewsManager.Instance._UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment);
			currentLoading.currentState = State.Idle;
		}
		return currentLoading;
	}

	void Awake() {
		// randomTips is static, so only the first instance loads the eight texts, keys
		// LOADING_TIP_1 to LOADING_TIP_8, and later instances reuse them.
		if( randomTips == null ) {
			randomTips = new string[NUMBER_RANDOM_TIPS];
			string tipID = string.Empty;
			for( int i = 0; i < NUMBER_RANDOM_TIPS; i++ ) {
				tipID = "LOADING_TIP_"+(i+1).ToString();
				randomTips[i] = LocalizationText.GetText( tipID );
			}
		}
	}

	void Start(){
		distanceSize = new Vector3(1.5f,0.0f,0.0f);
		startTextPosition = Vector3.zero;
		// The outgoing label slides 1.5 world units left, so endTextPosition is (-1.5, 0, 0).
		endTextPosition = startTextPosition - distanceSize;
		
		// Start runs after Awake, so randomTips is already filled when it is copied here.
		availableTips.AddRange(randomTips);
		textLabel.text = GetNextText();
		contentPanel.alpha = 0.0f;
		
		Debug.Log(string.Format("------- {0}, {1}, {2}", distanceSize, startTextPosition, endTextPosition));
	}
	
	void Update() {
		// A state change restarts stateStartTime, which both fades and the tip timer measure from.
		if (currentState != nextState) {
			currentState = nextState;
			stateStartTime = Time.time;
		}

		switch( currentState ) {
		case State.Appearing:
			{
				bool animDone = AnimAppearing( true );
				if (animDone) {
					nextState = State.Showing;
				}
				break;
			}
		case State.Showing:
			{
				UpdateTip();
				break;
			}
		case State.Disappearing:
			{
				bool animDone = AnimAppearing( false );
				if (animDone) {
					nextState = State.Idle;
					// After this the static currentLoading compares as null, and the next
					// Display(true) creates a new strip.
					Destroy(this.gameObject);
				}
				break;
			}
		}
	}

	void StartDisplay( bool display ) {
		nextState = display ? State.Appearing : State.Disappearing;
	}

	bool AnimAppearing( bool appear ) {
		// Returns true once APPEARING_ANIM_TIME has passed. Alpha is clamped to 0..1, so 0.4 s
		// into a fade-out gives alpha 0.6.
		float deltaTime = Time.time - stateStartTime;

		float factor = deltaTime / APPEARING_ANIM_TIME;
		factor = Mathf.Clamp01( factor );
		
		if ( appear == false) {
			factor = 1.0f - factor;
		}
		
		contentPanel.alpha = factor;
		
		return deltaTime >= APPEARING_ANIM_TIME;
	}

	void UpdateTip() {
		// Showing begins when the fade-in ends, so the first tip change comes ten seconds later.
		// Resetting stateStartTime here times the following changes. The frame that starts a
		// change does not animate yet.
		if (Time.time - stateStartTime > UPDATE_TIP_FREQUENCY) {
			stateStartTime = Time.time;
			showingState = ShowingState.HidingOld;
			showingStartTime = stateStartTime;	
		}else {
			switch( showingState ){
			case ShowingState.HidingOld:{
					bool animDone = AnimTextChange(false);
					if( animDone ) {
						showingStartTime = Time.time;
						// The new text is set only after the old one has slid fully out.
						// showingStartTime restarts so the slide-in is timed from this frame.
						textLabel.text = GetNextText();
						showingState = ShowingState.ShowingNew;
					}
					break;
				}
			case ShowingState.ShowingNew: {
					bool animDone = AnimTextChange(true);
					if ( animDone ) {
						showingState = ShowingState.Idle;
					}
					break;
				}
			}//close inner switch
		}//close else if...else
	}
	
	string GetNextText() {
		// When every tip has been shown, the lists swap so all become available again. With 8
		// tips, the 9th call starts a new round.
		if( availableTips.Count == 0) {
			List<string> swapList = displayedTips;
			displayedTips = availableTips;
			availableTips = swapList;
		}
		
		System.Random rand = new System.Random();
		int tipIndex = rand.Next( availableTips.Count);
		string tip = availableTips[ tipIndex ];
		displayedTips.Add( tip );
		availableTips.RemoveAt( tipIndex );
		
		// The prefix goes only on the returned string; the lists keep the bare texts.
		tip = "Tips: " + tip;
		return tip;
	}
	
	bool AnimTextChange(bool isIn) {
		float delta = Time.time - showingStartTime;
		float factor = delta / TEXT_CHANGE_ANIM_TIME;
		
		// Vector3.Lerp clamps factor to 0..1, so the label stops at the end point even when delta
		// overshoots.
		Vector3 textPosition = Vector3.Lerp(startTextPosition, endTextPosition, factor);
		if( isIn ) {
			// Sliding in reuses the same path shifted right by 1.5. The new text moves from x 1.5
			// to 0, while the old one moved from 0 to -1.5.
			textPosition.x+=distanceSize.x;
		}
		
		// Only x is written, in world space; the label's y and z keep their current values.
		textLabel.transform.position = new Vector3(textPosition.x,
		                                          textLabel.transform.position.y,
		                                          textLabel.transform.position.z);
		return delta >= TEXT_CHANGE_ANIM_TIME;
	}
}
