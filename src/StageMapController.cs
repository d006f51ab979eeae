using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Runtime.InteropServices;

using UnityEngine;

public class StageMapController : GUIController {
	public float dotAppearDelay = 0.05f;
	public float dotAnimationPeriod = 1.0f;
	public float dotSpacing = 30.0f;
    protected const string DATA_FILE_HEADER = "SM";
    protected const int DATA_FILE_VERSION = 1;
    protected const float CAMERA_MASS = 1f;
    protected const float CAMERA_STIFFNESS = 80f;
    protected const float CAMERA_DAMPING = 20f;
    private const float CAMERA_MOVE_NO_CLICK = 2f;
    private const float CAMERA_DURATION_MOVE = 1.0f;
    public enum BackgroundSize { stretch, scale, original };
    public enum SpritePosition { stretch, scale, original };
    public enum SpriteSize { scaleXN, scale, original };

    public enum StageMapEvent {
        DUNGEON_CLEARED = 2,
        STAGE_CLEARED = 3,
        DECK_CHANGED = 10,
        BACK_VILLAGE = 11,
        BACK_AREA = 12,
        ENTER_DUNGEON = 13,
        SHOW_POPUP = 20,
        FINISHED_GLOBAL_STORY,
    }
    public enum States {
        NONE = 0,
        PLAY_GLOBAL_STORY,
        BUILD_MAP,
        STARTED,
        ANIMATION,
        SCROLL,
        READY,
        LOADING,
        CHOOSE_DUNGEON_LEVEL,
        SHOW_CANDY_HUNTING,
    };
    public const int NODE_HOME_TYPE = 0;
    public const int NODE_EVENT_TYPE = 2;
    public const int NODE_PVP_TYPE = 3;
    public const int NODE_JUNCTION_TYPE = 7;
    private const int DOT_MATERIAL_COUNT = 4;
    private const float DOT_SPACING_MINIMUM = 5.0f;
    private const float BEZIER_STEP_MINIMUM = 0.01f;
    [Serializable]
    public class Node {
        public enum State {
            locked,
            unlocked,
            opening,
            opened,
            invisible,
        };
        public int id;
        public int type;
        public Vector2 position;
        public List<Path> pathList;
        private StageController _controller;
        public State state;

        public Node() { }

        public StageController Controller {
            get { return _controller; }
            set { _controller = value; }
        }

        public void CalculateStatus(StageMap stageMap)
        {
			if (type == NODE_JUNCTION_TYPE) {
				return;
			} else if (type == NODE_HOME_TYPE) {
				state = State.opened;
			} else if (type == NODE_PVP_TYPE) {  // pvp 아이콘의 대표 상태를 결정하기 위해.
				state = stageMap.IsClear ? State.opened : State.invisible;
			} else if (type == NODE_EVENT_TYPE) {
				// Events are just placed in the map to provide animation path. Anyways, still need the state value.
				state = State.invisible;
			} else {        // MAP_NODE_LINE_Y_TYPE		MAP_NODE_LINE_X_TYPE		MAP_NODE_LINE_AREA_TYPE
				if (Controller.Stage.status != 0) {
					state = State.opened;
				} else {
					state = State.locked;
				}
			}
        }
    }
    public class Path {
        public enum State {
            hide,
            animation,
            show,
        }
        public Node nodeFirst;
        public Node nodeLast;
        public List<Vector2> innerControlPointList;
        public int spriteIndexFirst;
        public int spriteIndexFirstOpened;
        public int spriteIndexLast;
        public int spriteIndexLastOpened;

        public int checkID;
        public State state;
        public Path() { }
        public void resetSpriteIndex() {
            spriteIndexFirstOpened = spriteIndexFirst;
            spriteIndexLastOpened = spriteIndexLast;
        }
        public void setState(State state, List<GameObject> spritePool) {
            for (int index = spriteIndexFirst; index < spriteIndexLast; index++) {
                if (state == State.hide) {
                    spritePool[index].SetActive(false);
                }
                else if (state == State.show) {
                    spritePool[index].SetActive(true);
                    if (this.state == State.animation) GUIHelper.SetUISprite(spritePool[index], "dot0");
                }
            }
            this.state = state;
        }
        public void UpdateState(List<GameObject> spritePool) {
            setState(state, spritePool);
        }
        public void CalculateStatus() {
            this.state = State.hide;
            if (nodeFirst.Controller.Stage != null && nodeLast.Controller.Stage != null) {
                if (IsAnimationPath(nodeFirst, nodeLast)) {
                    this.state = State.animation;
                }
                else if (nodeFirst.Controller.Stage.IsActive(Stage.StateMask.OPENED)
                    && nodeLast.Controller.Stage.IsActive(Stage.StateMask.OPENED)) {
                    this.state = State.show;
                }
            } else if (nodeFirst.state == Node.State.opened && nodeLast.state == Node.State.opened) {
                this.state = State.show;
            }
        }

        private bool IsAnimationPath(Node first, Node last) {
            bool result = false;
            if ((first.state == Node.State.opened) && (last.state == Node.State.opened)) {
                if (((!first.Controller.Stage.IsActive(Stage.StateMask.ENTER))
                     && (last.Controller.Stage.status == (int)Stage.StateMask.ALL))
                    || ((!last.Controller.Stage.IsActive(Stage.StateMask.ENTER))
                        && (first.Controller.Stage.status == (int)Stage.StateMask.ALL)))
                {
                    result = true;
                }
            }
            return result;
        }
    }
    protected struct CheckID {
        private static int _id;
        public static int id {
            get { return ++_id; }
        }
    }
    private struct Convert {
        private static Union union;

        public static int FloatToInt(float floatValue) {
            union.floatValue = floatValue;
            return union.intValue;
        }

        [StructLayout(LayoutKind.Explicit)]
        private struct Union {
            [FieldOffset(0)]
            public int intValue;
            [FieldOffset(0)]
            public float floatValue;
        }
    }
    private int signatureScreen;
    private int signaturePath;
    protected int screenDesignWidth = 640;
    protected int screenDesignHeight = 1136;
    public float screenWidth;
    public float screenHeight;    
	private UIRoot uiRoot2D;
    protected float cameraScale;
    protected float cameraForce;
    protected float cameraSpeed;
    protected float cameraPosition;
    protected float cameraPositionMax;
    protected int cameraPageTarget;
    protected List<Node> nodeList;
    protected List<Path> pathList = new List<Path>();
	protected List<Path> animationPaths = new List<Path>();
    private float dotSize = 30.0f;
    private float nodeSize = 150.0f;
    private float nodeOpeningTime;
    private float ratioWidth;
    private float ratioHeight;
    private Vector2[] controlPointPool;
    protected Vector3 mousePosition;
    protected float bezierStep = 0.05f;
    protected Dictionary<GameObject, object> touchReferences;
    protected Dictionary<object, GameObject> nodeReferences = new Dictionary<object, GameObject>();
    protected object touchObject;
    protected float touchTime;
    protected const float MOUSE_POSITION_FILTER_COEFFICIENT = 0.5f;
    protected const float SINGLE_CLICK_DURATION = 0.2f;
    // 최초 진입시에만 캔디헌팅 뉴스 보여줌 (임시방편으로 PlayerPrefs 사용)
    public const string ENTERED_CANDY_EVENT_KEY = "ENTERED_CANDY_EVENT";
    private const float NOISE_THREAHOLD = 30f;

    private int pageIndicatorFirstSpriteIndex;
    private int pageIndicatorCurrentIndex;
    private Material backgroundMaterial;
    private List<int> backgroundIDList;
    private BackgroundSize backgroundSize;
    protected Vector2 backgroundSizeMax;
    private Vector3 backgroundScale;
    private Vector3 vectorScale;

    public GameObject stageRootObject;
    public SpriteSize spriteSize;
    private SpritePosition spritePosition;
    private Vector2 spritePositionScale;
    protected List<GameObject> spritePool;
    protected int spriteCount;
    public GameObject _container;
    public GameObject _prefab;
    private List<GameObject> _nodes;
    public GameObject spritePrefab;
    public GameObject _background;
    public GameObject _pageIndicatorGroup;
    public GameObject scrollObject;
    public GameObject backButton;
    public GameObject candyRewardPointGO;
    public UIBaseButton candyBonusRateButton;
	public UILabel candyPointLabel;

    private bool isInitialize;
	
	private float fScale = 1f;

