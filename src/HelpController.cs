/*
 * Help screen over a two-level item list. Items with parent_id 0 are top-level categories, and
 * every other item belongs to the item whose help_id equals its parent_id. With getData true,
 * ShowHelp loads help.json and calls GetHelpData. That posts the cache's last_updated and count,
 * merges or replaces the list, rewrites the file and calls ShowHelp again with getData false. The
 * second pass fills pageList with the categories, shows the category list or one category's
 * children, places the page indicator, and may open a popup. Page index 0 is the category list and
 * index k is pageList[k-1]; while a 0.5 s slide runs, isCanSwipe is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;

public class HelpController : GUIController
{
	public GameObject btnBack;
	public GameObject btnHelpMenu;
	public GameObject categoryNamePrefab;
	public HelpPopup helpPopup;
	public GameObject helpCategory;
	public GameObject helpSubCategory;
	public GameObject helpDetail;
	public UILabel categoryName;
	private HelpItemList helpItemList;
	public GameObject pageIndicatorGroup;
	public GameObject pageIndicatorPrefab;
	/// <summary>
	/// There is one indicator dot per value from 0 to pageList.Count. Clicks and swipes move this
	/// index, and both the dot highlight and the swipe bounds read it.
	/// </summary>
	public int pageIndicatorCurrentIndex = 0;
	public List<HelpItem> pageList;
	public List<Vector3> targetPositionList; //存储栏位的最终位置
	private string categoryCode;
	/// <summary>
	/// Cleared when a slide animation starts and set back by PlayShowAnimation after 0.5 s. Swipe
	/// handlers and the help-menu button return early while it is false.
	/// </summary>
	private bool isCanSwipe = true;
	/// <summary>
	/// Set while a help popup is open so that swipes do not change the page behind it.
	/// </summary>
	private bool isShownHelpPopup = false;
	private System.Action closeHelpPageCallBack;

    private enum HelpControllerState : int
    {
        ShowCategory,
        ShowSubCategory,
        ShowDetail
    }

    private enum SwipeType : int
    {
        SWIPE_LEFT,
        SWIPE_RIGHT
    }
    private HelpControllerState helpState;

    /// <summary>
    /// Passing this id to ShowSubCategoryData shows the top-level category list instead of
    /// children.
    /// </summary>
    private const int ROOT_PARENT_ID = 0;
    public int parent_id;

    void Awake()
    {
        // Swipes only change pages in the ShowSubCategory state, which OnCategoryClick sets again.
        helpState = HelpControllerState.ShowSubCategory;
    }

    void Start()
    {
        // Back hides the view, runs the callback given to ShowHelp, and then destroys the
        // controller.
        UIEventListener.Get(btnBack).onClick += (go) =>
        {
            this.gameObject.SetActive(false);
            if (closeHelpPageCallBack != null)
            {
                closeHelpPageCallBack();
            }
            ViewsManager.Instance.DestroyViewController<HelpController>();
        };

        UIEventListener.Get(btnHelpMenu).onClick += (go) =>
        {
            // The menu button returns to the category list without a slide and puts the indicator
            // on index 0.
            if (!isCanSwipe) return;
            helpSubCategory.SetActive(false);
            createPageList(ROOT_PARENT_ID);
            ShowSubCategoryData(ROOT_PARENT_ID, false, 0);
            pageIndicatorCurrentIndex = 0;
            ShowPageList();

        };
    }


    public void ShowHelp(string category_code = null, bool getData = true, System.Action callback = null)
	{
        closeHelpPageCallBack = callback;
		pageList = new List<HelpItem>();
		// GetHelpData treats a null list as no cache and sends last_updated 0.
		helpItemList = Model.CreateObjectFromFile<HelpItemList>(Application.temporaryCachePath + "/" + "help.json");
		Debug.Log(Application.temporaryCachePath);
//		get help data and display here
		Debug.Log(category_code);
		categoryCode = category_code;
		// The server response handler calls ShowHelp again with getData false, passing the stored
		// categoryCode and callback.
		if (getData == true) {
			GetHelpData();
			return;
		}
		
//		Focus the show position when enter
		if (string.IsNullOrEmpty(category_code)) {
			ShowSubCategoryData(this.parent_id, false);
			pageIndicatorCurrentIndex = 0;
			createPageList (ROOT_PARENT_ID);
			ShowPageList ();
		} else {
            bool isSwipeAlready = false;
			createPageList (ROOT_PARENT_ID);
			// Finds the first item with a matching category_code. A top-level match shows its own
			// children; a child match shows its parent's children and later opens a popup for the
			// item itself.
			for (int i = 0; i < helpItemList.help.Count; i++) {
				if (helpItemList.help [i].category_code == category_code) {
					int help_id = -1;
					if (helpItemList.help [i].parent_id == ROOT_PARENT_ID) {
						// This compares the loop index i, not an id. A match at list position 0 is
						// shown without the slide, and any other top-level match slides in.
						if(i == ROOT_PARENT_ID){
							ShowSubCategoryData (helpItemList.help [i].help_id, false);
						}else{
							ShowSubCategoryData (helpItemList.help [i].help_id);
						}
                        isSwipeAlready = true;
						help_id = helpItemList.help [i].help_id;
					}
					else {
						ShowSubCategoryData (helpItemList.help [i].parent_id);
						help_id = helpItemList.help [i].parent_id;
					}
					// The page index is the matching category's position plus one, because index 0
					// is the list page. For example, a category at pageList[2] gives index 3.
					for (int j = 0; j < pageList.Count; j++) {
						if (help_id == pageList [j].help_id) {
							pageIndicatorCurrentIndex = j + 1;
							break;
						}
					}
					ShowPageList ();
					// The lambda captures the loop variable i. The return that follows keeps i at
					// the matched item when the 0.5 s callback runs.
					if (helpItemList.help [i].parent_id != ROOT_PARENT_ID) {    //need to show detail after 0.5 second

						// 延迟执行回调

						SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(()=>{
							HelpPopup popup = PopupManager.Instance.CreatePopup<HelpPopup>(helpPopup);
							// The popup's z is set to -400 both before and after Show.
							popup.transform.localPosition = new Vector3(popup.transform.localPosition.x,popup.transform.localPosition.y,-400);
							popup.hideOnTapBackground = false;
							popup.helpItemList = helpItemList;
							popup.helpItem = helpItemList.help [i];
							isShownHelpPopup = true;
							popup.ClosePopupCallback = ()=>{
								this.isShownHelpPopup = false;
								popup.Hide();
							};
							popup.Show ();
							popup.transform.localPosition = new Vector3(popup.transform.localPosition.x,popup.transform.localPosition.y,-400);
						},0.5f);
					}
					return;
				}
			}
            // Reached only when no item's category_code matched, because each match returns above.
            // The category list is then shown with a slide.
            if (!isSwipeAlready)
            {
                ShowSubCategoryData(ROOT_PARENT_ID);
                ShowPageList();
            }
        }
			
    }

	/// <summary>
	/// On error, shows the API error dialog, and dismissing it hides the spinner and sends the
	/// request again. On success, updates helpItemList, saves it, and re-enters ShowHelp.
	/// </summary>
	public void GetHelpData()
	{
        ViewsManager.Instance.ShowOverlayBackground(false, false);
		
		ApiHelp args = new ApiHelp();
		string jsonStr = string.Empty;
		
		// With no cache, last_updated is 0 and count is left at its default.
		if (helpItemList == null)
		{
			args.last_updated = 0;
		}
		else
		{
			args.last_updated = helpItemList.last_updated;
			args.count = helpItemList.help.Count;
		}
		
		jsonStr = args.ToString();
		
		
		ServerApi.Instance.ReadObject<ServerApiResponse<HelpItemList>, HelpItemList>(ApiHelp.Api, jsonStr, (error) =>
		{
			ViewsManager.Instance.ShowApiError(error as ApiError, delegate {
				ViewsManager.Instance.HideLoadingSpiner();
				GetHelpData();
			});
		},
		(response) => 
		{  
            ViewsManager.Instance.HideLoadingSpiner();
			HelpItemList responseHelp = response as HelpItemList;

			// An empty response leaves the cache and its last_updated as they are. If is_replace
			// is exactly the string "true", the response replaces the whole list. Otherwise each
			// response item overwrites the cached item with the same help_id or is appended. For
			// example, cache {1,2} plus response {2,5} gives {1,2',5}.
			if (helpItemList != null)
			{ 
			    if (responseHelp.help.Count > 0) 
				{
					if (responseHelp.is_replace != "true") 
						{
							for (int i = 0; i < responseHelp.help.Count; i++)
							{
								bool isReplaced = false;
						        for (int j = 0; j < helpItemList.help.Count; j++) 
						           	{
							    	   if ( responseHelp.help [i].help_id == helpItemList.help [j].help_id)
							        	{
								          helpItemList.help [j] = responseHelp.help [i];
								          isReplaced = true;
										  break;
							         	}
						          	}
							       if (isReplaced == false)
						     	  {
							         helpItemList.help.Add (responseHelp.help [i]);
						    	  }
							    
							}
							helpItemList.last_updated = responseHelp.last_updated;
						}
					else 
						helpItemList = responseHelp;
		        }
			}
			else
				helpItemList = responseHelp;
			// The file is deleted before Save writes the list, and ShowHelp then rebuilds the UI
			// from this list.
			if (File.Exists (Application.temporaryCachePath + "/" + "help.json")) {
				File.Delete (Application.temporaryCachePath + "/" + "help.json");
			}
			helpItemList.Save (Application.temporaryCachePath + "/" + "help.json");
			ShowHelp (categoryCode, false, this.closeHelpPageCallBack);
		},
		RequestType.POST
		);
	}


    #region main category

    //no args means the first level category type
    public void ShowCategoryData(bool isMoveAnimate = false)
	{
		// Rebuilds the category rows: it destroys the old ones, adds one row per top-level item,
		// repositions the table, and records the laid-out row positions in targetPositionList.
		UITable grid = helpCategory.transform.FindChild ("MainPanel/CategoryList").gameObject.GetComponent<UITable> ();
		targetPositionList = new List<Vector3> ();
		for (int i = 0; i < grid.children.Count; i++) {
			DestroyImmediate (grid.children [i].gameObject);
		}

		Vector3 lastPosition = Vector3.zero;
		// When animated, the grid starts 600 units left of its rest x and tweens back over 0.5 s.
		if (isMoveAnimate) {
			lastPosition = grid.transform.localPosition;
			grid.transform.localPosition = new Vector3 (grid.transform.localPosition.x - 600.0f, grid.transform.localPosition.y, grid.transform.localPosition.z);
		}
		var index = 0;
		for (int i = 0; i < helpItemList.help.Count; i++)
		{
			var curHelpItem = helpItemList.help [i];
			if (curHelpItem.parent_id == HelpController.ROOT_PARENT_ID) {
				var itObj = Instantiate (categoryNamePrefab) as GameObject;
                // index counts top-level rows in list order, the same order createPageList uses.
                // OnCategoryClick therefore maps a row to page index + 1.
                itObj.GetComponent<HelpItemBehavior>().helpItem = curHelpItem;
                itObj.GetComponent<HelpItemBehavior>().index = index;
                itObj.GetComponent<HelpItemBehavior>().helpItem = curHelpItem;
                itObj.transform.FindChild ("Label").gameObject.GetComponent<UILabel> ().text = curHelpItem.category_name;
				UIEventListener.Get (itObj).onClick = OnCategoryClick;
				grid.children.Add (itObj.transform);
				itObj.transform.parent = grid.transform;
				itObj.transform.localScale = Vector3.one;
				itObj.transform.localPosition = new Vector3 (0, 0, 0);
				index++;
			}
		}
		grid.Reposition ();

		// Positions are read after Reposition, so they are the final laid-out places.
		for (int i = 0; i < grid.children.Count; i++) {
			targetPositionList.Add (grid.children [i].localPosition);
		}

		if (isMoveAnimate) {
			isCanSwipe = false;
			StartCoroutine(PlayShowAnimation());
			iTween.MoveTo (grid.gameObject, iTween.Hash ("x", lastPosition.x, "time", 0.5f, "easetype", "easeOutSine", "isLocal", true));

		}

	}

    /// <summary>
    /// Waits as long as the 0.5 s tweens before allowing swipes again.
    /// </summary>
    private IEnumerator PlayShowAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        isCanSwipe = true;
    }
    #endregion

    #region sub category
    //用给定的参数找它下一层的类别
	public void ShowSubCategoryData(int help_id, bool isMoveAminate = true, int moveType=0)
	{
		// The root id shows the category list. Any other id shows that item's children as rows and
		// its own content and name in the header.
		if (help_id == ROOT_PARENT_ID) {
			helpCategory.SetActive (true);
			helpSubCategory.SetActive (false);
			ShowCategoryData (isMoveAminate);
			return;
		} 
		else {
			helpCategory.SetActive (false);
			helpSubCategory.SetActive (true);
			//循环产生所有子菜单
			UITable grid = helpSubCategory.transform.FindChild ("MainPanel/CategoryList").gameObject.GetComponent<UITable> ();
			for (int i = 0; i < grid.children.Count; i++) {
				DestroyImmediate (grid.children [i].gameObject);
			}
			UILabel content = helpSubCategory.transform.FindChild ("MainPanel/Content").gameObject.GetComponent<UILabel>();
			Vector3 grid_ost = grid.transform.localPosition;
			Vector3 content_ost = content.transform.localPosition;
			float x_Grid = grid_ost.x;
			float x_con = content_ost.x;
			// moveType 0 starts the grid and content 600 units to the right, and any other value
			// starts them 600 to the left; both then tween back. For example, a grid at x 0 with
			// moveType 0 starts at 600.
			if (moveType == 0) {
				x_Grid = x_Grid + 600.0f;
				x_con = x_con + 600.0f;
			} else {
				x_Grid = x_Grid - 600.0f;
				x_con = x_con - 600.0f;
			}
			grid.transform.localPosition = new Vector3(x_Grid, grid_ost.y, grid_ost.z);
			content.transform.localPosition = new Vector3(x_con, content_ost.y, content_ost.z);
			var index = 0;
			for (int i = 0; i < helpItemList.help.Count; i++) {
				var curHelpItem = helpItemList.help [i];
				//子菜单添加
				if (curHelpItem.parent_id == help_id) {
					var itObj = Instantiate (categoryNamePrefab) as GameObject;
                    itObj.transform.FindChild ("Label").gameObject.GetComponent<UILabel> ().text = curHelpItem.category_name;
                    itObj.GetComponent<HelpItemBehavior>().helpItem = curHelpItem;
                    itObj.GetComponent<HelpItemBehavior>().index = index;
					UIEventListener.Get (itObj).onClick = OnSubCategoryClick;
					grid.children.Add (itObj.transform);
					itObj.transform.parent = grid.transform;
					itObj.transform.localScale = Vector3.one;
					itObj.transform.localPosition = new Vector3 (0, 0, 0);
				    index++;
				} 
				//载入内容
				if (curHelpItem.help_id == help_id) {
					content.text = curHelpItem.content;
					this.categoryName.text = curHelpItem.category_name;
				}
			}
			grid.Reposition ();
			isCanSwipe = false;
			StartCoroutine(PlayShowAnimation());        
			// The tween targets grid_ost and content_ost, the positions captured before the offset
			// was applied.
			iTween.MoveTo (grid.gameObject, iTween.Hash ("x", grid_ost.x, "time", 0.5f, "easetype", "easeOutSine", "isLocal", true));
			iTween.MoveTo (content.gameObject, iTween.Hash ("x", content_ost.x, "time", 0.5f, "easetype", "easeOutSine", "isLocal", true));			
		}
	}

	public void createPageList(int help_id)
	{
		// Empties pageList in place and refills it with items whose parent_id equals help_id,
		// keeping list order. pageList must already exist; ShowHelp creates it.
		if(pageList!=null&&pageList.Count > 0){
			for(int i=pageList.Count-1;i>=0;i--){
				pageList.RemoveAt (i);
			}
		}

		for (int i = 0; i < helpItemList.help.Count; i++){
			var curHelpItem = helpItemList.help [i];
			if (curHelpItem.parent_id == help_id) {
				pageList.Add (curHelpItem);
			}
		}
	}
	#endregion

    void Update()
    {
        
    }

    private void OnCategoryClick(GameObject go)
    {
        helpState = HelpControllerState.ShowSubCategory;
        helpCategory.SetActive(false);
        helpSubCategory.SetActive(true);
        //Clear page indicator          
         foreach (Transform child in this.pageIndicatorGroup.transform) {
				DestroyImmediate (child.gameObject);
         }
       	// If the current page is at or past the clicked row's index, the content slides in from
       	// the right, otherwise from the left. For example, current 2 and row 3 gives moveType 1,
       	// and the new index is 4.
       	int moveType = 0;
       	//Move left or right
        if (pageIndicatorCurrentIndex >= go.GetComponent<HelpItemBehavior>().index)
        {
            moveType = 0;
        }
        else {
            moveType = 1;
        }
        ShowSubCategoryData(go.GetComponent<HelpItemBehavior>().helpItem.help_id, true, moveType);
        pageIndicatorCurrentIndex = go.GetComponent<HelpItemBehavior>().index + 1;
        ShowPageList();
    }

    private void OnSubCategoryClick(GameObject go)
    {
        // Opens a HelpPopup for the clicked row's item. Closing it plays the tap sound, hides it,
        // and clears isShownHelpPopup so swipes work again.
        HelpPopup popup = PopupManager.Instance.CreatePopup<HelpPopup>(helpPopup);
        popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -400);
        popup.hideOnTapBackground = false;
        popup.helpItemList = helpItemList;
        popup.helpItem = go.GetComponent<HelpItemBehavior>().helpItem;
        isShownHelpPopup = true;
        popup.ClosePopupCallback = () =>
        {
            SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1);
            popup.Hide();
            isShownHelpPopup = false;
        };
        popup.Show();
        popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -400);
    }

    // Page Indicator Methods
    private void ShowPageList()
    {
        // Builds pageList.Count + 1 dots spaced 30 units apart, starting at pageList.Count / 2 *
        // -30 in integer division. For example, 4 pages give dots at -60, -30, 0, 30 and 60.
        pageIndicatorGroup.SetActive(true);
        var children = new List<GameObject>();
        foreach (Transform child in this.pageIndicatorGroup.transform)
            children.Add(child.gameObject);
        children.ForEach(child1 => Destroy(child1));
        var startPos = pageList.Count / 2 * -30;
        for (int i = 0; i < (pageList.Count + 1); i++)
        {
            var itObj = Instantiate(pageIndicatorPrefab) as GameObject;
			// Each dot is put on the "Popup" layer.
			itObj.layer = LayerMask.NameToLayer ("Popup");
            itObj.transform.parent = this.pageIndicatorGroup.transform;
            itObj.transform.localScale = Vector3.one;
            itObj.transform.localPosition = new Vector3(0 + ((i * 30) + startPos), 0, 0);

            if (pageIndicatorCurrentIndex == i)
            {
                // Only the current dot is switched to page_current; the others keep the prefab's
                // sprite.
                GUIHelper.SetUISprite(itObj, "page_current", true);
            }
        }
    }

    private void UpdatePageIndicators()
    {
        // Resets every dot to page_other and then highlights the child at the current index. This
        // relies on child order matching page order.
        foreach (Transform child in this.pageIndicatorGroup.transform)
            GUIHelper.SetUISprite(child.gameObject, "page_other", true);

        GUIHelper.SetUISprite(this.pageIndicatorGroup.transform.GetChild(pageIndicatorCurrentIndex).gameObject, "page_current", true);
    }


    private void OnSwipeLeft()
    {
        // Ignored during a slide or while a popup is open. The index stops at pageList.Count, so a
        // swipe on the last category does nothing.
        if (!this.isCanSwipe) return;
        if (this.isShownHelpPopup) return;

        if (pageIndicatorCurrentIndex < pageList.Count)
        {
            pageIndicatorCurrentIndex++;
        }
        else
            return;

        if (pageIndicatorCurrentIndex >= (pageList.Count + 1)) return;

        UpdatePageIndicators();
        // Shows the next category's children sliding in from the right, using pageList[index - 1]
        // because index 0 is the list page.
        if (helpState == HelpControllerState.ShowSubCategory)
        {
            this.ShowSubCategoryData(pageList[pageIndicatorCurrentIndex - 1].help_id, true, 0);
        }

    }

    private void OnSwipeRight()
    {
        // Ignored during a slide or while a popup is open. The index never goes below 0, and a
        // swipe at index 0 shows the category list again.
        if (!this.isCanSwipe) return;
        if (this.isShownHelpPopup) return;

        if (pageIndicatorCurrentIndex > 0)
        {
            pageIndicatorCurrentIndex--;
        }

        if (pageIndicatorCurrentIndex < 0) return;

        UpdatePageIndicators();

        if (helpState == HelpControllerState.ShowSubCategory)
        {
            // Index 0 slides the category list in from the left; other indices show the previous
            // category's children.
            if (pageIndicatorCurrentIndex == 0)
            {
                ShowSubCategoryData(ROOT_PARENT_ID, true, 1);
            }
            else
            {
                ShowSubCategoryData(pageList[pageIndicatorCurrentIndex - 1].help_id, true, 1);
            }
        }

    }

}
