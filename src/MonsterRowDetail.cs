/*
 * Fills one team-row widget from a monster's stats, or shows it as an empty slot when given null.
 * DisplayMonsterModel loads the head-shot and skill icons either from local resources or through
 * GUIHelper, greys them for dead monsters and sets the rarity stars. It then hands a bit set of
 * empty, leader and dead flags to the overlay.
 */
using UnityEngine;

public class MonsterRowDetail : MonoBehaviour
{
    public UITexture uiTexRowBG, uiTexMonsterIcon;
    public Texture texSkillDefault;
    public UITexture[] uiTexSkills;
    public UILabel labelMonsterEmpty;
    public GameObject gridSkills;
    public MonsterRowOverlay overlay;
    public int rowIndex;
    public UISprite[] stars;

    /// <summary>
    /// Set once the icon has its own material, so later calls reuse that material instead of
    /// creating a new one each time.
    /// </summary>
    bool mIsInitMaterial;

    void Awake()
    {
    }

    /// <summary>
    /// The background texture's y scale serves as the row's height.
    /// </summary>
    public float rowHeight { get { return uiTexRowBG.cachedTransform.localScale.y; } }

    public void DisplayMonsterModel(MonsterStats monsterModel, bool isLeader, bool hideEmptyText = false)
    {
        // A null model is the empty case: the icon, skills grid and stars are hidden, the empty
        // label appears unless hideEmptyText is set, and the overlay receives only the empty flag.
        bool isEmpty = (monsterModel == null);
        labelMonsterEmpty.gameObject.SetActive(isEmpty && !hideEmptyText);
        uiTexMonsterIcon.gameObject.SetActive(!isEmpty);
        gridSkills.SetActive(!isEmpty);

        int showFlags = isEmpty ? MonsterRowOverlay.FLAG_OVERLAY_EMPTY : 0;
        int monsterRarity = 0;
        if (!isEmpty)
        {
            monsterRarity = monsterModel.rarity;
            if (!mIsInitMaterial)
            {
                mIsInitMaterial = true;
                uiTexMonsterIcon.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            }

            // Local mode loads the icon synchronously and picks the grey-scale shader for dead
            // monsters; otherwise GUIHelper gets the bundle name, resource id, placeholder and the
            // dead state.
            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                Texture2D headShotTex = Resources.Load(monsterModel.Icon) as Texture2D;
                if (monsterModel.IsDead)
                {
                    showFlags |= MonsterRowOverlay.FLAG_OVERLAY_DEAD;
                    uiTexMonsterIcon.shader = GUIHelper.GetGreyScaleShader();
                }
                else
                {
                    uiTexMonsterIcon.shader = GUIHelper.GetTransparentColorShader();
                }
                uiTexMonsterIcon.mainTexture = headShotTex;
            }
            else
            {
                GUIHelper.SetTexture(uiTexMonsterIcon.gameObject,
                    "Monster_HeadShot",
                    monsterModel.ResourceId,
                    SetTexture.HeadShotPlaceHolder,
                    monsterModel.IsDead);

                if (monsterModel.IsDead)
                {
                    showFlags |= MonsterRowOverlay.FLAG_OVERLAY_DEAD;
                }        
            }

            // ================================
            // Setup Skills
            // ================================
            var skillLength = monsterModel.skills.Length;
            // Exactly five skill slots are walked, so uiTexSkills needs at least five entries;
            // with three skills, slots 0 to 2 are shown and slots 3 and 4 hidden, and skills past
            // the fifth are not displayed.
            for (int i = 0; i < 5; i++)
            {
                if (i < skillLength)
                {
                    uiTexSkills[i].gameObject.SetActive(true);
                    if (DevelopmentSettings.USE_LOCAL_RESOURCE)
                    {
                        // The load callback can run after the loop has moved on, so it captures
                        // this per-iteration copy rather than the shared loop variable.
                        int index = i;
                        ResourceManager.Load<Texture2D>(monsterModel.skills[i].Icon, delegate(string url, object data)
                        {
                            // A null result from the loader falls back to the default skill
                            // texture.
                            Texture2D skillTex = texSkillDefault as Texture2D;
                            if (data != null) skillTex = (Texture2D)data;
                            uiTexSkills[index].mainTexture = skillTex;
                            if (monsterModel.IsDead)
                            {
                                uiTexSkills[index].shader = GUIHelper.GetGreyScaleShader();
                            }
                            else
                            {
                                uiTexSkills[index].shader = GUIHelper.GetTransparentColorShader();
                            }
                        });
                    }
                    else
                    {
                        GUIHelper.SetTexture(uiTexSkills[i].gameObject,
                            "SkillIcons",
                            monsterModel.skills[i].ResourceId,
                            SetTexture.SkillIconPlaceHolder,
                            monsterModel.IsDead);
                    }
                }
                else
                {
                    uiTexSkills[i].gameObject.SetActive(false);
                }
            }
                                
            // The leader flag is only set for a non-empty row.
            if (isLeader) showFlags|= MonsterRowOverlay.FLAG_OVERLAY_LEADER;
            if (monsterModel.IsDead) showFlags |= MonsterRowOverlay.FLAG_OVERLAY_DEAD;
        }

        // Rarity stays 0 for an empty row, so its star container, the parent of the first star, is
        // hidden.
        if (monsterRarity > 0)
        {
            stars[0].transform.parent.gameObject.SetActive(true);
            GUIHelper.SetMonsterRarity(stars, monsterRarity);
        }
        else
        {
            stars[0].transform.parent.gameObject.SetActive(false);
        }

        overlay.SetShow(showFlags);
    }


}
