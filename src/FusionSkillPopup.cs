/*
 * Shows the fusion skill popup; its close button hides it, and Close then runs the stored callback
 * and destroys the object.
 */
using UnityEngine;

public class FusionSkillPopup : Popup
{
    #region DELEGATES
    public delegate void OnButtonClick();
    #endregion

    public UIBaseButton buttonClose;

    public OnButtonClick buttonCloseClick;

    /// <summary>
    /// Whether the handlers have already been set up
    /// </summary>
    private bool handlersSetUp;

    private static FusionSkillPopup Create()
    {
        FusionSkillPopup popup = null;
        PopupManager instance = PopupManager.Instance;
        if (instance != null)
        {
            popup = instance.CreatePopup<FusionSkillPopup>(instance.fusionSkillPrefab);
        }
        else
        {
            Debug.LogError("Null PopupManager");
        }

        return popup;
    }

    public static FusionSkillPopup Show(object data, OnButtonClick closeCallback)
    {
        FusionSkillPopup popup = FusionSkillPopup.Create();    
        popup.buttonCloseClick = closeCallback;
        popup.Show();        
        return popup;
    }
    public void SetUpHandlers()
    {
        // The flag keeps repeated Show calls from subscribing the close handler more than once.
        if (this.handlersSetUp)
            return;

        this.handlersSetUp = true;
        // Tapping the background may also dismiss this popup.
        this.hideOnTapBackground = true;

        //Handler
        if (buttonClose != null) buttonClose.Clicked += OnButtonCloseClick;
    }

    /// <summary>
    /// Raises the button close click event.
    /// </summary>
    /// <param name="btn">Button.</param>
    void OnButtonCloseClick(UIBaseButton btn)
    {
        Hide();        
    }

    public override void Show()
    {
        SetUpHandlers();

        base.Show();
    }

    protected override void Close()
    {
        gameObject.SetActive(false);
        // The callback runs after deactivation but before Destroy, so the popup object still
        // exists while it runs.
        if (this.buttonCloseClick != null)
            this.buttonCloseClick();

        Destroy(gameObject);
    }
}
