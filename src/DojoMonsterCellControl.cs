/*
 * Drives one row of the monster list, where the background tint marks the focused row and the
 * check icons mark a monster on the team. It also detects a long press. A press stores its start
 * time, Update fires holdCellAtIndex once 0.5 seconds pass while the press is held, and a drag
 * cancels the timing. The owner sets monsterIndex and holdCellAtIndex on each refresh because rows
 * are reused.
 */
using UnityEngine;

public class DojoMonsterCellControl : MonoBehaviour
{
    public const float BG_HEIGHT_TO = 250f;
    public const float BG_HEIGHT_FROM = 120f;
    public const float MOVE_CONTENT_FROM = 0f;
    public const float MOVE_CONTENT_TO = 30f;
    public MonsterStats monster;
    public UISlicedSprite background;
    public UISprite frame;
    public UITexture avatar;
    public UITexture[] skills;
    public GameObject monsterDetail;
    public GameObject iconCheckOn;
    public GameObject iconCheckOff;
    public GameObject iconRemove;

    public bool isSelected;
    public bool isFocused;
    public int buttonAction;

    public OnIconClick onIconOnClick;
    public OnIconClick onIconOffClick;
    public OnIconClick onIconRemoveClick;
    public int monsterIndex = 0;

    #region delegate

    public delegate void OnIconClick(GameObject go);

    #endregion

    void Start()
    {
        // The icon delegates are wired only if they were set before Start; setting them later has
        // no effect.
        if (onIconOnClick != null)
        {
            UIEventListener.Get(iconCheckOn).onClick += (GameObject go) =>
            {
                onIconOnClick(go);
            };
        }

        if (onIconOffClick != null)
        {
            UIEventListener.Get(iconCheckOff).onClick += (GameObject go) =>
            {
                onIconOffClick(go);
            };
        }

        if (onIconRemoveClick != null)
        {
            UIEventListener.Get(iconRemove).onClick += (GameObject go) =>
            {
                onIconRemoveClick(go);
            };
        }

        // Zeroing time_press stops both Update and the release branch from reporting a hold, so
        // dragging the list never opens a popup.
        UIEventListener.Get(this.gameObject).onDrag = (GameObject go, Vector2 delta) =>
            {
                time_press = 0;
                inUse = false;
            };

        UIEventListener.Get(this.gameObject).onPress = (GameObject go, bool isPressed) =>
            {
                if (isPressed)
                {
                    time_press = Time.realtimeSinceStartup;
                    inUse = true;
                    inHold = false;
                }
                else
                    if (inUse == true && time_press > 0)
                    {
                        // Catches a hold that passed 0.5 s before Update could see it. When Update
                        // has already fired, time_press is 0 and this branch is skipped, so one
                        // press reports at most one hold.
                        delta_time = Time.realtimeSinceStartup - time_press;
                        time_press = 0;
                        if (delta_time > 0.5f)
                        {
                            inHold = true;
                            if (holdCellAtIndex != null)
                                holdCellAtIndex(monsterIndex);
                        }

                        inUse = false;
                    }
            };
    }

    /// <summary>
    /// time_press is 0 when no press is being timed; any positive value is the realtime at which
    /// the current press began.
    /// </summary>
    private float time_press = 0;
    private bool inUse = false;
    private float delta_time = 0;
    public bool inHold = false;
    private float currentScale = 1;
    // Update is called once per frame
    void Update()
    {
        if (time_press > 0)
        {
            delta_time = Time.realtimeSinceStartup - time_press;
            // Example: for a press at 10.0 s, the first frame after 10.5 s sees a delta above 0.5,
            // fires the hold and clears time_press.
            if (delta_time > 0.5f)
            {
                inHold = true;
                time_press = 0;
                if (holdCellAtIndex != null)
                    holdCellAtIndex(monsterIndex);
            }
        }
    }

    public void ResetStatus()
    {
        // Restores the unselected icons and the unfocused tint for a reused row; isFocused and
        // isSelected are left as they were.
        iconCheckOn.SetActive(false);
        iconCheckOff.SetActive(true);
        background.color = new Color(186 / 255f, 150 / 255f, 107 / 255f, 255 / 255f);
    }

    public void SetFocused(bool ifFocused)
    {
        isFocused = ifFocused;
        if (ifFocused)
        {
            background.color = new Color(255 / 255f, 255 / 255f, 255 / 255f, 255 / 255f);
        }
        else
        {
            background.color = new Color(186 / 255f, 150 / 255f, 107 / 255f, 255 / 255f);
        }
    }

    public void SetSelected(bool ifSelected)
    {
        isSelected = ifSelected;
        if (ifSelected)
        {
            iconCheckOff.SetActive(false);
            iconCheckOn.SetActive(true);
        }
        else
        {
            iconCheckOff.SetActive(true);
            iconCheckOn.SetActive(false);
        }
    }

    #region Hold Trigger


    public delegate void HoldCellAtIndex(int index);
    public HoldCellAtIndex holdCellAtIndex = null;
    #endregion
}
