/// <summary>
/// Shows a loading indicator in one of two modes. With isTextSpinner set, Update cycles a label
/// through three dotted texts. Otherwise it sweeps a slider between 0 and 1 and back, flipping the
/// filled sprite's invert flag at each end. StartLoading resets state and activates the object,
/// StopLoading deactivates it, and Update animates only while isLoading is true.
/// </summary>
public class LoadingSpinner : GUIController
{
	public UISlider spinner;
	private uint spinnerCounter = 0;
	public UnityEngine.GameObject loadingTextSprite;
	public UnityEngine.GameObject loadingSpiner;
	public UISprite backgroundSprite;
	public bool isTextSpinner = false;
	
	private string[] loadingText  = {"Loading.", "Loading..", "Loading..."};
	private bool isLoading = false;
	private UIFilledSprite spinnerFilledSprite = null;
	private bool center = true;

	void Start()
	{
	}
	
	public void SetCenter(bool isCenter)
	{
		// Returns early when the requested side is already set, which also skips the anchor
		// lookup.
		if (center == isCenter)
		{
			return;
		}
		
		center = isCenter;

		UIAnchor anchor = loadingTextSprite.transform.parent.gameObject.GetComponent<UIAnchor>();
		if (isCenter)
		{	
			anchor.side = UIAnchor.Side.Center;
			loadingTextSprite.transform.localPosition = new UnityEngine.Vector3(-70f, 0f, -40f);
		}
		else
		{
			anchor.side = UIAnchor.Side.TopLeft;
			loadingTextSprite.transform.localPosition = new UnityEngine.Vector3(20f, -50f, -40f);
		}
	}

	void Update()
	{	
		if (isLoading)
		{
			if (isTextSpinner) 
			{
				// The label advances once every 30 frames. spinnerCounter is incremented before
				// use, so the first text after a reset is index 1, "Loading..".
				if (UnityEngine.Time.frameCount % 30 == 0)
				{
					spinnerCounter ++;
					GUIHelper.SetUILabel(loadingTextSprite, loadingText[spinnerCounter % 3], false);
				}
			}
			else
			{
				// spinnerFilledSprite is looked up only by ResetSpinner, so in slider mode nothing
				// moves until StartLoading has run.
				if (spinnerFilledSprite != null)
				{
					// invert doubles as the sweep direction: true fills by deltaTime per frame and
					// false drains, so one sweep takes about a second.
					bool invert = spinnerFilledSprite.invert;
					float newValue = spinner.sliderValue;
					if (invert)
					{
						newValue += UnityEngine.Time.deltaTime;
					}
					else 
					{
						newValue -= UnityEngine.Time.deltaTime;
					}
				
					// At either end the value is clamped and the direction flipped. For example,
					// 0.98 + 0.05 = 1.03 stores 1.0 and sets invert false, so the next frame
					// starts draining.
					if (invert && newValue > 1.0f)
					{
						spinner.sliderValue = 1.0f;
						spinnerFilledSprite.invert = false;
					}
					else if (!invert && newValue < 0.0f)
					{
						spinner.sliderValue = 0.0f;
						spinnerFilledSprite.invert = true;
					}
					else
					{
						spinner.sliderValue = newValue;
					}
				}
			}
		}
	}
	
	public void StartLoading()
	{
		// The counter is reset here; the slider value and fill direction are reset as well
		// when the text mode is off.
		spinnerCounter = 0;					
		if (!isTextSpinner)
		{
			ResetSpinner();
		}
		gameObject.SetActive(true);
		isLoading = true;
	}
	
	public void StopLoading()
	{
		gameObject.SetActive(false);
		isLoading = false;
	}

	void ResetSpinner()
	{
		spinnerCounter = 0;	
		if (isTextSpinner)
		{
			GUIHelper.SetUILabel(loadingTextSprite, loadingText[0], false);
		}
		spinner.sliderValue = 0f;
		if (spinnerFilledSprite == null)
		{
			// The filled sprite is cached after the first successful lookup. If the slider has
			// none, the slider animation in Update stays off.
			spinnerFilledSprite = spinner.GetComponentInChildren<UIFilledSprite>();
		}
		if (spinnerFilledSprite != null)
		{
			spinnerFilledSprite.invert = true;
		}
	}
}
