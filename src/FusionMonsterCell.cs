/*
 * Drives one monster cell in the fusion list: it colours the cell for focus, picks which check
 * icons show for the current menu action, and detects a press held past half a second. A press
 * stamps time_press, and both Update and the release handler measure against that stamp. Whichever
 * sees more than 0.5 seconds first fires holdCellAtIndex and clears the stamp, so the other does
 * not fire again. A drag clears the stamp, so scrolling never counts as a hold. UpdateCellUI links
 * the cell to the Fusion controller, choosing the base monster and reading selection back from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FusionMonsterCell : MonoBehaviour
{

    public const float BG_HEIGHT_TO = 250f;
    public const float BG_HEIGHT_FROM = 120f;
    public const float MOVE_CONTENT_FROM = 0f;
    public const float MOVE_CONTENT_TO = 30f;

    public MonsterStats monster;
    public bool isActive = true;
    public GameObject fusionController;
    public UISlicedSprite background;

    public UITexture frame;
    public UITexture avatar;
    public List<UITexture> skills;

    public UISprite[] stars;
    public UILabel monsterName;
    public UILabel level;
    public UILabel hp;
    public UILabel sp;
    public UILabel[] level_skills;
    public UISprite[] level_progress_texture;

    public GameObject monsterDetail;
    public GameObject monsterInfo;

    public GameObject activeIconCheckOn;
    public GameObject activeIconCheckOff;
    public GameObject activeIconRemove;

    public GameObject iconCheckOn;
    public GameObject iconCheckOff;
    public GameObject iconRemove;

    public bool isSelected = false;
    public int buttonAction;

    private float time_press = 0;
    private bool inUse = false;
    private float delta_time = 0;
    public int monsterIndex;
    public bool inHold;

    private float currentScale = 1;

    /// <summary>
    /// Called with monsterIndex when a press is held past 0.5 seconds.
    /// </summary>
    public delegate void HoldCellAtIndex ( int index );
    public HoldCellAtIndex holdCellAtIndex;

    void Awake()
    {
        // Cells start unfocused, with the tan background and isActive false.
        SetDisplayMonsterInfo(false);
        UIEventListener.Get(gameObject).onDrag = delegate (GameObject go, Vector2 delta)
        {
            // Dragging cancels any pending hold, both for Update and for the release handler.
            time_press = 0;
            inUse = false;
        };

        UIEventListener.Get(gameObject).onPress = delegate (GameObject go, bool isPressed)
        {
            if (isPressed)
            {
                // Zero means no press is in progress, so this stamp is what lets Update start
                // watching.
                time_press = Time.realtimeSinceStartup;
                inUse = true;
                inHold = false;
            }
            else
            {
                if (inUse)
                {
                    // If Update has already fired the hold, it has reset this to zero, and the
                    // release skips a second call. For example, with a press at 10.0, Update fires
                    // at 10.6 and a release at 11.0 does nothing. A release at 10.2 instead
                    // measures 0.2 and stays a tap.
                    if (time_press != 0)
                    {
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
                }
            }
        };
    }

    // Use this for initialization
    void Start()
    {

    }


    public void SetDisplayMonsterInfo(bool bDisplay) {
        // A white background marks the focused cell, and isActive mirrors it for SetButton. The
        // early return skips work when the cell is already focused.
        if (bDisplay && background.color == Color.white)
            return;
        
        background.color = bDisplay ? Color.white : new Color(186f / 255f, 150f / 255f, 107f / 255f);
        isActive = bDisplay;
    }

    /// <summary>
    /// For Fusion, Sell and Evolve, a focused cell uses the active check icons and an unfocused one
    /// the plain icons, each turned on or off by isSelected. Home hides every icon, and both remove
    /// icons are always hidden. Any other action value leaves the icons untouched.
    /// </summary>
    public void SetButton ()
    {
        if (buttonAction == (int) FusionFlashMenu.Action.Fusion)
        {
            if (isActive)
            {
                activeIconCheckOn.SetActive(isSelected);
                activeIconCheckOff.SetActive(!isSelected);
                activeIconRemove.SetActive(false);
                iconCheckOn.SetActive(false);
                iconCheckOff.SetActive(false);
                iconRemove.SetActive(false);
            }
            else
            {
                iconCheckOn.SetActive(isSelected);
                iconCheckOff.SetActive(!isSelected);
                iconRemove.SetActive(false);
                activeIconCheckOn.SetActive(false);
                activeIconCheckOff.SetActive(false);
                activeIconRemove.SetActive(false);
            }
        }
        if (buttonAction == (int)FusionFlashMenu.Action.Sell)
        {
            if (isActive)
            {
                activeIconCheckOn.SetActive(isSelected);
                activeIconCheckOff.SetActive(!isSelected);
                activeIconRemove.SetActive(false);
                iconCheckOn.SetActive(false);
                iconCheckOff.SetActive(false);
                iconRemove.SetActive(false);
            }
            else
            {
                iconCheckOn.SetActive(isSelected);
                iconCheckOff.SetActive(!isSelected);
                iconRemove.SetActive(false);
                activeIconCheckOn.SetActive(false);
                activeIconCheckOff.SetActive(false);
                activeIconRemove.SetActive(false);
            }
        }

        if (buttonAction == (int)FusionFlashMenu.Action.Evolve)
        {
            if (isActive)
            {

                activeIconCheckOn.SetActive(isSelected);
                activeIconCheckOff.SetActive(!isSelected); 
                activeIconRemove.SetActive(false);
                iconCheckOn.SetActive(false);
                iconCheckOff.SetActive(false);
                iconRemove.SetActive(false);
            }
            else
            {
                iconCheckOn.SetActive(isSelected);
                iconCheckOff.SetActive(!isSelected);
                iconRemove.SetActive(false);
                activeIconCheckOn.SetActive(false);
                activeIconCheckOff.SetActive(false);
                activeIconRemove.SetActive(false);
            }
        }

        if (buttonAction == (int)FusionFlashMenu.Action.Home)
        {
            iconCheckOn.SetActive(false);
            iconCheckOff.SetActive(false);
            iconRemove.SetActive(false);
            activeIconCheckOn.SetActive(false);
            activeIconCheckOff.SetActive(false);
            activeIconRemove.SetActive(false);
        }
    }

    public void Focus () {
        SetDisplayMonsterInfo(true);
    }

    public void LoseFocus () {
        SetDisplayMonsterInfo(false);
    }

    /// <summary>
    /// Focusing also makes this monster the Fusion controller's base monster. The selection flag is
    /// then read back from the controller's selected list before the icons refresh.
    /// </summary>
    public void UpdateCellUI(bool isFocus)
    {
        if (fusionController != null && isFocus)
        {
            fusionController.GetComponent<Fusion>().ChoseBaseMonster(monster);
        }

        if (isFocus)
        {
            SetDisplayMonsterInfo(true);
        }
        else
        {
            SetDisplayMonsterInfo(false);
        }

		if (fusionController != null) {
			isSelected = fusionController.GetComponent<Fusion>().selectedMonster.Contains(monster);
		}

        SetButton();
    }


    // Update is called once per frame
    void Update()
    {
        // Fires the hold while the finger is still down, once 0.5 seconds have passed, and clears
        // the stamp so it fires only once.
        if ( time_press != 0 ) {
			delta_time = Time.realtimeSinceStartup - time_press;
			if (delta_time > 0.5f) {
				inHold = true;
				time_press = 0;
                if (holdCellAtIndex != null)
                    holdCellAtIndex(monsterIndex);
            }
        }
    }
}
