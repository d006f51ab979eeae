/*
 * Monster detail popup with two pages driven by a PageScroller on the same object. ShowPopup fills
 * the stat labels, rebuilds one SkillView row per skill under tableSkill, sets the stars and image
 * scale and shows the Popup component; LoadTexture separately loads the monster image and up to
 * five skill icons. SetPage keeps the switch button's two sprites in step with the scroller, and
 * OnPageChanged updates the page indicators when the scroller reports a change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillPopup : GUIController {
  /// <summary>
  /// NGUI colour markup: the hex in brackets colours the monster name and [-] ends the colour.
  /// </summary>
  private const string k_titleFormat = "[402b12]{0}[-]";

  public UILabel lblMonsterName;
  public UILabel lblLevel;
  public UILabel lblSP;
  public UILabel lblHP;
  public UILabel lblAttack;
  public UILabel lblMAttack;
  public UILabel lblDefense;
  public UILabel lblMDefense;
  public TouchComponent touchComponent;
  public UITexture monsterImage;
  public GameObject switchButton;
  public UISprite[] stars;
  public UITable tableSkill;
  public GameObject skillContainer;
  public UITexture[] skillTextures;
  public GameObject prefabSkill;
  public List<GameObject> skillPool;

  public Texture2D emptySkill;
  
  public GameObject pageIndicator1;
  public GameObject pageIndicator2;

  /// <summary>
  /// While true, OnSwipeUp leaves the popup open; set through LockTouch.
  /// </summary>
  private bool locked = false;

  /// <summary>
  /// Monster from the last ShowPopup, null included, used by SetMonsterTexture to rescale a texture
  /// set afterwards.
  /// </summary>
  private MonsterStats _monster;

  /// <summary>
  /// The hooks are set here, before Start's SetPage(1), so page changes the scroller reports reach
  /// OnPageChanged.
  /// </summary>
  public void Awake() {
    this.skillPool = new List<GameObject>();
    GetComponent<PageScroller>().onChangedPage = OnPageChanged;
    UIEventListener.Get(this.switchButton).onClick = OnSwitchPage;
  }

  private void OnSwitchPage(GameObject go) {
    var scroller = GetComponent<PageScroller>();
    int page = scroller.PageTarget;
    ++page;
    // Cycles between the two pages: target 0 goes to 1, and target 1 gives 2, which wraps to 0.
    if (page >= 2) {
      page = 0;
    }
    SetPage(page);
  }

  private void Start() {
    SetPage(1);
  }

  /// <summary>
  /// A null monster skips all filling and showing but still sets page 1. In collection mode, skills
  /// with active 0 or below use SkillView's inactive layout; otherwise every skill renders as
  /// active.
  /// </summary>
  public void ShowPopup(MonsterStats monster, bool isCollectionMode = false) {
    _monster = monster;
    if (monster != null) {
      ViewsManager.Instance.ShowOverlayBackground(true, true);
      // Update values
      this.lblMonsterName.text = String.Format(k_titleFormat, monster.name);
      this.lblAttack.text = monster.attack.ToString();
      this.lblMAttack.text = monster.magic_attack.ToString();
      this.lblDefense.text = monster.defense.ToString();
      this.lblMDefense.text = monster.magic_defense.ToString();
      // Reads as current/max, e.g. level 7 with max 30 shows "7/30".
      this.lblLevel.text = String.Format("{0}/{1}", monster.level, monster.max_level);
      int numSkill = 0;

      this.lblSP.text = monster.sp.ToString();
      this.lblHP.text = monster.hp.ToString();

      GUIHelper.DestroyChild(tableSkill.gameObject);

      if (monster.skills != null) {
        int totalSkills = monster.skills.Length;
        for (int i = 0; i < totalSkills; ++i) {
          GameObject skill = Instantiate(this.prefabSkill) as GameObject;
          skill.transform.parent = tableSkill.transform;
          // Setting parent keeps the instance's world transform, so local scale and position are
          // copied from the prefab afterwards to match its layout.
          skill.transform.localScale = this.prefabSkill.transform.localScale;
          skill.transform.localPosition = this.prefabSkill.transform.localPosition;
          skill.GetComponent<SkillView>().isMultipleLine = false;
          if (isCollectionMode) {
            // E.g. a skill with active 0 shows only name, level and SP, with no description, icon,
            // hint or target marker.
            ModifySkillView(monster.skills[i], skill, monster.skills[i].active > 0);
          } else{
            ModifySkillView(monster.skills[i], skill);
          }
          ++numSkill;
        }
      }

      GUIHelper.SetMonsterRarity(this.stars, monster.rarity);

      this.tableSkill.repositionNow = true;
      this.tableSkill.Reposition();

      GUIHelper.ScaleMonserTexture(monster, monsterImage, DevelopmentSettings.sMonsterScaleMedium);

      base.gameObject.SetActive(true);

      internalShow(true);
    }
    
    // Runs even for a null monster, so every call ends on page 1.
    SetPage(1);
  }
  
  /// <summary>
  /// A null texture is ignored; otherwise the image is replaced and rescaled for the last monster
  /// shown, if any.
  /// </summary>
  public void SetMonsterTexture(Texture2D tex) {
    if (tex != null) {
      monsterImage.mainTexture = tex;
      if (_monster != null) {
        GUIHelper.ScaleMonserTexture(_monster, monsterImage, DevelopmentSettings.sMonsterScaleMedium);
      }
    }
  }
  
  /// <summary>
  /// Copies textures pairwise into skillTextures: an active source with a material gives its
  /// material texture, anything else gets the empty-skill icon, from emptySkill under local
  /// resources or SetTexture.EmptySkillIcon otherwise. The loop runs over skillTextures, so
  /// textures must have at least that many entries.
  /// </summary>
  public void SetSkillTexture(UITexture[] textures) {
    if (textures != null) {
      for (int i = 0, length = skillTextures.Length; i < length; ++i) {
        if (i < length) {
          if (textures[i].gameObject.activeSelf && textures[i].material != null) {
            skillTextures[i].material.mainTexture = textures[i].material.mainTexture;
          }
          else {
            if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
              skillTextures[i].mainTexture = emptySkill;
            } else {
              skillTextures[i].mainTexture = SetTexture.EmptySkillIcon;
            }
          }
        }
      }
    }
  }
  
  /// <summary>
  /// List version of the array overload, with the same copying rules and length requirement.
  /// </summary>
  public void SetSkillTexture(List<UITexture> textures) {
    if (textures != null) {
      for (int i = 0, length = skillTextures.Length; i < length; ++i) {
        if (i < length) {
          if (textures[i].gameObject.activeSelf && textures[i].material != null) {
            skillTextures[i].material.mainTexture = textures[i].material.mainTexture;
          }
          else {
            if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
              skillTextures[i].mainTexture = emptySkill;
            } else {
              skillTextures[i].mainTexture = SetTexture.EmptySkillIcon;
            }
          }
        }
      }
    }
  }

  public void ModifySkillView(Skill skill, GameObject skillView, bool isActive = true) {
    var view = skillView.GetComponent<SkillView>();

    if (isActive) {
      view.ShowSkill(skill);
    }
    else {
      view.ShowSkill(skill, isActive);
    }
    skillView.SetActive(true);
  }

  /// <summary>
  /// A null monster loads nothing. Under USE_LOCAL_RESOURCE the image and icons arrive through
  /// ResourceManager callbacks; otherwise GUIHelper.SetTexture assigns them with placeholders.
  /// </summary>
  public void LoadTexture(MonsterStats monster) {
    if (monster != null) {
      if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
        // When loaded data is present, the callback gives the image a new Unlit/Transparent
        // Colored material, sets the texture and rescales; null data changes nothing.
        ResourceManager.Load<Texture2D>(monster.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"), delegate(string url, object data) {
          if (data != null) {
            var tex = data as Texture2D;
            monsterImage.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            monsterImage.material.mainTexture = tex;
            GUIHelper.ScaleMonserTexture(monster, monsterImage.gameObject);
          }
        });
      }
      else {
        GUIHelper.SetTexture(monsterImage.gameObject, "Monster", monster.ResourceId, SetTexture.MonsterPlaceHolder);
        GUIHelper.ScaleMonserTexture(monster, monsterImage.gameObject);
      }
      
      if (monster.skills != null) {
        // Always walks five slots; slots past the skill count get the empty icon, e.g. 3 skills
        // leave slots 3 and 4 empty.
        for (int i = 0, skillCount = monster.skills.Length; i < 5; ++i) {
          if (i < skillCount) {
            // A per-iteration copy of i; callbacks capturing i itself would all see its final
            // value, 5.
            int index = i;
            if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
              // Inactive skills (active 0) load the default skill resource path instead of their
              // own icon.
              if (monster.skills[i].active == 0) {
                ResourceManager.Load<Texture2D>(DevelopmentSettings.GetDefaultResourcePath("skill"), DevelopmentSettings.GetDefaultResourcePath("skill"), delegate(string url, object data) {
                  if (data != null) {
                    var tex = (Texture2D)data;
                    skillTextures[index].material.mainTexture = tex;
                  }
                });
              }
              else {
                ResourceManager.Load<Texture2D>(monster.skills[i].Icon, DevelopmentSettings.GetDefaultResourcePath("skill"), delegate(string url, object data) {
                  if (data != null) {
                    var tex = (Texture2D)data;
                    skillTextures[index].material.mainTexture = tex;
                  }
                });
              }
            }
            else {
              if (monster.skills[i].active == 0) {
                skillTextures[i].mainTexture = SetTexture.SkillIconPlaceHolder;
              }
              else {
                GUIHelper.SetTexture(skillTextures[i].gameObject, "SkillIcons", monster.skills[i].ResourceId);
              }
            }
          }
          else {
            skillTextures[i].material.mainTexture = SetTexture.EmptySkillIcon;
          }
        }
      }
    }
  }

  public void OnSwipeUp() {
    if (!this.locked) {
      internalShow(false);
    }
  }

  /// <summary>
  /// Hiding also removes the overlay background's click handler, so a stale handler can't fire once
  /// the popup is gone.
  /// </summary>
  private void internalShow(bool show) {
    var popup = base.gameObject.GetComponent<Popup>();
    if (show) {
      popup.Show();
    }
    else {
      ViewsManager.Instance.HideOverlayBackground(true);
      UIEventListener.Get(ViewsManager.Instance.OverlayBackground).onClick = null;
      popup.Hide(null);
    }
  }

  public void LockTouch(bool lockTouch) {
    this.locked = lockTouch;
  }

  /// <summary>
  /// The current page's indicator is enabled and pulled forward to z -1, the other disabled at z 0;
  /// e.g. page 1 enables pageIndicator2. A page other than 0 or 1 disables both.
  /// </summary>
  private void OnPageChanged(int page) {
    GUIHelper.EnableWidgetButton(this.pageIndicator1, page == 0);
    GUIHelper.EnableWidgetButton(this.pageIndicator2, page == 1);
    Vector3 pos1 = this.pageIndicator1.transform.localPosition;
    Vector3 pos2 = this.pageIndicator2.transform.localPosition;

    pos1.z = page == 0 ? -1 : 0;
    pos2.z = page == 1 ? -1 : 0;

    this.pageIndicator1.transform.localPosition = pos1;
    this.pageIndicator2.transform.localPosition = pos2;
  }

  /// <summary>
  /// The two sprites swap positions only when the sprite on top changes, so setting the same page
  /// again keeps them where they are.
  /// </summary>
  public void SetPage(int currentPage) {
    PageScroller scroller = GetComponent<PageScroller>();
    // switchButton needs children named "List" and "monster": FindChild returns null for a missing
    // one, and reading gameObject then throws.
    GameObject listSprite = this.switchButton.transform.FindChild("List").gameObject;
    GameObject monsterSprite = this.switchButton.transform.FindChild("monster").gameObject;
    // Depth 6 on listSprite marks page 0's arrangement and 5 marks page 1's, so any other depth
    // always swaps.
    bool swap = listSprite.GetComponent<UISprite>().depth != (currentPage == 0 ? 6 : 5);
    // Page 0 puts listSprite on top in white with monsterSprite gray; any other page number takes
    // the reverse arrangement.
    if (currentPage == 0) {
      listSprite.GetComponent<UISprite>().depth = 6;
      monsterSprite.GetComponent<UISprite>().depth = 5;
      if (swap) {
        Vector3 tmp = listSprite.transform.localPosition;
        listSprite.transform.localPosition = monsterSprite.transform.localPosition;
        monsterSprite.transform.localPosition = tmp;
      }
      monsterSprite.GetComponent<UISprite>().color = Color.gray;
      listSprite.GetComponent<UISprite>().color = Color.white;
    }
    else {
      listSprite.GetComponent<UISprite>().depth = 5;
      monsterSprite.GetComponent<UISprite>().depth = 6;
      if (swap) {
        Vector3 tmp = listSprite.transform.localPosition;
        listSprite.transform.localPosition = monsterSprite.transform.localPosition;
        monsterSprite.transform.localPosition = tmp;
      }
      listSprite.GetComponent<UISprite>().color = Color.gray;
      monsterSprite.GetComponent<UISprite>().color = Color.white;
    }
    scroller.SetPage(currentPage);
  }
  
}
