/*
 * Drives a dimming overlay and the LoadingSpinner through the cycle hided, waiting, showing,
 * showed, hiding. ShowOverlay and HideOverlay only request transitions, and UpdateOverlay advances
 * them every frame. Overlays other than Popup first wait WAITING_TIME, and alpha changes by a
 * fixed step per frame. SetupOverlayState is the single place that enters a state and starts or
 * stops the spinner. SaveOverlayState and RestoreOverlayState let a caller bring back an earlier
 * request.
 */
using UnityEngine;

public class OverlayController : MonoBehaviour
{
	public enum OverlayState
	{
		hided,
		waiting,
		showing,
		showed,
		hiding
	}

	public enum OverlayType
	{
		OverlayBackground,
		Loading,
		Popup,
	}

	private const float WAITING_TIME = 0.7f;
	private const float k_PopupOverlayAlphaColor = 0.5f;
	private const float k_ModuleOverlayAlphaColor = 0.5f;
	private const float k_transitionStep = 0.02f;

	public UISprite backgroundOverlay = null;
	
	private LoadingSpinner spiner = null;
	private OverlayState _overlayState = OverlayState.hided;
	private float overlayWaitingTime = 0;
	private OverlayType overlayType = OverlayType.OverlayBackground;

	private float targetAlpha = 0;

	private OverlayController.OverlayState savedOverlayState;
	private OverlayController.OverlayType savedOverlayType;

	public void ShowOverlay(OverlayType type, bool textCenter = true)
	{
		overlayType = type;

		if (type == OverlayType.OverlayBackground || 
		    type == OverlayType.Popup)
		{
			// Both branches give 0.5, so every type fades to 0.5 unless the spinner text is
			// off-center.
			targetAlpha = k_ModuleOverlayAlphaColor;
		}
		else
		{
			targetAlpha = k_ModuleOverlayAlphaColor;
		}
		
		if (spiner != null)
		{
			spiner.SetCenter(textCenter);
			if (textCenter == false) 
			{
				// With the spinner text off-center, the overlay's target alpha is 0, so nothing is
				// dimmed behind the spinner.
				targetAlpha = 0f;
			}
		}

		// Only hided and hiding change state here. From hiding, the fade reverses from the current
		// alpha with no wait. In waiting, showing or showed, only the type and target change, and
		// the running fade picks them up.
		switch (_overlayState)
		{
		case OverlayState.hiding:
			SetupOverlayState(OverlayState.showing);
			break;
		case OverlayState.hided:
			SetupOverlayState(OverlayState.waiting);
			break;
		}

		UpdateZOder ();
	}
	
	/// <summary>
	/// A request still in its waiting delay is dropped at once, so the overlay never appears. Calls
	/// while hided or hiding do nothing.
	/// </summary>
	public void HideOverlay()
	{
		switch (_overlayState)
		{
		case OverlayState.waiting:
			SetupOverlayState(OverlayState.hided);
			break;
		case OverlayState.showing:
		case OverlayState.showed:
			SetupOverlayState(OverlayState.hiding);
			break;
		}
	}

	public OverlayState CurrentState
	{
		get
		{
			return _overlayState;
		}
	}

	// Save overlay state for restoring later
	public void SaveOverlayState ()
	{
		savedOverlayState = _overlayState;
		savedOverlayType = overlayType;
	}

	// Restore to previous overlay state
	public void RestoreOverlayState ()
	{
		// A saved waiting, showing or showed state comes back as a new show of the saved type,
		// always with the text centered.
		if (savedOverlayState == OverlayState.hiding || 
			savedOverlayState == OverlayState.hided) 
		{
			HideOverlay ();
		}
		else
		{
			ShowOverlay (savedOverlayType);
		}
	}
	
	public OverlayType CurrentOvelayType
	{
		get
		{
			return overlayType;
		}
	}

	void SetupOverlayState(OverlayState newState)
	{
		switch (newState)
		{
		case OverlayState.hided:
			overlayWaitingTime = 0;
			backgroundOverlay.alpha = 0;
			backgroundOverlay.gameObject.SetActive(false);
			// StopLoading only deactivates the spinner and clears its flag, so repeating it after
			// hiding changes nothing.
			spiner.StopLoading();
			break;
		case OverlayState.waiting:
			backgroundOverlay.gameObject.SetActive(true);
			break;
		case OverlayState.showing:
			backgroundOverlay.gameObject.SetActive(true);
			if (overlayType == OverlayType.Loading ||
			    overlayType == OverlayType.OverlayBackground)
			{
				// Popup overlays dim without the spinner.
				spiner.StartLoading();
			}
			break;
		case OverlayState.showed:
			// Alpha is set exactly to the target, since the 0.02 steps in UpdateOverlay can pass
			// it.
			backgroundOverlay.alpha = targetAlpha;
			backgroundOverlay.gameObject.SetActive(true);
			break;
		case OverlayState.hiding:
			spiner.StopLoading();
			break;
		}

		_overlayState = newState;
	}
	
	void UpdateZOder()
	{
		// Loading overlays get z -400, and OverlayBackground and Popup get -100. The value is
		// written to the overlay's parent.
		float zPos = -400;
		if (overlayType == OverlayType.OverlayBackground || 
		    overlayType == OverlayType.Popup)
		{
			zPos = -100;
		}	
		
		Vector3 overlayPos = backgroundOverlay.transform.parent.localPosition;
		overlayPos.z = zPos;
		backgroundOverlay.transform.parent.localPosition = overlayPos;
	}
	
	void UpdateOverlay()
	{
		// Popup overlays skip the delay and start fading on the next frame.
		bool overlayReady = (overlayType == OverlayType.Popup);

		if (_overlayState == OverlayState.waiting)
		{
			if ( overlayReady == true ) 
			{
				SetupOverlayState(OverlayState.showing);	
			}
			else 
			{
				// The wait adds fixedDeltaTime per Update call. At a fixed step of 0.02, the 0.7
				// delay takes 35 frames.
				overlayWaitingTime += Time.fixedDeltaTime;
				if (overlayWaitingTime >= WAITING_TIME)
				{
					SetupOverlayState(OverlayState.showing);
				}
			}
		}
		else if (_overlayState == OverlayState.showing)
		{
			if (backgroundOverlay.alpha >= targetAlpha)
			{
				SetupOverlayState(OverlayState.showed);
			}else{
				// Alpha moves 0.02 per frame, so fading to 0.5 takes 25 frames whatever the frame
				// rate. The hiding branch steps down the same way.
				backgroundOverlay.alpha += k_transitionStep;
			}
		}
		else if (_overlayState == OverlayState.hiding)
		{
			if (backgroundOverlay.alpha <= 0)
			{	
				backgroundOverlay.alpha = 0;
				SetupOverlayState(OverlayState.hided);
			}else{	
				backgroundOverlay.alpha -= k_transitionStep;
			}
		}
	}

	void Awake()
	{
		// Fetched once; every spinner start, stop and centering call in this class goes through
		// this reference.
		spiner = ViewsManager.Instance.GetController<LoadingSpinner>(GUIController.GUIType.NONE);
	}
	
	void Update()
	{
		UpdateOverlay();
	}
}
