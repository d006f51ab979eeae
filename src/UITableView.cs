/*
 * Lays out a fixed-height vertical list inside a draggable clipped panel, asking delegates for the
 * cell count and for each cell's content. Init builds a CellRoot/CellContentRoot/CellAccessoryRoot
 * hierarchy for every index and fills it. ReloadTableView rebuilds only when needed, puts the root
 * at the clip's top edge and passes each existing content object back to the cell delegate for
 * reuse. Cell lookup relies on the root's child order matching the cell index. Panel moves add up
 * into a content offset, and clicks come back through UITableViewCell to the selection delegate.
 */
using UnityEngine;

public class UITableView : UIDraggablePanel {

    const string TAG_CELL_ROOT = "CellRoot";
    const string TAG_CELL_CONTENT_ROOT = "CellContentRoot";
    const string TAG_CELL_CONTENT = "CellContent";
    const string TAG_CELL_ACCESSORY_ROOT = "CellAccessoryRoot";
    const string TAG_CELL_ACCESSORY = "CellAccessory";

	public delegate int TableViewNumberOfCells(UITableView tableView);
	public delegate GameObject TableViewCellAtIndex(UITableView tableView, int index, Transform resusableCell);
    public delegate void TableViewDidScroll(UITableView tableView, Vector3 offset);
	public delegate void TableViewSelectCellAtIndex(UITableView tableView, int index);

    public TableViewNumberOfCells tableViewNumberOfCells = null;
    /// <summary>
    /// Receives the existing content transform, or null when creating, and returns the content to
    /// place in the cell.
    /// </summary>
    public TableViewCellAtIndex tableViewCellAtIndex = null;
    public float fixedCellHeight = 0f;
    public TableViewDidScroll tableViewDidScroll = null;
    public TableViewSelectCellAtIndex tableViewSelectCellAtIndex = null;

    public bool skillMode = false;

    Transform mRootTransform = null;

    Vector3 mContentOffset = Vector3.zero;
	
	/// <summary>
	/// Calls the count delegate on every read, including each loop test in Init and
	/// ReloadTableView; without a delegate the table is empty.
	/// </summary>
	public int numberOfCells
	{
		get
		{
			if (tableViewNumberOfCells == null)
			{
				return 0;
			}
			
			return tableViewNumberOfCells(this);
		}
	}
	
	public Transform tableRootTransform
	{
		get
		{
			return mRootTransform;
		}
	}

    public Vector3 contentOffset
    {
        get
        {
            return mContentOffset;
        }
    }

    public override void PanelDidMoveRelative(Vector3 relative)
    {
		// Each reported relative move adds to the offset before the scroll delegate hears of it;
		// ReloadTableView resets it to zero.
		mContentOffset += relative;
        if (tableViewDidScroll != null)
        {
            tableViewDidScroll(this, relative);
        }
    }

    /// <summary>
    /// Finds the content at CellRoot{index}/CellContentRoot/CellContent, using the root's child
    /// position as the index; returns null for indices outside the current count.
    /// </summary>
    public Transform dequeReusableTableViewCellAtIndex(int index)
    {
        if (index < 0 || index >= numberOfCells)
        {
            return null;
        }

        Transform tCellRootTransform = mRootTransform.transform.GetChild(index);
        Transform tCellContentRootTransform = tCellRootTransform.FindChild(TAG_CELL_CONTENT_ROOT);
        return tCellContentRootTransform.FindChild(TAG_CELL_CONTENT);
    }
	
	public void ReloadTableView(bool bInit)
	{
        // Rebuilds when forced, when no root exists yet, or when the delegate now reports more
        // cells than containers exist; fewer cells reuse the existing containers and leave the
        // extras in place.
        if (bInit || mRootTransform == null || numberOfCells > mRootTransform.childCount)
        {
            Init();
        }

        if (tableViewCellAtIndex == null)
        {
            return;
        }

        if (numberOfCells == 0)
        {
            return;
        }
		
		// Puts the root at the clip area's top edge inside the softness band; e.g. clip height
		// 400, centre y 0 and softness y 10 give y = 190.
		float tOffsetY = (panel.clipRange.w / 2f) - panel.clipSoftness.y + panel.clipRange.y;
        mRootTransform.localPosition = new Vector3(0, tOffsetY, -5f);

		mContentOffset = Vector3.zero;

        // Each pass hands the current content back to the delegate as reusable, so the content
        // Init just created is offered again here.
        for (int i = 0; i < numberOfCells; ++i)
        {
            UpdateTableViewCellAtIndex(i);
        }
	}

    /// <summary>
    /// Sets the clip width to the given width, and the list switches into skill mode.
    /// </summary>
    public void setClipRange(float w)
    {
        // NGUI's clipRange holds centre x, centre y, width and height, so z is the clip width;
        // cell colliders already built keep their old width.
        Vector4 clipRange = panel.clipRange;
        clipRange.z = w;
        panel.clipRange = clipRange;
        skillMode = true;
    }
	
