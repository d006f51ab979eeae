/*
 * Singleton that builds, caches and switches the GUIController screens and popups. A controller is
 * requested by type: _GetController checks a cache keyed by type name, then the inspector prefab
 * list, then a Resources path from the table filled in Awake. It instantiates the prefab inactive
 * under a parent chosen by its guiType. ChangeView retires the current controller and activates
 * the one the new state supplies, and the Destroy methods drop cache entries and objects. It also
 * forwards overlay and spinner calls to OverlayController, builds error dialogs with MessageBox,
 * and moves the tutorial hint finger with iTween.
 */
using UnityEngine;
using System.Collections.Generic;

public class ViewsManager : MonoBehaviour {
    public List<GameObject> prefabs;
    Dictionary<string, GUIController> _controllers;

    public GameObject _mainPanel;
    public GameObject _UIRoot;
    public GameObject _popups;
    public GameObject _popupsNormal;
    public GameObject bootLoader;
    public GameObject splashScreen;

    public OverlayController overlayController;
    OverlayController.OverlayState savedState;

    private const string TAG_FINGER = "Finger";
    private const string TAG_BG_OVERLAY = "BgOverlay";
    private static ViewsManager _instance = null;
    public static ViewsManager Instance {
        get { return _instance; }
    }
    
    public Camera mainCamera;
    public Camera popupCamera;
    public UIRoot popupUIRoot;

    /// <summary>
    /// Maps a controller class name, as typeof(T).Name gives it, to the Resources path used when no
    /// listed prefab carries that component.
    /// </summary>
    Dictionary<string, string> controllerPrefabMapping;
    // CONTROLLER mapping table
    

    // To show DEBUG
    GUIStyle debugTextStyle = new GUIStyle();

