/*
 * Builds a grid map of road tiles and clickable boxes from a Dungeon's road_map, places the player
 * avatar, and routes box clicks through OnEvent. Outside the tutorial OnEvent enters the clicked
 * box directly; during the tutorial it first advances tutorial steps, points the finger or locks
 * the popup. Entering a box branches by type: enemy boxes open the shared AdvMainPopup, whose
 * fight button and closing lead to fightCallback; pumpkin boxes are cleared, counted, animated and
 * reported through finishedBoxCallback; the win box reports through finishedDungeonCallback. The
 * boxes and boxObjects dictionaries, keyed by box_id, are the state shared by SetupMap, the
 * display updates and the click handlers, and each box GameObject's name holds its id so a click
 * can be mapped back. SetupMap must run before any click or event, because nearly every method
 * reads currentDungeon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen controller for one dungeon map; fight, recover and enemy popups all go through the
/// AdvMainPopup fetched in Awake.
/// </summary>
public class DungeonController : GUIController
{
    /// <summary>
    /// Owner-supplied callbacks. completeCallback, fightCallback, finishedBoxCallback and
    /// finishedDungeonCallback are invoked without a null check, so each must be assigned before
    /// its flow runs; only exitCallback is checked.
    /// </summary>
    public delegate void OnComplete (Dungeon currentDungeon);
    public delegate void OnExit (Dungeon dungeon);

    public delegate void OnFightMonsters (DungeonBox box);

    public delegate void OnFinishedBox (DungeonBoxResult result);

    public delegate void OnFinishedDungeon (Dungeon dungeon);

    /// <summary>
    /// Values passed to OnEvent; DUNGEON_LOAD, BOX_CLICKED, BOX_FINISHING and the three RECOVER
    /// values have handling there, while the others reach an empty case.
    /// </summary>
    public enum DungeonEvent
    {
        DUNGEON_LOAD = 1,
        BOSS_KILLED = 2,
        DUNGEON_CLEARED = 3,
        BOX_CLICKED = 4,
        BOX_FINISHED = 5,
        BOX_FINISHING = 6,
        RECOVER_CLICKED = 10,
        RECOVERED = 11,
        RECOVER_FAILED = 12,
    }

    /// <summary>
    /// pumpkinGO is the point the pumpkin trail effect flies to, and pumpkinCollect shows "x"
    /// followed by the collected count.
    /// </summary>
    public GameObject pumpkinGO;
    public UILabel pumpkinCollect;

    /// <summary>
    /// Road and box prefabs are instantiated under these containers at local position (col, -row),
    /// one unit per cell, so the containers' scale sets the spacing of the grid.
    /// </summary>
    public GameObject roadPrefab;
    public GameObject boxPrefab;
    public GameObject roadContainer;
    public GameObject boxContainer;

    /// <summary>
    /// Created by SetupMap on the start cell and moved by MovePlayerToBox; stays null if no cell
    /// matches the current position.
    /// </summary>
    [HideInInspector]
    public GameObject playerGO;
    public GameObject playerPrefab;
    public GameObject mapPanel;
    /// <summary>
    /// Effect prefabs spawned under mapPanel by AnimPumpking and destroyed by OnFinishAnimPumpkin
    /// when the trail arrives.
    /// </summary>
    public GameObject pumpkinClickEf;
    public GameObject pumpkinTrailEf;
    public UITexture mapBackground;
    public AudioClip clickPumpkinClip;
    public DungeonResultController resultController;

    public OnComplete completeCallback;
    public OnExit exitCallback;
    public OnFightMonsters fightCallback;
    public OnFinishedBox finishedBoxCallback;
    public OnFinishedDungeon finishedDungeonCallback;
    /// <summary>
    /// Set by OnBoxClicked only for a box CanMoveTo allows, then read by OnEvent, EnterBox and,
    /// after the popup closes, by fightCallback.
    /// </summary>
    public DungeonBox selectedBox;
    public GameObject selectedBoxObject;
    [HideInInspector]
    public Dungeon currentDungeon;

    /// <summary>
    /// One StoryContext reused for every lookup; FindGlobalStory overwrites its situation_value
    /// with the box id each time.
    /// </summary>
    private StoryContext context = new StoryContext();
    private AdvMainPopup mainPopup;
    /// <summary>
    /// Set by CheckTutorial; when true, box clicks, the exit door and recovery follow the tutorial
    /// branches.
    /// </summary>
    public bool isTutorial = false;
    /// <summary>
    /// Tutorial monster found in CheckTutorial; it is preselected in the popup when an enemy box is
    /// entered during the tutorial.
    /// </summary>
    MonsterStats marvin;
    /// <summary>
    /// Raised by the fight button just before it closes the popup, so OnMainPopupClosed can tell a
    /// close meant to start a fight from a plain close.
    /// </summary>
    bool selectFight;
    /// <summary>
    /// Both keyed by box_id. boxObjects also holds the entrance dot under the key
    /// (int)DungeonCellType.ENTRANCE_DOOR, which has no entry in boxes, so the two can differ in
    /// count.
    /// </summary>
    private Dictionary<int, DungeonBox> boxes = new Dictionary<int, DungeonBox>();
    private Dictionary<int, GameObject> boxObjects = new Dictionary<int, GameObject>();
    /// <summary>
    /// Hold the effects spawned by the latest AnimPumpking call until OnFinishAnimPumpkin destroys
    /// them.
    /// </summary>
    private GameObject currentPumpkinTrail;
    private GameObject currentPumpkinClick;
    /// <summary>
    /// Indexed by DungeonCell.roadTile in SetupMap; the load order in Awake fixes which index maps
    /// to which texture.
    /// </summary>
    private List<Texture2D> roadTiles = new List<Texture2D>();
    private StoryDialogController storyController;
    /// <summary>
    /// While true, BOX_CLICKED is ignored; OnFinishGlobalStory clears it when the story dialog
    /// ends.
    /// </summary>
    private bool isShowGlobalStory = false;
    #region GUI methods

    /// <summary>
    /// Runs before OnEnable, which dereferences mainPopup, so the popup must be found here first.
    /// </summary>
    void Awake()
    {
        if (mainPopup == null)
        {
            mainPopup = ViewsManager.Instance.GetController<AdvMainPopup>(GUIType.NONE);
        }

        // The index in roadTiles is the tile id read from each cell: 0 half, 1 straight, 2 corner,
        // 3 T-junction. Reordering or inserting a load changes which texture every cell shows.
        Texture2D t2d = Resources.Load("Texture/Adventure/MazeMap/Line_half") as Texture2D;
        roadTiles.Add(t2d);

        t2d = Resources.Load("Texture/Adventure/MazeMap/Line_straight") as Texture2D;
        roadTiles.Add(t2d);

        t2d = Resources.Load("Texture/Adventure/MazeMap/Line_corner") as Texture2D;
        roadTiles.Add(t2d);

        t2d = Resources.Load("Texture/Adventure/MazeMap/Line_T") as Texture2D;
        roadTiles.Add(t2d);
    }

    void OnEnable()
    {
        // Paired with the removals in OnDisable, so enabling the screen again doesn't stack a
        // second handler on the fight button or on onRecover.
        UIEventListener.Get(mainPopup.wgtDungeonBtnFight).onClick += OnFightClicked;
        mainPopup.onRecover += OnRecover;
    }

    void OnDisable()
    {
        if (mainPopup != null)
        {
            // The popup outlives this screen, so its handlers come off with it.
            UIEventListener.Get(mainPopup.wgtDungeonBtnFight).onClick -= OnFightClicked;
            mainPopup.onRecover -= OnRecover;
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Cleanup comes first: Dictionary.Add throws on a repeated key, so rebuilding without clearing
    /// boxes and boxObjects would fail on the first box of the new map and leave the old objects on
    /// screen.
    /// </summary>
    public void SetupMap(Dungeon dungeon)
    {
        Cleanup();

        currentDungeon = dungeon;

        // In local-resource mode the texture arrives through a callback; if data is null the
        // previous background stays.
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(currentDungeon.Background, delegate(string path, object data)
            {
                if (data != null)
                {
                    Texture2D tex = data as Texture2D;
                    mapBackground.mainTexture = tex;
                }
            });
        }
        else
        {
            GUIHelper.SetTexture(mapBackground.gameObject, "MazeMapBkg", currentDungeon.ResourceId);
        }

        // Must follow the assignment of currentDungeon, since the HUD reads its collect_pumpkin.
        UpdatePumpkinHUD();

        int rows = dungeon.road_map.Count;
        Vector3 iconScale = Vector3.one * 600.0f;
        // road_map is a list of rows. Each row's own Count is used, so rows may differ in length.
        for (int row = 0; row < rows; row++)
        {
            List<DungeonCell> roadRow = dungeon.road_map[row];
            int cols = roadRow.Count;
            for (int col = 0; col < cols; col++)
            {
                DungeonCell cell = roadRow[col];
                // A null or invalid cell gets no road, box or player, leaving a gap in the grid.
                if (cell == null || !cell.IsValid())
                {
                    continue;
                }
                //create road
                GameObject roadGO = NGUITools.AddChild(roadContainer, roadPrefab);
                UITexture roadTex = roadGO.GetComponentInChildren<UITexture>() ;
                if(roadTex != null)
                {
                    // cell.roadTile must be 0 to 3, since roadTiles holds four textures.
                    roadTex.mainTexture = roadTiles[cell.roadTile];
                }
                // Rows grow downward by negating y: the cell at row 2, col 3 sits at (3, -2, 0).
                roadGO.transform.localPosition = new Vector3(col, -row, 0);
                roadGO.transform.localScale = roadPrefab.transform.localScale;
                // rotate counts quarter turns about z: a value of 3 gives 270 degrees.
                roadGO.transform.Rotate(Vector3.forward, cell.rotate * 90);
                roadGO.name = row.ToString() + "_" + col.ToString();

                // Storing the grid position on the box lets MovePlayerToBox place the avatar later
                // without searching road_map.
                if (cell.box != null)
                {
                    cell.box.row = row;
                    cell.box.col = col;
                    //create box
                    GameObject boxGO = NGUITools.AddChild(boxContainer, boxPrefab);
                    boxGO.transform.localPosition = new Vector3(col, -row, 0);
                    boxGO.transform.localScale = boxPrefab.transform.localScale;
                    // The id is kept as the object's name because OnBoxClicked recovers it with
                    // int.Parse; renaming box objects would break clicks.
                    boxGO.name = cell.box.box_id.ToString();
                    // Two cells sharing a box_id make this Add throw.
                    boxes.Add(cell.box.box_id, cell.box);
                    boxObjects.Add(cell.box.box_id, boxGO);

                    //update box display
                    if (cell.box.status != (int)BoxStatus.MONSTER_DEAD)
                    {
                        UIEventListener.Get(boxGO).onClick += OnBoxClicked;
                    }
                    UpdateDungeonBoxDisplay(cell.box);
                }

                // The avatar goes next to the entrance when current_position is zero or below, on
                // the first such cell, where the entrance dot goes. Otherwise it goes on the box
                // whose id equals current_position.
                if (((currentDungeon.current_position <= 0 && currentDungeon.IsNearEntranceCell(cell) && !boxObjects.ContainsKey((int)DungeonCellType.ENTRANCE_DOOR)) || (cell.box != null && currentDungeon.current_position == cell.box.box_id)))
                {
                    //create player
                    playerGO = NGUITools.AddChild(boxContainer, playerPrefab);
                    // The avatar is offset from the cell centre; see GetPlayerPosition.
                    playerGO.transform.localPosition = GetPlayerPosition(col, row);
                    playerGO.transform.localScale = boxPrefab.transform.localScale;
                    playerGO.name = "Player";

                    UITexture tex = playerGO.GetComponentInChildren<UITexture>();
                    if (tex != null)
                    {
                        GUIHelper.SetUserAvatar(tex, UserData.Instance.User.avatar_type, UserData.Instance.User.avatar);
                    }

                    // When friends have helped, a badge shows their count, and clicking the avatar
                    // opens the friends list.
                    if (currentDungeon.friend_help != null && currentDungeon.friend_help.friends.Length > 0)
                    {
                        Transform alert = playerGO.transform.Find("ScalePercentage/notification");
                        alert.gameObject.SetActive(true);
                        UILabel alertText = alert.gameObject.GetComponentInChildren<UILabel>();
                        alertText.text = String.Format("{0}", currentDungeon.friend_help.friends.Length);

                        // The handler lives on playerGO, which Cleanup destroys, so it goes away
                        // with the avatar.
                        UIEventListener.Get(playerGO).onClick += obj =>
                        {
                            ShowFriendsHelp();
                        };
                    }

                    // Same entrance test as above, taken before the dot is registered. Adding the
                    // dot under the ENTRANCE_DOOR key makes the ContainsKey check fail for any
                    // later near-entrance cell, so at most one avatar and one dot are placed
                    // there.
                    if (currentDungeon.current_position <= 0 && currentDungeon.IsNearEntranceCell(cell) && !boxObjects.ContainsKey((int)DungeonCellType.ENTRANCE_DOOR))
                    {
                        GameObject presentDot = NGUITools.AddChild(boxContainer, boxPrefab);
                        presentDot.transform.localPosition = new Vector3(col, -row, 0);
                        presentDot.transform.localScale = boxPrefab.transform.localScale;
                        presentDot.name = "Entrance Dot";
                        boxObjects.Add((int)DungeonCellType.ENTRANCE_DOOR, presentDot);

                        // The dot reuses the box prefab with only its dot effect shown and its
                        // collider off, so the entrance can't be clicked.
                        GameObject entrance = presentDot.transform.FindChild("ScalePercentage").gameObject;
                        GameObject dotEffect = entrance.transform.FindChild("Dot").gameObject;
                        GameObject texturePlace = entrance.transform.FindChild("Texture").gameObject;
                        GameObject backGround = entrance.transform.FindChild("Background").gameObject;
                        dotEffect.SetActive(true);
                        texturePlace.SetActive(false);
                        backGround.SetActive(false);

                        BoxCollider bc = presentDot.GetComponent<BoxCollider>();
                        bc.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts each helper entry with ToFriend into a new array of the same length before opening
    /// the list popup.
    /// </summary>
    private void ShowFriendsHelp()
    {
        Friend[] friends = new Friend[currentDungeon.friend_help.friends.Length];
        for (int i = 0; i < currentDungeon.friend_help.friends.Length; i++)
        {
            friends[i] = currentDungeon.friend_help.friends[i].ToFriend();
        }
        FriendListPopup.Show(friends);
    }

    /// <summary>
    /// Returns early for ids not in boxes. Called from SetupMap and from ClearBox for a cleared box
    /// and each of its nextBoxes.
    /// </summary>
    private void UpdateDungeonBoxDisplay(DungeonBox box)
    {
        if (!boxes.ContainsKey(box.box_id))
        {
            return;
        }

        GameObject boxGO = boxObjects[box.box_id];
        Vector3 iconSmallScale = Vector3.one * 500.0f;
        Vector3 iconBigScale = Vector3.one * 720.0f;

        //find place holder
        GameObject place = boxGO.transform.FindChild("ScalePercentage").gameObject;
        GameObject dotEffect = place.transform.FindChild("Dot").gameObject;
        GameObject texturePlace = place.transform.FindChild("Texture").gameObject;
        GameObject backGround = place.transform.FindChild("Background").gameObject;
        GameObject finger = boxGO.transform.FindChild("Finger").gameObject;
        // A dead box collapses to a dot and loses its collider, except the win box, which keeps
        // its exit icon; every dead box hides its finger.
        if (box.status == (int)BoxStatus.MONSTER_DEAD)
        {
            if (box.type != (int)BoxType.win)
            {
                dotEffect.SetActive(true);
                texturePlace.SetActive(false);
                backGround.SetActive(false);

                BoxCollider bc = boxGO.GetComponent<BoxCollider>();
                bc.enabled = false;
            }

            finger.SetActive(false);
        }
        else
        {
            // A live box shows its icon instead of the dot. Enemy types use their headshot, and
            // pumpkins, door and exit use fixed textures; door and exit are drawn at 720 against
            // 500 for the others.
            dotEffect.SetActive(false);
            texturePlace.SetActive(true);

            string path = "Texture/Adventure/MazeMap";
            if (box.type == (int)BoxType.monster ||
                box.type == (int)BoxType.boss ||
                box.type == (int)BoxType.evolve)
            {			

                if (DevelopmentSettings.USE_LOCAL_RESOURCE)
                {
                    GUIHelper.SetUITexture (texturePlace, box.Icon, iconSmallScale,false, false);
                }
                else
                {
                    GUIHelper.SetTexture(texturePlace, "Monster_HeadShot", box.IconResourceId, SetTexture.HeadShotPlaceHolder);
                }
            }
            else if (box.type == (int)BoxType.pumpkin)
            {
                GUIHelper.SetUITexture(texturePlace, path + "/pumpkin", iconSmallScale, false, false);
            }
            else if (box.type == (int)BoxType.legendary_pumpkin)
            {
                GUIHelper.SetUITexture(texturePlace, path + "/rare_pumpkin", iconSmallScale, false, false);
            }
            else if (box.type == (int)BoxType.box_door)
            {
                GUIHelper.SetUITexture(texturePlace, path + "/door", iconBigScale, false, false);
            }
            else if (box.type == (int)BoxType.win)
            {
                GUIHelper.SetUITexture(texturePlace, path + "/exit", iconBigScale, false, false);
            }

            // The finger is only switched on here. ClearBox refreshes the cleared box's nextBoxes,
            // so boxes that become reachable after a clear gain their finger.
            if (currentDungeon.CanMoveTo(box))
            {
                finger.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The door box asks to leave, except in the tutorial. Other boxes are selected only if
    /// CanMoveTo allows them; clicks on unreachable boxes do nothing.
    /// </summary>
    private void OnBoxClicked(GameObject go)
    {
        int clickedBoxId = int.Parse(go.name);

        DungeonBox clickedBox = boxes[clickedBoxId];
        if (clickedBox == null)
        {
            Debug.Log("Can not find box: " + clickedBoxId + " of clicked object");
            return;
        }

        Debug.Log("Clicked box : " + clickedBoxId + ", type: " + ((BoxType)clickedBox.type));
        if (clickedBox.type == (int)BoxType.box_door)
        {
            if (!isTutorial)
            {
                ShowExitConfirmPopup();
            }
        }
        else if (currentDungeon.CanMoveTo(clickedBox))
        {
            selectedBox = clickedBox;
            selectedBoxObject = go;
            OnEvent(DungeonEvent.BOX_CLICKED);
        }
    }

    /// <summary>
    /// Updates current_position even when no avatar exists, so the dungeon state stays correct
    /// either way.
    /// </summary>
    public void MovePlayerToBox(DungeonBox box)
    {
        currentDungeon.current_position = box.box_id;

        if (playerGO != null)
        {
            playerGO.transform.localPosition = GetPlayerPosition(box.col, box.row);
        }
    }

    /// <summary>
    /// Shifts the avatar left and up of the cell centre and slightly toward the viewer: col 2, row
    /// 1 gives (1.82, -0.67, -0.1).
    /// </summary>
    private Vector3 GetPlayerPosition(int col, int row)
    {
        return new Vector3(col - 0.18f, -row + 0.33f, -0.1f);
    }

    /// <summary>
    /// Reports one pumpkin for this box, then raises BOX_FINISHING. That event reads
    /// DungeonState.instance.BoxResult rather than the result built here.
    /// </summary>
    private void FinishedPumpkinBox(DungeonBox box)
    {
        DungeonBoxResult result = new DungeonBoxResult();
        result.dungeon_id = currentDungeon.dungeon_id;
        result.level = currentDungeon.level;
        result.box_id = box.box_id;
        result.pumpkin = 1;
        result.boxType = box.type;

        finishedBoxCallback(result);

        OnEvent(DungeonEvent.BOX_FINISHING);
    }

    /// <summary>
    /// Raises DUNGEON_CLEARED before handing the dungeon to finishedDungeonCallback.
    /// </summary>
    private void FinishedDungeon()
    {
        OnEvent(DungeonEvent.DUNGEON_CLEARED);

        finishedDungeonCallback(currentDungeon);
    }

    private void ShowEnemyBoxPopup(DungeonBox box)
    {
        mainPopup.ShowDugeonBoxEnemyPopup(box);
    }

    /// <summary>
    /// The first callback does nothing; the second leaves through exitCallback with the current
    /// dungeon.
    /// </summary>
    private void ShowExitConfirmPopup()
    {
        MessageBox.Show("Exit",
            LocalizationText.GetText("MAZE_CONFIRM_EXIT"),
            "NO", "YES", true,
            delegate()
            {
            },
            delegate()
            {
                if (exitCallback != null)
                {
                    exitCallback(currentDungeon);
                }
            });
    }

    /// <summary>
    /// completeCallback fires only after the result controller reports that the result display is
    /// done.
    /// </summary>
    public void ShowComplete(DungeonResult result)
    {
        resultController.ShowResult(currentDungeon, result, OnShowResultComplete);
    }

    private void OnShowResultComplete()
    {
        completeCallback(currentDungeon);
    }

    /// <summary>
    /// The fight isn't started here. The flag is raised and the popup closed, and OnMainPopupClosed
    /// starts it once the popup is hidden. If every monster in the current deck is dead, only a
    /// message is shown.
    /// </summary>
    void OnFightClicked(GameObject go)
    {
        SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
        if (!UserData.Instance.User.IsAllMonstersCurrentDeckDead)
        {
            selectFight = true;
            CloseMainPopup(null);
        }
        else
        {
            MessageBox.Show("Ouch!", LocalizationText.GetText("MAZE_ALL_MONSTER_DEAD"), "OK");
        }
    }

    /// <summary>
    /// The flag is cleared before fightCallback so a later plain close doesn't start another fight.
    /// In the tutorial, a step below 14 jumps to 14 and anything else to 18: step 13 becomes 14 and
    /// step 17 becomes 18.
    /// </summary>
    public void OnMainPopupClosed(AdvMainPopup popup)
    {
        if (selectFight)
        {
            selectFight = false;
			fightCallback(selectedBox);
            if (isTutorial)
            {
                int step;
                if (UserData.Instance.User.tutorial_data.current_step_id < 14)
                {
					step = 14;
                }
                else
                {
					step = 18;
                }
				UserData.Instance.User.tutorial_data.current_step_id = step;
            }
        }
        else
        {
            // Dismiss finger when select monster popup closed.
            if (isTutorial)
            {
                ViewsManager.Instance.HideFinger();
            }
        }
    }

    /// <summary>
    /// Marks the box dead and redraws it and each of its nextBoxes, so a neighbour can show its
    /// finger now that CanMoveTo may allow it. The id must be in boxes and nextBoxes must be
    /// non-null.
    /// </summary>
    private void ClearBox(int boxId)
    {
        DungeonBox box = boxes[boxId];
        box.status = (int)BoxStatus.MONSTER_DEAD;
        UpdateDungeonBoxDisplay(box);

		foreach(DungeonBox nextBox in box.nextBoxes)
		{
			UpdateDungeonBoxDisplay(nextBox);
		}
    }

    /// <summary>
    /// Looks the popup up again through ViewsManager instead of using mainPopup; cb is handed to
    /// HidePopup.
    /// </summary>
    public void CloseMainPopup(Action cb = null)
    {
        AdvMainPopup m = ViewsManager.Instance.GetController<AdvMainPopup>(GUIController.GUIType.NONE);
        m.HidePopup(cb);
    }

    /// <summary>
    /// The click effect appears at the box's world position with z set to -1, and the trail flies
    /// to pumpkinGO over 1.5 seconds. iTween calls OnFinishAnimPumpkin by name on this gameObject,
    /// so that method must keep its name and stay public.
    /// </summary>
    private void AnimPumpking(GameObject go)
    {
        currentPumpkinClick = NGUITools.AddChild(mapPanel, pumpkinClickEf);
        currentPumpkinClick.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, -1);

        currentPumpkinTrail = NGUITools.AddChild(mapPanel, pumpkinTrailEf);
        currentPumpkinTrail.transform.position = currentPumpkinClick.transform.position;

        Hashtable args = iTween.Hash("x", pumpkinGO.transform.position.x, "y", pumpkinGO.transform.position.y,
            "time", 1.5f, "oncompletetarget", this.gameObject, "oncomplete", "OnFinishAnimPumpkin");

        SoundManager.Instance.Play(clickPumpkinClip);
        iTween.MoveTo(currentPumpkinTrail, args);
    }

    private IEnumerator MovePlayerToSelectedBox(float wait)
    {
        yield return new WaitForSeconds(wait);
        MovePlayerToBox(this.selectedBox);
        currentDungeon.collect_pumpkin++;
        ClearBox(this.selectedBox.box_id);
    }

    /// <summary>
    /// The HUD count changes only when the trail arrives, so the shown number lags the increment in
    /// EnterBox by the flight time.
    /// </summary>
    public void OnFinishAnimPumpkin()
    {
        UpdatePumpkinHUD();

        Destroy(currentPumpkinClick);
        currentPumpkinClick = null;

        Destroy(currentPumpkinTrail);
        currentPumpkinTrail = null;
    }

    private void UpdatePumpkinHUD()
    {
        pumpkinCollect.text = "x" + currentDungeon.collect_pumpkin.ToString();
    }

    /// <summary>
    /// For pumpkins the box is cleared first, so it is already dead when the player moves onto it
    /// and the count rises, then the trail plays and the result is reported. The win box is cleared
    /// and the dungeon finished. Any other type, such as the door, does nothing here.
    /// </summary>
    private void EnterBox(DungeonBox box)
    {
        if (box.type == (int)BoxType.monster ||
            box.type == (int)BoxType.boss ||
            box.type == (int)BoxType.evolve)
        {
            ShowEnemyBoxPopup(box);
        }
        else if (box.type == (int)BoxType.pumpkin || box.type == (int)BoxType.legendary_pumpkin)
        {
            ClearBox(box.box_id);
            MovePlayerToBox(box);
            currentDungeon.collect_pumpkin++;
            AnimPumpking(this.selectedBoxObject);
            FinishedPumpkinBox(box);
        }
        else if (box.type == (int)BoxType.win)
        {
            ClearBox(box.box_id);
            FinishedDungeon();
        }
    }
		
    private void FinishedBox(DungeonBox box)
    {
    }

    private void FinishedDungeon(Dungeon dungeon)
    {
    }

    #endregion

    #region dungeon methods

    /// <summary>
    /// Destroying boxObjects also removes the entrance dot.
    /// </summary>
    private void Cleanup()
    {
        // Destroy takes effect at the end of the frame, so the children stay in the transform
        // while the loop walks them and none are skipped.
        foreach (Transform roadTransform in roadContainer.transform)
        {
            Destroy(roadTransform.gameObject);
        }
        boxes.Clear();
        foreach (GameObject boxGO in boxObjects.Values)
        {
            Destroy(boxGO);
        }
        boxObjects.Clear();

        // Uses Unity's object truth test, which is also false for an avatar already destroyed.
        if (playerGO)
        {
            Destroy(playerGO);
        }
    }

    /// <summary>
    /// The tutorial applies only when flagged, placed in the dungeon, and below step 19. Steps 9 to
    /// 14 are rewound to 13 and marked on the server, and MarkTutorial's increment then leaves 14:
    /// step 11 becomes 13, then 14. Every branch ends by calling finishHandler, the rewind branch
    /// only after the mark succeeds.
    /// </summary>
    public void CheckTutorial(UserData.OnFinishFetch finishHandler)
    {
        if (UserData.Instance.IsTutorial &&
            UserData.Instance.TutorialPlace == GUIController.Place.DUNGEON &&
            UserData.Instance.User.tutorial_data.current_step_id < 19)
        {
            isTutorial = true;
            var step = UserData.Instance.User.tutorial_data.CurrentStep;
            if (step != null)
            {
                if (UserData.Instance.User.tutorial_data.current_step_id >= 9 && 
                    UserData.Instance.User.tutorial_data.current_step_id <= 14)
                {
                    UserData.Instance.User.tutorial_data.current_step_id = 13;
                    MarkTutorial(13, finishHandler);
                }
                else
                {
                    SetupTutorial(step);
                    finishHandler(true);
                }
            }
            else
            {
                finishHandler(true);
            }

            // Looked up whenever the tutorial is active, after the step handling above.
            marvin = UserData.Instance.User.FindMonster(UserData.Instance.User.tutorial_data.marvinId);
        }
        else
        {
            finishHandler(true);
        }
    }

    /// <summary>
    /// Shows a spinner while the server marks the step, and on failure offers a retry with the same
    /// arguments. On success the local current_step_id is incremented by one rather than set from
    /// step: marking 7 while at step 8 leaves 9.
    /// </summary>
    public void MarkTutorial(int step, UserData.OnFinishFetch finishHandler)
    {
        ViewsManager.Instance.ShowLoadingSpiner(true, true);
        UserData.Instance.MarkTutorialStep((int)Place.ADVENTURE, step, delegate(bool success)
        {
            ViewsManager.Instance.HideLoadingSpiner();
            if (!success)
            {
                ViewsManager.Instance.ShowNetworkError(delegate()
                {
                    MarkTutorial(step, finishHandler);
                });
            }
            else
            {
                UserData.Instance.User.tutorial_data.current_step_id++;
                if (finishHandler != null)
                {
                    finishHandler(success);
                }
            }
        });
    }

    /// <summary>
    /// Steps 6, 8, 14, 16 and 18 play the step's story. Step 14 also disables fight, and step 18
    /// also marks itself on the server. Step 9 disables recover. Step 15 turns off selection,
    /// enables recover and points at it. Step 17 enables fight and, while the popup is visible,
    /// points at it and locks the popup. Other steps do nothing.
    /// </summary>
    public void SetupTutorial(Step step)
    {
        switch (step.step_id)
        {
            case 6:
            case 8:
            case 14:
            case 16:
            case 18:
                isShowGlobalStory = true;
                ShowGlobalStory(step.global_story);

                if (step.step_id == 14)
                {
                    GUIHelper.EnableWidgetButton(mainPopup.wgtDungeonBtnFight.gameObject, false);
                }
                if (step.step_id == 18)
                {
                    isShowGlobalStory = true;
                    MarkTutorial(18, null);
                }
                break;
            case 7:
                break;
            case 9:
                GUIHelper.EnableWidgetButton(mainPopup.wgtBtnRecover.gameObject, false);
                break;
            case 13:
                break;
            case 15:
                mainPopup.enableSelect = false;
                GUIHelper.EnableWidgetButton(mainPopup.wgtBtnRecover.gameObject, true);
                ViewsManager.Instance.ShowFingerAt(new Vector3(160f, -220f, -250f), Vector3.up);
                break;
            case 17:
                GUIHelper.EnableWidgetButton(mainPopup.wgtDungeonBtnFight, true);
                if (mainPopup.gameObject.activeSelf)
                {
                    ViewsManager.Instance.ShowFingerAt(new Vector3(160f, 122f, -250f), Vector3.up);
                    mainPopup.Locked = true;
                }
                break;
        }
    }

    /// <summary>
    /// Clearing the flag lets box clicks through again. In the tutorial, the next step is then set
    /// up, so story steps chain into one another.
    /// </summary>
    private void OnFinishGlobalStory(GlobalStory story)
    {
        isShowGlobalStory = false;
        if (isTutorial)
        {
            var step = UserData.Instance.User.tutorial_data.NextStep();
            if (step != null)
            {
                SetupTutorial(step);
            }
        }
    }

    /// <summary>
    /// The flag is raised first so clicks are blocked at once. The step is set to 16 locally, the
    /// server mark's result is ignored, and step 16's story is started.
    /// </summary>
    public void FinishRecoverTutorial()
    {
        isShowGlobalStory = true;
        UserData.Instance.User.tutorial_data.current_step_id = 16;
        UserData.Instance.MarkTutorialStep((int)Place.ADVENTURE, 16, delegate(bool success)
        {

        });
        SetupTutorial(UserData.Instance.User.tutorial_data.CurrentStep);
    }

    /// <summary>
    /// Reads DungeonState.instance.CurrentDungeon rather than currentDungeon, and returns null when
    /// that has no dungeon or no story matches the box.
    /// </summary>
    private GlobalStory FindGlobalStory(int boxId)
    {
        GlobalStory story = null;
        context.situation_value = boxId;
        if (DungeonState.instance.CurrentDungeon != null)
        {
            story = DungeonState.instance.CurrentDungeon.GetGlobalStory((int)TriggerEvent.ADVENTURE_ENTER_BOX, (int)ScreenId.DUNGEON_MAP, context);
        }

        return story;
    }

    /// <summary>
    /// Moves the dialog to z -300 so it draws in front of the map, and rebinds the finish handler
    /// on every call because the controller is shared.
    /// </summary>
    private void ShowGlobalStory(GlobalStory story)
    {
        isShowGlobalStory = true;
        storyController = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.POPUP);
        Vector3 pos = storyController.transform.localPosition;
        pos.z = -300;
        storyController.transform.localPosition = pos;
        storyController.delegateFinishStory = OnFinishGlobalStory;
        storyController.ShowStory(story);
    }

    /// <summary>
    /// Wraps bare scenes in a GlobalStory so tutorial steps go through the same dialog path.
    /// </summary>
    private void ShowGlobalStory(GlobalStoryScene[] scenes)
    {
        GlobalStory story = new GlobalStory();
        story.global_story = scenes;

        ShowGlobalStory(story);
    }
    #endregion

    #region dungeon events

    public void OnEvent(DungeonEvent e)
    {
        switch (e)
        {
            case DungeonEvent.DUNGEON_LOAD:
                // The entrance story is skipped in the tutorial; a non-null entrance cell must
                // also carry a box.
                if (!isTutorial)
                {
                    DungeonCell enterance = currentDungeon.GetEntranceCell();
                    if (enterance != null)
                    {
                        GlobalStory story = FindGlobalStory(enterance.box.box_id);
                        if (story != null)
                        {
                            isShowGlobalStory = true;
                            ShowGlobalStory(story);
                        }
                    }
                }
                break;

            case DungeonEvent.DUNGEON_CLEARED:
                break;

            case DungeonEvent.BOSS_KILLED:
                break;

            case DungeonEvent.BOX_CLICKED:
                // Clicks are dropped while a story is showing.
                if (!isShowGlobalStory)
                {
                    if (!isTutorial)
                    {
                        EnterBox(selectedBox);
                    }
                    else
                    {
                        // At tutorial step 7 or 8, clicks are blocked and step 7 is marked first;
                        // only then is the box entered and the new current step set up. Other
                        // steps enter directly. The analytics event is logged either way.
                        if (selectedBox.type == (int)BoxType.pumpkin || selectedBox.type == (int)BoxType.legendary_pumpkin)
                        {
                            var tutorial_step = UserData.Instance.User.tutorial_data.current_step_id;
                            if (tutorial_step > 6 && tutorial_step < 9)
                            {
                                isShowGlobalStory = true;
                                MarkTutorial(7, delegate { 
                                    EnterBox(selectedBox);
                                    SetupTutorial(UserData.Instance.User.tutorial_data.CurrentStep);
                                });
                            }
                            else
                            {
                                EnterBox(selectedBox);
                            }
                            DungeonState.instance.LogMazeEvent(AnalyticPositionConstant.MAZE_MAP_PUMPKIN);
                        }
                        else if (selectedBox.type == (int)BoxType.monster || selectedBox.type == (int)BoxType.boss || selectedBox.type == (int)BoxType.evolve) 
                        {
                            // Below step 7 the box is simply entered. Steps 7 to 12 point at (120,
                            // 135). Steps 13 to 15 set up the current step and point at (160,
                            // -220), where step 15 points for recover. Steps 16 and 17 point at
                            // (160, 122), where step 17 points for fight. Later steps unlock the
                            // popup and allow selection.
                            if (UserData.Instance.User.tutorial_data.current_step_id >= 7)
                            {
                                if (UserData.Instance.User.tutorial_data.current_step_id <= 12)
                                {
                                    ViewsManager.Instance.ShowFingerAt(new Vector3(120f, 135f, -250f), Vector3.up);
                                    mainPopup.Locked = true;
                                }
                                else if (UserData.Instance.User.tutorial_data.current_step_id <= 15)
                                {
                                    SetupTutorial(UserData.Instance.User.tutorial_data.CurrentStep);
                                    ViewsManager.Instance.ShowFingerAt(new Vector3(160f, -220f, -250f), Vector3.up);
                                    mainPopup.Locked = true;
                                }
                                else if (UserData.Instance.User.tutorial_data.current_step_id <= 17)
                                {
                                    ViewsManager.Instance.ShowFingerAt(new Vector3(160f, 122f, -250f), Vector3.up);
                                    mainPopup.Locked = true;
                                }
                                else
                                {
                                    mainPopup.enableSelect = true;
                                    mainPopup.Locked = false;
                                }

                                // select monster marvin when fight monster
                                if (marvin != null)
                                {
                                    // The selection is deferred one frame, and EnterBox runs right
                                    // after scheduling it, so it takes effect after EnterBox has
                                    // opened the enemy popup.
                                    int marvinIdx = UserData.Instance.User.CurrentDeck.FindMonsterIndex(marvin.user_monster_id);
                                    if (marvinIdx >= 0)
                                    {
                                        SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() => {
                                            mainPopup.SelectMonster(marvinIdx);
                                        });
                                    }
                                }
                            }
                            EnterBox(selectedBox);
                        }
						else if (selectedBox.type == (int)BoxType.win) 
						{
                            // Marking 19 reaches the bound CheckTutorial tests (below 19); the box
                            // is entered only after the mark returns.
                            MarkTutorial(19, delegate (bool success) {
								EnterBox(selectedBox);
							});
						}
                        else 
						{
							EnterBox(selectedBox);
						}
                    }
                }
                break;

            // A story is sought only for pumpkin boxes or won battles, and never in the tutorial.
            case DungeonEvent.BOX_FINISHING:
                DungeonBoxResult result = DungeonState.instance.BoxResult;
                if (result != null)
                {
                    if (result.boxType == (int)BoxType.pumpkin ||
                        result.boxType == (int)BoxType.legendary_pumpkin ||
                        result.result == (int)BattleResult.WIN)
                    {
                        GlobalStory story = null;
                        if (!isTutorial)
                        {
                            story = FindGlobalStory(result.box_id);
                        }
                        if (story != null)
                        {
                            ShowGlobalStory(story);
                        }

                    }
                }
                break;

            case DungeonEvent.BOX_FINISHED:
                break;

            // The recover events touch the tutorial only up to step 16.
            case DungeonEvent.RECOVER_CLICKED:
                if (isTutorial && UserData.Instance.User.tutorial_data.current_step_id <= 16)
                {
                    ViewsManager.Instance.HideFinger();
                }
                break;

            // A successful recovery re-enables monster selection and moves the tutorial to step
            // 16.
            case DungeonEvent.RECOVERED:
                if (isTutorial && UserData.Instance.User.tutorial_data.current_step_id <= 16)
                {
                    mainPopup.enableSelect = true;
                    FinishRecoverTutorial();
                }
                break;

            // A failed recovery restores step 15's state: the finger on recover, fight disabled,
            // selection off.
            case DungeonEvent.RECOVER_FAILED:
                if (isTutorial && UserData.Instance.User.tutorial_data.current_step_id <= 16)
                {
                    ViewsManager.Instance.ShowFingerAt(new Vector3(160f, -220f, -250f), Vector3.up);
                    GUIHelper.EnableWidgetButton(mainPopup.wgtDungeonBtnFight.gameObject, false);
                    mainPopup.enableSelect = false;
                }
                break;
        }
    }

    /// <summary>
    /// Ignored in the tutorial before step 15. The request never spends food or energy. On success
    /// the popup's monster info is refreshed, the result logged and RECOVERED raised. The second
    /// callback only closes the recover popup; the third also raises RECOVER_FAILED.
    /// </summary>
    void OnRecover(MonsterStats selectedMonster)
    {
        if (isTutorial && UserData.Instance.User.tutorial_data.current_step_id < 15)
        {
            return;
        }

        bool useFood = false;
        bool useEnergy = false;
        OnEvent(DungeonEvent.RECOVER_CLICKED);
        mainPopup.LogRecover(true);
        UserData.Instance.RecoverMonster(selectedMonster,
            delegate(object data)
            {
                RecoverModel recover = data as RecoverModel;
                mainPopup.UpdateMonsterInfo(selectedMonster);
                mainPopup.UpdateMonsterRecover(selectedMonster);
                mainPopup.LogRecover(false, recover);
                OnEvent(DungeonEvent.RECOVERED);
                mainPopup.OnClosedRecoverPopup();
            },
            delegate(object error)
            {
                mainPopup.OnClosedRecoverPopup();
            },
            delegate()
            {
                mainPopup.OnClosedRecoverPopup();
                OnEvent(DungeonEvent.RECOVER_FAILED);
            },
            useEnergy,
            useFood);
    }

    #endregion
}
