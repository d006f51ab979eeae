/*
 * Check-button component for NGUI. A click flips Checked first and then raises Clicked, so
 * handlers read the new state. Setting Checked from code only swaps the sprite and raises no
 * event, which is how callers revert or sync buttons quietly.
 */
using UnityEngine;

[AddComponentMenu("Zero/UI/Check Button")]
public class UICheckButton : MonoBehaviour
{
    public event System.Action<UICheckButton> Clicked
    {
        add
        {
            _clicked -= value;
            _clicked += value;
        }
        remove
        {
            _clicked -= value;
        }
    }
    private event System.Action<UICheckButton> _clicked;

    public UISprite sprImage;

    public string sprOnName;
    public string sprOffName;

    /// <summary>
    /// Starts as true; no sprite update happens until Checked is first assigned.
    /// </summary>
    private bool _checked = true;
    public bool Checked
    {
        get
        {
            return _checked;
        }
        set 
        {
            _checked = value;
            if (sprImage != null) {
                sprImage.spriteName = _checked ? sprOnName : sprOffName;
                // Resizes the sprite to the new sprite's pixel size, since the on and off images
                // may differ.
                sprImage.MakePixelPerfect();
            }
        }
    }
    
    void OnClick()
    {
        Checked = _checked ? false : true;
        if (_clicked != null) {
            _clicked(this);
        }
    }
    
    // Use this for initialization
    void Awake ()
    {
        // Falls back to a UISprite on the same object, and uses the sprite names check_on and
        // check_off when none are set.
        if (sprImage == null) { 
            sprImage = gameObject.GetComponent<UISprite>();
        }
        if (string.IsNullOrEmpty(sprOnName)) { sprOnName = "check_on"; }
        if (string.IsNullOrEmpty(sprOffName)) { sprOffName = "check_off"; }
    }

    void Start ()
    {
    }
    
    void Update ()
    {
    }
}