    private void Awake() {
        // A second ViewsManager destroys its own GameObject and returns before touching anything,
        // so the first instance and its cache stay in place.
        if(_instance != null) {
            Destroy(this.gameObject);
            return;
        }
        // popupCamera must have a parent carrying a UIRoot.
        popupUIRoot = popupCamera.transform.parent.GetComponent<UIRoot>();
        _instance = this;
        _controllers = new Dictionary<string, GUIController> ();
        controllerPrefabMapping = new Dictionary<string, string>();
        // Keys must equal controller class names. A type found neither in the prefab list nor in
        // this table makes the indexer in LoadPrefab throw KeyNotFoundException.
        controllerPrefabMapping["LoadingSpinner"] = "prefabs/LoadingSpinner";
        controllerPrefabMapping["StageMapController"] = "prefabs/AdvStage";
        controllerPrefabMapping["AdvMainPopup"] = "prefabs/AdvMainPopup";
        controllerPrefabMapping["HomeMenu"] = "prefabs/Menu";

        controllerPrefabMapping["AreaController"] = "prefabs/AdvAreaMap"; 
        controllerPrefabMapping["DungeonController"] = "prefabs/AdvDungeon";
        controllerPrefabMapping["BattleController"] = "prefabs/BattleScene";
        controllerPrefabMapping["DiaryItemDetailPopup"] = "prefabs/Pumkin_garden/Popup/PkgDiaryItemDetail"; 
        controllerPrefabMapping["NewMonsterPopup"] = "prefabs/Pumkin_garden/Popup/PkgCachaNewMonster";   
        controllerPrefabMapping["GrowGardenPopup"] = "prefabs/Pumkin_garden/Popup/PkgGrowGarden";   
        controllerPrefabMapping["HoldupPopup"] = "prefabs/Pumkin_garden/Popup/PkgHoldup";   
        controllerPrefabMapping["PumpkinController"] = "prefabs/Pumkin_garden/PrefabPumpkin";
        controllerPrefabMapping["PumpkinTransition"] = "prefabs/Pumkin_garden/PumpkinTransition";
        controllerPrefabMapping["StoryDialogController"] = "prefabs/GlobalStory";
        controllerPrefabMapping["Fusion"] = "prefabs/FusionNew";
        controllerPrefabMapping["MyDeckController"] = "prefabs/MyDeckController";
        controllerPrefabMapping["LodgeController"] = "prefabs/post_box/Lodge";
        controllerPrefabMapping["NewsController"] = "prefabs/post_box/News";
        controllerPrefabMapping["GiftController"] = "prefabs/post_box/Gifts";
        controllerPrefabMapping["DungeonLevelPopup"] = "prefabs/popup/ChooseDifficultyPopup";

        controllerPrefabMapping["SkillPopup"] = "prefabs/popup/SkillPopup";
        controllerPrefabMapping["SkillDetail"] = "prefabs/popup/SkillDetail";
        controllerPrefabMapping["CafeController"] = "prefabs/cafe/Cafe";
        controllerPrefabMapping["FarmerMarketController"] = "prefabs/FarmerMarket/Farmer";
        
        controllerPrefabMapping["ProfileController"] = "prefabs/profile/Profile";
        controllerPrefabMapping["PostController"] = "prefabs/profile/Post";
        controllerPrefabMapping["CollectionController"] = "prefabs/Collection";
        controllerPrefabMapping["DojoController"] = "prefabs/dojo/Dojo";
        controllerPrefabMapping["PvpMainPageController"] = "prefabs/PvP/PvpMainPage";
        controllerPrefabMapping["PvPLockerRoomController"] = "prefabs/PvP/PvPLockerRoom";
        controllerPrefabMapping["PvPBattlePage"] = "prefabs/PvP/BattlePage";
        controllerPrefabMapping["PvPOpponentPopup"] = "prefabs/PvP/PvPOpponentPopup";
        controllerPrefabMapping["InvitePopup"] = "prefabs/cafe/InvitePopup";
        controllerPrefabMapping["PvPLeaderBoard"] = "prefabs/PvP/Leaderboard";
        controllerPrefabMapping["PvPLeaderBoardPagePopup"] = "prefabs/PvP/PvPLeaderBoardPagePopup";
        controllerPrefabMapping["HelpController"] = "prefabs/Help/Help";
        controllerPrefabMapping["SettingController"] = "prefabs/Settings";

        controllerPrefabMapping["StartPageController"] = "prefabs/FirstPage";
        controllerPrefabMapping["BankController"] = "prefabs/bank/Bank";
        controllerPrefabMapping["LoginBonusController"] = "prefabs/LoginBonus";
        controllerPrefabMapping["AnnouncementController"] = "prefabs/post_box/Announce";

        if (DevelopmentSettings.IsDebugUserUid) {
            debugTextStyle.fontStyle = FontStyle.Bold;
            debugTextStyle.normal.textColor = Color.red;
            debugTextStyle.onHover.background = debugTextStyle.hover.background = new Texture2D(2, 2);
            debugTextStyle.padding.left = debugTextStyle.padding.right = debugTextStyle.padding.top = debugTextStyle.padding.bottom = 4;
            // Font size scales 20 by screen width over the 640 design width, so a screen 1280
            // pixels wide gives 40.
            debugTextStyle.fontSize = (int)(20.0f * (Screen.width / k_DesignScreenWidth));
        }
    }
    private void Start() {
        SetDefaultUIRootScale();
        uuid = Utility.GetUniqueID();
    }

    private string uuid;
    void OnGUI() {
        // The tutorial line sits one font height plus 5 pixels below the UID line.
        if (DevelopmentSettings.IsDebugUserUid && UserData.Instance.User != null) {
            GUI.Label(new Rect(50, 10, 200, 30), "UID: " + UserData.Instance.User.uid + ", UUID: " + uuid, debugTextStyle);
            if (UserData.Instance.IsTutorial) {
                GUI.Label(new Rect(50, 10 + debugTextStyle.fontSize + 5, 200, 30), "Place: " + UserData.Instance.User.tutorial_data.current_place_id + " step " + UserData.Instance.User.tutorial_data.current_step_id, debugTextStyle);
            }
        }
    }
    #region Public Methods
    public T GetController<T>(GUIController.GUIType type = GUIController.GUIType.NONE) where T : GUIController {
        // Goes through Instance, so a call on any reference uses the singleton's cache.
        return Instance._GetController<T>(type);
    }
    #endregion Public Methods

    /// <summary>
    /// The design resolution, 640x1136, that ScaleWidth and ScaleHeight are measured against.
    /// </summary>
    private float k_DesignScreenWidth = 640.0f;
    private float k_DesignScreenHeight = 1136.0f;
    private float _fScaleWidth = 1.0f;
    private float _fScaleHeight = 1.0f;
    private int _height = 1136;
    public float ScaleWidth {
        get { return _fScaleWidth; }
    }
    public float ScaleHeight {
        get { return _fScaleHeight; }
    }
    public int ActualHeigh {
        get { return _height; }
    }
    
