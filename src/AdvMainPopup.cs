/*
 * Drives a popup that shows either a stage's five dungeon slots or a dungeon box's boss, next to
 * the player's deck and the stats of one selected monster. ShowStagePoup goes through OnShowPopup
 * and ShowDugeonBoxEnemyPopup builds the boss view; both end in internalShow, which drives the
 * Popup component on the same object. LoadMonsterDeck rebuilds the deck icons, names each by its
 * array index so OnMonsterSelect can parse it back, and records each in monsterObjects by
 * user_monster_id for UpdateMonsterRecover. While the stage state is current, Update polls
 * auto-recovery and redraws the deck. A recover click sets Locked, and OnClosedRecoverPopup clears
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AdvMainPopup : GUIController
{
    #region private variable
    /// <summary>
    /// Wraps the stage name in NGUI color-tag markup for the stage title label set in OnShowPopup.
    /// </summary>
    private const string k_titleFormat = "[402b12]{0}[-]";
    /// <summary>
    /// Set true by every show path; cleared by HidePopup, internalShow(false) and OnHidePopup.
    /// </summary>
    private bool _isShow;
    /// <summary>
    /// Backing field for Locked; OnSwipeUp also reads it directly to refuse closing.
    /// </summary>
    private bool isLocked;
    private RecoverPopup recoverPopup;
    #endregion

    #region public variable
    /// <summary>
    /// When false, taps on deck icons are ignored by OnMonsterSelect.
    /// </summary>
    public bool enableSelect = true;
    public GameObject wgtBtnClose;
    public GameObject wgtBarBossTitle;
    public GameObject wgtBarStageTitle;
    public GameObject prefabMonsterIcon;
    public GameObject wgtMonsterName;
    public GameObject wgtLeaderIcon;
    public GameObject wgtMonsterAvatar;
    public GameObject wgtHpText;
    public GameObject wgtSpText;
    public GameObject wgtBtnRecover;
    public GameObject wgtAtk;
    public GameObject wgtMAtk;
    public GameObject wgtDef;
    public GameObject wgtMDef;
    public GameObject wgtLevel;
    public GameObject wgtLBT;
    public GameObject wgtPointing;
    public GameObject containerDeck;
    public GameObject containerDungeon;
    /// <summary>
    /// Called by OnRecoverClick with the selected monster, after the popup has been locked.
    /// </summary>
    public Action<MonsterStats> onRecover;
    public UISprite[] stars;
    public GameObject containerBoss;
    public GameObject wgtDungeonBtnFight;
    public GameObject wgtDungeonDefeatLabel;
    public GameObject wgtDungeonBossIcon;
    public UILabel enemyLevelLabel;
    public UIBaseButton buttonClose;

    public UIPopupList deckPopupList;
    public GameObject deckPopupListArrow;
    public UITexture stageIcon;
    /// <summary>
    /// Raised with the tapped dungeon icon, whose name OnShowPopup sets to its slot index.
    /// </summary>
    public Action<GameObject> OnItemSelected;

    public Deck currentDeck;
    /// <summary>
    /// May hold null entries for empty slots; icon names and SelectMonster indexes refer to
    /// positions in this array, nulls included.
    /// </summary>
    public MonsterStats[] currentDeckMonsters;
    #endregion

    #region MonoBehaviors
    /// <summary>
    /// Tint applied to the non-label widgets of a disabled dungeon icon.
    /// </summary>
    Color deactiveColor = Color.gray;
    /// <summary>
    /// Maps user_monster_id to the deck icon built for it; cleared together with the icons in
    /// ClearPlayerDeck.
    /// </summary>
    Dictionary<string, GameObject> monsterObjects = new Dictionary<string, GameObject>();
    MonsterStats selectedMonster;

    /// <summary>
    /// Wires the dungeon icons that already exist under containerDungeon; OnShowPopup reuses these
    /// same children, so they are wired only here.
    /// </summary>
    void Awake()
    {
        foreach (Transform dungeonIcon in containerDungeon.transform)
        {
            UIEventListener.Get(dungeonIcon.gameObject).onClick += _OnItemSelected;
        }
        UIEventListener.Get(wgtBtnRecover).onClick += OnRecoverClick;
        // Assigned rather than added, so this handler replaces any earlier one on the list.
        deckPopupList.onSelectionChange = OnSelectionDeckChange;
    }

    /// <summary>
    /// Requires a Popup component on the same GameObject; GetComponent returning null would throw
    /// here.
    /// </summary>
    void Start()
    {
        Popup p = gameObject.GetComponent<Popup>();
        p.OnHide += OnHidePopup;
    }

    /// <summary>
    /// Each frame subtracts the fixed timestep from coolDownTime; when it drops below zero it
    /// resets to 1 and applies auto-recovery, and a positive result redraws the deck. Example: with
    /// a 0.02 step, about 51 frames pass between checks.
    /// </summary>
    void Update()
    {
        if (State.currentState == StageState.instance)
        {
            coolDownTime -= Time.fixedDeltaTime;
            if (coolDownTime < 0)
            {
                coolDownTime = 1;
                if (UserData.Instance.User.UpdateAutoRecover() > 0)
                {
                    RefreshDeckInfo();
                }
            }
        }
    }
    #endregion 

    #region implement

    /// <summary>
    /// Starts at 0, so the first Update in the stage state runs the recovery check at once.
    /// </summary>
    float coolDownTime;

    public bool IsShow
    {
        get { return _isShow; }
    }

    /// <summary>
    /// Locking also stops the Popup from hiding on a background tap; unlocking turns that back on.
    /// </summary>
    public bool Locked
    {
        get { return isLocked; }
        set
        {
            isLocked = value;
            Popup p = gameObject.GetComponent<Popup>();
            p.hideOnTapBackground =!isLocked;
            p.Locked = isLocked;
        }
    }

    /// <summary>
    /// hideOnTapBackground is forced off on both show and hide, overriding whatever the Locked
    /// setter set. On hide, the tutorial finger is removed before the Popup's hide starts.
    /// </summary>
    private void internalShow(bool show, Action cb = null)
    {
        _isShow = show;
        Popup p = gameObject.GetComponent<Popup>();
        p.hideOnTapBackground = false;
        if (show)
        {
            p.Show();
        }
        else
        {
            if (UserData.Instance.IsTutorial) ViewsManager.Instance.HideFinger();
            p.Hide(cb);
        }
    }

    /// <summary>
    /// When the popup is not shown, cb runs at once, so callers can chain on it without checking
    /// the state first.
    /// </summary>
    public void HidePopup(Action cb = null)
    {
        if (_isShow)
        {
            _isShow = false;
            internalShow(false, cb);
        }
        else if(cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// Unlike ShowStagePoup there is no _isShow guard, so a call while shown rebuilds the view. The
    /// deck switcher is disabled in the boss view, and LoadMonsterDeck reloads the user's current
    /// deck.
    /// </summary>
    public void ShowDugeonBoxEnemyPopup(DungeonBox box)
    {
        _isShow = true;

        deckPopupList.enabled = false;
        deckPopupListArrow.SetActive(false);

        NGUITools.SetActive(containerBoss, true);
        NGUITools.SetActive(containerDungeon, false);
        NGUITools.SetActive(wgtBarBossTitle, true);
        NGUITools.SetActive(wgtBarStageTitle, false);

        LoadMonsterDeck();

        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            GUIHelper.SetUITexture(wgtDungeonBossIcon, box.LargeIcon, Vector3.zero, false, false);
        }
        else
        {
            GUIHelper.SetTexture(wgtDungeonBossIcon, "Monster", box.IconResourceId, SetTexture.MonsterPlaceHolder);
        }

        // Falls back to the box's first monster; boss.name and boss.level are read below, so one
        // of the two must be non-null.
        MonsterStats boss = box.BoxMonster;
        if (boss == null)
        {
            boss = box.GetFirstMonster();
        }

        UILabel lblTitile = wgtDungeonDefeatLabel.GetComponent<UILabel>();
        if (lblTitile != null)
            lblTitile.text = string.Format(LocalizationText.GetText("MAZE_DEFEAT_ENEMY"), boss.name); //Defeat \nname to proceed

        // The "Title" child must exist, or reading gameObject on the null Transform throws.
        GameObject wgtTitle = wgtBarBossTitle.transform.Find("Title").gameObject;
        UILabel lbl = wgtTitle.GetComponent<UILabel>();
        if (lbl != null)
        {
            lbl.text = "[402b12]The Battle[-]";
            enemyLevelLabel.text = "" + boss.level;
        }

        //load stage icon
        if (DungeonState.instance.CurrentDungeon != null)
            stageIcon.material.mainTexture = Resources.Load("Texture/StageMap/ic_" + DungeonState.instance.CurrentDungeon.area_id) as Texture2D;

        internalShow(true);
    }

    /// <summary>
    /// Returns early while shown, so a repeated call leaves the current view alone. A missing icon
    /// resource makes the cast yield null for the texture.
    /// </summary>
    public void ShowStagePoup(StageMap stageMap, Stage stage)
    {
        if (_isShow)
        {
            return;
        }

        //load stage icon
        stageIcon.material.mainTexture = Resources.Load("Texture/StageMap/ic_" + stageMap.area_id) as Texture2D;

        // Fills the stage view and sets _isShow before the Popup starts showing.
        OnShowPopup(stageMap, stage);

        internalShow(true);
        //Update tap popup for stage map
        if (State.currentState == StageState.instance)
        {
            // Only the stage map is told; the same popup in other states sends no event.
            ViewsManager.Instance.GetController<StageMapController>(GUIController.GUIType.NONE)
                .OnEvent(StageMapController.StageMapEvent.SHOW_POPUP);
        }
    }

    /// <summary>
    /// Turning off the collider makes a disabled icon ignore taps. Only direct children are tinted,
    /// and labels keep their own color.
    /// </summary>
    private void EnableDungeonIcon(GameObject dungeonIcon, bool enable = true)
    {
        BoxCollider iconBox = dungeonIcon.GetComponent<BoxCollider>();
        if (iconBox != null)
        {
            iconBox.enabled = enable;
        }

        foreach (Transform child in dungeonIcon.transform)
        {
            UIWidget widget = child.gameObject.GetComponent<UIWidget>();
            if (widget != null)
            {
                UILabel lbl = widget as UILabel;
                if (lbl == null)
                {
                    widget.color = enable ? Color.white : deactiveColor;
                }
            }
        }
    }

    /// <summary>
    /// With updateDeckList false, the existing currentDeck and currentDeckMonsters are redrawn
    /// without asking the user data again. The popup list items are rebuilt from all of the user's
    /// decks, and the current deck's name is selected.
    /// </summary>
    public void LoadMonsterDeck(bool updateDeckList = true)
    {
        ClearPlayerDeck();
        if (updateDeckList)
        {
            currentDeck = UserData.Instance.User.CurrentDeck;
            currentDeckMonsters = UserData.Instance.User.GetDeckMonsters(currentDeck);

            deckPopupList.items.Clear();
            foreach (Deck d in UserData.Instance.User.decks)
            {
                deckPopupList.items.Add(d.name);
            }
            deckPopupList.selection = currentDeck.name;
        }

        // Selects the first non-null monster; if every slot is null, selectedMonster keeps its
        // previous value.
        foreach (var m in currentDeckMonsters)
        {
            if (m != null)
            {
                selectedMonster = m;
                break;
            }
        }

        UpdateMonsterInfo(selectedMonster);

        if (containerDeck != null)
        {
            for (int i = 0, imax = currentDeckMonsters.Length; i < imax; i++)
            {
                MonsterStats m = currentDeckMonsters[i];
                if (m == null)
                    continue;

                GameObject obMonster = NGUITools.AddChild(containerDeck, prefabMonsterIcon);

                UIEventListener.Get(obMonster).onClick = new UIEventListener.VoidDelegate(OnMonsterSelect);
                // The name is the array index, not a count of icons: with slot 1 empty the icons
                // are named "0" and "2", matching currentDeckMonsters indexes for SelectMonster
                // and RefreshDeckInfo.
                obMonster.name = i.ToString();

                // icon
                GameObject wgtIcon = obMonster.transform.Find("monster_icon").gameObject;
                if (DevelopmentSettings.USE_LOCAL_RESOURCE)
                {
                    GUIHelper.SetUITexture(wgtIcon, m.Icon, Vector3.one * 85f, false, m.IsDead);
                }
                else
                {
                    GUIHelper.SetTexture(wgtIcon, "Monster_HeadShot", m.ResourceId
                        , SetTexture.HeadShotPlaceHolder, m.IsDead);
                }

                //hp
                wgtIcon = obMonster.transform.Find("HP").gameObject;
                wgtIcon.GetComponent<UISlider>().sliderValue = m.HPPercent;

                //sp
                wgtIcon = obMonster.transform.Find("SP").gameObject;
                wgtIcon.GetComponent<UISlider>().sliderValue = m.SPPercent;

                // A second monster with the same id would overwrite the first entry.
                monsterObjects[m.user_monster_id] = obMonster;
            }

            UITable table = containerDeck.GetComponent<UITable>();
            // Makes the UITable lay out the new children on its next update.
            table.repositionNow = true;
        }
        else
        {
            Debug.LogError("Deck is null");
        }
    }

    /// <summary>
    /// Updates the existing icons in place, found by their index names, instead of rebuilding them.
    /// The head-shot is reloaded only when auto_recover_status equals 2, so its IsDead flag is then
    /// redrawn.
    /// </summary>
    public void RefreshDeckInfo()
    {
        UpdateMonsterInfo(selectedMonster);

        if (containerDeck != null)
        {
            for (int i = 0, imax = currentDeckMonsters.Length; i < imax; i++)
            {
                MonsterStats m = currentDeckMonsters[i];
                if (m == null)
                    continue;

                var go = containerDeck.transform.Find(i.ToString());
                if (go != null)
                {
                    var ob = go.gameObject;
                    if (ob != null)
                    {
                        //hp
                        GameObject wgtIcon = ob.transform.Find("HP").gameObject;
                        wgtIcon.GetComponent<UISlider>().sliderValue = m.HPPercent;

                        //sp
                        wgtIcon = ob.transform.Find("SP").gameObject;
                        wgtIcon.GetComponent<UISlider>().sliderValue = m.SPPercent;

                        if (m.auto_recover_status == 2)
                        {
                            wgtIcon = ob.transform.Find("monster_icon").gameObject;
                            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
                            {
                                GUIHelper.SetUITexture(wgtIcon, m.Icon, Vector3.one * 85f, false, m.IsDead);
                            }
                            else
                            {
                                GUIHelper.SetTexture(wgtIcon, "Monster_HeadShot", m.ResourceId
                                    , SetTexture.HeadShotPlaceHolder, m.IsDead);
                            }
                        }
                    }                
                }               
            }
        }
    }

    /// <summary>
    /// Ids with no icon are ignored. The null check also skips icons that Unity has destroyed,
    /// since its equality treats them as null.
    /// </summary>
    public void UpdateMonsterRecover(MonsterStats m)
    {      
        if (!monsterObjects.ContainsKey(m.user_monster_id))
            return;

        GameObject o = monsterObjects[m.user_monster_id];       

        if (o != null)
        {
            //hp
            GameObject go = o.transform.Find("HP").gameObject;
            go.GetComponent<UISlider>().sliderValue = m.HPPercent;

            //sp
            go = o.transform.Find("SP").gameObject;
            go.GetComponent<UISlider>().sliderValue = m.SPPercent;

            //icon
            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                GUIHelper.SetUITexture(o, m.Icon, Vector3.one * 85f, true, m.IsDead);
            }
            else
            {
                GameObject icon = o.transform.Find("monster_icon").gameObject;
                GUIHelper.SetTexture(icon, "Monster_HeadShot", m.ResourceId
                    , SetTexture.HeadShotPlaceHolder, m.IsDead);
            }
        }
    }

    /// <summary>
    /// A null monster leaves the panel unchanged. Current HP and SP are truncated to int:
    /// current_hp 57.8 with hp 120 shows "57/120".
    /// </summary>
    public void UpdateMonsterInfo(MonsterStats m)
    {
        if (m != null)
        {
            UILabel lbl = wgtHpText.GetComponent<UILabel>();
            lbl.text = string.Format("{0}/{1}", (int)m.current_hp, m.hp);

            lbl = wgtSpText.GetComponent<UILabel>();
            lbl.text = string.Format("{0}/{1}", (int)m.current_sp, m.sp);

            lbl = wgtAtk.GetComponent<UILabel>();
            lbl.text = m.attack.ToString();

            lbl = wgtMAtk.GetComponent<UILabel>();
            lbl.text = m.magic_attack.ToString();

            lbl = wgtDef.GetComponent<UILabel>();
            lbl.text = m.defense.ToString();

            lbl = wgtMDef.GetComponent<UILabel>();
            lbl.text = m.magic_defense.ToString();

            lbl = wgtLevel.GetComponent<UILabel>();
            lbl.text = m.level.ToString();

            lbl = wgtMonsterName.GetComponent<UILabel>();
            lbl.text = m.name.ToUpper();

            // The leader badge is checked against the user's CurrentDeck, not the currentDeck
            // field.
            wgtLBT.SetActive(UserData.Instance.User.CurrentDeck.IsLeader(m.user_monster_id));

            wgtBtnRecover.SetActive(true);
            GameObject go = wgtBtnRecover.transform.Find("Label").gameObject;
            if (go != null)
            {
                UILabel label = go.GetComponent<UILabel>();
                if (label != null)
                {
                    string text = m.RecoverStatus == RecoverType.Revive ? "REVIVE" : "RECOVER";
                    label.text = text;
                }
            }
            // The button reads REVIVE for RecoverType.Revive and RECOVER otherwise, and is
            // disabled for RecoverType.None.
            GUIHelper.EnableWidgetButton(wgtBtnRecover, m.RecoverStatus == RecoverType.None ? false : true);

            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                GUIHelper.SetUITexture(wgtMonsterAvatar, m.LargeIcon, Vector3.one * 256, false, m.IsDead);
            }
            else
            {
                SetTexture setTex = GUIHelper.SetTexture(wgtMonsterAvatar, "Monster", m.ResourceId
                    , SetTexture.MonsterPlaceHolder, m.IsDead);
                setTex.SetSize( Vector3.one * 256f);
            }


            // idx counts only non-null monsters before m, matching the order of icons in the
            // table, since empty slots add no icon. Example: idx 2 gives x = 99*2 - 248 = -50 and
            // a tween time of 0.7.
            int idx = 0;
            foreach (var mst in currentDeckMonsters)
            {
                if (mst != null)
                {
                    if (mst == m)
                    {
                        Vector3 pos = wgtPointing.transform.localPosition;
                        pos.x = 99 * idx - 248;
                        wgtPointing.transform.localPosition = pos;
                        Hashtable args = iTween.Hash("x", pos.x, "y",pos.y, "time", 0.5f+0.1f*idx, "islocal", true);
                        iTween.MoveTo(wgtPointing, args);
                        break;
                    }

                    idx = idx + 1;
                }
            }
            GUIHelper.SetMonsterRarity(stars, m.rarity);
        }
    }

    /// <summary>
    /// Names that are not integers are ignored.
    /// </summary>
    public void SelectMonster(string indexString)
    {
        int idx = 0;
        if (int.TryParse(indexString, out idx))
            SelectMonster(idx);
    }

    /// <summary>
    /// An out-of-range index throws before the assignment, and the catch drops it, so selection and
    /// panel stay as they were. A null entry sets selectedMonster to null, which UpdateMonsterInfo
    /// ignores.
    /// </summary>
    public void SelectMonster(int idx)
    {
        try
        {
            selectedMonster = currentDeckMonsters[idx];     //always player deck
            UpdateMonsterInfo(selectedMonster);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The map is cleared first so it never points at icons that are about to be destroyed.
    /// </summary>
    public void ClearPlayerDeck()
    {
        monsterObjects.Clear();
        if (containerDeck != null)
        {
            GUIHelper.DestroyChild(containerDeck);
        }
        else
        {
            Debug.LogWarning("Deck Container is null");
        }
    }

    #endregion

    #region Event Remote from other class
    const string deactiveStar = "star_no";
    const string activeStar = "star_yes";
    /// <summary>
    /// The deck switcher is enabled only once tutorial step 10 is complete. Exactly five icon slots
    /// are filled, so containerDungeon needs at least five children, and dungeons past the fifth
    /// are not shown.
    /// </summary>
    public void OnShowPopup(StageMap stageMap, Stage stage)
    {
        _isShow = true;
        
        if (UserData.Instance.IsCompleteTutorial(10))
        {
            deckPopupList.enabled = true;
	    	deckPopupListArrow.SetActive(true);
        }
        else
        {
            deckPopupList.enabled = false;
            deckPopupListArrow.SetActive(false);
        }

        NGUITools.SetActive(containerBoss, false);
        NGUITools.SetActive(containerDungeon, true);
        NGUITools.SetActive(wgtBarBossTitle, false);
        NGUITools.SetActive(wgtBarStageTitle, true);

        GameObject wgtTitle = wgtBarStageTitle.transform.Find("StageTile").gameObject;
        GUIHelper.SetUILabel(wgtTitle, string.Format(k_titleFormat, stage.name));

        int i = 0;
        int maxDungeonCount = stage.dungeons.Length;
        for (; i < 5; i++ )
        {
            GameObject dungeonIcon = containerDungeon.transform.GetChild(i).gameObject;
            dungeonIcon.name = i.ToString();

            Dungeon dg = i < maxDungeonCount ? stage.dungeons[i] : null;
            // Example: status 3 gives star 2, lighting star0 and star1 and leaving star2 dark;
            // status 1 lights none.
            int star = dg != null ? dg.status - 1 : -1;       //unlock:0
            // A status of 0, or a slot past the stage's dungeon count, gets dark stars, a grey
            // tint and no collider.
            if (i < maxDungeonCount && stage.dungeons[i].status > 0)
            {
                EnableDungeonIcon(dungeonIcon);
                
                for (int idx = 0; idx < 3; idx++)
                {
                    GameObject ob = dungeonIcon.transform.Find("star" + idx).gameObject;
                    if (DevelopmentSettings.sUseStarRatingSystem)
                    {
                        GUIHelper.SetUISprite(ob, (idx < star) ? activeStar : deactiveStar);
                    }
                    else
                    {
                        ob.SetActive(false);
                    }
                }
            }
            else
            {
                for (int idx = 0; idx < 3; idx++)
                {
                    GameObject ob = dungeonIcon.transform.Find("star" + idx).gameObject;
                    if (DevelopmentSettings.sUseStarRatingSystem)
                    {
                        GUIHelper.SetUISprite(ob, deactiveStar);
                    }
                    else
                    {
                        ob.SetActive(false);
                    }
                }

                EnableDungeonIcon(dungeonIcon, false);
            }
        }
    }

    /// <summary>
    /// Tells the controller for the current state type, stage or dungeon, that the popup closed; in
    /// any other state only the flag is cleared. _isShow is cleared after that call.
    /// </summary>
    void OnHidePopup(Popup p)
    {
        if (State.currentState is StageState)
        {
            StageMapController controller = ViewsManager.Instance.GetController<StageMapController>(GUIController.GUIType.NONE);
            controller.OnPopupClosed(this);
        }
        else if (State.currentState is DungeonState)
        {
            DungeonController controller = ViewsManager.Instance.GetController<DungeonController>(GUIController.GUIType.NONE);
            controller.OnMainPopupClosed(this);
        }
	    _isShow = false;
    }

    /// <summary>
    /// Deactivates the whole popup object when a tween reports it has finished.
    /// </summary>
    void OnFinishCloseAnimation(UITweener tw)
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Locks before calling the handler, so neither a background tap nor a swipe-up can close the
    /// popup during recovery.
    /// </summary>
    void OnRecoverClick(GameObject go)
    {
        if (selectedMonster != null)
        {
            Locked = true;
            if (onRecover != null)
            {
                onRecover(selectedMonster);
            }
        }
    }

    /// <summary>
    /// Before-recover events carry no properties; after-recover events add ids and costs, with 0
    /// when recoverModel is null. In the stage state nothing is logged without a stageMap, and the
    /// maze event has no seed.
    /// </summary>
    public void LogRecover(bool isBeforeRecover = true, RecoverModel recoverModel = null)
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();
        if (State.currentState == StageState.instance)
        {
            StageMapController controller = ViewsManager.Instance.GetController<StageMapController>(GUIController.GUIType.NONE);
            if (controller.stageMap != null)
            {
                if (isBeforeRecover == true)
                {
                    TrackEvent.Intance.LogEvent("area_map_before_recover", AnalyticPositionConstant.AREA_MAP_BEFORE_RECOVER, null);
                }
                else
                {
                    properties.Add("area_id", controller.stageMap.area_id);
                    properties.Add("stage_id", controller.stageMap.current_stage);
                    int crystal = recoverModel == null ? 0 : recoverModel.crystal;
                    int seed = recoverModel == null ? 0 : recoverModel.seed;
                    properties.Add("seed", seed);
                    properties.Add("crystal", crystal);
                    TrackEvent.Intance.LogEvent("area_map_recover", AnalyticPositionConstant.AREA_MAP_RECOVER, properties);
                }
            }
        }
        else if (State.currentState == DungeonState.instance 
            && DungeonState.instance.CurrentDungeon != null)
        {
            
            if (isBeforeRecover == true)
            {
                TrackEvent.Intance.LogEvent("maze_map_before_recover", AnalyticPositionConstant.MAZE_MAP_BEFORE_RECOVER, null);
            }
            else
            {
                properties.Add("area_id", DungeonState.instance.CurrentDungeon.area_id);
                properties.Add("stage_id", DungeonState.instance.CurrentDungeon.stage_id);
                properties.Add("dungeon_id", DungeonState.instance.CurrentDungeon.dungeon_id);
                properties.Add("level", DungeonState.instance.CurrentDungeon.level);
                int crystal = recoverModel == null ? 0 : recoverModel.crystal;
                properties.Add("crystal", crystal);
                TrackEvent.Intance.LogEvent("maze_map_recover", AnalyticPositionConstant.MAZE_MAP_RECOVER, properties);
            }
        }
    }

    /// <summary>
    /// Public so Awake can register it on each dungeon icon; it only forwards to OnItemSelected.
    /// </summary>
    public void _OnItemSelected(GameObject go)
    {
        if (OnItemSelected != null)
        {
            OnItemSelected(go);
        }
    }

    void OnMonsterSelect(GameObject go)
    {
        if (enableSelect)
        {
            SelectMonster(go.name);
        }
    }

    /// <summary>
    /// Ignored while locked; the deck list is deselected before the popup hides.
    /// </summary>
    public void OnSwipeUp()
    {
        if (!isLocked)
        {
            deckPopupList.OnSelect(false);
            internalShow(false);
        }
    }

    /// <summary>
    /// Changes that arrive before the Popup reports Ready are dropped. The event always goes to the
    /// stage map controller, whatever the current state.
    /// </summary>
    void OnSelectionDeckChange(string item)
    {
        Popup p = gameObject.GetComponent<Popup>();
        if (!p.Ready)
            return;

        ViewsManager.Instance.GetController<StageMapController>(GUIController.GUIType.NONE)
                .OnEvent(StageMapController.StageMapEvent.DECK_CHANGED);
    }

    /// <summary>
    /// Unlocking also lets a background tap hide the popup again, through the Locked setter.
    /// </summary>
    public void OnClosedRecoverPopup()
    {
        Locked = false;
    }
    #endregion
}
