/*
 * Fills a breaking-news panel with up to three recent monster entries and turns its "Paper" child
 * into a button that leaves for the farmer market. InitData takes a model and works slot by slot.
 * For each slot it switches on the matching child, then sets the monster texture, avatar, name and
 * level labels, rarity stars and up to three skill icons. Each of these comes from parallel
 * inspector lists that share the slot index.
 */
using System.Collections.Generic;
using UnityEngine;

public class BreakingNewsController : GUIController
{
    /// <summary>
    /// Every per-slot list (monsters, avatars, labels, skill and star arrays) needs at least this
    /// many entries, because InitData indexes them up to this count.
    /// </summary>
    private const int MAX_DISPLAYED_MONSTER = 3;
    public List<UITexture> monsters;
    public List<UITexture> avatars;
    public List<UILabel> playerNames;
    public List<UILabel> monsterNames;
    public List<UILabel> levels;

    public List<UITexture> skills1;
    public List<UITexture> skills2;
    public List<UITexture> skills3;

    /// <summary>
    /// Slot 0 uses starts1, slot 1 starts2 and slot 2 starts3; each array is handed whole to
    /// SetMonsterRarity.
    /// </summary>
    public UISprite[] starts1 = new UISprite[6];
    public UISprite[] starts2 = new UISprite[6];
    public UISprite[] starts3 = new UISprite[6];

    private void Start()
    {
        // The popup is hidden and the spinner shown before the state switch, so the loading
        // feedback is already up when the market state starts.
        UIEventListener.Get(transform.FindChild("Paper").gameObject).onClick = delegate
        {
            gameObject.GetComponent<MarketPosterPopup>().Hide();
            ViewsManager.Instance.ShowLoadingSpiner(true, true);
            State.setState(FarmerMarketState.Instance);
        };
    }

    public void InitData(BreakingNewsModel model)
    {
        if (model != null && model.monsters != null)
        {
            // Extra monsters are dropped: 5 entries give 3 slots, 2 entries give 2. Slots beyond
            // the count are not switched off here, so they keep whatever they showed before.
            int monstersCount = Mathf.Clamp(model.monsters.Count, 0, MAX_DISPLAYED_MONSTER);
            for (int i = 0; i < monstersCount; i++)
            {
                // Slot children are named "1", "2" and "3", one past the loop index.
                transform.FindChild((i + 1).ToString()).gameObject.SetActive(true);
                GUIHelper.SetTexture(monsters[i].gameObject, "Monster", model.monsters[i].ResourceId,
                                     SetTexture.MonsterPlaceHolder);

                //set avatars
                GUIHelper.SetUserAvatar(avatars[i], model.monsters[i].avatar_type, model.monsters[i].avatar);

                playerNames[i].text = model.monsters[i].nickname + "\njust got ...";
                monsterNames[i].text = model.monsters[i].name;
                levels[i].text = "LV " + model.monsters[i].level;
                if (i == 0)
                {
                    GUIHelper.SetMonsterRarity(starts1, model.monsters[i].rarity);
                }
                else if (i == 1)
                {
                    GUIHelper.SetMonsterRarity(starts2, model.monsters[i].rarity);
                }
                else if (i == 2)
                {
                    GUIHelper.SetMonsterRarity(starts3, model.monsters[i].rarity);
                }

                // A null skills array counts as zero skills. No icon is set for a slot's positions
                // past its skill count, and those icons keep their earlier textures.
                int skillsCount = 0;
                if (model.monsters[i].skills != null)
                {
                    skillsCount = model.monsters[i].skills.Length;
                }

                // At most three skill icons per slot; further skills are ignored.
                for (int j = 0; j < 3; j++)
                {
                    if (j < skillsCount)
                    {
                        if (i == 0)
                        {
                            GUIHelper.SetTexture(skills1[j].gameObject, "SkillIcons", model.monsters[i].skills[j].ResourceId,
                                     SetTexture.SkillIconPlaceHolder);
                        }
                        else if (i == 1)
                        {
                            GUIHelper.SetTexture(skills2[j].gameObject, "SkillIcons", model.monsters[i].skills[j].ResourceId,
                                                 SetTexture.SkillIconPlaceHolder);
                        }
                        else if (i == 2)
                        {
                            GUIHelper.SetTexture(skills3[j].gameObject, "SkillIcons", model.monsters[i].skills[j].ResourceId,
                                                 SetTexture.SkillIconPlaceHolder);
                        }
                    }
                }
            }
        }
    }
}