    public void SetDefaultUIRootScale()
    {
		Transform uiRoot = _UIRoot.transform;
		// Ratios of screen size to design size: a 1080x1920 screen gives 1.6875 and about 1.69.
		_fScaleWidth = Screen.width / k_DesignScreenWidth;
        _fScaleHeight = Screen.height / k_DesignScreenHeight;
        
		// Setting manual, maximum and minimum height to the same value pins the UI root to a
		// 1136-unit virtual height whatever the screen size.
		uiRoot.GetComponent<UIRoot>().manualHeight = 1136;
		uiRoot.GetComponent<UIRoot>().maximumHeight = 1136;
		uiRoot.GetComponent<UIRoot>().minimumHeight = 1136;
    }
	
	public void SetUIRootScaleByHeight(int height)
	{
		Transform uiRoot = _UIRoot.transform;
		// Pins the UI root to the given height in the same way; the scale ratios are left
		// unchanged.
		uiRoot.GetComponent<UIRoot>().manualHeight = height;
		uiRoot.GetComponent<UIRoot>().maximumHeight = height;
		uiRoot.GetComponent<UIRoot>().minimumHeight = height;
	 }

    private T _GetController<T>(GUIController.GUIType type) where T : GUIController {
        string controllerName = typeof(T).Name;
        T controller = null;

        GUIController con;
        // A cached controller is returned at once, so the type argument only has an effect the
        // first time a type is built.
        if (_controllers.TryGetValue(controllerName, out con)) {
            return con as T;
        }
        // Find prefab within all prefabs
        GameObject prefab = SearchCachePrefab<T>();
        // Load prefab from resource if not found
        if (prefab == null) {
            prefab = LoadPrefab(controllerName);
        }

        if (prefab != null) {
            T referenceController = prefab.GetComponent<T>();
            if (referenceController != null) {
                // The override is written on the prefab's component before Instantiate, so the
                // copy inherits it.
                if (type != GUIController.GUIType.NONE) {
                    referenceController.guiType = type;
                }
                GameObject go = Instantiate(prefab) as GameObject;
                // The instance stays inactive until ChangeView, ActiveView or the caller activates
                // it.
                go.SetActive(false);

                GameObject parentPanel = _UIRoot;
                if (referenceController.guiType == GUIController.GUIType.DEFAULT) {
                    parentPanel = _mainPanel;
                }
                else if (referenceController.guiType == GUIController.GUIType.POPUP) {
                    parentPanel = _popups;
                }
                else if (referenceController.guiType == GUIController.GUIType.POPUP_NORMAL) {
                    parentPanel = _popupsNormal;
                }
                // Assigning transform.parent keeps the world transform. The prefab's local
                // position, scale and rotation are therefore copied afterwards, so the instance
                // sits under its new parent as the prefab did.
                go.transform.parent = parentPanel.transform;

                go.transform.localPosition = prefab.transform.localPosition;
                go.transform.localScale = prefab.transform.localScale;
                go.transform.localRotation = prefab.transform.localRotation;

                controller = go.GetComponent<T>();
                if (controller != null) {
                    // Only a found component is cached. Null is returned when no prefab, or no T
                    // on it, was found.
                    _controllers[controllerName] = controller;
                }
                prefab = null;
            }
        }
        return controller;
    }

    GameObject SearchCachePrefab<T>() where T : GUIController{
        GameObject prefab = null;
        // use iterator for memory efficiency
        foreach(GameObject p in prefabs)
        {
            if (p == null) {
                Debug.LogError("Null prefab in GUI controller list, wtf?");
                continue;
            }
            
            T con = p.GetComponent<T>();
            if(con != null)
            {
                prefab = p;
                break;
            }
        }
        return prefab;
    }

    GameObject LoadPrefab(string controllerName) {
        string resourcePath = controllerPrefabMapping[controllerName];
        GameObject prefab = null;
        if (resourcePath != null) {
            prefab = Resources.Load(resourcePath) as GameObject;
        }
        return prefab;
    }
	
	GUIController _currentActiveController;
	public GUIController ActiveController
	{
		get{
			return _currentActiveController;
		}
	}
	
