/*
 * Runs the gift box screen: it lists the user's gifts in a UITableView2, filters them by kind, and
 * lets the user accept one gift or all of them. Awake wires the buttons, table delegates and
 * popups, and Start sets up the posting state; Init must then be called to fill filteredGiftList
 * and reload the table. A single accept marks the gift received locally and queues its
 * user_gift_id in collectedList, and that batch is posted only when the user leaves through
 * backToHome, after which user data is fetched again and the game switches to LodgeState.
 * Accept-all posts at once, and pumpkin gifts play a gacha animation followed by a reward popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared state: oldIndex points at the highlighted row of filteredGiftList, and the totalCollected
/// counters hold what single accepts have added, which CreateRewardMessage later subtracts from the
/// gift list totals.
/// </summary>
public class GiftController : GUIController
{
    //NORMAL TYPE

    private const float CELL_HEIGHT_NORMAL = 120.0f;
    /// <summary>
    /// Instantiated under the popup container by ExcuteGachaAnimation and destroyed 6 seconds
    /// later; it must contain a child at "offset/monster" that has a renderer.
    /// </summary>
    public GameObject gachaAnimPrefab;

    private GameObject overlayObject;

    /// <summary>
    /// Loaded from Resources in Awake and shown by the gacha animation for seed and crystal
    /// pumpkins; monster pumpkins load their own texture.
    /// </summary>
    private Texture2D gachaSeedTex;
    private Texture2D gachaCrystalTex;
    public GameObject btnHelp;

    static private Texture2D[] monstersTex;
    public UITableView2 tableView;
    public GameObject prefabCell;
    /// <summary>
    /// Row in filteredGiftList that AcceptGift acts on. ChangeSelectedGift updates it, and
    /// OnSelectFilter resets it to 0, so it has to be a valid index whenever Accept is pressed.
    /// </summary>
    private int oldIndex = 0;
    private bool setActiveForFirstCell = true;
    private bool springAnimation = false;

    public GameObject backToHome;
    public GameObject btnAccept;
    public GameObject btnAcceptAll;

    private PumpkinTransition pumpkinTransition;
    private NewMonsterPopup newMonsterPopup;

    public UILabel totalGift;
    public UISlider slider;
    public UIPopupList popupFilter;
    /// <summary>
    /// Running totals from single accepts in this session. CreateRewardMessage subtracts them from
    /// the gift list totals, so accept-all reports only what is left.
    /// </summary>
    private int totalCollectedMonsters = 0;
    private int totalCollectedSeeds = 0;
    private int totalCollectedCrystals = 0;
    private int totalCollectedPoints = 0;

    /// <summary>
    /// Once accept-all has run, every cell that TableViewUpdateCellAtIndex rebuilds shows the
    /// received icon, whatever the item's own flag says.
    /// </summary>
    private bool isAcceptAll = false;
    /// <summary>
    /// Set to true when a PopupPosition popup starts and back to false 0.6 seconds later by
    /// FinishShowAnimation.
    /// </summary>
    private bool isAnimatingPopup = false;

    /// <summary>
    /// user_gift_ids accepted one by one and not yet posted. It is set to null after a successful
    /// post or after accept-all, and AcceptGift creates it again when needed.
    /// </summary>
    private List<string> collectedList;
    private float lastTimePost = 0f;
    private const float MAX_TIME_POST_SERVER = 5f;
    /// <summary>
    /// Gates the back-button post. Start and both single-post responses set it to true; accept-all
    /// sets it to false, so leaving afterwards goes straight to FetchUserData.
    /// </summary>
    private bool isCanPost = false;
    /// <summary>
    /// Count shown as "n/max". Each single accept lowers it by one, it never drops below 0, and
    /// accept-all sets it to 0.
    /// </summary>
    private int totalGiftNum = 0;

    /// <summary>
    /// Either the user's own gift list (filter ALL or Init) or a SortGifts result. Row count and
    /// cell content come from it, and AcceptGift writes isReceived on its items.
    /// </summary>
    List<GiftItem> filteredGiftList = new List<GiftItem>();
    int sellectedIndex = 0;

    public AudioClip audioSlideDownEffect;
    public AudioClip audioSlideUpEffect;
    public AudioClip audioBornEffect;

    #region Message content
    /// <summary>
    /// NGUI colour markup "[rrggbb]text[-]". In the part templates, {0} is the amount and {1} is a
    /// suffix: "!" on the last part, empty otherwise. allRewardsConnect wraps a separator such as
    /// ", " or " and ".
    /// </summary>
    const string allRewardsDescription = "[fde29d]You just got[-]\n";
    const string allRewardsMonster = "[d49418]{0} Monsters{1}[-]";
    const string allRewardsSeed = "[99c52a]{0} Seeds{1}[-]";
    const string allRewardsCrystal= "[4badf8]{0} Crystals{1}[-]";    
    const string allRewardsPoint = "[DA561B]{0} Heirloom Pumpkin Points![-]";
    const string allRewardsConnect = "[fde29d]{0}";
    #endregion
    
    /// <summary>
    /// Must run before Init, since it attaches every table delegate that Reload relies on. Both
    /// close paths of the new-monster popup lead to OnCloseMonsterButton.
    /// </summary>
    void Awake()
    {
        newMonsterPopup = ViewsManager.Instance.GetController<NewMonsterPopup>(GUIType.NONE);
        UIEventListener.Get(newMonsterPopup.closeNewMonsterButton).onClick = OnCloseMonsterButton;
        newMonsterPopup.btnCloseClick += OnCloseMonsterButton;

        // Leaving the screen shows a spinner. If single accepts are queued and posting is allowed,
        // the batch is posted in retry mode first: a network error shows a retry dialog, and only
        // success clears the queue and fetches user data. Otherwise user data is fetched directly.
        UIEventListener.Get(backToHome).onClick += delegate(GameObject go)
        {
            ViewsManager.Instance.ShowLoadingSpiner(true, true);

            if (isCanPost && collectedList != null && collectedList.Count > 0)
            {
                SenAcceptGiftToServer(true, delegate(object response) {isCanPost = true;collectedList = null;FetchUserData();});
            }
            else
            {
                FetchUserData();
            }
        };
        
        UIEventListener.Get(btnAccept).onClick = AcceptGift;
        UIEventListener.Get(btnAcceptAll).onClick = AcceptAllGift;

        // With FirstCellAlwaysSelected, selection changes arrive through
        // OnTableBehaviorSelectedCell, which moves the highlight and oldIndex.
        tableView.tableViewCellAtIndex += TableViewCellAtIndex;
        tableView.tableViewNumberOfCells += TableViewNumberOfCells;
        tableView.tableViewDidScroll += this.TableViewDidScroll;
        tableView.tableViewSelectCellAtIndex += TableViewSelectCellAtIndex;
        tableView.onDragFinished += this.TableViewDragFinished;
        tableView.tableViewUpdateCellAtIndex += TableViewUpdateCellAtIndex;
        tableView.tableViewGetCellHeightAtIndex += TableViewGetCellHeightAtIndex;
        tableView.tableViewSnapedToCell += TableViewSnapedToCell;
        tableView.selectedBehaviourMode = UITableView2.TableViewBehaviourMode.FirstCellAlwaysSelected;
        tableView.tableViewBehaviorSelectedCell = OnTableBehaviorSelectedCell;

        pumpkinTransition = ViewsManager.Instance.GetController<PumpkinTransition>(GUIType.NONE);
        // The overlay close hook gets a handler that does nothing.
        pumpkinTransition.closeOverLayPopup = OnCloseCurrentPopup;

        newMonsterPopup = ViewsManager.Instance.GetController<NewMonsterPopup>(GUIType.NONE);

        gachaSeedTex = Resources.Load("Texture/Adventure/gacha_seed") as Texture2D;
        gachaCrystalTex = Resources.Load("Texture/Adventure/gacha_crystal") as Texture2D;

        // The option string chosen in the popup must match one of the literals that OnSelectFilter
        // checks.
        popupFilter.onSelectionChange = OnSelectFilter;

        UIEventListener.Get(btnHelp).onClick = delegate(GameObject go)
        {
            GUIHelper.ShowHelp(DevelopmentSettings.HELP_LODGE_GIFT_BOX);
        };
    }

    /// <summary>
    /// Opens the posting gate with an empty queue and logs an analytics event carrying the current
    /// number of gifts as a string.
    /// </summary>
    void Start()
    {
        lastTimePost = Time.time;
        isCanPost = true;
        collectedList = new List<string>();

        TrackEvent.Intance.LogEvent("gift", AnalyticPositionConstant.GIFT, new Dictionary<string, object>{{"gift_num", UserData.Instance.User.giftList.gifts.Count.ToString()}}, null);
         
    }

    void Update()
    {
    }

    /// <summary>
    /// Call after the user's gift list is loaded. When the box is empty, SetupGiftList leaves
    /// filteredGiftList as it was, which starts out as an empty list, so the table shows zero rows.
    /// </summary>
    public void Init()
    {
        SetupGiftList(); 
        tableView.Reload();
    }

    /// <summary>
    /// Slides the new-monster popup out. Because keepOverLay is false, internalShowPopup also hides
    /// the overlay 0.6 seconds later.
    /// </summary>
    void OnCloseMonsterButton(GameObject go)
    {
        NewMonsterPopup controller = ViewsManager.Instance.GetController<NewMonsterPopup>(GUIType.NONE);
        StartCoroutine(internalShowPopup(controller.gameObject, false));
    }

    /// <summary>
    /// Row count for the table, read on each Reload.
    /// </summary>
    public int TableViewNumberOfCells(UITableView2 tableView)
    {
        return filteredGiftList.Count;
    }

    /// <summary>
    /// Maps ALL to the full list and MONSTER, PUMPKIN and OTHERS to SortGifts(1), (2) and (3). An
    /// unknown string keeps the current list but still resets the selection and reloads. If the box
    /// is empty or missing, the method returns before anything changes.
    /// </summary>
    public void OnSelectFilter(string filter)
    {
        if (UserData.Instance.User.giftList == null || UserData.Instance.User.giftList.gifts.Count == 0)
        {
            return;
        }

        if (filter == "ALL")
        {
            filteredGiftList = UserData.Instance.User.giftList.gifts;
        } else if (filter == "MONSTER")
        {
            filteredGiftList = UserData.Instance.User.giftList.SortGifts(1);
        } else if (filter == "PUMPKIN")
        {
            filteredGiftList = UserData.Instance.User.giftList.SortGifts(2);
        } else if (filter == "OTHERS")
        {
            filteredGiftList = UserData.Instance.User.giftList.SortGifts(3);
        }
        oldIndex = 0;
        // A non-empty result leaves the accept button as it was; the delayed ChangeSelectedGift
        // call then sets it from row 0's isReceived.
        if (filteredGiftList == null || filteredGiftList.Count == 0)
        {
            GUIHelper.EnableWidgetButton(btnAccept, false);
        }
        setActiveForFirstCell = true;
        tableView.Reload();
        // ChangeSelectedGift returns when GetCellWithIndex is null, so the call waits 0.1 seconds
        // after Reload. The pair (0, 0) gets past its same-index guard because index 0 is exempt
        // from it.
        SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() => { ChangeSelectedGift(0, 0); }, 0.1f);
    }

    void ShowGachaAnimation(PumpkinItem pumpkinItem)
    {
        StartCoroutine(ExcuteGachaAnimation(pumpkinItem));
    }

    /// <summary>
    /// Full sequence: show the overlay, spawn the prefab, choose a texture, lower the music to 0.3
    /// and play the born sound, wait 6 seconds, restore the music and destroy the prefab, then show
    /// a reward popup for the pumpkin's type. Any other pumpkin type gets no texture and no popup.
    /// </summary>
    IEnumerator ExcuteGachaAnimation(PumpkinItem pumpkinItem)
    {
        StartCoroutine(internalShowOverLay(true));
        GameObject go = NGUITools.AddChild(PopupManager.Instance.popupContainer, gachaAnimPrefab);

        go.transform.localPosition = new Vector3(0, -100, -200);

        GameObject monsterObj = go.transform.FindChild("offset/monster").gameObject;

        Texture2D tex = null;
        if (pumpkinItem.type == (int)DungeonResultPumpkinType.Seed)
        {
            tex = gachaSeedTex;
            // Seed and crystal pumpkins use the same fixed scale. Monster pumpkins are scaled by
            // ScaleMonserTexture and then multiplied by sMonsterScaleLarge.
            monsterObj.transform.localScale = new Vector3(309, 256, 1);
        } else if (pumpkinItem.type == (int)DungeonResultPumpkinType.Crystal)
        {
            tex = gachaCrystalTex;
            monsterObj.transform.localScale = new Vector3(309, 256, 1);
        } else if (pumpkinItem.type == (int)DungeonResultPumpkinType.Monster)
        {
            // tex is captured by the load callbacks, and whatever they have assigned is what gets
            // read here and again when the monster popup is filled.
            ResourceManager.Load<Texture2D>(pumpkinItem.monster.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"),(url, data) =>
            {
                if (data != null)
                {
                    tex = data as Texture2D;
                }
            });
            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                ResourceManager.Load<Texture2D>(pumpkinItem.monster.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"), (url, data) =>
                {
                    if (data != null)
                    {
                        tex = data as Texture2D;
                        GUIHelper.ScaleMonserTexture(pumpkinItem.monster, monsterObj);
                        monsterObj.transform.localScale = monsterObj.transform.localScale * DevelopmentSettings.sMonsterScaleLarge;
                    }
                });
            }
            else
            {
                GUIHelper.SetTexture(monsterObj, "Monster", pumpkinItem.monster.ResourceId, SetTexture.MonsterPlaceHolder);
                GUIHelper.ScaleMonserTexture(pumpkinItem.monster, monsterObj);
                monsterObj.transform.localScale = monsterObj.transform.localScale*DevelopmentSettings.sMonsterScaleLarge;
            }
        }
        monsterObj.renderer.material.mainTexture = tex;

        SoundManager.Instance.ChangeVolumeBackgroundMusic(0.3f);
        SoundManager.Instance.Play(audioBornEffect);

        // The prefab stays up for 6 seconds, and the whole coroutine lasts about 6.5 seconds.
        yield return new WaitForSeconds(6f);

        SoundManager.Instance.ChangeVolumeBackgroundMusic(1f);
        GameObject.Destroy(go);

        if (pumpkinItem.type == (int)DungeonResultPumpkinType.Seed)
        {
            // With show set to false, internalShowOverLay waits 0.6 seconds before hiding the
            // overlay, so the MessageBox appears while the overlay fades. All its callbacks do
            // nothing.
            StartCoroutine(internalShowOverLay(false));
            MessageBox.Show("REWARDS", "[fde29d]You just got[-]\n[d49418]" + pumpkinItem.number.ToString() + " Seeds![-]", null, "COOL!", true, delegate
            {

            }, delegate
            {

            }, delegate
            {

            }, "icon_rewards");
            
            yield return new WaitForSeconds(0.5f);
        }
        else if (pumpkinItem.type == (int)DungeonResultPumpkinType.Crystal)
        {
            StartCoroutine(internalShowOverLay(false));
            MessageBox.Show("REWARDS", "[fde29d]You just got[-]\n[d49418]" + pumpkinItem.number.ToString() + " Crystals![-]", null, "COOL!", true, delegate
            {

            }, delegate
            {

            }, delegate
            {

            }, "icon_rewards");
            yield return new WaitForSeconds(0.5f);
        }
        else if (pumpkinItem.type == (int)DungeonResultPumpkinType.Monster)
        {            
            // The popup is filled from the pumpkin's monster and slid in. It stays open until the
            // user closes it through OnCloseMonsterButton.
            newMonsterPopup.monster.mainTexture = tex;

            newMonsterPopup.lblMonsterName.text = pumpkinItem.monster.name;
            newMonsterPopup.lblHP.text = pumpkinItem.monster.hp.ToString();
            newMonsterPopup.lblSP.text = pumpkinItem.monster.sp.ToString();
            newMonsterPopup.lblAttack.text = pumpkinItem.monster.attack.ToString();
            newMonsterPopup.lblDefense.text = pumpkinItem.monster.defense.ToString();
            newMonsterPopup.lblMagicAttack.text = pumpkinItem.monster.magic_attack.ToString();
            newMonsterPopup.lblMagicDefense.text = pumpkinItem.monster.magic_defense.ToString();

            StartCoroutine(internalShowPopup(newMonsterPopup.gameObject, true));
            yield return new WaitForSeconds(0.5f);
        }

    }

    /// <summary>
    /// For a non-empty box: enables both buttons, points filteredGiftList at the full list, and
    /// sets the counter, e.g. 7 gifts with max_gift_num 100 shows "7/100". The count includes gifts
    /// already marked received.
    /// </summary>
    void SetupGiftList()
    {       
        if (UserData.Instance.User.giftList.gifts.Count > 0)
        {
            GUIHelper.EnableWidgetButton(btnAccept, true);
            GUIHelper.EnableWidgetButton(btnAcceptAll, true);
            filteredGiftList = UserData.Instance.User.giftList.gifts;
            totalGiftNum = UserData.Instance.User.giftList.gifts.Count;            
            totalGift.text = UserData.Instance.User.giftList.gifts.Count + "/" + UserData.Instance.User.max_gift_num.ToString();
            return;
        }

        GUIHelper.EnableWidgetButton(btnAccept, false);
        GUIHelper.EnableWidgetButton(btnAcceptAll, false);
    }

    /// <summary>
    /// Does nothing if the collider is already off. Otherwise it greys the child "Sprite" and turns
    /// off the collider so the button can't be clicked.
    /// </summary>
    void DisableButton(GameObject go)
    {
        if (!go.GetComponent<BoxCollider>().enabled)
            return;
        go.transform.FindChild("Sprite").gameObject.GetComponent<UISprite>().color = Color.gray;
        go.GetComponent<BoxCollider>().enabled = false;
    }
    /// <summary>
    /// Linear search of the full gift list by user_gift_id that marks the first match. If no id
    /// matches, nothing changes.
    /// </summary>
    void UpdateGift(string gift_id)
    {
        for (int i = 0; i < UserData.Instance.User.giftList.gifts.Count; i++)
        {
            if (UserData.Instance.User.giftList.gifts[i].user_gift_id == gift_id)
            {
                UserData.Instance.User.giftList.gifts[i].isReceived = true;
                break;
            }
        }
    }

    /// <summary>
    /// Acts on the row at oldIndex. Type codes: 1 seeds, 2 crystals, 3 monster, 4 pumpkin (split
    /// further by its inner type), 5 points. A monster that would exceed max_monster_num shows NO
    /// ROOM and returns before the gift is marked or queued.
    /// </summary>
    void AcceptGift(GameObject go)
    {        
        if (UserData.Instance.User.giftList == null)
        {
            return;
        }
        // Runs before the current gift is marked, so it reflects the list as it was before this
        // accept.
        if (CheckGetAllGift())
        {
            GUIHelper.EnableWidgetButton(btnAcceptAll, false);
        }
        if (filteredGiftList[oldIndex].type == 1)
        {
            totalCollectedSeeds += filteredGiftList[oldIndex].number;
        }
        else if (filteredGiftList[oldIndex].type == 2)
        {
            totalCollectedCrystals += filteredGiftList[oldIndex].number;
        }
        else if (filteredGiftList[oldIndex].type == 3)
        {
            totalCollectedMonsters++;
            // Example: 97 owned monsters, max 100, and this is the fourth monster accepted on this
            // screen: 97 + 4 = 101 > 100, so the accept is refused.
            if (UserData.Instance.User.monsters.Count + totalCollectedMonsters > UserData.Instance.User.max_monster_num)
            {
                MessageBox.Show("NO ROOM!", LocalizationText.GetText("GIFT_REACH_LIMIT_MONSTER"), null, "OK", true, delegate
                {

                }, delegate
                {

                }, delegate
                {

                });
                return;
            }
        } else if (filteredGiftList[oldIndex].type == 4)
        {
            PumpkinItem item = filteredGiftList[oldIndex].pumpkin;
            if (item.type == (int)DungeonResultPumpkinType.Seed)
            {
                totalCollectedSeeds += item.number;
            } else if (item.type == (int)DungeonResultPumpkinType.Crystal)
            {
                totalCollectedCrystals += item.number;
            } else if (item.type == (int)DungeonResultPumpkinType.Monster)
            {
                totalCollectedMonsters++;
                if (UserData.Instance.User.monsters.Count + totalCollectedMonsters > UserData.Instance.User.max_monster_num)
                {
                    MessageBox.Show("NO ROOM!", LocalizationText.GetText("GIFT_REACH_LIMIT_MONSTER"), null, "OK", true, delegate { }, delegate { }, delegate { });
                    return;
                }
            }
            // Starts only after the room check has passed; the rest of this method runs at once
            // while the animation plays.
            ShowGachaAnimation(filteredGiftList[oldIndex].pumpkin);
        } else if (filteredGiftList[oldIndex].type == 5)
        {
            totalCollectedPoints += filteredGiftList[oldIndex].number;
        }
        // Needs the cell at oldIndex to exist in the table, since it is fetched by index and its
        // received icon switched on right away.
        GameObject cell = tableView.GetCellWithIndex(oldIndex).gameObject;
        GiftCell cellController = cell.GetComponent<GiftCell>();
        cellController.receivedIcon.gameObject.SetActive(true);

        if (collectedList == null)
        {
            collectedList = new List<string>();
        }
        // Queued here and posted only when the user leaves through backToHome.
        collectedList.Add(filteredGiftList[oldIndex].user_gift_id);
        // Stays disabled until ChangeSelectedGift moves the selection to a gift that hasn't been
        // received.
        GUIHelper.EnableWidgetButton(btnAccept, false);
        if (totalGiftNum > 0) { totalGiftNum--; }
        if (totalGiftNum == 0)
        {
            GUIHelper.EnableWidgetButton(btnAcceptAll, false);
        }
        totalGift.text = totalGiftNum + "/" + UserData.Instance.User.max_gift_num.ToString();
        // Marks the entry in the full list and the filtered entry, which covers both a separate
        // SortGifts list and the shared full list.
        UpdateGift(filteredGiftList[oldIndex].user_gift_id);
        filteredGiftList[oldIndex].isReceived = true;        
    }

    /// <summary>
    /// Serialises collectedList as it is at call time. In retry mode, errors open a network-error
    /// dialog whose retry calls this method again with the same callback, reading collectedList
    /// again, until a success reaches onSuccessCallBack. Outside retry mode, the OnReceiveGift
    /// handlers get the result.
    /// </summary>
    private void SenAcceptGiftToServer(bool isRetry = false, HttpRequest.OnSuccess onSuccessCallBack = null)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();

        ApiPostBoxGiftReceive req = new ApiPostBoxGiftReceive();
        req.user_gift_ids = this.collectedList;

        string data = req.ToString();
        Debug.Log("post data: " + data);
        param.Add("data", data);

        if (isRetry)
        {
            ServerApi.Instance.ReadObject<ServerApiResponse<GiftList>, GiftList>(ApiPostBoxGiftReceive.ApiReceiveGift, data, (error) =>
            {
                ViewsManager.Instance.ShowNetworkError(()=>
                {
                    SenAcceptGiftToServer(true, onSuccessCallBack);
                });
            }, onSuccessCallBack);
        }
        else
        {
            ServerApi.Instance.ReadObject<ServerApiResponse<GiftList>, GiftList>(ApiPostBoxGiftReceive.ApiReceiveGift, data, OnReceiveGiftFailure, OnReceiveGiftSuccess);
        }        
    }

    /// <summary>
    /// Success empties the queue and reopens the posting gate.
    /// </summary>
    public void OnReceiveGiftSuccess(object response)
    {
        this.collectedList = null;
        this.isCanPost = true;
        Debug.Log("OnReceiveGiftSuccess: " + response.ToString());
    }

    /// <summary>
    /// Failure reopens the gate but keeps the queue, so the next post sends the same ids again.
    /// </summary>
    public void OnReceiveGiftFailure(object error)
    {
        this.isCanPost = true;
        Debug.Log("OnReceiveGiftFailure: " + error.ToString());
    }

    /// <summary>
    /// Sends the accept-all request with an empty parameter dictionary; both responses are only
    /// logged.
    /// </summary>
    private void SendAcceptAllGiftToserver()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        ServerApi.Instance.ReadObject<ServerApiResponse<GiftList>, GiftList>(ApiPostBox.ApiReceiveAllGift, OnReceiveAllGiftFailure, OnReceiveAllGiftSuccess, param);
    }

    public void OnReceiveAllGiftSuccess(object response)
    {
        Debug.Log("OnReceiveAllGiftSuccess: " + response.ToString());
    }

    public void OnReceiveAllGiftFailure(object error)
    {
        Debug.Log("OnReceiveAllGiftFailure: " + error.ToString());
    }
    /// <summary>
    /// Returns true only when every gift in the full list is received, which includes an empty
    /// list.
    /// </summary>
    private bool CheckGetAllGift()
    {
        for (int i = 0; i < UserData.Instance.User.giftList.gifts.Count; i++)
        {
            if (!UserData.Instance.User.giftList.gifts[i].isReceived)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Remaining amount per kind is the list total minus this screen's single-accept total. The
    /// nested branches join 3 parts as "A, B and C!", 2 as "A and B!", and 1 as "A!". If nothing
    /// remains and there are no points, only the "You just got" line is returned.
    /// </summary>
    private string CreateRewardMessage()
    {
        string result = allRewardsDescription;

        //Check how many collected
        if (UserData.Instance.User.giftList.total_monsters - totalCollectedMonsters > 0)
        {
            if (UserData.Instance.User.giftList.total_seed - totalCollectedSeeds > 0)
            {
                if (UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals > 0)
                {
                    result += String.Format(allRewardsMonster, UserData.Instance.User.giftList.total_monsters - totalCollectedMonsters, String.Empty);
                    result += String.Format(allRewardsConnect, ", ");
                    result += String.Format(allRewardsSeed, UserData.Instance.User.giftList.total_seed - totalCollectedSeeds, String.Empty);
                    result += String.Format(allRewardsConnect, " and ");
                    result += String.Format(allRewardsCrystal, UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals, "!");
                }
                else
                {
                    result += String.Format(allRewardsMonster, UserData.Instance.User.giftList.total_monsters - totalCollectedMonsters, String.Empty);
                    result += String.Format(allRewardsConnect, " and ");
                    result += String.Format(allRewardsSeed, UserData.Instance.User.giftList.total_seed - totalCollectedSeeds, "!");
                }
            } else
            {
                if (UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals > 0)
                {
                    result += String.Format(allRewardsMonster, UserData.Instance.User.giftList.total_monsters - totalCollectedMonsters, String.Empty);
                    result += String.Format(allRewardsConnect, " and ");
                    result += String.Format(allRewardsCrystal, UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals, "!");
                }
                else
                {
                    result += String.Format(allRewardsMonster, UserData.Instance.User.giftList.total_monsters - totalCollectedMonsters, "!");
                }
            }
        } else {
            if (UserData.Instance.User.giftList.total_seed - totalCollectedSeeds > 0)
            {
                if (UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals > 0)
                {
                    result += String.Format(allRewardsSeed, UserData.Instance.User.giftList.total_seed - totalCollectedSeeds, String.Empty);
                    result += String.Format(allRewardsConnect, " and ");
                    result += String.Format(allRewardsCrystal, UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals, "!");
                }
                else
                {
                    result += String.Format(allRewardsSeed, UserData.Instance.User.giftList.total_seed - totalCollectedSeeds, "!");
                }
            } else
            {
                if (UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals > 0)
                {
                    result += String.Format(allRewardsCrystal, UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals, "!");
                }
            }

        }
        // Adding points rewrites the existing parts: e.g. 2 monsters and 5 crystals gives "2
        // Monsters and 5 Crystals!". Replacing " and" with "," and dropping "!" turns it into "2
        // Monsters, 5 Crystals", and " and N Heirloom Pumpkin Points!" is appended.
        if (UserData.Instance.User.giftList.total_monsters - totalCollectedMonsters > 0 || UserData.Instance.User.giftList.total_seed - totalCollectedSeeds > 0 || UserData.Instance.User.giftList.total_crystals - totalCollectedCrystals > 0)
        {
            if (UserData.Instance.User.giftList.total_bonus_points - totalCollectedPoints > 0)
            {
                System.Text.StringBuilder tempString = new System.Text.StringBuilder(result);
                tempString = tempString.Replace(" and", ",");
                tempString = tempString.Replace("!", String.Empty);
                result = tempString.ToString();
                result += String.Format(allRewardsConnect, " and ");
                result += String.Format(allRewardsPoint, UserData.Instance.User.giftList.total_bonus_points - totalCollectedPoints);
            }
        } else
        {
            // With only points remaining, the points line follows the description directly, with
            // no separator.
            if (UserData.Instance.User.giftList.total_bonus_points - totalCollectedPoints > 0)
            {
                result += String.Format(allRewardsPoint, UserData.Instance.User.giftList.total_bonus_points - totalCollectedPoints);
            }
        }
        

        return result;
    }

    /// <summary>
    /// The room check adds the full total_monsters, not what remains after single accepts. Pumpkin
    /// gifts play no animation here, and the local received flags are set after the reward message
    /// is built, which does not read them.
    /// </summary>
    void AcceptAllGift(GameObject go)
    {
        if (UserData.Instance.User.giftList == null)
        {
            return;
        }
        if (UserData.Instance.User.monsters.Count + UserData.Instance.User.giftList.total_monsters > UserData.Instance.User.max_monster_num)
        {
            MessageBox.Show("NO ROOM!", LocalizationText.GetText("GIFT_REACH_LIMIT_MONSTER"), null, "OK", true, delegate
            {

            }, delegate
            {

            }, delegate
            {

            });
            return;
        }

        totalGiftNum = 0;
        totalGift.text = totalGiftNum + "/" + UserData.Instance.User.max_gift_num.ToString();
        // Only cells that exist get the icon now; the others pick it up when rebuilt, because
        // isAcceptAll is set below.
        for (int i=0; i<tableView.numberOfCells; i++)
        {
            if (tableView.GetCellWithIndex(i) != null)
            {
                GameObject cell = tableView.GetCellWithIndex(i).gameObject;
                GiftCell cellController = cell.GetComponent<GiftCell>();
                cellController.receivedIcon.gameObject.SetActive(true);
            }            
        }
        
        MessageBox.Show("REWARDS", CreateRewardMessage(), null, "COOL!", true, delegate
        {

        }, delegate
        {

        }, delegate
        {

        }, "icon_rewards");

        isAcceptAll = true;
        for (int i = 0; i < UserData.Instance.User.giftList.gifts.Count; i++)
        {
            UserData.Instance.User.giftList.gifts[i].isReceived = true;
        }
        // Drops the single-accept queue and closes the gate, so backToHome then only fetches user
        // data.
        isCanPost = false;
        collectedList = null;
        SendAcceptAllGiftToserver();
        GUIHelper.EnableWidgetButton(btnAccept, false);
        GUIHelper.EnableWidgetButton(btnAcceptAll, false);
    }

    /// <summary>
    /// On success, switches to LodgeState. On failure, shows a Retry dialog that calls this method
    /// again, as many times as the user retries.
    /// </summary>
    public void FetchUserData()
    {
        UserData.Instance.FetchUserData((success) =>
        {
            if (success)
            {
                State.setState(LodgeState.Instance, null, false);
            }
            else
            {
                MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "Retry", string.Empty, false, () => { FetchUserData(); }, null, null, null);
            }
        });
    }

    /// <summary>
    /// The same-index guard skips repeats except for index 0, so the filter reset can reapply the
    /// highlight. If the new cell doesn't exist, nothing changes, oldIndex included. The old cell
    /// gets the same normal colours that TableViewUpdateCellAtIndex sets, and the new cell gets the
    /// highlight colours.
    /// </summary>
    public void ChangeSelectedGift(int old_Index, int new_Index)
    {
        if (old_Index == new_Index && new_Index != 0)
        {
            return;
        }
        if (tableView.GetCellWithIndex(new_Index) == null)
        {
            return;
        }
        if (!filteredGiftList[new_Index].isReceived) {
            GUIHelper.EnableWidgetButton(btnAccept, true);
        }
        else {
            GUIHelper.EnableWidgetButton(btnAccept, false);
        }
        if (tableView.GetCellWithIndex(old_Index) != null)
        {          
                GameObject oldCell = tableView.GetCellWithIndex(old_Index).gameObject;
                GiftCell oldCellController = oldCell.GetComponent<GiftCell>();

                oldCellController.bg.color = new Color(0.6509804f, 0.5372549f, 0.29411766f, 1f);
                oldCellController.giftName.color = new Color(0.99607843f, 0.8862745f, 0.62352943f, 1);
                oldCellController.description.color = new Color(0.2509804f, 0.16862746f, 0.07058824f, 1.0f);
                oldCellController.date.color = new Color(0.2509804f, 0.16862746f, 0.07058824f, 1.0f);
        }        
        
                GameObject newCell = tableView.GetCellWithIndex(new_Index).gameObject;
                GiftCell newCellController = newCell.GetComponent<GiftCell>();
                newCellController.bg.color = Color.white;
                newCellController.giftName.color = new Color(0.2509804f, 0.16862746f, 0.07058824f, 1.0f);
                newCellController.description.color = new Color(0.62352943f, 0.05490196f, 0.047058824f, 1f);
                newCellController.date.color = new Color(0.62352943f, 0.05490196f, 0.047058824f, 1f);

                // Updated last, so AcceptGift acts on the row that is now highlighted.
                oldIndex = new_Index;
    }

    public void TableViewSelectCellAtIndex(UITableView2 tableView, int index, GameObject selectedCell)
    {
        // Only scrolls the tapped row into place; the highlight and oldIndex are changed in
        // OnTableBehaviorSelectedCell.
        tableView.SnapToCell(index, 10);
    }

    public void TableViewSnapedToCell(UITableView2 tableView, UITableViewCell2 cell)
    {

    }
    
    /// <summary>
    /// Called by the table's selection mode; a null cell is ignored.
    /// </summary>
    public void OnTableBehaviorSelectedCell(UITableView2 tableView, UITableViewCell2 cell, UITableViewCell2 lastSelectedCell)
    {
        if (cell != null)
        {
            ChangeSelectedGift(this.oldIndex, cell.cellIndex);
        }
    }

    /// <summary>
    /// Rows outside filteredGiftList get null. Otherwise a reusable "Default" cell is returned or a
    /// new prefabCell is made; TableViewUpdateCellAtIndex fills in its content.
    /// </summary>
    public GameObject TableViewCellAtIndex(UITableView2 tableView, int index)
    {
        if (index >= filteredGiftList.Count || index < 0)
        {
            return null;
        }

        GameObject cell = null;
        cell = tableView.dequeReusableTableViewCell("Default");

        if (cell == null)
        {
            return Instantiate(prefabCell) as GameObject;
        }

        return cell;
    }
    //return Cell Height
    public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index)
    {
        // Every row has this height.
        return CELL_HEIGHT_NORMAL ;
    }

    //update to a clone of Cell
    public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int position, GameObject toUpdateCell)
    {
        // position must be a valid index into filteredGiftList. Types 1, 2, 4 and 5 show a sprite
        // and type 3 a monster headshot texture; any other type keeps whatever icon the reused
        // cell last had.
        GiftCell giftCell = toUpdateCell.GetComponent<GiftCell>();

        GiftItem giftInfo = filteredGiftList[position];

        giftCell.giftName.text = giftInfo.name;
        giftCell.description.text = giftInfo.description;
        if (giftInfo.type == 1)
        {
            giftCell.giftImageTexture.gameObject.SetActive(false);
            giftCell.giftImageSprite.gameObject.SetActive(true);
            giftCell.giftImageSprite.spriteName = "icon_seeds";
            giftCell.giftImageSprite.MakePixelPerfect();
        }
        else if (giftInfo.type == 2)
        {
            giftCell.giftImageTexture.gameObject.SetActive(false);
            giftCell.giftImageSprite.gameObject.SetActive(true);
            giftCell.giftImageSprite.spriteName = "icon_crystals";
            giftCell.giftImageSprite.MakePixelPerfect();
        }
        else if (giftInfo.type == 3)
        {
            giftCell.giftImageSprite.gameObject.SetActive(false);
            giftCell.giftImageTexture.gameObject.SetActive(true);

            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                // The load callback writes into the cell captured here when it completes.
                ResourceManager.Load<Texture2D>(giftInfo.monster.Icon, DevelopmentSettings.GetDefaultResourcePath("icon"), (url, data) =>
                {
                    if (data != null)
                    {
                        giftCell.giftImageTexture.mainTexture = data as Texture2D;
                    }
                });
            }
            else
            {
                GUIHelper.SetTexture(giftCell.giftImageTexture.gameObject, "Monster_HeadShot", giftInfo.monster.ResourceId, SetTexture.HeadShotPlaceHolder);
            }
            
        }
        else if (giftInfo.type == 4)
        {
            giftCell.giftImageTexture.gameObject.SetActive(false);
            giftCell.giftImageSprite.gameObject.SetActive(true);
            giftCell.giftImageSprite.spriteName = "icon_pumpkin";
            giftCell.giftImageSprite.MakePixelPerfect();
        }
        else if (giftInfo.type == 5)
        {
            giftCell.giftImageTexture.gameObject.SetActive(false);
            giftCell.giftImageSprite.gameObject.SetActive(true);
            giftCell.giftImageSprite.spriteName = "icon_points";
            giftCell.giftImageSprite.MakePixelPerfect();
        }

        // The gift's timestamp is converted to local time and shown as month/day/year.
        giftCell.date.text = Utility.ConvertTimestampToLocal(giftInfo.date).ToString("MM/dd/yyyy");

        if (isAcceptAll || filteredGiftList[position].isReceived)
        {
            giftCell.receivedIcon.gameObject.SetActive(true);
        }
        else
        {
            giftCell.receivedIcon.gameObject.SetActive(false);
        }
        // Every rebuilt cell starts with the normal colours, so a recycled cell loses any
        // highlight until ChangeSelectedGift applies it again.
        giftCell.giftName.color = new Color(0.99607843f, 0.8862745f, 0.62352943f, 1);
        giftCell.description.color = new Color(0.2509804f, 0.16862746f, 0.07058824f, 1.0f);
        giftCell.date.color = new Color(0.2509804f, 0.16862746f, 0.07058824f, 1.0f);
        giftCell.bg.color = new Color(0.6509804f, 0.5372549f, 0.29411766f, 1f);
       
        return toUpdateCell;
    }

    public void TableViewDidScroll(UITableView2 tableView, Vector3 offset)
    {

    }

    void OnGUI()
    {

    }
    
    public void TableViewDragFinished()
    {
    }

    public void OnScroll(float val)
    {

    }

    public void OnScrollFinished()
    {
    }

    /// <summary>
    /// Always activates the transition object. Showing the overlay happens at once; hiding waits
    /// 0.6 seconds, the same wait that FinishShowAnimation uses.
    /// </summary>
    private IEnumerator internalShowOverLay(bool show)
    {
        pumpkinTransition.gameObject.SetActive(true);
        if (show)
        {
            pumpkinTransition.overLayPopup.SetActive(true);
        }
        else
        {
            yield return new WaitForSeconds(0.6f);
            pumpkinTransition.overLayPopup.SetActive(false);
        }
    }

    private IEnumerator FinishShowAnimation()
    {
        yield return new WaitForSeconds(0.6f);
        isAnimatingPopup = false;
    }

    /// <summary>
    /// Waits 1 second first if delay is set. Without a PopupPosition component the popup is only
    /// toggled, with no overlay, sound or animation flag. Otherwise showing activates the popup and
    /// clears onFinished, and hiding leaves the object active until the tween ends.
    /// </summary>
    private IEnumerator internalShowPopup(GameObject popupGameObject, bool show, bool delay = false, bool keepOverLay = false)
    {
        if (delay)
        {
            yield return new WaitForSeconds(1f);
        }

        PopupPosition ps = popupGameObject.GetComponent<PopupPosition>();
        if (ps == null)
        {
            NGUITools.SetActive(popupGameObject, show);
            yield break;
        }

        isAnimatingPopup = true;

        if (!keepOverLay)
            StartCoroutine(internalShowOverLay(show));

        if (show)
        {
            StartCoroutine(FinishShowAnimation());
            SoundManager.Instance.Play(audioSlideDownEffect);
            popupGameObject.SetActive(true);

            ps.onFinished = null;
            ps.Show(true);
        }
        else
        {
            // The object is deactivated by OnFinishCloseAnimation only when the slide-out tween
            // finishes.
            ps.onFinished = OnFinishCloseAnimation;
            SoundManager.Instance.Play(audioSlideUpEffect);

            ps.Show(false);
        }
    }

    private void OnFinishCloseAnimation(UITweener tw)
    {
        tw.gameObject.SetActive(false);
    }

    /// <summary>
    /// Assigned to the overlay close hook in Awake; it does nothing.
    /// </summary>
    public void OnCloseCurrentPopup(GameObject go)
    {
    }
    
}