	public AdvMainPopup popupController;
    [HideInInspector]
    public bool isScrollLocked;
    private bool isPlayedGlobalStory;
    private Dungeon _dungeon;
    private DungeonStatus dungeonLevel;
    public GameObject container;

    public GameObject backToArea;

    public RewardPopup candyNewsPopupComponent;
    private RewardPopup candyNewsPopup;
    protected Sprite spriteStage;

    public float oldOrthographicSize = 1f;

	private StageMap _stageMap;

    protected bool isEditMode;
    private Node _currentNode;
    private Node _homeNode;
    private Path currentAnimationPath;
    private Node currentOpeningNode;
    private int currentAnimNode;
    private int startPage;
    public GameObject _dot;
    [HideInInspector]
    public StageController lastExpandNode;
    public bool isTutorial;
    public int tutorialMode;
    private States currentState;
    private States previousState;
    private States savedState;

    public static float cameraRatio = 1f;
	
    public StageMap stageMap {
        get { return _stageMap; }
    }

    public Dungeon CurrentDungeon {
        get { return _dungeon; }
    }

    public Stage CurrentStage
    {
        get
        {
            Stage stage = null;
            if (this._currentNode != null) stage = this._currentNode.Controller.Stage;
            return stage;
        }
    }
	
	public bool Initialized {
		get { return isInitialize; }
	}

    public void ShowStage(bool bShow) {
        stageRootObject.gameObject.SetActive(bShow);
    }

    // Anything that has to be done in each state should be placed inside this method so that it can be redo once the
    // map is reloaded after some change.
    private void setState(States state) {
        previousState = currentState;
        currentState = state;
        if (!IsTutorial) GUIHelper.EnableWidgetButton(backButton, (currentState == States.READY), false);
        if ((_stageMap.area_id == 2) && (!_stageMap.IsClear) || isTutorial) {
            //캔디헌팅 튜토리얼 조건을 만족하면 BackArea버튼으로 튜토리얼을 보여준다.
            if (tutorialMode == 3 && UserData.Instance.User.tutorial_data.current_step_id >= 3)
            {
                backToArea.SetActive(true);
                backToArea.transform.FindChild("Finger").gameObject.SetActive(true);
            }
            else
            {
                backToArea.SetActive(EventManager.Instance.HasEvent);
            }
        } else {
            backToArea.SetActive(currentState == States.READY);
        }

        if (currentState == States.ANIMATION) {
            isScrollLocked = true;
        } else {
            isScrollLocked = (currentState == States.PLAY_GLOBAL_STORY);
        }
    }

    
    private void SaveState() {
        savedState = currentState;
    }

    private void RestoreState() {
        if (savedState != States.NONE) {
            if (savedState == States.STARTED) {
                currentAnimNode = 0;
                if (!this.NextAnimation()) {
                    setState(States.READY);
										
					if(!this.isTutorial)
						ReopenAdvMainPopup();
                } else {
                    setState(States.ANIMATION);
                }
            } else {
                setState(savedState);
            }
        } else {
            Debug.LogWarning("No state to restore");
        }
    }

    public States CurrentState {
        get { return currentState; }
    }
	
    public void ClearMap() {
        if (spritePool != null) spritePool.Clear();
        GUIHelper.DestroyChild(_container);
        currentAnimNode = 0;
        startPage = 0;
    }
	
	private Stage FindStage(int _id) {
		IEnumerable<Stage> stages = _stageMap.stages.Where(x => ((x != null) && (x.stage_id == _id)));
		Stage stage = stages.FirstOrDefault();
		return stage;
    }
	
    private Node FindNode(int _id) {
        IEnumerable<Node> nodes = nodeList.Where(x => ((x != null) && (x.id == _id)));
        Node node = null;
        if (nodes.Count() > 0) {
            node = nodes.FirstOrDefault();
        }
        return node;
    }

    private GameObject FindGameObject(Node node) {
        GameObject go = null;
        KeyValuePair<GameObject, object> pair = touchReferences.Where(x => (x.Value == node)).FirstOrDefault();
        go = pair.Key;
        return go;
    }
    
    protected virtual void Awake() {
        _nodes = new List<GameObject>();
        guiType = GUIType.DEFAULT;
    }
	
    private void OnDisable() {
        if (popupController != null) {
            popupController.onRecover -= OnRecover;
        }
    }
    protected virtual void Update() {
        if (!isInitialize) {
            return;
        }
        cameraForce = 0;
        if (currentState == States.READY && !isScrollLocked) {
            cameraForce = 0;
            if (Input.GetMouseButtonDown(0)) {
                mousePosition = Input.mousePosition;
            } else if (Input.GetMouseButton(0)) {
                Vector3 filteredMousePosition = (mousePosition * MOUSE_POSITION_FILTER_COEFFICIENT) + (Input.mousePosition * MOUSE_POSITION_FILTER_COEFFICIENT);
                float dist = (mousePosition - filteredMousePosition).x / cameraScale;

                if (Time.deltaTime > 0) {
                    cameraForce += (((dist / Time.deltaTime) - cameraSpeed) * CAMERA_MASS) / Time.deltaTime;
                }
                mousePosition = filteredMousePosition;
            } else if (Input.GetMouseButtonUp(0)) {
                float cameraMomentum = cameraSpeed * CAMERA_MASS;
                if (cameraMomentum > screenWidth * uiRoot2D.pixelSizeAdjustment) {
                    cameraPageTarget++;
                    if (cameraPageTarget >= _stageMap.page) {
                        cameraPageTarget--;
                    }
                } else if (cameraMomentum < -screenWidth * uiRoot2D.pixelSizeAdjustment) {
                    cameraPageTarget--;
                } else {
                    cameraPageTarget = Mathf.RoundToInt(cameraPosition / screenWidth / uiRoot2D.pixelSizeAdjustment);
                }

                cameraPageTarget = Mathf.Clamp(cameraPageTarget, 0, backgroundIDList.Count - 1);
            } else {
                cameraForce += (((cameraPageTarget * screenWidth * uiRoot2D.pixelSizeAdjustment) - cameraPosition) * CAMERA_STIFFNESS) - (cameraSpeed * CAMERA_DAMPING);
            }
        } else {
            cameraForce += (((cameraPageTarget * screenWidth * uiRoot2D.pixelSizeAdjustment) - cameraPosition) * CAMERA_STIFFNESS) - (cameraSpeed * CAMERA_DAMPING);
        }

        if (cameraForce != 0) {
            cameraSpeed += (cameraForce * Time.deltaTime) / CAMERA_MASS;
            cameraPosition += cameraSpeed * Time.deltaTime;
            if (cameraPosition < 0) {
                cameraPosition = 0;
            } else if (cameraPosition > cameraPositionMax) {
                cameraPosition = cameraPositionMax;
            }
            scrollObject.transform.localPosition = new Vector3(-cameraPosition, 0, scrollObject.transform.localPosition.z);
            UpdatePageIndicators();
        }

        switch (currentState) {
            case States.ANIMATION:
                UpdateAnimationPath();
                break;
            case States.SCROLL:
                if (Mathf.Abs((cameraPageTarget * screenWidth * uiRoot2D.pixelSizeAdjustment) - cameraPosition) <= NOISE_THREAHOLD) {
                    RestoreState();
                }
                break;
        }
    }
	
    // page에 대해서 페이지 이동 (튜토리얼 시작시 최초 진입 위치)
    public void SetPage(int page) {
        cameraPosition = page * screenWidth * uiRoot2D.pixelSizeAdjustment;
        scrollObject.transform.localPosition = new Vector3(-cameraPosition, 0, scrollObject.transform.localPosition.z);
    }

