/*
 * A list cell for one skill on the fusion screen. Focus is shown by tinting the background (white
 * when focused, a brown tint otherwise) and is stored in isActive. UpdateCellUI sets focus and
 * recomputes isSelected from the Fusion component on fusionController. It then calls SetButton,
 * which shows the checked or unchecked icon. Every cell starts unfocused from Awake.
 */
using UnityEngine;

public class FusionSkillCell : MonoBehaviour
{
    public const float BG_HEIGHT_TO = 165.0f;
    public const float BG_HEIGHT_FROM = 165.0f;
    public const float MOVE_CONTENT_FROM = 0.0f;
    public const float MOVE_CONTENT_TO = 0.0f;
    public int buttonAction = 1;
    public Skill skill;
    public GameObject fusionController;

    [HideInInspector]
    public UISlicedSprite background;
    public GameObject skillInfo = null;
    public UITexture activeSkillImage = null;
    public UILabel activeSkillName = null;
    public UILabel activeLV = null;
    public UILabel activeSP = null;
    public UILabel activeDescription = null;
    public UITexture skillGesture = null;
    public UITexture skillStatusEffect = null;
    public UISprite skillType = null;
    public UISprite target = null;
    public GameObject activeIconCheckOn = null;
    public GameObject activeIconCheckOff = null;
    public bool isActive = false;
    public bool isSelected = false;

    void Awake()
    {
        // background must already be assigned when Awake runs, because SetDisplaySkillInfo writes
        // its color.
        SetDisplaySkillInfo(false);
    }

    public void SetDisplaySkillInfo(bool bDisplay)
    {
        background.color = bDisplay ? Color.white : new Color(0.7294118f, 0.5882353f, 0.41960785f);
        isActive = bDisplay;
    }

    public void SetButton()
    {
        Debug.Log("SetButton " + buttonAction + "  isSelected " + isSelected);
        // For buttonAction 1 or 2 the check icons follow isSelected whether or not the cell is
        // focused. Any other value hides both icons.
        if (buttonAction == 1)
        {
            if (isActive)
            {
                activeIconCheckOn.SetActive(isSelected);
                activeIconCheckOff.SetActive(!isSelected);
            }
            else
            {
                activeIconCheckOn.SetActive(isSelected);
                activeIconCheckOff.SetActive(!isSelected);
            }
        }
        else if (buttonAction == 2)
        {
            if (isActive)
            {
                activeIconCheckOn.SetActive(isSelected);
                activeIconCheckOff.SetActive(!isSelected);
            }
            else
            {
                activeIconCheckOn.SetActive(isSelected);
                activeIconCheckOff.SetActive(!isSelected);
            }
        }
        else
        {
            activeIconCheckOn.SetActive(false);
            activeIconCheckOff.SetActive(false);
        }
    }

    public void Focus()
    {
        SetDisplaySkillInfo(true);
    }

    public void LoseFocus()
    {
        SetDisplaySkillInfo(false);
    }

    public void UpdateCellUI(bool isFocus)
    {
        SetDisplaySkillInfo(isFocus);
        // isSelected is recalculated on every call from the controller's selectedSkill list, so it
        // reflects the latest selection. fusionController must carry a Fusion component.
        isSelected = fusionController.GetComponent<Fusion>().selectedSkill.Contains(skill);
        SetButton();
    }

}
