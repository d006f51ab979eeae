/*
 * Base behaviour for popups. Show activates the object and plays a slide or scale animation with
 * its sound; Hide plays the reverse and then calls Close. Completion comes through tween
 * callbacks, and with no animation component the same steps run at once. ready is true only from
 * the end of the show animation to the start of a hide. Background taps and swipes up are ignored
 * outside that window or while Locked.
 */
using UnityEngine;

[AddComponentMenu("Zero/UI/Popup")]
public class Popup : MonoBehaviour {

	public enum AnimationType {
		Postion,
		ScaleAlpha 
	}
	
	public delegate void OnCancel();
	public OnCancel onCanel;
	public delegate void OnReady();
	public OnReady readyCallback;
	public System.Action<Popup>	OnShow;
	public System.Action<Popup>	OnHide;
	
	static AudioClip slideUpClip;
	static AudioClip slideDownClip = null;
	static AudioClip popupOpenClip;
	static AudioClip popupCloseClip;
	/// <summary>
	/// The four clips are static and loaded on the first Awake of any popup, then shared by all.
	/// </summary>
	static bool initializedClip;
		
	public AnimationType animationType;
	public bool hideOnTapBackground = true;
	
	public bool showOnTopMost = false;			//force the popup to be in the highest depth
	public bool createPrefab = true;				//Let popupmanager instance prefab if true. Otherwise the script should be attached on a GameObject already in the scene
	
	protected bool ready = false;
	public bool Ready {
		get { return ready; }
		set { ready = value; }
	}
	
	protected bool isLocked = false;
	public bool Locked {
		get { return isLocked; }
		set { isLocked = value; }
	}
	
	protected bool closed = false;
	protected bool updateParent = false;	// Some popups can keep alive and be switchable for another popup of the same type, that way this value says if the popup was hided

	void Awake(){
		
		if( !initializedClip ) {
			slideDownClip = Resources.Load("Sounds/SE/slidedown") as AudioClip;
			slideUpClip = Resources.Load("Sounds/SE/slideup") as AudioClip;
			popupOpenClip = Resources.Load("Sounds/SE/popup_open") as AudioClip;
			popupCloseClip = Resources.Load("Sounds/SE/popup_close") as AudioClip;
			initializedClip = true;
		}
	}
	
	void Start () 
	{
			
	}
	
	public virtual void Show() {
		
		//Update reference when using a gameobject already instantiated
		if(!createPrefab && !updateParent){
			PopupManager.Instance.UpdatePopup(this);
			updateParent = true;
		}
		
		if (OnShow != null) {
			OnShow(this);
		}
		gameObject.SetActive(true);
				
		AudioClip slideClip;
		IPopupAnimation anim;
		
		// Position animation uses PopupPosition with the slide-down clip, and any other type uses
		// PopupScale with the open clip. The sound plays only when that component exists.
		if (animationType == AnimationType.Postion)
		{
			anim = (IPopupAnimation)gameObject.GetComponent(typeof(PopupPosition));
			slideClip = slideDownClip;
		}else
		{
			anim = (IPopupAnimation)gameObject.GetComponent(typeof(PopupScale));
			slideClip = popupOpenClip;
		}
		if(anim != null){
			// ready turns true only when the tween finishes, so input during the show animation is
			// ignored.
			anim.setOnFinishedDelegate(delegate(UITweener tween) {
				ready = true;
				FinishShow();
			});
			anim.Show(true);
			SoundManager.Instance.Play(slideClip, false, false, 1);
		}else{
			ready = true;
			FinishShow();
		}
	}
	
	public virtual void Hide(System.Action cb = null) {
		IPopupAnimation anim;
		IPopupAnimation animAlt = null;
		AudioClip slideClip;
		if (animationType == AnimationType.Postion)
		{
			anim = (IPopupAnimation)gameObject.GetComponent(typeof(PopupPosition));
			slideClip = slideUpClip;
		}else
		{
			anim = (IPopupAnimation)gameObject.GetComponent(typeof(PopupScale));
			animAlt = (IPopupAnimation)gameObject.GetComponent(typeof(PopupAlpha));
			slideClip = popupCloseClip;
		}
		// ready is cleared before the animation, so input is ignored while closing. Unlike Show,
		// the sound plays even without an animation component.
		ready = false;
		SoundManager.Instance.Play(slideClip, false, false, 1);
			
		if(anim != null){
			updateParent = false;
			// The order is OnHide, then Close, then the caller's cb. In MessageBox, Close destroys
			// the object before cb runs.
			anim.setOnFinishedDelegate(delegate(UITweener tween) {
				if (OnHide != null) {
					OnHide(this);
				}
				Close();
				if (cb != null) {
					cb();
				}
			});
			anim.Show(false);
			// With ScaleAlpha, a PopupAlpha fade runs alongside the scale, but only the scale's
			// finish leads to Close.
			if(animAlt != null)
				animAlt.Show(false);
		}else{
			if (OnHide != null) {
				OnHide(this);
			}
			Close();
			if (cb != null) {
				cb();
			}
		}
	}
	
	protected virtual void Close () {
		gameObject.SetActive(false);
	}
	
	protected virtual void FinishShow() {
		if (readyCallback != null) {
			readyCallback();
		}
	}
	
	public virtual void TappedBackground(GameObject go) {
		if (ready == false) {
			return;
		}
		if (isLocked == true) {
			return;
		}
		
		// Hide starts before onCanel runs, so the cancel callback sees the popup already closing.
		if (hideOnTapBackground) {
			Hide();
			if (onCanel != null) {
				onCanel();
			}
		}		
	}
	
	public virtual void OnSwipeUp() {
		if (ready == false) {
			return;
		}
		if (isLocked == true) {
			return;
		}
		// Unlike a background tap, a swipe up hides regardless of hideOnTapBackground once ready
		// and unlocked.
		Hide();
		if (onCanel != null) {
			onCanel();
		}		
		
	}
}
