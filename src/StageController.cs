/*
 * Drives one node on a stage map. initWithData finds the node's child objects by name, stores the
 * node and stage, wires click handlers and then calls updateNodeStatus, which sets visibility,
 * sprites, stars and friend badges from the node type and stage status. Arena nodes use only the
 * state object ("arena" or "arena_soon"), so the avatar, friend and star fields stay unset for
 * them. Clicking the state object raises OnStageSelected, and clicking the friend group opens a
 * popup that locks map scrolling until it closes. ToggleFriendList tweens up to two extra friend
 * icons out or back, using sprite sizes shared by all nodes and a direction chosen by
 * ShouldExpandToDir.
 */
using UnityEngine;
using System.Collections;
using System;

public class StageController : GUIController
{
    /// <summary>
    /// Upper bound on how many friend avatar slots initWithData fills, whatever the length of the
    /// stage's friend array.
    /// </summary>
    const int k_MaxFriendNumber = 3;
    StageMapController.Node _node;
    Stage _stage;
    StageMapController _parent;
    GameObject avatar;
    GameObject friend;
    GameObject star;
    GameObject state;
    GameObject friend0;
    UILabel stageName;
    public GameObject candyBonusRateGO;
    public UILabel candyBonusRateLabel;
    public Action<StageController> OnStageSelected;
    public int animTime = 1;
    public static float cameraScale = 1f;

    public GameObject Home
    {
        get { return this.gameObject.transform.FindChild("house").gameObject; }
    }

    public void initWithData(StageMapController.Node node, Stage stage, StageMapController stageMap)
    {
        // The node gets its back-link to this controller before any child lookup, so the link is
        // set even if a lookup below throws.
        node.Controller = this;
        this._parent = stageMap;
        
        // Arena nodes skip every lookup in the first branch, so avatar, friend, star, friend0 and
        // stageName stay null for them.
        bool isArena = node.type == StageMapController.NODE_PVP_TYPE;

        if (!isArena)
        {
            this.avatar = this.gameObject.transform.FindChild("avatar").gameObject;
            this.friend = this.gameObject.transform.FindChild("friend").gameObject;
            this.star = this.gameObject.transform.FindChild("star").gameObject;
            this.state = this.gameObject.transform.FindChild("state").gameObject;

            this.friend0 = this.friend.transform.FindChild("friend0").gameObject;
            
            Transform numb = this.gameObject.transform.FindChild("stagenumb");
            if (node.type == StageMapController.NODE_HOME_TYPE)
            {
                numb.gameObject.SetActive(false);
            }
            else
            {
                this.stageName = numb.gameObject.GetComponent<UILabel>();
                // The label shows the node id formatted by Utility.StringNumber; the home node
                // hides this label instead.
                this.stageName.text = Utility.StringNumber(node.id, 1);
            }

            // spriteWidth and spriteHeight are static, so the Frame scale of the first non-arena
            // node to initialize sets the icon spacing for every node.
            if (spriteWidth == 0f)
            {
                Transform frame = this.friend0.transform.FindChild("Frame");
                spriteWidth = frame.localScale.x;
                spriteHeight = frame.localScale.y;
            }
        }
        else
        {
            // A positive arena status selects the "arena" child, otherwise "arena_soon"; that
            // child becomes state and gets the click handler below.
            bool arenaIsAvailable = stageMap.stageMap.pvp_arena.status > 0;
            state = this.gameObject.transform.FindChild(arenaIsAvailable ? "arena" : "arena_soon").gameObject;
            state.SetActive(true);

            // The tutorial finger appears only while the PVP tutorial is incomplete, the map is in
            // tutorial mode 3 and the current step id is below 2.
            if (!UserData.Instance.IsCompleteTutorial((int)Place.PVP) && _parent.isTutorial && _parent.tutorialMode == 3 && UserData.Instance.User.tutorial_data.current_step_id < 2)
            {
                this.gameObject.transform.FindChild("Finger").gameObject.SetActive(true);
            }
        }

        // The node and stage are stored before the friend loop and updateNodeStatus, which both
        // read them.
        this._node = node;
        this._stage = stage;

        if (!isArena)
        {
            if (this._stage != null && this._stage.friends != null)
            {
                // Stops at the smaller of the friend count and k_MaxFriendNumber, so five friends
                // fill slots 0, 1 and 2.
                for (int i = 0, length = this._stage.friends.Length; i < length && i < k_MaxFriendNumber; i++)
                {
                    Friend f = this._stage.friends[i];
                    int n;
                    // A slot is shown only when the friend's monster_img parses as an integer.
                    if(int.TryParse(f.monster_img, out n))
                    {
                        // Slots are addressed by child index, so the first three children of
                        // friend must be the avatar slots in order.
                        GameObject friendNumb = friend.transform.GetChild(i).FindChild("Avatar").gameObject;
                        UITexture texture = friendNumb.GetComponent<UITexture>();
                        Debug.Log(string.Format("--- Avatar {0}: {1}", f.name, f.avatar));
                        friendNumb.SetActive(true);

                        if (texture != null)
                        {
                            GUIHelper.SetUserAvatar(texture, f.avatar_type, f.avatar);
                        }
                    }
                }
            }
            UIEventListener.Get(friend).onClick = OnShowFriend;
        }
        UIEventListener.Get(state).onClick = OnSelected;

        this.updateNodeStatus();
    }