	public void HideView()
	{
		if (_currentActiveController != null) {
			_currentActiveController.gameObject.SetActive(false);
		}
	}
	
	public void ShowView()
	{
		if(_currentActiveController != null){
			_currentActiveController.gameObject.SetActive(true);
		}
	}

	public void ChangeView(IState state)
	{
		GUIController oldController = _currentActiveController;
		if (oldController != null) {
            // Controllers with destroyOnInvisible are uncached and destroyed, so the next request
            // builds a fresh one; the others are only hidden and stay cached for reuse. The
            // removal key is the runtime type name, which matches the cache key only when the
            // controller was fetched by its own class.
            if (oldController.destroyOnInvisible){
                _controllers.Remove(oldController.GetType().Name);
                oldController.gameObject.SetActive(false);
                GameObject.Destroy(oldController.gameObject);
            } else {
                oldController.gameObject.SetActive(false);
            }
		}
		_currentActiveController = null;
		oldController = null;
		// Forces a full garbage collection on every switch, after the old view has been released.
		System.GC.Collect();
		
		GUIController controller = state.getController();
		if (controller != null) {
			controller.gameObject.SetActive(true);
			// The main camera follows the new controller's disableMainCamera. With no controller,
			// the camera is left as it is and no view is active.
			mainCamera.gameObject.SetActive(!controller.disableMainCamera);
		}
		_currentActiveController = controller;
	}

    public void ActiveView(IState state) {
        GUIController con = state.getController();
        if (con != null) {
            // Unlike ChangeView, this neither hides the previous view nor changes
            // ActiveController. The UI root stays visible only for NGUI controllers.
            _UIRoot.SetActive(con.guiType == GUIController.GUIType.NGUI);
            con.gameObject.SetActive(true);
            mainCamera.gameObject.SetActive(!con.disableMainCamera);
        }
    }

    public void DestroyViewController<T>() where T : GUIController {
        GUIController controller;
        string controllerName = typeof(T).Name;
        _controllers.TryGetValue(controllerName, out controller);

        if (controller != null) {
            // A popup's background is removed through PopupManager before its object is destroyed.
            Popup popup = controller.GetComponent<Popup>();
            if(popup != null)
            {
                PopupManager.Instance.DestroyBackground(popup);
            }
            // Removing from prefabs only has an effect when the instance itself was listed there.
            prefabs.Remove(controller.gameObject);
            _controllers.Remove(controllerName);
            GameObject.Destroy(controller.gameObject);
            popup = null;
        }
        controller = null;
        System.GC.Collect();
    }

    public GUIController FindController<T>() where T : GUIController
    {
        GUIController controller;
        string controllerName = typeof(T).Name;
        _controllers.TryGetValue(controllerName, out controller);
        return controller;
    }
    
    public void DestroyViewController(string name) {
        // Uses the cached controller of that name, else looks up by GameObject name among the
        // prefabs, and removes the cache entry by that same name, so both must match.
        GUIController cached;
        _controllers.TryGetValue(name, out cached);
        GameObject obj = cached != null ? cached.gameObject : Instance.FindGameObjectByName(name);
        if (obj != null)
        {
            prefabs.Remove(obj);
            _controllers.Remove(name);
            GameObject.Destroy(obj);
            System.GC.Collect();
        }
    }

    public GameObject FindGameObjectByName(string name) {
        GameObject re = null;
        // Linear search that returns the first GameObject with that name, or null when none
        // matches.
        foreach (GameObject k in prefabs) {
            if (k.name == name)
            {
                re = k;
                break;
            }
        }

        return re;
    }

    public GameObject GetPrefab<T>() where T : GUIController
    {
        string controllerName = typeof(T).Name;
        // Finds the same first match as SearchCachePrefab, without touching the cache or
        // Resources.
        foreach (GameObject prefab in prefabs)
        {
            if (prefab == null) {
                Debug.LogError("Null prefab in GUI controller list, wtf?");
                continue;
            }
        
            T con = prefab.GetComponent<T>();
            if (con != null)
            {
                return prefab;
             }
        }

        return null;
    }
    
