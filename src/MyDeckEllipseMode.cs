/*
 * Shows a deck's monsters on an elliptical scroller and fills an info panel for the monster in
 * focus. Awake hooks this component's methods into the scroller's callbacks. The scroller then
 * asks MonsterAtIndex for each item's view, and focus changes redraw the panel through
 * ShowMonsterDetail. Monster data comes from the monsterModelByIndex delegate, and user actions
 * (add, remove, choose leader, hold) go back out through the other delegates. The selecting state
 * set by EllipseOnSelectUpdateMonster decides whether tapping the focused item starts an add or
 * whether remove or leader check marks are drawn over it.
 */
using UnityEngine;
using System.Collections.Generic;


public class MyDeckEllipseMode : MonoBehaviour
{
    private const float k_DesignWidth = 300;

    // #delegate
    public delegate MonsterStats MonsterModelByIndex(int index, out bool isLeader);
    public delegate void DidMonsterAtIndex(int index);

    #region Monster Info Delegation
    /// <summary>
    /// MonsterAtIndex and ShowMonsterDetail check this for null, but the selection, recover,
    /// check-mark and refresh paths call it directly, so it must be assigned before the user can
    /// interact.
    /// </summary>
    public MonsterModelByIndex monsterModelByIndex;
    #endregion
    #region Action Delegation
    /// <summary>
    /// Invoked without a null check by DidSelectRemoveMonster, so it must be set whenever the
    /// remove state can be entered; the same holds for the leader delegate below.
    /// </summary>
    public DidMonsterAtIndex didSelectRemoveMonsterAtIndex;
    public DidMonsterAtIndex didSelectLeaderMonsterAtIndex;
    /// <summary>
    /// Called when the focused, non-leader item is tapped with no selecting state active; whether
    /// it is null also decides whether tapping the leader shows the warning.
    /// </summary>
    public DidMonsterAtIndex startAddNewMonster;

    public DidMonsterAtIndex didChangedMonsterAtIndex;

    /// <summary>
    /// Raised only for the focused item and never while reloading, either from a hold on the
    /// scroller or from a hold on the skill area.
    /// </summary>
    public DidMonsterAtIndex didHoldMonsterAtIndex;
    #endregion
    #region UI binding components
    // #UI private ref
    public UITexture spriteMonsterShadowPrefab;
    public UISprite spriteLeaderMark;

    public GameObject prefabLeaderCheck;
    public GameObject prefabRemoveCheck;

    // Monster status info
    public UILabel currentMonsterName;
    public UILabel currentMonsterLv;
    public UILabel currentMonsterHP;
    public UILabel currentMonsterSP;
    public UIButton buttonRecover;

    public UISprite[] stars;
    public UISprite spriteReviveOrRecover;
    public UILabel labelRecoverButtonTitile;

    // Monster Skill
    public Texture texSkillDefault;
    /// <summary>
    /// ShowMonsterDetail writes indexes 0 to 4, so this array needs at least five entries.
    /// </summary>
    public UITexture[] uiTexSkills;
    // #container
    public GameObject monsterInfoContainer;

    #endregion

    #region Properties
    /// <summary>
    /// When nonzero, tapping the leader shows the cannot-change message; on deck 0 the tap does
    /// nothing.
    /// </summary>
    public int currentDeck;
    public UIEllipseScroll scrollerMonsters;
    public OnHoldDetection holdSkill;

	/// <summary>
	/// Stays -1 until an occupied slot is shown, and is only updated for occupied slots, so after
	/// focusing an empty slot it still names the last occupied one. OnRecover, OnHoldSkill,
	/// SelectedMonster and RefreshMonsterInfo all act on it.
	/// </summary>
	private int mCurrentMonsterIndex = -1;
    /// <summary>
    /// Set only by EllipseOnSelectUpdateMonster; it decides tap behaviour, check marks and whether
    /// the recover button can be enabled.
    /// </summary>
    private MyDeckController.SelectingMonsterState mSelectMonsterState;
    #endregion

    #region Public function

    /// <summary>
    /// True only while reloadEllipse runs, so select and hold callbacks the scroller raises during
    /// the reload are ignored instead of starting an add or a hold.
    /// </summary>
    private bool reloading = false;
    /// <summary>
    /// Hides the info panel, rebuilds every scroller item, then focuses the leader without treating
    /// it as a user selection; a negative leaderIndex skips the focusing step.
    /// </summary>
    public void reloadEllipse(int leaderIndex)
    {
        reloading = true;
        monsterInfoContainer.SetActive(false);
        scrollerMonsters.reloadEllipse(false);
        if (leaderIndex >= 0)
        {
            scrollerMonsters.SelectEllipseItem(leaderIndex, false);
        }
        reloading = false;
    }
    #endregion