    protected bool SetupDisplay() {
        uiRoot2D = ViewsManager.Instance._UIRoot.GetComponent<UIRoot>();
        screenDesignWidth = Screen.width;
        screenDesignHeight = Screen.height;
        dotSpacing = Mathf.Max(dotSpacing, DOT_SPACING_MINIMUM);
        bezierStep = Mathf.Max(bezierStep, BEZIER_STEP_MINIMUM);

        ratioWidth = (float)Screen.width / (float)screenDesignWidth;
        ratioHeight = (float)Screen.height / (float)screenDesignHeight;

        float ratioHeightWidthMin = Mathf.Min(ratioWidth, ratioHeight);

        cameraRatio = ratioHeightWidthMin;
        
        fScale = cameraRatio;
        vectorScale = Vector3.one * fScale;

        switch (spriteSize) {
            case StageMapController.SpriteSize.scaleXN:
                cameraScale = (ratioHeightWidthMin >= 1.0f) ? Mathf.RoundToInt(ratioHeightWidthMin) : 1.0f / (Mathf.RoundToInt((1.0f / ratioHeightWidthMin)));
                break;
            case StageMapController.SpriteSize.scale:
                cameraScale = ratioHeightWidthMin;
                break;
            default: // .original
                cameraScale = 1f;
                break;
        }

		cameraScale = ratioHeightWidthMin;

        screenWidth = (float)Screen.width / cameraScale;
        screenHeight = (float)Screen.height / cameraScale;
        cameraPosition = camera.transform.position.x / camera.orthographicSize;

        camera.orthographicSize = ((float)Screen.height * uiRoot2D.pixelSizeAdjustment) / (2f * cameraScale);

        cameraPosition *= camera.orthographicSize;

        cameraPositionMax = Mathf.Min(((float)(backgroundIDList.Count - 1) * screenWidth),
                                      ((float)(_stageMap.page - 1) * screenWidth));  // Limiting camera position after the last game page
        cameraPositionMax *= uiRoot2D.pixelSizeAdjustment;
        cameraPageTarget = GetPageIndicatorCurrent();

        spritePosition = StageMapController.SpritePosition.original;

        switch (spritePosition) {
            case StageMapController.SpritePosition.stretch:
                spritePositionScale = new Vector2(ratioWidth / cameraScale, ratioHeight / cameraScale);
                break;
            case StageMapController.SpritePosition.scale:
                spritePositionScale = new Vector2(ratioHeightWidthMin / cameraScale, ratioHeightWidthMin / cameraScale);
                break;
            default: // .original
                spritePositionScale = new Vector2(1f / cameraScale, 1f / cameraScale);
                break;
        }
        switch (backgroundSize) {
            case StageMapController.BackgroundSize.stretch:
                backgroundSizeMax = new Vector2((float)screenDesignWidth, (float)screenDesignHeight);
                backgroundScale = new Vector3((ratioWidth / cameraScale), (ratioHeight / cameraScale), 1f);
                break;
            case StageMapController.BackgroundSize.scale:
                backgroundSizeMax = new Vector2((float)Screen.width / ratioHeightWidthMin, (float)Screen.height / ratioHeightWidthMin);
                backgroundScale = new Vector3((ratioHeightWidthMin / cameraScale), (ratioHeightWidthMin / cameraScale), 1f);
                break;
            default: // StageMapController.BackgroundSize.original
                backgroundSizeMax = new Vector2((float)Screen.width, (float)Screen.height);
                backgroundScale = new Vector3((1f / cameraScale), (1f / cameraScale), 1f);
                break;
        }
        backgroundSizeMax *= uiRoot2D.pixelSizeAdjustment;

        // Create page indicator
        SetupPageIndicator();
        UpdatePageIndicators(true);

        return (true);
    }
	
    public Vector2 ConvertMapToCamera(Vector2 position) {
        int page1 = Mathf.FloorToInt((position.x / screenDesignWidth) + 0.5f);
        float offset_x = position.x - (page1 * screenDesignWidth);

        return new Vector2((page1 * screenWidth) + (offset_x * spritePositionScale.x), position.y * spritePositionScale.y);
    }
	
    public Vector2 ConvertCameraToMap(Vector2 position) {
        int page1 = Mathf.FloorToInt((position.x / screenWidth) + 0.5f);
        float offset_x = position.x - (page1 * screenWidth);

        return new Vector2((page1 * screenDesignWidth) + (offset_x / spritePositionScale.x), position.y / spritePositionScale.y);
    }