    public void DestroyAllPopups() {
        if(_controllers != null) {
            // Iterates a copy of the entries, because removing from _controllers while enumerating
            // it directly would throw.
            foreach(KeyValuePair<string, GUIController> entry in new List<KeyValuePair<string, GUIController>>(_controllers)) {
                GUIController controller = entry.Value;
                // Controllers that are not popups stay cached.
                if(controller.guiType == GUIController.GUIType.POPUP || controller.guiType == GUIController.GUIType.POPUP_NORMAL) {
                    Popup popup = controller.GetComponent<Popup>();
                    if(popup != null)
                    {
                        PopupManager.Instance.DestroyBackground(popup);
                    }
                    prefabs.Remove(controller.gameObject);
                    _controllers.Remove(entry.Key);
                    GameObject.Destroy(controller.gameObject);
                }
            }
        }
    }

    public void ClearLoadingScreen() {
        if (bootLoader != null) {
            GameObject.Destroy(bootLoader);
        }
        if (splashScreen != null) {
            GameObject.Destroy(splashScreen);
        }
    }

    public void DestroyGlobalStory() {
        GUIController controller;
        string controllerName = typeof(StoryDialogController).Name;
        _controllers.TryGetValue(controllerName, out controller);

        if (controller != null) {
            StoryDialogController storyController = controller as StoryDialogController;
            // The dialog is stopped before it goes through the generic destroy path.
            storyController.Stop();
            ViewsManager.Instance.DestroyViewController<StoryDialogController>();
        }
    }

    public void SaveOverlayState() {
        overlayController.SaveOverlayState();
    }
    
    public void RestoreOverlayState() {
        overlayController.RestoreOverlayState();
    }

    public void ShowOverlayBackground(bool isPopup = false, bool showTransition = true) {
        if (isPopup) {
            // isPopup selects the Popup overlay type; otherwise the plain background overlay is
            // used.
            overlayController.ShowOverlay(OverlayController.OverlayType.Popup);
        }
        else {
            overlayController.ShowOverlay(OverlayController.OverlayType.OverlayBackground);
        }
    }

    public void HideOverlayBackground(bool showTransitionEffect = true) {
        overlayController.HideOverlay();
    }

    public OverlayController.OverlayState CurrentOverlayState {
        get { return overlayController.CurrentState; }
    }

    public OverlayController.OverlayType CurrentOverlayType {
        get {return overlayController.CurrentOvelayType;}
    }

    public void ForceHideOverlayBackground() {
    }

    public void ShowLoadingSpiner(bool darken = true, bool textCenter = true) {
        // The loading spinner is itself an overlay type, so HideLoadingSpiner and
        // HideOverlayBackground both end in the same HideOverlay call.
        overlayController.ShowOverlay(OverlayController.OverlayType.Loading, textCenter);
    }
    
    public void HideLoadingSpiner(bool immediate = false) {
        overlayController.HideOverlay();
    }

    public GameObject OverlayBackground {
        get {return overlayController.gameObject;}
    }

    public void ShowNetworkError(MessageBox.OnButtonClick positiveClick, MessageBox.OnButtonClick negativeClick = null, string customMessage = null) {
        // The overlay state is saved before the spinner is hidden, so a later RestoreOverlayState
        // can bring back what was showing.
        SaveOverlayState();
        HideLoadingSpiner();

        string positiveButton = "Retry";
        string negativeButton = "Cancel";
        string message = string.Empty;
        if (customMessage == null) {
            message = LocalizationText.GetText("CONNECTION_ERROR");
        }
        else {
            message = customMessage;
        }

        // With both callbacks null the dialog shows a single "OK" button. With only a positive
        // callback it shows a single "Retry". With a negative callback it shows "Retry" and
        // "Cancel".
        if (negativeClick == null) {
            if (positiveClick == null) {
                positiveButton = "OK";
            }
            negativeButton = string.Empty;
        }
        MessageBox messageBox = MessageBox.Show("Error", message, negativeButton, positiveButton, false, negativeClick, positiveClick);
        // Tapping the background cannot dismiss the dialog; a button must be chosen.
        messageBox.hideOnTapBackground = false;
    }

