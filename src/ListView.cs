/*
 * Scrolling list on one axis, built on the Scroller spring physics, whose item views and callbacks
 * come from an IListViewDataBinding. Setting a data source resets the scroll state, works out the
 * scroll range from the item size, and rebuilds a view for every item, each placed one span
 * further along under view. Each frame, after the base scroll step, a press and release on the
 * same item with little movement counts as a click and moves focus to that item. Otherwise focus
 * follows the item nearest the current scroll position. Estimate snaps the release target to whole
 * items.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ListView: Scroller
{
	private int mItemDisplay;
	protected int currentItemIndex = 0;
	private float itemSpan;
	private bool isChanging = false;
	private bool isInit = false;
	private IListViewDataBinding dataSource;
	public List<GameObject> activeViews = new List<GameObject>();
	public List<GameObject> scrapViews = new List<GameObject>();
	public float listviewWidth = 620f;
	public float listviewHeight = 550f;
	private int currentItemPosition = -1;
	public float itemSpace = 1.0f;
	public float marginTop = 5f;
	private int preItemNum = -1;

    public UIPanel mPanel;
    public UITable mTable;
	
	/// <summary>
	/// Use this function, you can set the datasource of listview
	/// and also you can implement a anonymous datasource here
	/// </summary>
	/// <param name='ds'>
	/// Datasource. An datasource 
	/// </param>
	public void SetDataSource (IListViewDataBinding ds)
	{
		// A null source is ignored, so the current source and views stay as they are.
		if (ds != null) {
			dataSource = ds;
			OnDataSourceChanged ();
		}
	}
	
    /// <summary>
	/// Gets or sets the current selected item.
	/// set the selected item
	/// </summary>
	/// <value>
	/// The index of the current selected item.
	/// </value>
	public int CurrentSelectedItem {
        get { return currentItemIndex; }
		set { 
			// Out-of-range values are ignored; a valid value moves focus first and then reports
			// the selection to the source.
			if (value >= 0 && value < dataSource.GetNumberItem ()) {
				OnTopItemChanging(value);
                dataSource.OnSelectedItem(value);			
			}
		}
	}
	

	/// <summary>
	/// Raises the data source changed event.
	/// </summary>
	public void OnDataSourceChanged ()
	{
        // -1 means that no item has focus, so the next focus change skips OnLostFocus.
        currentItemIndex = -1;
        isInit = false;
        // Layout must run before the refresh, because PushActiveView places items using the
        // itemSpan that UpdateLayout computes.
        UpdateLayout();
        RefreshListView();

        isInit = true;

		
	}
	
	
	private float deltaTime = 0;
	bool isDirty = false;
	
	private void DestroyView ()
	{
		// Removes every child of view, then also destroys the scrap views, which are kept
		// separately.
		GUIHelper.DestroyChild (view);
		activeViews.Clear ();
		foreach (GameObject go in this.scrapViews) {
			GameObject.Destroy (go);
		}
		scrapViews.Clear ();
	}
	
	public void RefreshListView ()
	{
        DestroyView();
		if (dataSource != null) {
			int viewCount = dataSource.GetNumberItem ();
			for (int index = 0; index < viewCount; index++) {
				// Null is passed as the second argument, so no earlier view is handed back to the
				// source; all old views were destroyed by DestroyView above.
				GameObject v = dataSource.GetItemView (index, null);
				PushActiveView (activeViews.Count, v);
			}
		}
	}
	
	public bool useScrollTop = true;
	
	private void UpdateLayout ()
	{

		// Reset zeroes scroll position, speed, force and target, so a new layout always starts at
		// the beginning of the list.
		Reset();
		if (dataSource != null) {
			int viewNum = 0;
			if (moveDir == Direction.Vertical) {
			    itemSpan = dataSource.GetItemHeight () + itemSpace;
				// Example: item height 60 plus itemSpace 1 gives a span of 61, and a 550-high list
				// fits (int)(550/61) = 9 whole items.
				viewNum = (int)(listviewHeight / itemSpan);
			} else {
				itemSpan = dataSource.GetItemWidth () + itemSpace;
				viewNum = (int)(listviewWidth / itemSpan);
			}

			if (useScrollTop) {
				// With useScrollTop the range lets the last item scroll up to the top, so 20 items
				// of span 61 give 19*61 = 1159. Otherwise scrolling stops once the last viewNum
				// items fill the list, which is 11*61 = 671 when 9 items are visible.
				scrollHeight = (dataSource.GetNumberItem () - 1) * itemSpan;
			} else {
				scrollHeight = (dataSource.GetNumberItem () - viewNum) * itemSpan; 
			}

			// not big enough
			if (scrollHeight < 0f) {
				// Clamped so that Scroller's vertical bound of -scrollHeight..0 stays a valid
				// range.
				scrollHeight = 0f;
			} 
					
		}

	}

	void OnInvisibleItem(int position){
	}
	void OnVisibleItem(int position){
	}

	/// <summary>
	/// Gets the view row.
	/// </summary>
	/// <returns>
	/// The view row.
	/// </returns>
	/// <param name='position'>
	/// Position.
	/// </param>
	public  GameObject GetViewRow (int position)
	{
		GameObject v = null;
		// Returns null for any position outside the active views.
		if (position >= 0 && position < activeViews.Count)
			v = activeViews[position];
		return v;
	}
	
	private  GameObject PopActiveView (bool top)
	{
		// Takes from the front when top is true and from the back otherwise; returns null when the
		// list is empty.
		GameObject v = null;
		if (activeViews.Count > 0) {
			if (top) {
				v = activeViews[0];
				activeViews.RemoveAt (0);
			} else {
				v = activeViews[activeViews.Count - 1];
				activeViews.RemoveAt (activeViews.Count - 1);
			}
		} 
		
		return v;
	}
	
	private  void PushActiveView (int position, GameObject v)
	{
		activeViews.Insert (position, v);
		Vector3 pos = v.transform.localPosition;
		// Each item sits position spans along from the item index at the current scroll position.
		// Example: at scroll 0 with span 61, item 3 gets dis = -183, and in a 550-high vertical
		// list y = -183 + 275 = 92.
		float dis = (position + GetItemIndicatorCurrent ()) * -itemSpan;		
		if (moveDir == Direction.Vertical) {
            pos.y = dis + (listviewHeight / 2);
        } else {
			pos.x = dis;
		}
		
		// Items become children of the scrolled view so that Scroller's movement of view carries
		// them; scale is set back to 1 after reparenting.
		v.transform.parent = view.transform;
		v.transform.localPosition = pos;
		v.transform.localScale = new Vector3 (1, 1, 1);
	}

    /// <summary>
    /// Notifies the source that the old item lost focus and the new one gained it, in that order.
    /// With useScrollTop it also aims the spring so nextTop scrolls to the top; positions are
    /// negative, so item 4 with span 61 targets -244.
    /// </summary>
    void OnTopItemChanging(int nextTop)
    {
        if (currentItemIndex >= 0)
        {

            dataSource.OnLostFocus(currentItemIndex);
        }
        
        {
			currentItemIndex = nextTop;
            dataSource.OnFocus(currentItemIndex);

        }


        if (useScrollTop)
        {
              cameraDistanceEstimate = -currentItemIndex * itemSpan;
        }
       
		currentItemIndex = nextTop;
			
	}

	public bool EnableScroll{ get{return enableScroll;} set{this.enableScroll = value;}}

	void Start ()
	{
		// base.Start sets view to this object when it is unset, so the component lookups below run
		// on whichever view is in use.
		base.Start ();
        mTable = view.GetComponent<UITable>();
        mPanel = view.GetComponent<UIPanel>();

	}

    /// <summary>
    /// Turns a screen point into a distance along the list in view-local units, the measure that
    /// ItemAtPosition divides by itemSpan. Vertically the local y is flipped and shifted by half
    /// the list height and a fixed offset, so the distance grows downward.
    /// </summary>
    float ConvertPointToScrollView(Vector3 position) {

        float rt;
        Vector3 worldPosition = ViewsManager.Instance.mainCamera.ScreenToWorldPoint(position);
        worldPosition = view.transform.InverseTransformPoint(worldPosition);

        if (moveDir == Direction.Vertical)
        {
			rt = -(worldPosition.y - 30 - listviewHeight / 2) ;
       } else {
            rt = worldPosition.x;
        }

        return rt;
    }

    void Update ()
	{
        if (dataSource != null) {
            // Scroller.Update only runs once a source exists, so nothing scrolls before
            // SetDataSource.
            base.Update();

            if (tracking)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // The item under the press is remembered so that a release counts as a click
                    // only on that same item.
                    float distance = ConvertPointToScrollView(mousePosition);
                    preItemNum = ItemAtPosition(distance);
                }

                if (Input.GetMouseButtonUp(0))
                {
                    // moveAverage is the summed pointer movement since the press; a total of 2
                    // units or less counts as a tap rather than a drag.
                    if (moveAverage <= 2)
                    {
                        // isDirty keeps the position-based focus below from overriding the clicked
                        // item until the scroll settles.
                        isDirty = true;

                        float distance = ConvertPointToScrollView(mousePosition);
                        int itemNum = ItemAtPosition(distance);

                        if (preItemNum == itemNum)
                        {
                            if (itemNum >= 0 && itemNum < dataSource.GetNumberItem())
                            {
                                dataSource.OnItemClicked(itemNum);

                                // A different item takes focus and becomes the scroll target,
                                // while a click on the item that already has focus is reported as
                                // a selection.
                                if (itemNum != currentItemIndex)
                                {
                                    OnTopItemChanging(itemNum);

                                    currentItemIndex = itemNum;
                                } else
                                {
                                    dataSource.OnSelectedItem(currentItemIndex);
                                }

                            }
                        }

                    }


                }
            }

            if (!isDirty)
            {
                // Picks the item nearest the scroll position: at -150 with span 61, 150/61 ≈ 2.46,
                // minus 0.5 gives 1.96, and the ceiling gives item 2.
                int estimateItem = (int)Mathf.Ceil(Mathf.Abs(cameraPosition) / itemSpan - 0.5f);
                if (estimateItem != currentItemIndex)
                {
                    if (currentItemIndex >= 0)
                        dataSource.OnLostFocus(currentItemIndex);
                    currentItemIndex = estimateItem;
                    dataSource.OnFocus(estimateItem);
                }

            } else
            {
                // Once the position is within half a span of the target, position-based focus
                // resumes.
                if (!IsScrolling)
                {
                    isDirty = false;
                }
            }
        }
	}

	public override  bool IsScrolling {
		get {
			// The threshold is half an item span, not the base class's fixed 2 units.
			return (Mathf.Abs (cameraDistanceEstimate - cameraPosition)  > itemSpan / 2);
		}
	}
	public int GetItemIndicatorCurrent ()
	{

		int itemIndicatorCurrent = 0;
		if (moveDir == Direction.Vertical) {
			// Divides by the item size without itemSpace and truncates toward zero before taking
			// the absolute value: -130 with height 60 gives (int)-2.17 = -2, then 2.
			itemIndicatorCurrent = (int)(cameraPosition / dataSource.GetItemHeight ());
		} else {
			itemIndicatorCurrent = (int)(cameraPosition / dataSource.GetItemWidth ());
		}

		itemIndicatorCurrent = Mathf.Abs (itemIndicatorCurrent);
		return itemIndicatorCurrent;
	}

    public int ItemAtPosition(float distance)
    {

		int item = 0;
        // FloorToInt keeps negative distances negative, so -10 with span 61 gives -1, which the
        // click and hold checks treat as no item.
        item = Mathf.FloorToInt(distance / itemSpan);

        return item;
    }

    protected override float Estimate ()
	{
		float estimate = base.Estimate();
		int item = ItemAtPosition(estimate);
		// Snaps the base estimate to a whole multiple of the span, rounding down: -100 with span
		// 61 floors to item -2, giving a target of -122.
		estimate = itemSpan * item;		
		
		return estimate;
	}

	public void RemoveItem(int position)
	{
		GameObject go = GetViewRow(position);
		if (go != null)
		{
			// Slides the row left by one item width over half a second. iTween then calls
			// OnDisappeared on this object with the row, and focus is cleared at once.
			float posX = go.transform.localPosition.x - dataSource.GetItemWidth();
			Hashtable moveParams = iTween.Hash ("x", posX, "time",  0.5f, "oncompletetarget", this.gameObject, "oncomplete", "OnDisappeared", "oncompleteparams", go,	"islocal", true);
			
			iTween.MoveTo(go, moveParams);
			dataSource.OnLostFocus(position);
			currentItemIndex = -1;
		}
	}

	private void OnDisappeared (GameObject v)
	{
		// Hides the row, then lays out and rebuilds every view from the source; the Reset inside
		// UpdateLayout returns the scroll to the start.
		v.SetActive(false);
		UpdateLayout ();
        RefreshListView();

    }

	protected override void OnHold( float time ) {

		float distance = ConvertPointToScrollView(mousePosition);
        int itemNum = ItemAtPosition(distance);

        // A hold only reaches the source when it lands on the item that has focus.
        if (itemNum >= 0 && itemNum == currentItemIndex ) {
			dataSource.OnHoldItem(currentItemIndex);
		}
	}
	
	public void ScrollToItem (int itemIndex)
	{
		// Reported as a click first; the focus change then moves the scroll target when
		// useScrollTop is set.
		dataSource.OnItemClicked (itemIndex);
		OnTopItemChanging(itemIndex);
		currentItemIndex = itemIndex;
	}		


}
