/*
 * Shows one skill of a fusion result and animates its level and experience gauge from the before
 * state to the after state. Setup must run first: it stores the before and after skill levels,
 * shows the starting level, and turns on the status effect when anything changed. ResultAnimation
 * then starts the level count and the gauge fill, adding one to animationCount for each animation
 * it starts. Each animation calls callbackAnimation when it finishes, so a caller can match
 * completions against the count.
 */
using System;
using UnityEngine;

public class FusionResultMonsterSkills : MonoBehaviour
{
    [HideInInspector]
    public int animationCount;

    private const float widthExpBar = 200f;

    public UILabel txtLevel;
    public AnimNumber animLevel;

    public GameObject objLevelBackground;
    public UITexture imgSkill;
    public UIGaugeBar objExp;

    public GameObject statusSkill;

    private Skill resultData;

    private int levelChanged;

    private SkillLevel previousSkill;
    private SkillLevel nextSkill;

    public Action callbackAnimation;

    public AudioClip gaugeIncreaseClip;

    /// <summary>
    /// khoi tao
    /// </summary>
    /// <param name="result"></param>
    public void Setup(Skill result)
    {
        // A null result shows the default skill icon and hides the level, its background and the
        // gauge.
        resultData = result;
        if (resultData == null)
        {
            ResourceManager.Load<Texture2D>(DevelopmentSettings.GetDefaultResourcePath("skill"), (url, data) =>
            {
                if (data != null)
                    imgSkill.mainTexture = data as Texture2D;
            });

            txtLevel.gameObject.SetActive(false);
            objLevelBackground.SetActive(false);
            objExp.gameObject.SetActive(false);
        }
        else
        {
            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                ResourceManager.Load<Texture2D>(resultData.Icon, DevelopmentSettings.GetDefaultResourcePath("skill"), (url, data) =>
                {
                    if (data != null)
                        imgSkill.mainTexture = data as Texture2D;
                });
            }
            else
            {
                GUIHelper.SetTexture(imgSkill.gameObject, "SkillIcons",
                    resultData.ResourceId, SetTexture.SkillIconPlaceHolder);
            }

            previousSkill = resultData.previous_skill_level;
            nextSkill = resultData.next_skill_level;
            // With no before or after data, a single level at rate 0 stands for both, so nothing
            // animates.
            if (previousSkill == null && nextSkill == null)
            {
                nextSkill = new SkillLevel();
                nextSkill.skill_level = resultData.skill_level;
                nextSkill.next_skill_level_exp_rate = 0;
                previousSkill = nextSkill;
            }
            // Levels gained, which is passed to the gauge animation; for example, going from level
            // 3 to 5 gives 2.
            levelChanged = nextSkill.skill_level - previousSkill.skill_level;
            txtLevel.text = previousSkill.skill_level.ToString();
            txtLevel.color = GameResourceDictionary.getInstance().ColorFromSkillAttribute(result.attribute);

            // play animation
            if ((nextSkill.skill_level > previousSkill.skill_level) ||
                nextSkill.next_skill_level_exp_rate != previousSkill.next_skill_level_exp_rate)
            {
                Transform offset = statusSkill.transform.Find("offset");
                // Each child of the offset object is expected to carry a ParticleSystem, which is
                // tinted with the skill attribute colour.
                foreach (Transform o in offset)
                    o.GetComponent<ParticleSystem>().startColor = GameResourceDictionary.getInstance()
                        .ColorFromSkillAttribute(result.attribute);

                statusSkill.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Needs an earlier Setup with a non-null skill, since that is where previousSkill and
    /// nextSkill are set.
    /// </summary>
    public void ResultAnimation()
    {
        // update level
        if (previousSkill.skill_level != nextSkill.skill_level)
        {
            animLevel.StartAnimation(previousSkill.skill_level, nextSkill.skill_level,
                () =>
                {
                    callbackAnimation();
                });
            animationCount ++;
        }

        // update gauge
        if ((nextSkill.skill_level > previousSkill.skill_level)
            || nextSkill.next_skill_level_exp_rate != previousSkill.next_skill_level_exp_rate)
        {
            // The gauge sound is stopped in the gauge's completion callback.
            var clip = SoundManager.Instance.Play(gaugeIncreaseClip, true, 0.4f);
            
            objExp.SetValueAnimation(previousSkill.ExpPercent, nextSkill.ExpPercent, levelChanged, (go) =>
            {
                callbackAnimation();
                if(clip != null)
                    clip.Stop();
            });
            
            animationCount ++;
        }
        else
        {
            // When nothing changed, the gauge is set straight to its final value without animating
            // or counting.
            objExp.SetValue(nextSkill.ExpPercent);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