	public void Init()
	{
		if (mRootTransform == null)
		{
			mRootTransform = new GameObject("RootTransform").transform;
		}
		
		mRootTransform.parent = transform;
		mRootTransform.localPosition = Vector3.zero;
		mRootTransform.localScale = Vector3.one;
		
		// Destroy takes effect only at the end of the frame, so DetachChildren is needed for
		// childCount and GetChild(index) to see only the cells built below.
		int tChildCount = mRootTransform.childCount;
		for(int i = tChildCount-1; i >= 0; --i) 
		{
		    Destroy(mRootTransform.GetChild(i).gameObject);
		}
		
		mRootTransform.DetachChildren();
        if (numberOfCells == 0)
        {
            return;
        }

        // Cells are centred half a height past the previous edge: with fixedCellHeight 100, cells
        // 0, 1 and 2 sit at y -50, -150 and -250.
        float tOffsetY = 0f;
		for(int index = 0; index < numberOfCells; ++index)
		{
            tOffsetY -= fixedCellHeight / 2f;

            // root.
			GameObject tCellRoot = new GameObject(TAG_CELL_ROOT + index);
			tCellRoot.transform.parent = mRootTransform;
            tCellRoot.transform.localScale = Vector3.one;
            tCellRoot.transform.localPosition = new Vector3(0, tOffsetY, 0);

            // content root.
            GameObject tCellContentRoot = new GameObject(TAG_CELL_CONTENT_ROOT);
            tCellContentRoot.transform.parent = tCellRoot.transform;
            tCellContentRoot.transform.localPosition = Vector3.zero;
            tCellContentRoot.transform.localScale = Vector3.one;

            // accessory root.
            GameObject tCellAccessoryRoot = new GameObject(TAG_CELL_ACCESSORY_ROOT);
            tCellAccessoryRoot.transform.parent = tCellRoot.transform;
            tCellAccessoryRoot.transform.localPosition = Vector3.zero;
            tCellAccessoryRoot.transform.localScale = Vector3.one;

            InstantiateTableViewCellAtIndex(index);

            tOffsetY -= fixedCellHeight / 2f;
		}
	}

    /// <summary>
    /// Asks the delegate for new content with no reusable cell, names it so
    /// dequeReusableTableViewCellAtIndex can find it, and adds a collider one clip width by one row
    /// high plus a UITableViewCell that routes clicks back by index.
    /// </summary>
    public void InstantiateTableViewCellAtIndex(int index)
    {
        Transform tCellRootTransform = mRootTransform.transform.GetChild(index);
        Transform tCellContentRootTransform = tCellRootTransform.FindChild(TAG_CELL_CONTENT_ROOT);
        
        // cell.
        GameObject tCellObject = tableViewCellAtIndex(this, index, null);
        if (tCellObject != null)
        {
            tCellObject.name = TAG_CELL_CONTENT;
            tCellObject.transform.parent = tCellContentRootTransform.transform;
            tCellObject.transform.localPosition = Vector3.zero;
            tCellObject.transform.localScale = Vector3.one;
            
            BoxCollider draggableCollider = NGUITools.AddWidgetCollider(tCellObject);
            draggableCollider.size = new Vector3(panel.clipRange.z, fixedCellHeight, 0f);
            
            UITableViewCell tableViewCell = tCellObject.AddComponent<UITableViewCell>();
            tableViewCell.tableView = this;
            tableViewCell.cellIndex = index;
        }
    }

    public void UpdateTableViewCellAtIndex(int index)
    {
        Transform tCellRootTransform = mRootTransform.transform.GetChild(index);
        Transform tCellContentRootTransform = tCellRootTransform.FindChild(TAG_CELL_CONTENT_ROOT);

        Transform reusableCell = this.dequeReusableTableViewCellAtIndex(index);
        bool bErused = reusableCell != null;

        // cell.
        GameObject tCellObject = tableViewCellAtIndex(this, index, reusableCell);
        if (tCellObject != null)
        {
            tCellObject.name = TAG_CELL_CONTENT;
            tCellObject.transform.parent = tCellContentRootTransform.transform;
            tCellObject.transform.localPosition = Vector3.zero;
            tCellObject.transform.localScale = Vector3.one;
            
            // Reused content already carries its collider and UITableViewCell from an earlier
            // pass, so they are added only when nothing was there; reused content keeps the
            // cellIndex it got when created.
            if (!bErused)
            {
                BoxCollider draggableCollider = NGUITools.AddWidgetCollider(tCellObject);
                draggableCollider.size = new Vector3(panel.clipRange.z, fixedCellHeight, 0);
                
                UITableViewCell tableViewCell = tCellObject.AddComponent<UITableViewCell>();
                tableViewCell.tableView = this;
                tableViewCell.cellIndex = index;
            }
        }
    }

	/// <summary>
	/// UITableViewCell.OnClick calls this with the cell's stored index.
	/// </summary>
	public void SelectCellAtIndex(int index)
	{
		if (tableViewSelectCellAtIndex != null)
		{
			tableViewSelectCellAtIndex(this, index);
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {	
	}

}