    public GameObject skill_holder;

    #region

    /// <summary>
    /// Cache of the last texture loaded for each item, written by the load callbacks in
    /// MonsterAtIndex using the item index, so it covers item indexes 0 to 5.
    /// </summary>
    private Texture2D[] monsterTextures = new Texture2D[6];
    #endregion


    #region Unity functions
    void Awake()
    {
        // Data and focus callbacks are added with +=, so other listeners on the scroller keep
        // working.
        scrollerMonsters.ellipseItemAtIndex += this.MonsterAtIndex;
        scrollerMonsters.ellipseItemScaleAtIndex += this.MonsterScaleAtIndex;
        scrollerMonsters.didFocusEllipseItem += this.ShowMonster;
        scrollerMonsters.willFocusEllipseItem += this.WillShowMonster;
        scrollerMonsters.didLoseFocusEllipseItem += this.HideMonster;
        scrollerMonsters.didSelectEllipseItem += this.SelectMonsterAtIndex;
        // Assigned with = rather than +=, so it replaces any hold handler already set on the
        // scroller.
        scrollerMonsters.didHoldEllipseItem = OnHoldMonster;

        // A hold on the skill area is handled as a hold on the monster currently shown in the
        // panel.
        holdSkill.onHold = OnHoldSkill;
    }

    void Start()
    {

    }
    #endregion


    #region Monster Info SET

	private void OnHoldSkill(GameObject go)
	{
		// OnHoldMonster forwards this only when mCurrentMonsterIndex equals the focused index, so
		// the hold is dropped if the panel still shows a different monster than the focused item.
		OnHoldMonster(null, mCurrentMonsterIndex);
	}
    #endregion

    #region Monster Info Display