    public void ShowApiError(ApiError error, MessageBox.OnButtonClick retryClick = null,  MessageBox.OnButtonClick cancelClick = null){
        string message;
        // Codes below 200 get a localized text chosen by code, while codes of 200 and up show the
        // error's own message. Outside production both forms append the code, so a non-production
        // TIMEOUT shows the connection text plus "Error Code: " and the number.
        if(error.code < 200){
            if (DevelopmentSettings.mode == DevelopmentSettings.Mode.PRODUCTION) {
                if (error.code == (int)ApiError.ErrorCode.TIMEOUT)
                {
                    message = LocalizationText.GetText("CONNECTION_ERROR");
                }
                else if (error.code == (int)ApiError.ErrorCode.CONNECTION)
                {
                    message = LocalizationText.GetText("CONNECTION_ERROR");
                }
                else
                {
                    message = LocalizationText.GetText("SOMETHING_WRONG");
                }
            }
            else {
                if (error.code == (int)ApiError.ErrorCode.TIMEOUT || error.code == (int)ApiError.ErrorCode.CONNECTION){
                    message = LocalizationText.GetText("CONNECTION_ERROR") + "\nError Code: " + error.code; 
                }
                else{
                    message = LocalizationText.GetText("SOMETHING_WRONG") + "\nError Code: " + error.code; 
                }
            }
        }
        else { // error code >= 200
            if (DevelopmentSettings.mode == DevelopmentSettings.Mode.PRODUCTION)
            {
                message = error.message;
            }
            else
            {
                message = error.message + "\nError Code: " + error.code;
            }
        }
        // retryClick becomes the positive button and cancelClick the negative one, so passing only
        // a retry callback yields a single "Retry" button.
        Instance.ShowNetworkError(retryClick, cancelClick, message);
    }
    public GameObject hintFinger;
    public void ShowFingerAt(Vector3 position, Vector3 dir)
    {
        if (dir == Vector3.up)
        {
            dir = Vector3.zero;
        }
        // The finger must have a first child with a child named "GameObject" that carries
        // NcCurveAnimation; here that animation is switched on.
        hintFinger.transform.GetChild(0).FindChild("GameObject").gameObject.GetComponent<NcCurveAnimation>().enabled = true;
        // This overload places the finger in its parent's local space, while ShowFingerAtGlobal
        // uses world space.
        hintFinger.transform.localPosition = position;

        hintFinger.SetActive(true);
    }

    public void ShowFingerAtGlobal(Vector3 position, Vector3 dir)
    {
        if (dir == Vector3.up)
        {
            dir = Vector3.zero;
        }
        hintFinger.transform.GetChild(0).FindChild("GameObject").gameObject.GetComponent<NcCurveAnimation>().enabled = true;
        hintFinger.transform.position = position;

        hintFinger.SetActive(true);
    }

    public void ShowFingerAt(GameObject go, Vector3 dir, float z)
    {
        if (dir == Vector3.up)
        {
            dir = Vector3.zero;
        }
        // The world position set first is replaced by the target's localPosition with z swapped
        // in, applied in the finger's parent space. A target at local (10, 20, 0) with z -5 puts
        // the finger at (10, 20, -5).
        Vector3 position = go.transform.position;
        hintFinger.transform.position = position;
        hintFinger.transform.GetChild(0).FindChild("GameObject").gameObject.GetComponent<NcCurveAnimation>().enabled = true;
        Vector3 localPosition = go.transform.localPosition;
        localPosition.z = z;
        hintFinger.transform.localPosition = localPosition;
        hintFinger.SetActive(true);
    }

    public void HideFinger()
    {
        // Pausing stops a looping MoveHintFinger tween, and MoveHintFinger resumes it on its next
        // call.
        iTween.Pause(hintFinger);
        hintFinger.SetActive(false);
    }

    public void MoveHintFinger(Vector3 fromPos, Vector3 toPos, bool isLoop = false)
    {
        if (!hintFinger.activeSelf)
        {
            // A hidden finger is first shown at fromPos, treated as a local position.
            ShowFingerAt(fromPos, Vector3.up);
        }
        // The curve animation is switched off so it does not run alongside the move tween.
        hintFinger.transform.GetChild(0).FindChild("GameObject").gameObject.GetComponent<NcCurveAnimation>().enabled = false;
        // Starts from fromPos in world space while keeping the finger's current z.
        hintFinger.transform.position = new Vector3(fromPos.x, fromPos.y, hintFinger.transform.position.z);
        // Moves to toPos over 1.5 seconds with ease-in sine, jumping back to the start after each
        // cycle.
        iTween.MoveTo(hintFinger, iTween.Hash("x", toPos.x, "y", toPos.y, "time", 1.5f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.easeInSine));
        iTween.Resume(hintFinger);
    }
}
