/*
 * Button component driven by NGUI's OnClick, OnPress and OnHover messages. A click plays the tap
 * sound and then raises Clicked. Press and hover swap the optional image between its normal and
 * pressed textures. EnableButton turns input on or off for any button object.
 */
using UnityEngine;

[AddComponentMenu("Zero/UI/Base Button")]
public class UIBaseButton : MonoBehaviour {
    public event System.Action<UIBaseButton> Clicked
    {
        add
        {
            // Removing before adding keeps each handler registered at most once, so one
            // unsubscribe always detaches it fully.
            _clicked -= value;
            _clicked += value;
        }
        remove
        {
            _clicked -= value;
        }
    }
    private event System.Action<UIBaseButton> _clicked;

    public UILabel textLabel;
	public UISprite backgroundSprite;

    public bool useTexture;
    public UITexture image;
    public Texture2D textureNormal;
    public Texture2D texturePressed;
	
	// Use this for initialization
	void Start () {
        UpdateImageState(false);
	}

    public void Init(string text, bool display = true, bool enabled = true)
    {
        if (textLabel != null) {
            textLabel.text = text;
        }
        // Hiding deactivates the whole button object.
        gameObject.SetActive(display);
    }

    void OnClick()
    {
        Debug.Log("Button clicked: " + gameObject.name);
		// The tap sound plays on every click, before any handler runs.
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, loop: false);
        if (_clicked != null) {
            _clicked(this);
        }
        // The image returns to normal after handlers run, because the press state can still be
        // highlighted at this point.
        UpdateImageState(false);
    }

    void OnPress(bool pressed)
    {
        UpdateImageState(pressed);
    }

    void OnHover(bool isHover)
    {
        UpdateImageState(isHover);
    }

    void UpdateImageState(bool highlight) {
        if (image != null) {
            image.mainTexture = highlight ? texturePressed : textureNormal;
        }
    }

    public static void EnableButton(GameObject go, bool enabled) {
        // Disabling the collider stops the button from receiving input. Only the first UISprite
        // found is tinted, white when enabled and gray when disabled.
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box != null) {
            box.enabled = enabled;
        }
        UISprite sprite = go.GetComponentInChildren<UISprite>();
        if (sprite != null) {
            sprite.color = enabled ? Color.white : Color.gray;
        }
    }
}