    /// <summary>
    /// Builds or refreshes one scroller item: returns null for an empty slot or a missing delegate,
    /// otherwise reuses reuseObj or creates a new object holding a "Monster" texture and a shadow.
    /// The texture itself is set inside the load callback, whenever the loader invokes it, so the
    /// object can be returned before it has an image.
    /// </summary>
    public GameObject MonsterAtIndex(UIEllipseScroll e, int index, Transform reuseObj)
    {
        if (monsterModelByIndex == null)
        {
            return null;
        }

        bool isLeaderReturn;
        MonsterStats monsterModel = monsterModelByIndex(index, out isLeaderReturn);

        if (monsterModel == null)
        {
            return null;
        }

        GameObject obj = reuseObj != null ? reuseObj.gameObject : null;
        UITexture uiTex = null;
        if (obj == null)// this means we should create a new GameObject
        {
            //load monster avatar to the profile frame 
            obj = new GameObject();
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            // create monster sprite
            uiTex = NGUITools.AddWidget<UITexture>(obj);
            // The bottom pivot anchors the sprite's feet at the item origin; the check-mark
            // placement relies on this when it uses the sprite's height.
            uiTex.pivot = UIWidget.Pivot.Bottom;
            // The reuse branch finds the texture by this exact child name, so the two must stay in
            // sync.
            uiTex.cachedTransform.name = "Monster";
            uiTex.cachedTransform.localPosition = new Vector3(0, 0, -5);
            // create shadow Texture
            UITexture monsterShadowTexture = Instantiate(spriteMonsterShadowPrefab) as UITexture;
            monsterShadowTexture.cachedTransform.parent = obj.transform;
            monsterShadowTexture.cachedTransform.position = new Vector3(0, 28, 0);
        }
        else
        {
            uiTex = obj.transform.FindChild("Monster").GetComponent<UITexture>();
        }

        // Re-enabled on every call because a reused object may have been disabled by the scroller.
        uiTex.enabled = true;

        // Local mode loads the large icon from the default monster folder; otherwise the texture
        // is fetched from the "Monster" group by ResourceId.
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            // load avatar from local
            ResourceManager.Load<Texture2D>(monsterModel.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"),
                                            delegate(string url, object data)
            {
                // In local mode a missing texture leaves the widget as it was, with no
                // placeholder.
                if (data != null)
                {
                    Texture2D texture = data as Texture2D;

                    // Dead monsters are drawn with the greyscale shader, living ones with the
                    // transparent colored shader.
                    uiTex.shader = monsterModel.IsDead ? GUIHelper.GetGreyScaleShader() : GUIHelper.GetTransparentColorShader();
                    uiTex.mainTexture = texture;
                    // Sets the widget to the texture's native size first; the two scaling steps
                    // below build on that size, so their order matters.
                    uiTex.MakePixelPerfect();

                    // scale monsters so all monster in a same height
                    GUIHelper.ScaleMonserTexture(monsterModel, uiTex.gameObject);

                    uiTex.gameObject.transform.localScale = uiTex.gameObject.transform.localScale * DevelopmentSettings.sMonsterScaleNormal;
                    // save to cache
                    monsterTextures[index] = texture;
                }
            });
        }
        else
        {
            ResourceManager.Load<Texture2D>("Monster", monsterModel.ResourceId,
                                            delegate(string url, object data)
            {
                // A missing remote texture is replaced by the placeholder, so the item still gets
                // an image and a cache entry.
                if (data == null)
                {
                    data = SetTexture.MonsterPlaceHolder;
                }

                if (data != null)
                {
                    Texture2D texture = data as Texture2D;

                    uiTex.shader = monsterModel.IsDead ? GUIHelper.GetGreyScaleShader() : GUIHelper.GetTransparentColorShader();
                    uiTex.mainTexture = texture;

                    uiTex.MakePixelPerfect();

                    // scale monsters so all monster in a same height
                    GUIHelper.ScaleMonserTexture(monsterModel, uiTex.gameObject);

                    uiTex.gameObject.transform.localScale = uiTex.gameObject.transform.localScale * DevelopmentSettings.sMonsterScaleNormal;

                    monsterTextures[index] = texture;
                }
            },
                                            delegate(string url, object error)
            {
                // A failed load only logs; the widget keeps whatever texture it already had.
                Debug.Log("*** Fail to load resource: " + url);
            });
        }
        return obj;
    }

    /// <summary>
    /// Returns null both for indexes past the cache and for items whose load callback has not run
    /// yet.
    /// </summary>
    public Texture2D GetMonsterTextureAtIndex(int index)
    {
        Texture2D texture = null;
        if (index < monsterTextures.Length)
        {
            texture = monsterTextures[index];
        }
        return texture;
    }

    /// <summary>
    /// Every item uses unit scale; size differences come from the per-texture scaling in
    /// MonsterAtIndex.
    /// </summary>
    public Vector3 MonsterScaleAtIndex(UIEllipseScroll e, int index)
    {
        return Vector3.one;
    }
    #endregion

    #region Monster Selct Handle

    /// <summary>
    /// Acts only when the tapped item is already focused; tapping another item leaves the rest to
    /// the scroller's focus handling. With no selecting state, a non-leader slot (empty or
    /// occupied) starts an add and the leader slot may show a warning; in the remove or leader
    /// states an occupied slot is handled as if its check mark were clicked.
    /// </summary>
    public void SelectMonsterAtIndex(UIEllipseScroll e, int index)
    {
        if (reloading)
        {
            return;
        }

        bool isLeader;
        MonsterStats model = monsterModelByIndex(index, out isLeader);
        if (index == scrollerMonsters.getCurrentFocusItemIndex())
        {
            if (mSelectMonsterState == MyDeckController.SelectingMonsterState.SelectingNone)
            {
                if (!isLeader)
                {
                    if (startAddNewMonster != null)
                    {
                        startAddNewMonster(index);
                    }
                }
                else
                {
                    if (startAddNewMonster != null && currentDeck != 0)
                    {
                        MessageBox.Show("Oops", LocalizationText.GetText("CANNOT_CHANGE_LEADER"), null, "OK", false);
                    }
                }
            }
            else if (mSelectMonsterState == MyDeckController.SelectingMonsterState.SelectingRemove && model != null)
            {
                DidSelectRemoveMonster(null);
            }
            else if (mSelectMonsterState == MyDeckController.SelectingMonsterState.SelectingLeader && model != null)
            {
                DidSelectLeaderMonster(null);
            }
        }
    }
    #endregion

    #region Monster Show/Hide
    /// <summary>
    /// In a selecting state the check mark is removed when focus leaves; with no selecting state
    /// ShowSelectingCheckMarkAtIndex has already cleared it.
    /// </summary>
    public void HideMonster(UIEllipseScroll e, int index)
    {
        if (mSelectMonsterState != MyDeckController.SelectingMonsterState.SelectingNone)
        {
            scrollerMonsters.RemoveAccessoriesAtIndex(index);
        }
    }

    /// <summary>
    /// Called once focus settles: redraws the panel and the check mark for the new item.
    /// </summary>
    public void ShowMonster(UIEllipseScroll e, int index)
    {
        ShowMonsterDetail(index);
        ShowSelectingCheckMarkAtIndex(index);
    }

    /// <summary>
    /// Redraws the panel early as an item gains focus, skipping it when that item is already shown;
    /// because empty slots never set mCurrentMonsterIndex, they are redrawn each time.
    /// </summary>
    public void WillShowMonster(UIEllipseScroll e, int index)
    {
        if (mCurrentMonsterIndex == index)
        {
            return;
        }
        ShowMonsterDetail(index);
    }
    #endregion
    #region getter
    /// <summary>
    /// Reads mCurrentMonsterIndex, so before any occupied slot has been shown it asks the delegate
    /// for index -1.
    /// </summary>
    public MonsterStats SelectedMonster
    {
        get
        {
            bool isLeaderReturn;
            return monsterModelByIndex(mCurrentMonsterIndex, out isLeaderReturn);
        }
    }


    #endregion

    public void StopRecoverAnimation()
    {
        // Stopping the shake can leave the sprite at a mid-animation size, so the resting scale is
        // restored explicitly.
        iTween.Stop(spriteReviveOrRecover.gameObject);
        spriteReviveOrRecover.transform.localScale = new Vector3(67, 67, 1);
    }

    public void StartRecoverAnimation()
    {
        // Starts a shake only when no tween is running on the sprite, so repeated calls do not
        // stack.
        if (iTween.Count(spriteReviveOrRecover.gameObject) <= 0)
        {
            Vector3 scaleOffset = Vector3.one * 15;
            iTween.ShakeScale(spriteReviveOrRecover.gameObject, scaleOffset, 1f);
        }

    }

    #region Private
    /// <summary>
    /// Fills the info panel for a slot. With no delegate the panel is hidden. An empty slot gets
    /// dashes, a disabled recover button, default skill icons, no leader mark and zero stars, and
    /// the panel's visibility is left as it was. An occupied slot records its index, shows the
    /// panel and fills every field.
    /// </summary>
    private void ShowMonsterDetail(int index)
    {
        if (monsterModelByIndex == null)
        {
            monsterInfoContainer.SetActive(false);
            return;
        }
        bool isLeaderReturn;
        MonsterStats model = monsterModelByIndex(index, out isLeaderReturn);
        int rarity = 0;
        if (model == null)
        {
            // set all info to default
            currentMonsterLv.text = "---/---";
            currentMonsterHP.text = "---/---";
            currentMonsterSP.text = "---/---";
            currentMonsterName.text = "---";

            SetRecoverButtonActive(false);

            for (int i = 0; i < 5; i++)
            {
                uiTexSkills[i].material.mainTexture = texSkillDefault;
            }
            spriteLeaderMark.gameObject.SetActive(false);
        }
        else
        {
            rarity = model.rarity;
            mCurrentMonsterIndex = index;

            monsterInfoContainer.SetActive(true);

            spriteReviveOrRecover.spriteName = model.IsDead ? "icon_revive" : "icon_recover";
            labelRecoverButtonTitile.text = model.IsDead ? "Revive" : "Recover";

            // The button is enabled only when the monster has a recovery option;
            // SetRecoverButtonActive also rebinds its click handler.
            SetRecoverButtonActive(model.RecoverStatus != RecoverType.None);

            int skillLength = model.skills.Length;

            // Five skill slots are always drawn; slots beyond the monster's skill count get the
            // default icon.
            for (int i = 0; i < 5; i++)
            {
                Texture tex = texSkillDefault;
                if (DevelopmentSettings.USE_LOCAL_RESOURCE)
                {
                    if (i < skillLength)
                    {
                        uiTexSkills[i].gameObject.SetActive(true);
                        // A per-iteration copy, because a C# for-loop variable is shared by every
                        // closure created in the loop; the callback would otherwise see the final
                        // value of i.
                        int skillIndex = i;
                        ResourceManager.Load<Texture2D>(model.skills[i].Icon, DevelopmentSettings.GetDefaultResourcePath("skill"),
                                                        delegate(string url, object data)
                        {

                            if (data != null)
                            {
                                tex = (Texture2D)data;
                                // Each loaded icon gets its own new material so the skill widgets
                                // do not share one texture.
                                uiTexSkills[skillIndex].material = new Material(Shader.Find("Unlit/Transparent Colored"));
                                uiTexSkills[skillIndex].material.mainTexture = tex;

                            }
                        });
                    }
                    else
                    {
                        uiTexSkills[i].material.mainTexture = tex;
                    }
                }
                else
                {
                    if (i < skillLength)
                    {
                        // Remote mode delegates loading to GUIHelper, with the skill placeholder
                        // used as a fallback.
                        GUIHelper.SetTexture(uiTexSkills[i].gameObject, "SkillIcons",
                            model.skills[i].ResourceId, SetTexture.SkillIconPlaceHolder);
                    }
                    else
                    {
                        uiTexSkills[i].mainTexture = tex;
                    }
                }
            }

            spriteLeaderMark.gameObject.SetActive(isLeaderReturn);

            currentMonsterName.text = model.name;
            currentMonsterLv.text = "" + model.level;
            // Shown as current over maximum, e.g. current_hp 40 and hp 120 give "40/120".
            currentMonsterHP.text = "" + model.current_hp + "/" + model.hp;
            currentMonsterSP.text = "" + model.current_sp + "/" + model.sp;
        }
        // Runs for both branches, so an empty slot shows zero stars.
        GUIHelper.SetMonsterRarity(stars, rarity);
    }

    /// <summary>
    /// Clears the focused item's accessories when no selecting state is active. Otherwise it adds a
    /// fresh remove or leader check mark over occupied slots, wired to the matching handler. In the
    /// leader state, slots with zero hp get no mark.
    /// </summary>
    private void ShowSelectingCheckMarkAtIndex(int index)
    {
        if (mSelectMonsterState == MyDeckController.SelectingMonsterState.SelectingNone)
        {
            scrollerMonsters.RemoveAccessoriesAtIndex(index);
        }
        else
        {
            GameObject accessory = mSelectMonsterState == MyDeckController.SelectingMonsterState.SelectingRemove ?
                prefabRemoveCheck : prefabLeaderCheck;
            bool isLeader;
            MonsterStats model = monsterModelByIndex(index, out isLeader);

            if (model != null)
            {
                // Death here is judged by model.hp being zero, not by IsDead.
                bool isDead = model.hp == 0;
                if ((!isDead && mSelectMonsterState == MyDeckController.SelectingMonsterState.SelectingLeader)
                    || mSelectMonsterState == MyDeckController.SelectingMonsterState.SelectingRemove)
                {
                    GameObject checkMark = Instantiate(accessory) as GameObject;
                    // The mark is raised by the monster sprite's height because the sprite is
                    // pivoted at its bottom, is pulled forward on z, and is scaled to 0.7.
                    Transform monsterSprite = scrollerMonsters.dequeReusableEllipseItemAtIndex(index).FindChild("Monster");
                    Vector3 offset = monsterSprite.localScale;
                    scrollerMonsters.AddAccessoryAtIndex(checkMark, index, new Vector3(0, offset.y, -10), Vector3.one * 0.7f);
                    UIEventListener listener = UIEventListener.Get(checkMark);
                    if (mSelectMonsterState == MyDeckController.SelectingMonsterState.SelectingRemove)
                    {
                        listener.onClick += DidSelectRemoveMonster;
                    }
                    else
                    {
                        listener.onClick += DidSelectLeaderMonster;
                    }
                }
                else
                {
                    scrollerMonsters.RemoveAccessoriesAtIndex(index);
                }

            }
            else
            {
                scrollerMonsters.RemoveAccessoriesAtIndex(index);
            }
        }
    }

    /// <summary>
    /// Recovers the monster at mCurrentMonsterIndex. On success it redraws the HP label from the
    /// model, rebuilds the item, and logs an analytics event carrying the response's crystal and
    /// seed. On failure it only hides the overlay background.
    /// </summary>
    private void OnRecover(GameObject go)
    {
        bool isLeader;
        MonsterStats monsterModel = monsterModelByIndex(mCurrentMonsterIndex, out isLeader);

        UserData.Instance.RecoverMonster(monsterModel,
         delegate(object response)
            {
                RecoverModel recoverData = response as RecoverModel;
                currentMonsterHP.text = "" + monsterModel.current_hp + "/" + monsterModel.hp;
                RefreshMonsterAtIndex(mCurrentMonsterIndex);
                
                Dictionary<string, object> additionalData = new Dictionary<string, object> { { "crystal" , recoverData.crystal}, 
                                                                                             { "seed" , recoverData.seed} };
                TrackEvent.Intance.LogEvent("my_team_recover", AnalyticPositionConstant.MY_TEAM_RECOVER, additionalData);
            },
         delegate(object response)
            {
                ViewsManager.Instance.HideOverlayBackground(true);
            },
         null, true, true);
    }

    /// <summary>
    /// Clears onClick before adding OnRecover, so repeated calls never bind the handler twice and a
    /// disabled button has no handler.
    /// </summary>
    private void SetRecoverButtonActive(bool active)
    {
        GUIHelper.EnableWidgetButton(buttonRecover.gameObject, active);
        UIEventListener listener = UIEventListener.Get(buttonRecover.gameObject);
        listener.onClick = null;
        if (active)
        {

            listener.onClick += this.OnRecover;
        }
    }
    #endregion



    /// <summary>
    /// Stores the new selecting state and disables recovery while any selection is active. It then
    /// redraws the check mark for the focused item if one exists; the delegate is queried even when
    /// that index is -1.
    /// </summary>
    public void EllipseOnSelectUpdateMonster(MyDeckController.SelectingMonsterState selectingState)
    {
        mSelectMonsterState = selectingState;
        bool isSelecting = mSelectMonsterState != MyDeckController.SelectingMonsterState.SelectingNone;

        int index = scrollerMonsters.getCurrentFocusItemIndex();

        bool isLeaderReturn;
        MonsterStats monsterModel = monsterModelByIndex(index, out isLeaderReturn);
        bool canRecover = monsterModel != null && monsterModel.RecoverStatus != RecoverType.None;
        SetRecoverButtonActive(canRecover && !isSelecting);

        if (index != -1)
        {
            ShowSelectingCheckMarkAtIndex(index);
        }
    }

    /// <summary>
    /// Acts on the focused item, not the clicked object. After the owner removes the monster, the
    /// item, its check mark and the panel are redrawn from the updated data.
    /// </summary>
    private void DidSelectRemoveMonster(GameObject go)
    {
        int index = scrollerMonsters.getCurrentFocusItemIndex();
        didSelectRemoveMonsterAtIndex(index);
        scrollerMonsters.UpdateEllipseItem(index);
        ShowSelectingCheckMarkAtIndex(index);

        ShowMonsterDetail(index);
    }

    /// <summary>
    /// After the owner sets the leader, it rebuilds the focused item and then redraws both the
    /// panel and the check mark through ShowMonster.
    /// </summary>
    private void DidSelectLeaderMonster(GameObject go)
    {
        int index = scrollerMonsters.getCurrentFocusItemIndex();
        didSelectLeaderMonsterAtIndex(index);
        scrollerMonsters.UpdateEllipseItem(index);
        ShowSelectingCheckMarkAtIndex(index);

        ShowMonster(scrollerMonsters, index);
    }

    public void DidAddNewMonster(int index)
    {
        scrollerMonsters.UpdateEllipseItem(index);
        ShowMonster(scrollerMonsters, index);
    }

    /// <summary>
    /// Rebuilds the given item but redraws the panel for whichever item is focused, which may
    /// differ.
    /// </summary>
    public void RefreshMonsterAtIndex(int index)
    {
        scrollerMonsters.UpdateEllipseItem(index);
        ShowMonster(scrollerMonsters, scrollerMonsters.getCurrentFocusItemIndex());
    }

    /// <summary>
    /// Forwards the hold only for the focused item and not during a reload, so holds on items
    /// passing through focus are dropped.
    /// </summary>
    public void OnHoldMonster(UIEllipseScroll ellipseScroll, int index)
    {
        if (index == scrollerMonsters.getCurrentFocusItemIndex() && !reloading)
        {
            if (didHoldMonsterAtIndex != null) didHoldMonsterAtIndex(index);
        }
    }

    /// <summary>
    /// Scans every item: an auto_recover_status of 2 rebuilds that item's view, and any other
    /// positive status on the shown monster redraws only the panel.
    /// </summary>
    public void RefreshMonsterInfo()
    {

        bool isLeaderReturn;
        for (int i = 0; i < scrollerMonsters.numberOfItems; i++ )
        {
            MonsterStats model = monsterModelByIndex(i, out isLeaderReturn);
            if(model != null && model.auto_recover_status == 2)
            {
                scrollerMonsters.UpdateEllipseItem(i);
            }
            else if(model != null && model.auto_recover_status > 0 && i == mCurrentMonsterIndex)
            {
                ShowMonsterDetail(mCurrentMonsterIndex);
            }
        }
    }

}
