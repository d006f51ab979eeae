/*
 * Shows a popup with a message and up to two buttons. Create instantiates the prefab through
 * PopupManager. The static Show fills in text and actions, hides any button whose text is empty
 * and centres the remaining one. The instance Show then enlarges the background to fit the
 * message. A button either runs its action at once or stores it and hides the popup, and Close
 * runs the stored action after deactivating the popup and before destroying it.
 */
using UnityEngine;

public class SmallPopup : Popup {
    public UILabel messageLabel;
    public UIBaseButton button1;
    public UIBaseButton button2;
    public System.Action button1Click;
    public System.Action button2Click;
    public BoxCollider bgCollider;
    public UISlicedSprite background;
    public GameObject groupButtons;

    public bool closeOnBtn1Click = true;
    public bool closeOnBtn2Click = true;

    private Vector3 bgSize = Vector3.one;
    /// <summary>
    /// The action of the button that closed the popup; Close runs it.
    /// </summary>
    private System.Action onClickedButton;
    private bool handlersSetUp = false;
    /// <summary>
    /// Baseline values recorded in Awake; Show measures any extra message height against them.
    /// </summary>
    private float textHeight = 0f;
    private Vector3 buttonGroupPosition = Vector3.zero;

    public static SmallPopup Create()
    {
        // Returns null, with an error logged, when no PopupManager exists.
        SmallPopup popup = null;
        PopupManager manager = PopupManager.Instance;
        if (manager != null)
        {
            var prefab = Resources.Load ("prefabs/popup/SmallPopup") as GameObject;
            popup = manager.CreatePopup<SmallPopup>(prefab.GetComponent<SmallPopup>());

        }
        else
        {
            Debug.LogError("Null PopupManager");
        }
        return popup;
    }

    public static SmallPopup Show(string message, string button1Text, string button2Text, 
        System.Action btn1Delegate, System.Action btn2Delegate, bool shouldCloseOnBtn1Click = true, bool shouldCloseOnBtn2Click = true)
    {
        SmallPopup popup = Create();
        popup.messageLabel.text = message;
        popup.button1Click = btn1Delegate;
        popup.button2Click = btn2Delegate;
        // Init deactivates a button whose text is null or empty.
        popup.button1.Init(button1Text, string.IsNullOrEmpty(button1Text) ? false : true);
        popup.button2.Init(button2Text, string.IsNullOrEmpty(button2Text) ? false : true);
        popup.closeOnBtn1Click = shouldCloseOnBtn1Click;
        popup.closeOnBtn2Click = shouldCloseOnBtn2Click;

        // With only one visible button, it moves to world x 0 and takes button1's y.
        if (string.IsNullOrEmpty(button1Text) && !string.IsNullOrEmpty(button2Text)) {
            popup.button2.transform.position = new Vector3(0, popup.button1.transform.position.y, popup.button2.transform.position.z);
        }

        if (!string.IsNullOrEmpty(button1Text) && string.IsNullOrEmpty(button2Text)) {
            popup.button1.transform.position = new Vector3(0, popup.button1.transform.position.y, popup.button1.transform.position.z);
        }

        popup.animationType = AnimationType.ScaleAlpha;
        popup.Show();
        return popup;
    }

    public void SetUpHandlers()
    {
        // The flag makes repeated Show calls attach the handlers only once.
        if (handlersSetUp)
        {
            return;
        }
        handlersSetUp = true;
        if (button1 != null) {
			button1.Clicked += OnButton1Click;
		}
        if (button2 != null) {
			button2.Clicked += OnButton2Click;
		}
    }

    void  OnButton1Click (UIBaseButton btn)
    {
        // When closing, the chosen action is stored and run in Close, after the popup is hidden;
        // otherwise it runs at once.
		if (closeOnBtn1Click) {
	        onClickedButton = button1Click;
	        Hide();
		} else if (button1Click != null) {
			button1Click();
		}
    }

    void OnButton2Click (UIBaseButton btn)
    {
		if (closeOnBtn2Click) {
        	onClickedButton = button2Click;
        	Hide();
		} else if (button2Click != null) {
			button2Click();
		}
    }

    public override void Show()
    {
        float numLines = messageLabel.relativeSize.y;
        // The growth is the label's relative height above the Awake baseline, scaled into local
        // units. For example, a baseline of 1, a current height of 3 and a label scale of 20 give
        // 40: the buttons move down by 40 and the background and collider grow by 40. The layout
        // only grows and is never shrunk.
        float addSize = (numLines - textHeight)*messageLabel.cachedTransform.localScale.y;
        if (addSize > 0)
        {
            Vector3 pos = buttonGroupPosition;
            pos.y -= addSize;
            groupButtons.transform.localPosition = pos;
            Vector3 size = bgSize;
            size.y += addSize;
            background.cachedTransform.localScale = size;
            bgCollider.size = size;
            // Centring the collider at minus half its height makes it extend downward from the
            // popup's top edge.
            bgCollider.center = new Vector3(0, -bgCollider.size.y/2f, 0);
        }

        SetUpHandlers();
        base.Show();
    }

    override protected void Close()
    {
        // The action runs after the popup is deactivated but before it is destroyed.
        base.gameObject.SetActive(false);
        if (onClickedButton != null)
        {
            onClickedButton();
        }
        Destroy(this.gameObject);
    }

    // Use this for initialization
    void Awake ()
    {
        // Captures the layout as it stands at Awake, which Show uses as the baseline.
        textHeight = messageLabel.relativeSize.y;
        bgSize = background.cachedTransform.localScale;
        buttonGroupPosition = groupButtons.transform.localPosition;
    }
    
    void Start ()
    {
        
    }

    void Update ()
    {
        
    }
}
