using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class FusionResultPopup.
/// </summary>
public class FusionResultPopup : Popup
{
    /// <summary>
    /// The text monster name
    /// </summary>
    public UILabel txtMonsterName;

    /// <summary>
    /// The image monster
    /// </summary>
    public UITexture imgMonster;
    
    /// <summary>
    /// The text last level
    /// </summary>
    public UILabel txtLastLevel;

    /// <summary>
    /// The text up level
    /// </summary>
    public UILabel txtUpLevel;

    /// <summary>
    /// The animate max level
    /// </summary>
    public AnimNumber animMaxLevel;  

    /// <summary>
    /// The list monster skills
    /// </summary>
    public List<FusionResultMonsterSkills> listMonsterSkills;

    /// <summary>
    /// The skill result
    /// </summary>
    private Skill[] resultSkills;

    /// <summary>
    /// The total skill
    /// </summary>
    private int totalResultSkill = 0;

    /// <summary>
    /// The object max level
    /// </summary>
    public GameObject objMaxLevel;

    /// <summary>
    /// The object background
    /// </summary>
    public GameObject objBackground;

    /// <summary>
    /// The button close
    /// </summary>
    public GameObject btnClose;

    /// <summary>
    /// The animate level up
    /// </summary>
    public GameObject animLevelUp;

    /// <summary>
    /// The result monster
    /// </summary>
    [HideInInspector]
    public MonsterStats resultMonster;

    /// <summary>
    /// The base monster
    /// </summary>
    [HideInInspector]
    public MonsterStats baseMonster;

    /// <summary>
    /// The close callback
    /// </summary>
    [HideInInspector]
    public System.Action CloseCallback;

    /// <summary>
    /// The type fusion
    /// </summary>
    [HideInInspector]
    public FusionType fusionType;

    /// <summary>
    /// The animation count
    /// </summary>
    private int animationCount = 0;
  
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        Vector3 vBackground = objBackground.transform.localScale;
        Vector3 vClose = btnClose.transform.localPosition;

        // Limit break uses a taller frame with the close button lower, to fit the max level row;
        // other fusions hide that row.
        if(this.fusionType == FusionType.limitBreak)
        {
            vBackground.y = 900;
            vClose.y = -493;

            // Both labels start at the base maximum; the animation moves to the new maximum.
            this.txtLastLevel.text = this.baseMonster.max_level.ToString();
            this.txtUpLevel.text = this.baseMonster.max_level.ToString();
        }
        else
        {
            this.objMaxLevel.SetActive(false);
            vBackground.y = 820;
            vClose.y = -413;
        }

        this.objBackground.transform.localScale = vBackground;
        this.btnClose.transform.localPosition = vClose;

        this.txtMonsterName.text = "[402b12]" + this.resultMonster.name + "[-]";

        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(this.resultMonster.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"), (url, data) =>
            {
                if (data != null)
                {
                    imgMonster.mainTexture = data as Texture2D;
                }
            });
        }
        else
        {
            GUIHelper.SetTexture(this.imgMonster.gameObject, "Monster", this.resultMonster.ResourceId, SetTexture.MonsterPlaceHolder);
        }
                
        this.resultSkills = this.resultMonster.skills;
        this.totalResultSkill = resultSkills.Length;

        //Fill skill slots, leaving slots past the skill count blank
        int index = 0;
        foreach (FusionResultMonsterSkills slotSkill in this.listMonsterSkills)
        {
            // Slots past the number of result skills are set up with null so they show empty.
            bool infoSet = index>=this.totalResultSkill ? false : true;
            slotSkill.Setup(infoSet ? this.resultSkills[index] : null);
            index++;
        }        
    }

    /// <summary> 
    ///  Animation on front result fusion
    /// </summary>  
    protected override void FinishShow()
    {
        ready = false;
        StartCoroutine(ResultAnimation());
    }

    /// <summary>
    /// Plays the max level and skill result animations.
    /// </summary>
    /// <returns>The animation.</returns>
    private IEnumerator ResultAnimation()
    {        
        // Hold one count until the final endAnimation call below.
        animationCount++;

        // The max level animation runs only on a limit break that actually changed the maximum.
        if(this.fusionType == FusionType.limitBreak 
            && !this.baseMonster.max_level.Equals(this.resultMonster.max_level))
        {
            this.animMaxLevel.StartAnimation(this.baseMonster.max_level, this.resultMonster.max_level, endAnimation);
            animationCount++;
        }        
    
        int index = 0;
        while (index < this.totalResultSkill)
        {
            this.listMonsterSkills[index].callbackAnimation = this.endAnimation;
            this.listMonsterSkills[index].ResultAnimation();
            // Each slot adds how many finish callbacks it will send, so the counter matches the
            // callbacks still to arrive.
            animationCount += this.listMonsterSkills[index].animationCount;
            index++;
        }

        // The final endAnimation call releases the count held at the start, so the popup still
        // becomes ready when nothing animated.
        yield return new WaitForSeconds(0.1f);        
        endAnimation();
    }

    /// <summary>
    /// Ends the animation.
    /// </summary>
    private void endAnimation()
    {
        // Uses <= so the popup becomes ready even if callbacks overshoot the count.
        if (--animationCount <= 0)
            ready = true;
    }

    void Update()
    {
    }

    /// <summary>
    /// Close popup
    /// </summary>
    protected override void Close()
    {
        // Destroy takes effect at the end of the frame, so the callback still runs on a live
        // object.
        gameObject.SetActive(false);
        Destroy(gameObject);

        if (this.CloseCallback != null)
            this.CloseCallback();
    }
}