    public enum FriendListState
    {
        collapse,
        expand,
        animation,
    }
    /// <summary>
    /// Starts as collapse, the enum's default value.
    /// </summary>
    FriendListState friendListState;

    public Stage Stage { get { return _stage; } set { _stage = value; } }
    public StageMapController.Node Node { get { return _node; } set { _node = value; } }
    public FriendListState ListState { get { return this.friendListState; } }

    static float spriteWidth;
    static float spriteHeight;
    
    /// <summary>
    /// Hides friend, avatar and star on non-arena nodes first, then re-enables parts per node type,
    /// so calling it again after the stage data changes redraws the node from scratch.
    /// </summary>
    public void updateNodeStatus()
    {       
        bool isArena = _node.type == StageMapController.NODE_PVP_TYPE;
        
        if (!isArena)
        {
            this.friend.SetActive(false);
            this.avatar.SetActive(false);
            this.star.SetActive(false);
        }

        switch (_node.type)
        {
            case StageMapController.NODE_HOME_TYPE:
                {
                    GameObject obj = this.gameObject.transform.FindChild("house").gameObject;
                    obj.SetActive(true);
                    this.state.SetActive(false);
                    break;
                }
            case StageMapController.NODE_PVP_TYPE:
                {
                    // The whole arena node GameObject is hidden unless its node state is opened.
                    if (_node.state == StageMapController.Node.State.opened)
                    {
                        this.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.gameObject.SetActive(false);
                    }
                    break;
                }
            case StageMapController.NODE_EVENT_TYPE:
                {
                    break;
                }
            case StageMapController.NODE_JUNCTION_TYPE:
                {
                    // A junction turns state into a connector dot at scale 50 and moves it 40
                    // units left; each call moves it another 40 units.
                    GUIHelper.SetUISprite(this.state, "dot_connector", true);
                    this.state.transform.localScale = new Vector3(50f, 50f, 0f);
                    Vector3 posPos = this.state.transform.localPosition;
                    posPos.x -= 40f;
                    this.state.transform.localPosition = posPos;
                    break;
                }
            default:
                {   // base stage
                    this.star.SetActive(true);

                    if (this._stage != null)
                    {
                        // A positive status marks the stage as available, which drives the button,
                        // the ribbon, the label colour and the stars below.
                        bool available = this._stage.status > 0;
                        GUIHelper.EnableWidgetButton(this.state.gameObject, available, false);

                        GUIHelper.SetUISprite(this.star.transform.FindChild("Ribbon").gameObject
                                              , available ? "ribbon" : "ribbon_grey", false);
                        // A locked stage gets a grey label colour with 0x89 in each colour channel
                        // and alpha 180/255.
                        stageName.color = available ? GUIHelper.textEnable : new Color(0x89 / 255f, 0x89 / 255f, 0x89 / 255f, 180 / 255f);

                        if (this._stage.friends != null && this._stage.friends.Length > 0)
                        {
                            this.friend.SetActive(true);
                            GameObject notification = friend.transform.FindChild("notification").gameObject;
                            // The count badge shows only for two or more friends and shows the
                            // full array length; with five friends it reads "5" while at most
                            // three avatars are filled.
                            if (_stage.friends.Length > 1)
                            {
                                
                                int friendCount = this._stage.friends.Length;
                                UILabel label = notification.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
                                GameObject background = notification.transform.FindChild("Background").gameObject;
                                if (label != null && background != null)
                                {
                                    GUIHelper.SetNotification(background, label, friendCount.ToString());
                                }
                            }
                            else
                            {
                                notification.SetActive(false);
                            }
                        }

                        GameObject stars = this.star.transform.FindChild("Stars").gameObject;
                        // Three star sprites: with stage.star equal to 2, an available stage shows
                        // yes, yes, no, and a locked stage shows three disabled stars.
                        for (int i = 0; i < 3; i++)
                        {
                            if (available)
                            {
                                if (i < this._stage.star) GUIHelper.SetUISprite(stars.transform.GetChild(i).gameObject, "star_yes", false);
                                else GUIHelper.SetUISprite(stars.transform.GetChild(i).gameObject, "star_no", false);
                            }
                            else
                            {
                                GUIHelper.SetUISprite(stars.transform.GetChild(i).gameObject, "star_disable", false);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("updateNodeStatus: Can not findStage " + this._node.id);
                    }
                    break;
                }
        }
        // Runs after the switch, so this setting hides the stars even when the default case has
        // just shown them.
        if (!DevelopmentSettings.sUseStarRatingSystem)
        {
            if(star != null)
            {
                star.SetActive(false);
            }
        }
    }
    public void OnShowFriend(GameObject go)
    {
        // Scrolling stays locked until the popup invokes the callback, which unlocks it.
        _parent.isScrollLocked = true;
        FriendListPopup.Show(this._stage.friends, () =>
            {
                _parent.isScrollLocked = false;
            });

    }

    public void ToggleFriendList()
    {
        int toDir;
        // Counts the extra icons beside friend0: the length minus one, clamped to 0–2, so one
        // friend gives 0 and four friends give 2.
        int numbOfFriend = Mathf.Clamp(this._stage.friends.Length - 1, 0, 2);

        // The direction is computed before the state flips and is only used when expanding.
        toDir = this.ShouldExpandToDir(numbOfFriend);

        this.friendListState = (this.friendListState == FriendListState.collapse) ? FriendListState.expand : FriendListState.collapse;

        // friend0's position is the anchor from which the extra icons are spread out and to which
        // they return.
        float x = this.friend0.transform.localPosition.x;
        float y = this.friend0.transform.localPosition.y;

        for (int i = 1; i <= numbOfFriend; i++)
        {
            GameObject f = this.friend.transform.FindChild("friend" + i).gameObject;

            if (f != null)
            {
                f.SetActive(true);

                if (this.friendListState == FriendListState.expand)
                {
                    float xx = f.transform.localPosition.x;
                    float yy = f.transform.localPosition.y;

                    switch (toDir)
                    {
                        case k_ExpandToRight:
                            // The i-th icon sits i sprite widths from the anchor; with a width of
                            // 60, icon 2 lands 120 units to the right of friend0.
                            xx = x + i * spriteWidth;
                            break;
                        case k_ExpandToOver:
                            yy = y + i * spriteHeight;
                            break;
                        case k_ExpandToUnder:
                            yy = y - i * spriteHeight;
                            break;
                        default:
                            break;
                    }

                    Vector3 pos = new Vector3(xx, yy, f.transform.localPosition.z);
                    // One-second tween in local coordinates that calls OnFinishAnimation on this
                    // node's GameObject when it ends.
                    Hashtable args = iTween.Hash("x", pos.x, "y", pos.y, "time", 1f, "oncompletetarget", this.gameObject, "oncomplete", "OnFinishAnimation", "oncompleteparams", f, "islocal", true);
                    iTween.MoveTo(f, args);
                }
                else
                {
                    // Collapsing tweens every extra icon back onto friend0's position; the icons
                    // stay active and are stacked under it.
                    Hashtable args = iTween.Hash("x", this.friend0.transform.localPosition.x, "y", this.friend0.transform.localPosition.y, "time", 1f, "oncompletetarget", this.gameObject, "oncomplete", "OnFinishAnimation", "oncompleteparams", f, "islocal", true);
                    iTween.MoveTo(f, args);
                }
            }
        }
        // The last child of friend is treated as the toggle control, and its active state flips on
        // every call.
        GameObject toogle = this.friend.transform.GetChild(this.friend.transform.childCount-1).gameObject;
        toogle.SetActive(!toogle.gameObject.activeSelf);
    }

    /// <summary>
    /// Named as the iTween oncomplete target in ToggleFriendList; it does nothing.
    /// </summary>
    void OnFinishAnimation()
    {
    }

    void OnSelected(GameObject go)
    {
        // The event may have no subscriber, so it is raised only when one is attached.
        if (OnStageSelected != null)
        {
            OnStageSelected(this);
        }
    }

    /// <summary>
    /// Direction codes returned by ShouldExpandToDir and matched in ToggleFriendList's switch.
    /// </summary>
    const int k_ExpandToRight = 1;
    const int k_ExpandToOver = 2;
    const int k_ExpandToUnder = 3;
    /// <summary>
    /// Should the list friend expand to the right, over or under
    /// </summary>
    int ShouldExpandToDir(int n)
    {
        // "Under" is the fallback when the list cannot go right and is too tall to go over.
        int result = k_ExpandToUnder;
        float stageNodeOffsetX = this.gameObject.transform.localPosition.x;
        float stageNodeOffsetY = this.gameObject.transform.localPosition.y;
        float friendOffsetX = 0f;
        float friendOffsetY = 0f;

        if (_stage.friends != null)
        {
            // The horizontal extent of n icons plus a tenth of a sprite as margin; the vertical
            // extent is n icons.
            friendOffsetX = (n + 0.1f) * spriteWidth;
            friendOffsetY = n * spriteHeight;
        }

        float realOffsetX = stageNodeOffsetX + friendOffsetX;
        // when the list of friends stays inside the visible page
        if ((_parent.CalculatePage(realOffsetX) == _parent.CurrentPage))
        {
            // Going right is chosen when the list's right end still falls on the map's current
            // page.
            result = k_ExpandToRight;
        }
        else
        {    // Expand the list to over or under
            // when it is too much height of friends list
            if (friendOffsetY < _parent.screenHeight) result = k_ExpandToOver;
        }
        // Example: n = 2 and a sprite height of 60 give friendOffsetY = 120; if the right end
        // lands on another page, the result is over when 120 is below screenHeight and under
        // otherwise.
        return result;
    }

    public void PlayerEnter(bool enter)
    {
        // The user's avatar texture is set whether the avatar is being shown or hidden.
        this.avatar.SetActive(enter);

        Transform avatarTransform = this.avatar.transform.FindChild("Avatar");
        if(avatarTransform != null)
        {
            GameObject avatarGO = avatarTransform.gameObject;
            UITexture texture = avatarGO.GetComponent<UITexture>();
            if(texture != null)
            { 
                GUIHelper.SetUserAvatar(texture, UserData.Instance.User.avatar_type, UserData.Instance.User.avatar);   
            }
        }
    }
}