	private void LoadStageMap(string fileName, UserData.OnFinishFetch fetchResult) {
		// load map data from local resource or asset bundle
		TextAsset textAsset = null;
		if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
			textAsset = Resources.Load("StageMap/" + fileName) as TextAsset;

			if (textAsset == null)
				fetchResult(false);
			else
			{
				fetchResult(CreateStageMapWithData(textAsset));
			}
		}
		else {
			ResourceManager.Load<TextAsset>("StageMap", fileName,
				(string url, object result) => {
					textAsset = result as TextAsset;

					if (textAsset == null)
						fetchResult(false);
					else
					{
						fetchResult(CreateStageMapWithData(textAsset));
					}
				},
				(string url, object error) => {
					fetchResult(false);
				});
		}
	}

    public bool CreateStageMapWithData(TextAsset textAsset)
    {
        bool result = true;
		// load stage map from resource
        try {
            using (Stream stream = new MemoryStream(textAsset.bytes)) {
                BinaryReader binaryReader = new BinaryReader(stream);

                string headerString = binaryReader.ReadString();
                if (headerString.CompareTo(DATA_FILE_HEADER) != 0) {
                    throw new ApplicationException("Invalid data file format (wrong header)!");
                }
                
                int dataFileVersion = binaryReader.ReadInt32();
                if (dataFileVersion != DATA_FILE_VERSION) {
                    throw new ApplicationException("Invalid data file version!");
                }

                screenDesignWidth = binaryReader.ReadInt32();
                screenDesignHeight = binaryReader.ReadInt32();
                backgroundSize = (StageMapController.BackgroundSize)( binaryReader.ReadInt32() );
                spriteSize = (StageMapController.SpriteSize)( binaryReader.ReadInt32() );
                spritePosition = (StageMapController.SpritePosition)( binaryReader.ReadInt32() );
                dotAppearDelay = binaryReader.ReadSingle();
                dotAnimationPeriod = binaryReader.ReadSingle();
                dotSpacing = binaryReader.ReadSingle();
                bezierStep = binaryReader.ReadSingle();

                int backgroundIDListCount = binaryReader.ReadInt32();
                if (backgroundIDListCount == 0) {
                    backgroundIDList = null;
                } else {
                    backgroundIDList = new List<int>(backgroundIDListCount);
                    for (; backgroundIDListCount-- > 0; ) {
                        int backgroundID = binaryReader.ReadInt32();
                        backgroundIDList.Add(backgroundID);
                    }
                }
                
                int nodeListCount = binaryReader.ReadInt32();
                nodeList = new List<Node>(nodeListCount);
                for (; nodeListCount-- > 0; ) {
                    int nodeID = binaryReader.ReadInt32();
                    int nodeType = binaryReader.ReadInt32();
                    float nodePositionX = binaryReader.ReadSingle();
                    float nodePositionY = binaryReader.ReadSingle();
                    nodeList.Add(new Node { id = nodeID, type = nodeType, position = new Vector2(nodePositionX, nodePositionY) });
                }

                pathList.Clear();
                int pathListCount = binaryReader.ReadInt32();
                for (; pathListCount-- > 0; ) {
                    Node nodeFirst = nodeList[binaryReader.ReadInt32()];
                    Node nodeLast = nodeList[binaryReader.ReadInt32()];
                    int innerControlPointCount = binaryReader.ReadInt32();
                    List<Vector2> innerControlPointList;
                    if (innerControlPointCount == 0) {
                        innerControlPointList = null;
                    } else {
                        innerControlPointList = new List<Vector2>(innerControlPointCount);

                        for (; innerControlPointCount-- > 0; ) {
                            float innerControlPointX = binaryReader.ReadSingle();
                            float innerControlPointY = binaryReader.ReadSingle();
                            innerControlPointList.Add(new Vector2(innerControlPointX, innerControlPointY));
                        }
                    }
                    Path newPath = new Path { nodeFirst = nodeFirst, nodeLast = nodeLast, innerControlPointList = innerControlPointList };
                    pathList.Add(newPath);
                    if (nodeFirst.pathList == null) {
                        nodeFirst.pathList = new List<Path>() { newPath };
                    } else {
                        nodeFirst.pathList.Add(newPath);
                    }
                    if (nodeLast.pathList == null) {
                        nodeLast.pathList = new List<Path>() { newPath };
                    } else {
                        nodeLast.pathList.Add(newPath);
                    }
                }
            }
        } catch (Exception) {
            nodeList = null;
            result = false;
        }

        return result;
    }
	
    protected void ChangeAllNodesState(Node.State state) {
        if (nodeList != null) {
            int checkID = CheckID.id;
            foreach (Node node in nodeList) {
                if ((node.type == NODE_HOME_TYPE) && (state == Node.State.locked)) {
                    node.state = Node.State.unlocked;
                }
                else {
                    node.state = state;
                }

                bool opened = (state == Node.State.opened);
                if (node.pathList != null) {
                    foreach (Path path in node.pathList) {
                        if (path.checkID != checkID) {
                            path.checkID = checkID;
                            path.spriteIndexFirstOpened = path.spriteIndexFirst;
                            for (int i = path.spriteIndexFirst; i < path.spriteIndexLast; i++) {
                                spritePool[i].SetActive(opened);
                            }
                            path.spriteIndexLastOpened = opened ? path.spriteIndexFirst : path.spriteIndexLast;
                        }
                    }
                }
            }
        }
    }
	
    private void AnimateStageMap() {
        // Pulsing dot color
        for (int dotMaterialIndex = 1; dotMaterialIndex <= DOT_MATERIAL_COUNT; dotMaterialIndex++) {
            float colorComponent = 0.8f + (0.2f * Mathf.Sin((Time.time * 2f * Mathf.PI / dotAnimationPeriod) - (dotMaterialIndex * 2 * Mathf.PI / DOT_MATERIAL_COUNT)));
			Sprite.SetMaterialColor(dotMaterialIndex, new Color(colorComponent, colorComponent, colorComponent, 1.0f));
        }
        
        // Node opening animation
        if (Time.time > nodeOpeningTime && nodeList != null) {
            nodeOpeningTime = Time.time + this.dotAppearDelay;
            foreach (Node node in nodeList) {
                if (node.state != Node.State.opening) continue;
                bool allPathOpened = true;
                if (node.pathList != null) {
                    foreach (Path path in node.pathList) {
                        if (path.spriteIndexFirstOpened < path.spriteIndexLastOpened) {
                            if (node == path.nodeFirst) {
                                spritePool[path.spriteIndexFirstOpened++].SetActive(true);
                            } else {
                                spritePool[--path.spriteIndexLastOpened].SetActive(true);
                            }
                            allPathOpened = false;
                        } else {
                            Node neighbourNode = (node == path.nodeFirst) ? path.nodeLast : path.nodeFirst;
                            if (neighbourNode.type == NODE_JUNCTION_TYPE && neighbourNode.state != Node.State.opened)
                            {
                                neighbourNode.state = Node.State.opening;
                            }
                            else if (neighbourNode.state == Node.State.locked)
                            {
                                neighbourNode.state = Node.State.unlocked;
                            }
                        }
                    }
                }
                if (allPathOpened) {
                    node.state = Node.State.opened;
                }
            }
        }
    }
	
    protected void RegisterTouch(GameObject sprite, object reference) {
		touchReferences.Add(sprite, reference);
    }

    protected virtual void DisplayBackground(int backgroundIndex, UserData.OnFinishFetch fetchResult) {
        Texture stageMapTexture = null;

        // load background map image from local resource or asset bundle
        string resourceName = string.Format("{0}-{1}", _stageMap.area_id, backgroundIDList[backgroundIndex]);
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            stageMapTexture = Resources.Load("StageMapBkgImage/" + resourceName) as Texture;

            if (stageMapTexture == null) {
                Debug.LogError("Could not load the background ID #" + backgroundIDList[backgroundIndex] + "!");
            }
            else {
                CreateBackground(stageMapTexture, backgroundIndex);
            }
            fetchResult(stageMapTexture != null);
        }
        else {
            resourceName = string.Format("{0}-{1}", _stageMap.area_id, backgroundIDList[backgroundIndex]);
            ResourceManager.Load<Texture>("StageMapBkgImage", resourceName,
                (string url, object result) => {
                    stageMapTexture = result as Texture;
                    if (stageMapTexture == null)
                    {
                        Debug.LogError("Could not load the background : " + resourceName);
                    }
                    else {
                        CreateBackground(stageMapTexture, backgroundIndex);                        
                    }
                    fetchResult(stageMapTexture != null);
                },
                (string url, object fault) => {
                    Debug.LogError("Could not load the background : " + resourceName);
                }
            );
        }
    }

    private void CreateBackground(Texture texture, int backgroundIndex) {
        GameObject background = new GameObject("Page" + backgroundIndex);
        UITexture sp = background.AddComponent<UITexture>();
        sp.material = new Material(Shader.Find("Unlit/Texture_02"));
        sp.mainTexture = texture;
        background.transform.parent = this._background.transform;
        Vector3 pos = new Vector3(backgroundSizeMax.x * backgroundIndex, 0, 50f);
        sp.cachedTransform.localPosition = pos;
        sp.cachedTransform.localScale = new Vector3(screenWidth * uiRoot2D.pixelSizeAdjustment, screenHeight * uiRoot2D.pixelSizeAdjustment, 1f);
    }

    private void CreateBackground(Material material, int backgroundIndex) {
		
        GameObject go;
        Vector3 pos = new Vector3(backgroundSizeMax.x * backgroundScale.x * backgroundIndex, 0f, 5f);

        if (spriteCount < spritePool.Count) {
            go = spritePool[spriteCount];
            go.transform.parent = null;
            go.transform.localPosition = pos;
			Sprite.Modify(go, material, backgroundSizeMax);
            go.SetActive(true); // canvas is disabled
            BoxCollider bc = go.GetComponent<BoxCollider>();
            if (bc != null) bc.enabled = false;
        } else {
			go = Sprite.Create(material, pos, backgroundSizeMax);
            spritePool.Add(go);
        }
		
        go.transform.localScale = backgroundScale;
        go.transform.parent = this._background.transform;
        spriteCount++;
    }

    protected int GetPageIndicatorCurrent() {
        return Mathf.Clamp(Mathf.RoundToInt(cameraPosition / screenWidth / uiRoot2D.pixelSizeAdjustment), 0, this.backgroundIDList.Count - 1);
    }

    private int GetPage(float position) {
        return Mathf.Clamp(Mathf.RoundToInt(position / screenWidth / uiRoot2D.pixelSizeAdjustment), 0, this.backgroundIDList.Count - 1);
    }

    protected void UpdatePageIndicators(bool forceUpdate = false) {
        int pageIndicatorCurrentIndex = GetPageIndicatorCurrent();

        if ((this.pageIndicatorCurrentIndex != pageIndicatorCurrentIndex) || forceUpdate) {
            foreach (Transform pageIndicator in _pageIndicatorGroup.transform) {
                GUIHelper.SetUISprite(pageIndicator.GetChild(0).gameObject, "page_other");
            }

            GUIHelper.SetUISprite(_pageIndicatorGroup.transform.GetChild(pageIndicatorCurrentIndex).GetChild(0).gameObject, "page_current");

            this.pageIndicatorCurrentIndex = pageIndicatorCurrentIndex;
        }
    }

    private void SetupPageIndicator() {
		if (_stageMap.page <= 1)
		{
			_pageIndicatorGroup.SetActive(false);
			return;
		}
		
		for(int i=0, cnt=_pageIndicatorGroup.transform.GetChildCount();i<cnt;i++)
		{
			Transform child = _pageIndicatorGroup.transform.GetChild(i);
			if (i < _stageMap.page)
				child.gameObject.SetActive(true);
			else
				child.gameObject.SetActive(false);
		}
		
		Vector3 pos = _pageIndicatorGroup.transform.localPosition;
		pos.x = -dotSize * this.backgroundIDList.Count / 2.0f;
		_pageIndicatorGroup.transform.localPosition = pos;
    }
	
    private GameObject DisplayNode(Node node) {
        Vector3 pos = ConvertMapToCamera(node.position);
        bool isPvpNode = (node.type == NODE_PVP_TYPE);
        GameObject go = Instantiate(isPvpNode ? Resources.Load("prefabs/PvP/ArenaIcon") : _prefab) as GameObject;			  
        go.transform.localScale = new Vector3(_prefab.transform.localScale.x, _prefab.transform.localScale.y, _prefab.transform.localScale.z);
        go.transform.parent = _container.transform;
        pos.x += nodeSize / 2.0f;
        go.name = node.id.ToString();
        go.transform.position = pos;

        // target point
        StageController point = go.GetComponent<StageController>();
		point.initWithData(node, FindStage(node.id), this);
        point.OnStageSelected += new Action<StageController>(OnTouchPointStage);
        node.Controller = point;

        RegisterTouch(go, node);
        return go;
    }
	
    private Vector2 GetPathPoint(Path path, float t) {
        if (path == null) {
            Debug.LogError("There is no path!");
            return Vector2.zero;
        }
        float _t = Mathf.Clamp(t, 0f, 1f);
        float _1s = (1f - _t);
        if (path.innerControlPointList == null || path.innerControlPointList.Count == 0) {
            return (_1s * path.nodeFirst.position) + (_t * path.nodeLast.position);
        } else {
            if (controlPointPool == null || controlPointPool.Length < path.innerControlPointList.Count + 1) {
                controlPointPool = new Vector2[path.innerControlPointList.Count + 1];
            }
            
            int count = 0;
            controlPointPool[count] = (_1s * path.nodeFirst.position) + (_t * path.innerControlPointList[count]);
            while (++count < path.innerControlPointList.Count) {
                controlPointPool[count] = (_1s * path.innerControlPointList[count - 1]) + (_t * path.innerControlPointList[count]);
            }
            controlPointPool[count] = (_1s * path.innerControlPointList[count - 1]) + (_t * path.nodeLast.position);
            
            do {
                for (int index = 0; index < count; index++) {
                    controlPointPool[index] = (_1s * controlPointPool[index]) + (_t * controlPointPool[index + 1]);
                }
            } while (--count > 0);

            return controlPointPool[0];
        }
    }
	
    protected virtual void DisplayPath(Path path) {
        // Reset all sprites indice
        path.spriteIndexFirst = spriteCount;
        path.spriteIndexFirstOpened = spriteCount;
        bool opened = (path.nodeFirst.state == Node.State.opened) || (path.nodeLast.state == Node.State.opened);
        float nextSpriteDistance = dotSpacing;
        Vector3 lastPosition = ConvertMapToCamera(path.nodeFirst.position);
        lastPosition.z = 1f;
		
        for (float t = bezierStep; t < 1f + bezierStep; t += bezierStep) {
            Vector3 position = ConvertMapToCamera(GetPathPoint(path, t));
            Vector3 deltaxy = position - lastPosition;
            float distanceLengthFromLastPosition = deltaxy.magnitude;
			
            while (nextSpriteDistance <= distanceLengthFromLastPosition) {
				GameObject go;

				Vector3 nextSpritePosition = lastPosition + (deltaxy * nextSpriteDistance / distanceLengthFromLastPosition);

				go = Instantiate(_dot) as GameObject;
                go.transform.localPosition = nextSpritePosition;
				go.transform.localScale = Vector3.one * dotSize;
                spritePool.Add(go);
                go.SetActive(opened);
                spriteCount++;

                nextSpriteDistance += dotSpacing;
                go.transform.parent = _container.transform;
            }
            nextSpriteDistance -= distanceLengthFromLastPosition;
            lastPosition = position;
        }

        path.spriteIndexLast = spriteCount;
        path.spriteIndexLastOpened = opened ? path.spriteIndexFirst : path.spriteIndexLast;
    }
	
    protected virtual void DisplayStageMap() {
		// first, clear previous data (background, node, path, sprites)
        ClearMap(); // backgrounds and paths are not cleared out
		
        // Touchable objects
        if (touchReferences == null) {
            touchReferences = new Dictionary<GameObject, object>();
        } else {
            touchReferences.Clear();
        }

        if (nodeReferences == null) {
            nodeReferences = new Dictionary<object, GameObject>();
        } else {
            nodeReferences.Clear();
        }

        if (spritePool == null) {
            spritePool = new List<GameObject>();
        }

        // Reset all counters
        spriteCount = 0;

        // Displaying background image maps
        if (backgroundIDList != null) {
            for (int backgroundIndex = 0; backgroundIndex < backgroundIDList.Count; backgroundIndex++) {
                DisplayBackground(backgroundIndex, (success) => {});
            }
        }
		
        // Displaying node and path
        if (nodeList != null) {
            int checkID = CheckID.id;
            foreach (Node node in nodeList) {
                GameObject go = DisplayNode(node);
                nodeReferences.Add(node, go);
                if (node.type == NODE_HOME_TYPE) {
                    _homeNode = node;
                }
                if (node.pathList != null) {
                    foreach (Path path in node.pathList) {
                        if (path.checkID != checkID) {
                            path.checkID = checkID;
                            DisplayPath(path);     // line
                        }
                    }
                }
            }
        }

        for (int spriteIndex = spriteCount; spriteIndex < spritePool.Count; spriteIndex++) {
            spritePool[spriteIndex].SetActive(false);
        }

        // Post-processing: calculate and udpate status
        foreach (Node node in nodeList) {
            node.CalculateStatus(_stageMap);   // node 상태 업데이트
            node.Controller.updateNodeStatus();     // node UI update, HOME, unlock state update if its type is DungeonStage
        }
        foreach (Path path in pathList) {
            path.CalculateStatus();
            path.UpdateState(spritePool);    // line 상태 업데이트        // path는 node에 물려 있으므로 node를 보고 opened/hide 상태를 결정한다. node가 opened이면 connect path는 show 됨(false로 감춰져 있던것)
            if (path.state == Path.State.animation) {   // animation인 것만 animationPaths에 넣어둠
                animationPaths.Add(path);
            }
        }
		
        // player point       
        if (_stageMap.current_stage != 0)
        {
            _currentNode = FindNode(_stageMap.current_stage);   // user의 최종 갱신 위치 정보 (room_id)를 기준으로 Node 위치 결정
        }
        else
        {
            _currentNode = _homeNode;
#if UNITY_EDITOR
            Debug.Log("room_id is missing in StageMap Data");
#endif
        }

        if (_currentNode != null) {
            _currentNode.Controller.PlayerEnter(true);  // user 위치를 보여주기 위해 점프 (하나의 dungeon에서 다른 dungeon으로 이동)
        }
		
        // HOME
        if (_homeNode != null) {
            UIEventListener.Get(_homeNode.Controller.Home).onClick = OnBackToVillage;   //HOME 터치시,
        }

        UpdatePageIndicators(true);
    }
	
    protected virtual void DestroyStageMap() {
        if (spritePool != null) {
            foreach (GameObject go in spritePool) {
                Destroy(go);
            }

            spritePool = null;
        }
        nodeList = null;
        controlPointPool = null;
        touchReferences = null;
    }
	
    public void LoadMap(StageMap stageMap, UserData.OnFinishFetch resultHandler) {
        // pop up
        if (popupController == null) {
            popupController = ViewsManager.Instance.GetController<AdvMainPopup>();
            popupController.OnItemSelected = OnDungeonSelected;
        }
        popupController.onRecover -= OnRecover;
        popupController.onRecover += OnRecover;

        isScrollLocked = true;

        // back to area
        UIEventListener.Get(backToArea).onClick = OnBackToArea;
        // back to village
        UIEventListener.Get(backButton).onClick = OnBackToVillage;

        // 이벤트에 참여해있는 상태라면 포인트를 보여준다.
        if (EventManager.Instance.IsInEventArea)
        {
            candyRewardPointGO.SetActive(true);
            candyBonusRateButton.textLabel.text = "x " + stageMap.event_info.event_friend_bonus_rate;
            candyBonusRateButton.Clicked += OnCandyHuntingClicked;
			candyPointLabel.text = stageMap.event_info.event_point.ToString();
            EventManager.Instance.NumberOfNewsPage = stageMap.event_info.event_page_num;
        }
        else
        {
            candyRewardPointGO.SetActive(false);
        }

        _stageMap = stageMap;

        setState(States.BUILD_MAP);

        // map data에 The area number(normal/hard) + The area ID 붙여 stage map data 로딩
        string fileName = string.Empty;
        fileName += _stageMap.area_id;
        
        LoadStageMap(fileName,(isSuccess) =>
        {
			if (isSuccess)
			{
                SetupDisplay();
                // background
                _background = container.transform.FindChild("StageBG").gameObject;
                ChangeAllNodesState(Node.State.locked);

                // settingn stage data into map
                DisplayStageMap();

                // In case the player can't continue the tutorial, allow to pass
                if (UserData.Instance.IsTutorial)
                {
                    if (UserData.Instance.User.tutorial_data.current_place_id == (int)Place.ADVENTURE &&
                        UserData.Instance.User.tutorial_data.current_step_id < 19 && !UserData.Instance.IsCompleteTutorial((int)Place.ADVENTURE))
                    {
                        _stageMap.global_story = UserData.Instance.User.tutorial_data.CurrentStep.global_story;
                        isTutorial = true;
                        tutorialMode = 1;
                        FinishSetup(resultHandler);
                    }
                    else
                    {
                        CheckUnlockStatus(resultHandler);
                    }
                }
                else
                {
                    FinishSetup(resultHandler);
                }
			}
			else
			{
				resultHandler(false);
			}
		});
    }
	
    /// <summary>
    /// Event Hunting Candy icon clicked.
    /// </summary>
    /// <param name="button"></param>
    private void OnCandyHuntingClicked(UIBaseButton button)
    {
        Debug.Log("Candy button clicked");
        if (!this.candyNewsPopup)
        {
            this.candyNewsPopup = PopupManager.Instance.CreatePopup<RewardPopup>(candyNewsPopupComponent);
            this.candyNewsPopup.hideOnTapBackground = false;
            RewardController rc = this.candyNewsPopup.gameObject.GetComponent<RewardController>();
            rc.displayMode = DisplayMode.CandyHuntingNews;
            // Don't scroll when popup is opened.
            this.candyNewsPopup.OnShow += (Popup p) => this.isScrollLocked = true;
            // Enable scroll when popup is closed.
            this.candyNewsPopup.OnHide += (Popup p) => this.isScrollLocked = false;
        }

        this.candyNewsPopup.Show();
    }

    public void CheckAndDisplayCandyNewsFirstTime()
    {
        if (EventManager.Instance.IsInEventArea)
        {
            bool showCandyNews = PlayerPrefs.GetInt(ENTERED_CANDY_EVENT_KEY) > 0;
            if (!showCandyNews)
            {
                // 첫 진입 시, 캔디헌팅 뉴스 팝업 보여줌. 진입 횟수 캐싱 (리소스 체크를 팝업 안으로 옮기기 전까지 잠시 사용하는 캐시)
                this.OnCandyHuntingClicked(null);
                PlayerPrefs.SetInt(ENTERED_CANDY_EVENT_KEY, 1);
                PlayerPrefs.Save();
            }
        }
    }

    // 몬스터 조합 튜토리얼 플레이 체크 및 로딩
    private void LoadMonsterMixTutorial(UserData.OnFinishFetch resultHandler) {
        ApiTutorialMark apiData = new ApiTutorialMark();
        apiData.place_id = (int)Place.MIX;
        ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place, apiData, (response) => {
            ViewsManager.Instance.ShowApiError(response as ApiError, () => {
                LoadMonsterMixTutorial(resultHandler);
            }, null);
        }, (response) => {
            TutorialModel data = response as TutorialModel;

            Step step = null;
            step = data.place.FindStep(1);

            _stageMap.global_story = step.global_story;

            FinishSetup(resultHandler);
        }, RequestType.POST);
    }

    private void FinishSetup(UserData.OnFinishFetch resultHandler) {
        GlobalStoryScene[] scene = null;
        if (!isTutorial) {
            GlobalStory globalStory = _stageMap.FindGlobalStory(2, 2001);

            if (globalStory != null) {
                scene = globalStory.global_story;
            }
        } else {
            scene = _stageMap.global_story;
        }

        setState(States.STARTED);
        SaveState();
        if ((scene != null) && (scene.Length > 0)) {
            PlayGlobalStory(scene);
        } else {
            RestoreState(); // within this method, it will display the popup or start the animation
            if (isTutorial) {
                //캔디헌팅 튜토리얼 라스트 스텝.
                if (tutorialMode == 3)
                {
                    Node pvpNode = FindNode(0);
                    if (pvpNode != null)
                    {
                        cameraPageTarget = GetPage(pvpNode.Controller.gameObject.transform.localPosition.x);
                        isScrollLocked = false;
                        pvpNode.Controller.initWithData(pvpNode, FindStage(pvpNode.id), this);
                        setState(States.READY);
                    }
                    else
                    {
                        Debug.LogError("Can not find pvp node");
                        isScrollLocked = false;
                        setState(States.READY);
                    }
                }
                else if (tutorialMode == 1 && UserData.Instance.User.tutorial_data.current_step_id <= 3) // monster common tutorial
                {
                	
                    this.SetupTutorial(4);
                    setState(States.ANIMATION);
                    currentAnimNode = 0;
                    if (!NextAnimation()) {
                        setState(States.READY);
                    }
                    
                }
            } else {
               Node node = null;
               if(_stageMap.current_stage < 1)
                   node = _homeNode;
               else
               {
                   node = FindNode(_stageMap.current_stage);
               }
                if (node != null) {
                    cameraPageTarget = GetPage(node.Controller.gameObject.transform.localPosition.x);
                    SetPage(cameraPageTarget); 
                    UpdatePageIndicators(true);
                }
            }
        }
        popupController.LoadMonsterDeck(true);
        isInitialize = true;
        resultHandler(true);
    }

    private void PlayGlobalStory(GlobalStoryScene[] scene) {
        SaveState();
        isPlayedGlobalStory = true;
        StoryDialogController storyDialogController = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.POPUP);
        Vector3 pos = storyDialogController.transform.localPosition;
        pos.z = -600;
        storyDialogController.transform.localPosition = pos;
        storyDialogController.GetComponent<UIAnchor>().uiCamera = ViewsManager.Instance.popupCamera;
        storyDialogController.arrow.GetComponent<UIAnchor>().uiCamera = ViewsManager.Instance.popupCamera;
        storyDialogController.avatarCharacter1.transform.parent.GetComponent<UIAnchor>().uiCamera = ViewsManager.Instance.popupCamera;
        storyDialogController.avatarCharacter2.transform.parent.GetComponent<UIAnchor>().uiCamera = ViewsManager.Instance.popupCamera;
        float oneOverRatio = ratioWidth / cameraScale;

        storyDialogController.gameObject.SetActive(true);
        storyDialogController.delegateFinishStory = OnFinishGlobalStory;
        setState(States.PLAY_GLOBAL_STORY);

        storyDialogController.ShowStory(scene, 0.5f, 0.5f, true, false);
    }
	
    private bool NextAnimation() {
        currentAnimationPath = null;
        if (animationPaths.Count > 0) {
            currentAnimationPath = animationPaths[0];
            animationPaths.RemoveAt(0);
            return true;
        }

        return false;
    }
	
    private void UpdateAnimationPath() {
        if ((Time.time > nodeOpeningTime) && (currentAnimationPath != null)) {
            nodeOpeningTime = Time.time + this.dotAppearDelay;
			
            if (currentAnimationPath.spriteIndexFirstOpened < currentAnimationPath.spriteIndexLastOpened) {
                GameObject sp = spritePool[currentAnimationPath.spriteIndexFirstOpened];
                Vector3 position = sp.transform.localPosition;
                int page = GetPage(position.x);
               
                if ((page != GetPageIndicatorCurrent()) && (page < _stageMap.page)) {
                    cameraPageTarget = page;
                    SaveState();
                    currentState = States.SCROLL;
                }

                spritePool[currentAnimationPath.spriteIndexFirstOpened++].SetActive(true);
            } else {
                if (currentAnimationPath.nodeFirst.Controller.Stage.IsActive(Stage.StateMask.ACTIVE)) {
                    currentAnimationPath.nodeLast.state = Node.State.opened;
                    currentAnimationPath.nodeLast.Controller.updateNodeStatus();
                } else {
                    currentAnimationPath.nodeFirst.state = Node.State.opened;
                    currentAnimationPath.nodeFirst.Controller.updateNodeStatus();
                }
            }

            if (currentAnimationPath.spriteIndexFirstOpened >= currentAnimationPath.spriteIndexLastOpened) {
                currentAnimationPath = null;
                if (!NextAnimation()) {
					// 현재 방에 도착하면 해당방으로 한번 이동하여 연출을 보여주기 위한 코드
					float waitTime = 0f;
					if (_currentNode != null)
					{
						
						//현재 노드가 던전에 진입이 안되어있으면 홈 위치로 화면을 이동
						if(_currentNode.Controller.Stage != null)
                            cameraPageTarget = GetPage(_currentNode.Controller.gameObject.transform.localPosition.x);
						else
                            cameraPageTarget = 0;

						if(cameraPageTarget != 0)
							waitTime = 1.5f;
					}
                     
					SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback( () => {
							isScrollLocked = false;
							setState(States.READY);
						},
						waitTime
					);
				}
            }
        }
    }

    public int CalculatePage(float position) {
        return Mathf.Abs(Mathf.RoundToInt(position / screenWidth / uiRoot2D.pixelSizeAdjustment));
    }

    public int CurrentPage{
        get {
            return this.pageIndicatorCurrentIndex;
        }
    }

    #region Mouse Event
    private void OnFinishGlobalStory(GlobalStory story) {
        SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback( () => {    // hide daialog에 대한 응답 처리를 루프 후 처리
			if (IsTutorial) {
				if (tutorialMode == 1) {
					SetupTutorial(4);
					setState(States.ANIMATION);
					currentAnimNode = 0;
					if (!NextAnimation()) {
						setState(States.READY);
					}
				} else if (tutorialMode == 2) {                
					MarkTutorialStep(20);                   
				} else if (tutorialMode == 3) {
                    ViewsManager.Instance.ShowLoadingSpiner(true);
                    State.setState(MainMenuState.Instance);
				} else if (tutorialMode == 4) {
                    ViewsManager.Instance.ShowLoadingSpiner(true);
                    State.setState(LodgeState.Instance);
				}
			} else {
				RestoreState();
				OnEvent(StageMapEvent.FINISHED_GLOBAL_STORY);
			}
		});
    }
    #endregion

    #region GUI Action Events
    public void OnTouchPointStage(StageController controller) {
        if (currentState != States.READY) return;
        if (isTutorial && tutorialMode == 3) // PvP jump, setup tutorial
        {
            if (controller.Node.type == NODE_PVP_TYPE && UserData.Instance.User.tutorial_data.current_step_id <= 1)
            {
                ViewsManager.Instance.ShowLoadingSpiner(true);
                PvPState.Instance.arena_id = _stageMap.pvp_arena.arena_id;
                PvPState.Instance.isComeFromAdventure = true;
                State.setState(PvPState.Instance);
            }
        }
        else if (controller.Node.type == NODE_PVP_TYPE)
        {
            if (_stageMap.pvp_arena == null || _stageMap.pvp_arena.status == 0) {
                MessageBox.Show("Ooops!",
                    LocalizationText.GetText("AREA_MAP_DATA_FAIL"), "OK");
                return;
            }
            ViewsManager.Instance.ShowLoadingSpiner(true);
            PvPState.Instance.arena_id = _stageMap.pvp_arena.arena_id;
            PvPState.Instance.isComeFromAdventure = true;
            State.setState(PvPState.Instance);
            return;
        }
        else if (controller.Node.type != NODE_EVENT_TYPE && controller.Node.type != NODE_HOME_TYPE
            && controller.Node.type != NODE_JUNCTION_TYPE && controller.Stage != null
            && controller.Stage.dungeons != null && controller.Stage.status > 0)    // filter mouse touch
        {
            if (this.IsTutorial)
            {
                if (UserData.Instance.User.tutorial_data.current_step_id < 6)
                {
                    this.SetupTutorial(5);
                }
                else if(UserData.Instance.User.tutorial_data.current_step_id < 5)
                {
                    return;
                }
            }

            _dungeon = null;

            if (_currentNode != null) {
                _currentNode.Controller.PlayerEnter(false);     // switch state to unknown
            }

            _currentNode = controller.Node;                     // current stage node를 가리킴
            _currentNode.Controller.PlayerEnter(true);          // switch state to loaded from UD or default to Active   
            SaveState();    // saveState to READY state (for RestoreState() in popup open)
            popupController.ShowStagePoup(_stageMap, controller.Stage); // 4 pages version
            isScrollLocked = true;
        }
    }

    /// When showing the adventure home, check to see whether we need to open
    /// Adventure stage popup window.
    public void ReopenAdvMainPopup()
    {
        Node progressingNode = FindNode(UserData.Instance.currentStage); //core node
        if (progressingNode != null && progressingNode.Controller != null)
        {
            this.OnTouchPointStage(progressingNode.Controller);
        }
    }

    public void OnPopupClosed(AdvMainPopup popup) {
        isScrollLocked = false;
        RestoreState();

        // Moving to deeper than stage map are here
        if ((_dungeon != null) && (dungeonLevel != DungeonStatus.LOCKED)) {
            if (IsTutorial && UserData.Instance.User.tutorial_data.current_step_id < 19) {
                UserData.Instance.MarkTutorialStep((int)Place.ADVENTURE, UserData.Instance.User.tutorial_data.current_step_id, (success) => {
                    UserData.Instance.User.tutorial_data.current_step_id = 6;
                    ViewsManager.Instance.HideFinger();
                    SwitchToDungeonState((int)dungeonLevel);
                });
            } else {
                SwitchToDungeonState((int)dungeonLevel);
            }
            UserData.Instance.currentStage = _currentNode.id;
        } else {
			UserData.Instance.currentStage = -1;
            if (IsTutorial && tutorialMode == 1 && UserData.Instance.User.tutorial_data.current_step_id < 6) {
                SetupTutorial(4);
            }
        }
    }
    
    private void SwitchToDungeonState(int level = 1)
    {
        StageState.instance.dungeonLevel = level;
        setState(States.LOADING);
        ViewsManager.Instance.ShowLoadingSpiner(true);
        State.setState(DungeonState.instance);
    }

    private void OnDidSelectedDungeonLevel(int level)
    {
		ViewsManager.Instance.DestroyViewController<DungeonLevelPopup>();
        popupController.HidePopup();
        dungeonLevel = (DungeonStatus)level;
    }

    /// <summary>
    /// Dungeon level selection popup was cancled. Restore the state.
    /// </summary>
    private void OnDidCancelDungeonSelect()
    {
        dungeonLevel = DungeonStatus.LOCKED;
        ViewsManager.Instance.GetController<DungeonLevelPopup>().HidePopup();
        setState(States.READY);
    }

    private void OnDungeonSelected(GameObject go) {
        int index = int.Parse(go.name);

        _dungeon = _currentNode.Controller.Stage.dungeons[index];       // start clicked
        OnEvent(StageMapEvent.ENTER_DUNGEON);
    }
	
    public void OnMainPopupClosed(AdvMainPopup p) {

    }

	private void OnBackToArea(GameObject go) {
        // area map이 없으므로 캔디헌팅 튜토리얼중인 경우는 버튼 비활성
        if (!isTutorial || tutorialMode == 3)
        {
            OnEvent(StageMapEvent.BACK_AREA);
            SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
        }
	}

    private void OnBackToVillage(GameObject go) {
        if (currentState != States.READY) return;
        
        if (!isTutorial) {
            OnEvent(StageMapEvent.BACK_VILLAGE);
            SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
        }
    }

    private void OnRecover(MonsterStats selectedMonster) {
        bool isAd = true;// For ads
        bool isPromo = true;
        popupController.LogRecover();
        UserData.Instance.RecoverMonster(selectedMonster, (data) => {
            popupController.UpdateMonsterInfo(selectedMonster);
            popupController.UpdateMonsterRecover(selectedMonster);
            RecoverModel recoverModel = data as RecoverModel;
            popupController.LogRecover(false, recoverModel);
            popupController.OnClosedRecoverPopup();
        }, (error) => {
            popupController.OnClosedRecoverPopup();
        }, () => {
            popupController.OnClosedRecoverPopup();
        }, isPromo, isAd);
    }
    #endregion

    #region Tutorial
    private bool IsTutorial {
        get { return isTutorial; }
    }
    private void MarkTutorialStep(int step) {
        UserData.Instance.MarkTutorialStep((int)Place.ADVENTURE, step, (success) => {
            if (success) {
                ViewsManager.Instance.ShowLoadingSpiner(true);
                UserData.Instance.User.tutorial_data.current_step_id = step + 1;
                if (step >= 20) {
                    State.setState(MainMenuState.Instance);
                }
            } else {
                ViewsManager.Instance.ShowNetworkError(() => {
                    MarkTutorialStep(step);
                }, null, null);
            }
        });
    }

    public void SetupTutorial(int step) {
        GUIHelper.EnableWidgetButton(backButton, false, false);
        UserData.Instance.User.tutorial_data.current_step_id = step;
        switch (step) {
            case 3:
            case 4:
                Node progressingNode = FindNode(201); // Always first node
                ViewsManager.Instance.HideFinger();
                if (progressingNode != null) {
                    progressingNode.Controller.transform.FindChild("Finger").gameObject.SetActive(true);
                } else {
                    Debug.LogWarning("Can not find the node 201 to setup tutorial");
                }
                break;
            case 5:
                progressingNode = FindNode(201); // Always first node
                if (progressingNode != null) {
                    progressingNode.Controller.transform.FindChild("Finger").gameObject.SetActive(false);
                } else {
                    Debug.LogWarning("Can not find the node 201 to setup tutorial");
                }
                ViewsManager.Instance.ShowFingerAt(new Vector3(-162f, 230f, -210), Vector3.up);
                break;
            case 22:
                break;
        }
    }
    
    private void CheckUnlockStatus(UserData.OnFinishFetch resultHandler) {
        ViewsManager.Instance.ShowLoadingSpiner(true);

        ApiTutorialMark apiData = new ApiTutorialMark();
        apiData.place_id = 16;
        ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place, apiData, (response) => {
            ViewsManager.Instance.HideLoadingSpiner(false);
            ViewsManager.Instance.ShowApiError(response as ApiError, () => {
                CheckUnlockStatus(resultHandler);
            }, null);
        }, (response) => {
            ViewsManager.Instance.HideLoadingSpiner(false);
            isTutorial = false;
            TutorialModel tutorialData = response as TutorialModel;
            if (tutorialData.place != null && tutorialData.place.place_data != null) {
                UserData.Instance.unlockedStatus = Model.CreateObject<UnlockedStatus>(tutorialData.place.place_data);
                if (UserData.Instance.unlockedStatus.pumpkin <= 0) {
                    popupController.deckPopupList.enabled = false;
                    popupController.deckPopupListArrow.SetActive(false);
                }

                if ((UserData.Instance.unlockedStatus.pumpkin > 0) && (!UserData.Instance.IsCompleteTutorial((int)Place.PUMPKIN_PATCH))) {
                    isTutorial = true;
                    tutorialMode = 2;// Print pumpkin start tuoturial
                    LoadPumpkinPathTutorial(resultHandler);
                } else if ((UserData.Instance.unlockedStatus.mix > 0) && (!UserData.Instance.IsCompleteTutorial((int)Place.MIX))) {
                    isTutorial = true;
                    tutorialMode = 4;// Mix Start tutorial
                    LoadMonsterMixTutorial(resultHandler);
                } else if ((UserData.Instance.unlockedStatus.pvp > 0) && (!UserData.Instance.IsCompleteTutorial((int)Place.PVP))) {
                    isTutorial = true;
                    tutorialMode = 3;// PvP
                    backToArea.SetActive(false);
                    LoadPvPTutorial(resultHandler);
                } else {
                    FinishSetup(resultHandler);
                }
            } else {
                // No unlocked items
                FinishSetup(resultHandler);
            }
        }, RequestType.POST);
    }

    private void LoadPumpkinPathTutorial(UserData.OnFinishFetch resultHandler) {
        if (UserData.Instance.User.tutorial_data.current_place_id != (int)Place.ADVENTURE || UserData.Instance.User.tutorial_data.place == null) {
            ApiTutorialMark apiData = new ApiTutorialMark();
            apiData.place_id = (int)Place.ADVENTURE;
            ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place, apiData, (response) => {
                ViewsManager.Instance.ShowApiError(response as ApiError, () => {
                    LoadPumpkinPathTutorial(resultHandler);
                }, null);
            }, (response) => {
				// Fill Dummy Place data -> 튜토리얼중 2번 장소로 이동중
                UserData.Instance.User.tutorial_data = response as TutorialModel;
                UserData.Instance.User.tutorial_data.current_step_id = 20;
                _stageMap.global_story = UserData.Instance.User.tutorial_data.CurrentStep.global_story;
                FinishSetup(resultHandler);
            }, RequestType.POST);
        } else {
            _stageMap.global_story = UserData.Instance.User.tutorial_data.CurrentStep.global_story;
            FinishSetup(resultHandler);
        }
    }

    private void LoadPvPTutorial(UserData.OnFinishFetch resultHandler) {
        ViewsManager.Instance.ShowLoadingSpiner(true);
        ApiTutorialMark apiData = new ApiTutorialMark();
        apiData.place_id = (int)Place.PVP;
        ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place, apiData, (response) => {
            ViewsManager.Instance.HideLoadingSpiner(false);
            ViewsManager.Instance.ShowApiError(response as ApiError, () => {
                LoadPvPTutorial(resultHandler);
            }, null);
        }, (response) => {
            ViewsManager.Instance.HideLoadingSpiner(false);
            UserData.Instance.User.tutorial_data = response as TutorialModel;

            int step_id = UserData.Instance.User.tutorial_data.current_step_id;
            switch (step_id) {
                case 1:                    
                    break;
                case 2:
                    _stageMap.global_story = UserData.Instance.User.tutorial_data.place.FindStep(step_id).global_story;
                    break;
				case 3:
					backToArea.SetActive(true);                    
					break;
            
            }
			FinishSetup(resultHandler);
        }, RequestType.POST);
    }
	
    #endregion


    #region EventHandler
    public void OnEvent(StageMapEvent e) {
        switch (e) {
            case StageMapEvent.DECK_CHANGED:
                DeckChanged();
                break;
            case StageMapEvent.DUNGEON_CLEARED:
                break;
            case StageMapEvent.STAGE_CLEARED:
                break;
			case StageMapEvent.BACK_VILLAGE:
				if (!IsTutorial || UserData.Instance.User.tutorial_data.current_step_id >= 19) {
					BackToVillage();
				} 
				break;
            case StageMapEvent.BACK_AREA:
                // 사냥터(area map) 연출은 따로 진행 하지 않고 캔디헌팅 튜토리얼 마지막 스탭을 완료 시킨다.
                if (this.tutorialMode == 3) // Candy Hunting tutorial
                {
                    UserData.Instance.MarkTutorialStep((int)Place.PVP, 4, (success) =>
                    {
                        this.BackArea();
                    });
                }
                else
                {
                    this.BackArea();
                }
                break;
            case StageMapEvent.ENTER_DUNGEON:
                EnterDungeon();
                break;
            case StageMapEvent.SHOW_POPUP:
                // Stage 완료 후 map에 돌아와서 STAGE_CLEAR_PROMOTION 팝업을 띄워줄 때, global_story의 안내 팝업이 이중으로 띠는 것을 방지.
                if (!isTutorial && !isPlayedGlobalStory) {
                    GlobalStory globalStory = _stageMap.FindGlobalStory(2, 2003);

                    if (globalStory != null) {
                        PlayGlobalStory(globalStory.global_story);
                    }                    
                }
                if (!isTutorial && UserData.Instance.unlockedStatus != null && UserData.Instance.IsTutorial) {
                    if (UserData.Instance.unlockedStatus.pumpkin <= 0) {
                        popupController.deckPopupList.enabled = false;
                        popupController.deckPopupListArrow.SetActive(false);
                    }
                }
                break;
        }
    }

    private void DeckChanged() {
        UserModel playerData = UserData.Instance.User;
        popupController = ViewsManager.Instance.GetController<AdvMainPopup>();


        UserData.Instance.SetDeck(popupController.deckPopupList.selection, (success) => {
            if (success) {
                popupController.currentDeck = playerData.CurrentDeck;
                popupController.currentDeckMonsters = UserData.Instance.User.GetDeckMonsters(popupController.currentDeck);
                popupController.LoadMonsterDeck(false);
                if (_currentNode != null) {
                    _currentNode.Controller.PlayerEnter(true);     // switch state to unknown
                }
            } else {
                popupController.deckPopupList.selection = playerData.CurrentDeck.name;
            }
        });
    }

    private void BackToVillage() {
        if (IsTutorial && UserData.Instance.User.tutorial_data.current_step_id < 19) return;

        isScrollLocked = true;
        ViewsManager.Instance.ShowLoadingSpiner(true);
        State.setState(MainMenuState.Instance);
    }

    private void BackArea() {
        if (currentState != States.READY) return;
        
        isScrollLocked = true;
        ViewsManager.Instance.ShowLoadingSpiner(true);
        State.setState(AreaState.instance);
    }

    private void EnterDungeon() {
        if (_dungeon.status >= 2) {
            dungeonLevel = DungeonStatus.LOCKED;
            setState(States.CHOOSE_DUNGEON_LEVEL);  // retrieve this state here if cancled 

            DungeonLevelPopup popup = ViewsManager.Instance.GetController<DungeonLevelPopup>();
            popup.BindData(_dungeon);
            popup.onDidSelected = OnDidSelectedDungeonLevel;
            popup.onDidCancel = OnDidCancelDungeonSelect;
            popup.ShowPopup();
        } else {
            dungeonLevel = DungeonStatus.LEVEL_01;
            popupController.HidePopup();
        }
    }
    #endregion
}
