/*
 * Shows a scrolling vertical list of variable-height cells while keeping alive only the cells near
 * the visible window. Every panel move adds to the content offset. UpdateVisibleCells then
 * compares the active cells' offsets with the window and removes or creates cells,
 * CheckSelectedBehaviour updates the selected-cell callback, and the scroll delegate fires.
 * CellAtIndex asks delegates for the object and its height, places it from its neighbours and
 * parents it under a pooled container; RemoveCellAtIndex returns containers and cells to pools
 * kept per cell type. Each frame cell heights can be animated, and the end of a drag may spring
 * the list to a row boundary.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UITableView2 : UIDraggablePanel {

    const string TAG_CELL_ROOT = "CellRoot";
    const string TAG_CELL_CONTENT_ROOT = "CellContentRoot";
    const string TAG_CELL_CONTENT = "CellContent";
    const string TAG_CELL_ACCESSORY_ROOT = "CellAccessoryRoot";
    const string TAG_CELL_ACCESSORY = "CellAccessory";

    const string TAG_CELL_ROOT_POOL_CONTAINER = "CellPool";
    /// <summary>
    /// A const copy of the default identifier is needed because optional parameter defaults must be
    /// compile-time constants; the static field below serves field initializers such as
    /// UITableViewCell2.cellType.
    /// </summary>
    public const string IDENTIFIER_CELL_DEFAULT_PARAM = "Default";
    public static string IDENTIFIER_CELL_DEFAULT = "Default";

    public const float SNAP_DEFAULT_STRENGTH = 15;

	public delegate int TableViewNumberOfCells(UITableView2 tableView);
	public delegate GameObject TableViewCellAtIndex(UITableView2 tableView, int index);
    public delegate GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int index, GameObject cellObject);
    public delegate void TableViewDidScroll(UITableView2 tableView, Vector3 offset);
	public delegate void TableViewSelectCellAtIndex(UITableView2 tableView, int index, GameObject selectedCell);
    public delegate float TableViewAnimateCellAtIndex(UITableView2 tableView, int index, GameObject toAnimateCell);
    public delegate float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index);
    public delegate void TableViewOnDragFinished();
    public delegate void TableViewSnapedToCell(UITableView2 tableView, UITableViewCell2 snapedToCell);
    public delegate void TableViewBehaviorSelectedCell(UITableView2 tableView, UITableViewCell2 behaviorSelectedCell, UITableViewCell2 lastSelected);

    //cells
    Vector3 mContentOffset = Vector3.zero;
    List<GameObject> cellContainers = new List<GameObject>();
	/// <summary>
	/// Active cell objects, re-sorted by cellIndex after every add, so entry 0 holds the lowest
	/// index and the last entry the highest.
	/// </summary>
	List<GameObject> cells = new List<GameObject>();
    /// <summary>
    /// Emptied CellRoot containers, taken back last-in-first-out by GetCellContainer.
    /// </summary>
    List<GameObject> cellContainersPool = new List<GameObject>();
    List<GameObject> cellsPool = new List<GameObject>();
    /// <summary>
    /// Removed cells keyed by UITableViewCell2.cellType; each list holds at most MAX_POOLED_CELL
    /// entries, and extra cells are destroyed.
    /// </summary>
    Dictionary<string, List<GameObject>> cellPools = new Dictionary<string,List<GameObject>>();
    int MAX_POOLED_CELL = 10;

    public TableViewNumberOfCells tableViewNumberOfCells = null;
    /// <summary>
    /// CellAtIndex calls this delegate, tableViewUpdateCellAtIndex and
    /// tableViewGetCellHeightAtIndex directly, so all three must be assigned before any cell is
    /// built.
    /// </summary>
    public TableViewCellAtIndex tableViewCellAtIndex = null;
    public TableViewUpdateCellAtIndex tableViewUpdateCellAtIndex = null;
    public TableViewDidScroll tableViewDidScroll = null;
    public TableViewSelectCellAtIndex tableViewSelectCellAtIndex = null;
    /// <summary>
    /// Returns a cell's height for this frame; HandleCellsAnimations applies it and lays out each
    /// active cell again.
    /// </summary>
    public TableViewAnimateCellAtIndex tableViewAnimateCellAtIndex = null;
    public TableViewGetCellHeightAtIndex tableViewGetCellHeightAtIndex = null;
    public TableViewOnDragFinished tableViewOnDragFinished = null;
    public TableViewSnapedToCell tableViewSnapedToCell = null;
    public TableViewBehaviorSelectedCell tableViewBehaviorSelectedCell = null;

    public enum TableViewBehaviourMode
    {
        None,
        FirstCellAlwaysSelected,
    };

    Transform mRootTransform = null;
    int generatedCellContainers = 0;
    int generatedCells = 0;
    GameObject cellPoolContainerGO;
    public TableViewBehaviourMode selectedBehaviourMode;
    public UITableViewCell2 lastBehaviorSelectedCell;

    public UISlider slider;
    float tempTotalHeight;
    public bool snapToCells;
    /// <summary>
    /// Keeps drag-end snapping from picking any of the last lastSnapToCellIndexOffset rows as its
    /// target; with 0, the last row can be picked.
    /// </summary>
    public int lastSnapToCellIndexOffset;

	/// <summary>
	/// Calls the count delegate on each read; UpdateVisibleCells reads it once per pass.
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
    
    public bool autoLoad = true;


    public void setClipRange(float w)
    {
        Vector4 clipRange = panel.clipRange;
        clipRange.z = w;
        panel.clipRange = clipRange;
    }
	
	public void Init()
	{
        // Restricts dragging to the vertical axis and starts from a zero content offset.
        scale = new Vector3(0, 1, 0);
        mContentOffset = Vector3.zero;

        Refresh();

        momentumAmount = 45f;
        // Drag ends go to PanelOnDragFinished, which handles snapping and the drag-finished
        // delegate.
        onDragFinished = PanelOnDragFinished;

        GetComponent<UIPanel>().widgetsAreStatic = true;

        if (autoLoad)
        {
             Reload();
        }
	}

    public void Refresh()
    {
        if (mRootTransform == null)
        {
            mRootTransform = new GameObject("RootTransform").transform;
        }

        mRootTransform.parent = transform;
        mRootTransform.localScale = Vector3.one;
        // Puts the root at the clip's top edge inside the softness band, e.g. clip height 400,
        // centre y 0 and softness y 10 give 190; cells hang below it at negative y.
        float tOffsetY = (panel.clipRange.w / 2f) - panel.clipSoftness.y + panel.clipRange.y;
        mRootTransform.localPosition = new Vector3(0, tOffsetY, -5f);

        // Cells take the panel's layer so the same camera renders them; GetCellContainer applies
        // it again to every container.
        mRootTransform.gameObject.layer = gameObject.layer;

        if (cellPoolContainerGO == null)
        {
            cellPoolContainerGO = new GameObject(TAG_CELL_ROOT_POOL_CONTAINER);
        }

        cellPoolContainerGO.transform.parent = transform;
        // The pool container stays inactive, so pooled cells parented under it are hidden.
        cellPoolContainerGO.SetActive(false);
        cellPoolContainerGO.layer = gameObject.layer;
    }

	public void Flush()
	{
        // Iterates over a copy because RemoveCellAtIndex takes entries out of cells.
        foreach (var cell in cells.ToArray()) 
        {
            RemoveCellAtIndex(cell.GetComponent<UITableViewCell2>().cellIndex);
        }
	}

    public void Reload()
    {
        Flush();
        // Moves back by the whole accumulated offset so the content returns to the top; with no
        // active cells left, the next visibility pass starts again from index 0.
        MoveRelative(-1 * mContentOffset);
    }

    public void UpdateVisibleCells()
    {
        // The window is measured in offset space, where offsets grow downward from the list top:
        // the larger bound is contentOffset.y plus clip height plus softness, the smaller is
        // contentOffset.y. E.g. offset 0, height 400 and softness 0 give 0 to 400.
        float visibleRectTop = panel.clipSoftness.y + panel.clipRange.w; // added offset so we render the cell as soon as it enters visible rect
        visibleRectTop = -(-mContentOffset.y - visibleRectTop);
        float visibleRectBottom = mContentOffset.y;
        int nrOfCells = numberOfCells;

        if (cells.Count == 0 && nrOfCells > 0)
        {
            CellAtIndex(0);
        }

        if (cells.Count > 0)
        {
            // Because cells is sorted, cells[last] has the highest index (firstCell, bot) and
            // cells[0] the lowest (lastCell, topCellIndex).
            UITableViewCell2 firstCell = cells[cells.Count - 1].GetComponent<UITableViewCell2>();
            UITableViewCell2 lastCell = cells[0].GetComponent<UITableViewCell2>();
            int bot = firstCell.cellIndex;
            int topCellIndex = lastCell.cellIndex;
            float topCellOffset = firstCell.currentOffset;
            float botCellOffset = lastCell.currentOffset;
            float topCellHeight = firstCell.currentHeight;
            float botCellHeight = lastCell.currentHeight;

            // The window grows by one neighbouring row at each end so the next cell exists before
            // it scrolls in; e.g. bounds 0 to 400 with bot 0 and row 1 of height 100 become 0 to
            // 500.
            if (bot < nrOfCells - 2)
            {
                visibleRectTop += tableViewGetCellHeightAtIndex(this, bot + 1);
            }
            
            if (topCellIndex > 0)
            {
                visibleRectBottom -= tableViewGetCellHeightAtIndex(this, topCellIndex - 1);
            }

            // remove specific cells if they are off bounds (backwards iterated)
            float offsetIterator; 
            int ind;
            bool removedBottomCells = false;
            bool removedTopCells = false;

            ind = bot;
            // If the highest-index cell starts past the far bound, rows are removed from it toward
            // lower indices while the running edge stays past that bound, always keeping one cell;
            // the flag stops the add pass below from refilling that side in the same call.
            if (topCellOffset > visibleRectTop)
            {
                removedBottomCells = true;
                offsetIterator = topCellOffset - topCellHeight;
                while (offsetIterator > visibleRectTop && cells.Count > 1)
                {
                    RemoveCellAtIndex(ind);
                    offsetIterator -= tableViewGetCellHeightAtIndex(this, --ind);
                }
            }

            ind = topCellIndex;
            // Mirror case: when the lowest-index cell starts before the near bound, rows are
            // removed toward higher indices while the running edge stays short of it.
            if (botCellOffset < visibleRectBottom)
            {
                removedTopCells = true;
                offsetIterator = botCellOffset + botCellHeight;
                while (offsetIterator < visibleRectBottom && cells.Count > 1)
                {
                    RemoveCellAtIndex(ind);
                    offsetIterator += tableViewGetCellHeightAtIndex(this, ++ind);
                }
            }

            // add specific cells if they are off bounds (forward iterated)
            ind = bot;
			// offsetIterator tracks the far edge of each next row; a row is created once that edge
			// passes the near bound, until the edge reaches the far bound or the last index. E.g.
			// with rows of 100, a window of 0 to 500 and only row 0 at offset 0, rows 1 to 4 are
			// created and the walk ends at edge 500.
			if (topCellOffset < visibleRectTop && !removedBottomCells)
			{
                offsetIterator = topCellOffset + topCellHeight;
                while (offsetIterator < visibleRectTop && ind >= 0 && ind < nrOfCells - 1)
                {
                    offsetIterator += tableViewGetCellHeightAtIndex(this, ++ind);
                    
                    if (ind >= 0 && offsetIterator > visibleRectBottom && ind < nrOfCells) 
                    {
                        CellAtIndex(ind);
                    }
                }
			}

            ind = topCellIndex;
			// Walking toward row 0, offsetIterator holds the start of each earlier row, which is
			// created if it starts before the far bound; the walk stops at row 0 or once a start
			// drops below the near bound minus botCellHeight.
			if (botCellOffset > visibleRectBottom && !removedTopCells)
			{
                offsetIterator = botCellOffset;
                while (offsetIterator > visibleRectBottom - botCellHeight && ind > 0)
                {
                    offsetIterator -= tableViewGetCellHeightAtIndex(this, --ind);
                    if (ind >= 0 && offsetIterator < visibleRectTop && ind < nrOfCells) 
                    {
                        CellAtIndex(ind);
                    }
                }
			}
        }
    }

    public void CheckSelectedBehaviour()
    {
        // The selected cell is the lowest-index active cell whose midpoint lies past the content
        // offset, i.e. at least half shown at the top; e.g. offset 130 with rows of 100 selects
        // row 1 (midpoint 150), not row 0 (50). The callback fires only when that cell changes.
        if (selectedBehaviourMode == TableViewBehaviourMode.FirstCellAlwaysSelected && tableViewBehaviorSelectedCell != null && cells.Count > 0)
        {
            for (int i = 0; i < cells.Count; ++i)
            {
                UITableViewCell2 currentCell = cells[i].GetComponent<UITableViewCell2>();
                
                if (currentCell.currentOffset + currentCell.currentHeight / 2 > contentOffset.y)
                {
                    if (currentCell != lastBehaviorSelectedCell)
                    {
                        tableViewBehaviorSelectedCell(this, currentCell, lastBehaviorSelectedCell);
                        lastBehaviorSelectedCell = currentCell;
                    }
                    break;
                }
            }
        }
    }

    public void Lock(bool isLocked)
	{
		// Locking drops every active cell; unlocking makes a zero-length move, which keeps the
		// current offset.
		if (isLocked)
		{
            Flush();
		}
		else
		{
            MoveRelative(Vector3.zero);
		}
	}

    public void UpdateSlider()
    {
        if (cells.Count > 0)
        {
            int bot = cells[cells.Count - 1].GetComponent<UITableViewCell2>().cellIndex;
            int topCellIndex = cells[0].GetComponent<UITableViewCell2>().cellIndex;

            // Maps the first active index onto the scroll range: 20 rows with rows 4 to 9 active
            // give 4 / (20 - 5 - 1) ≈ 0.29.
            int cellsOnScreen = bot - topCellIndex;
            float sliderPos = (float)topCellIndex/(float)(numberOfCells - cellsOnScreen - 1);

            slider.sliderValue = sliderPos;
        }
    }

    public override void PanelDidMoveRelative(Vector3 relative)
    {
        // Adds up the move, then rebuilds the visible cells before the selection check, which
        // reads the active cells.
        mContentOffset += relative;

        UpdateVisibleCells();
        CheckSelectedBehaviour();

        if (tableViewDidScroll != null)
        {
            tableViewDidScroll(this, relative);
        }
        
    }

    /// <summary>
    /// Reuses the most recently pooled container if there is one, otherwise builds
    /// CellRoot/CellContentRoot/CellAccessoryRoot under the root; either way the layer and y
    /// position are reset, and the name gets the contained index when one is passed.
    /// </summary>
    public GameObject GetCellContainer(float initialOffset, int containedCellIndex = -1)
    {
        GameObject tCellRoot;
        if (cellContainersPool.Count > 0)
        {
            tCellRoot = cellContainersPool[cellContainersPool.Count - 1];
            cellContainersPool.RemoveAt(cellContainersPool.Count - 1);
        }
        else
        {
            // root.
            tCellRoot = new GameObject(TAG_CELL_ROOT + (generatedCellContainers++));
            tCellRoot.transform.parent = mRootTransform;
            tCellRoot.transform.localScale = Vector3.one;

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
        }
        NGUITools.SetLayer(tCellRoot, gameObject.layer);

        tCellRoot.transform.localPosition = new Vector3(0, initialOffset, 0);

        if (containedCellIndex != -1)
        {
            tCellRoot.name = TAG_CELL_ROOT + containedCellIndex;
        }

        return tCellRoot;
    }

    public void CellAtIndex(int index)
    {
        // cell.
        GameObject tCellObject = tableViewCellAtIndex(this, index);
        if (tCellObject != null)
        {
            tCellObject.transform.parent = mRootTransform;

            // Add a UITableViewCell component which we need later on
            UITableViewCell2 tableViewCell = tCellObject.GetComponent<UITableViewCell2>();
            if (tableViewCell == null)
            {
                tableViewCell = tCellObject.AddComponent<UITableViewCell2>();
            }

            float currentCellHeight = tableViewGetCellHeightAtIndex(this, index);

            // isInited survives pooling, so a reused object does not get a second rigidbody or
            // collider; its collider keeps the height it had when first built.
            if (!tableViewCell.isInited)
            {
                tCellObject.name = TAG_CELL_CONTENT;

                // Create rigidbody for physics based collider
                Rigidbody rb = tCellObject.AddComponent<Rigidbody>();
                // Kinematic and gravity-free, so physics never moves the cell; the collider below
                // spans the clip width by the row height.
                rb.isKinematic = true;
                rb.useGravity = false;

                // Create new collider based on cell size
                BoxCollider draggableCollider = NGUITools.AddWidgetCollider(tCellObject);
                draggableCollider.size = new Vector3(panel.clipRange.z, currentCellHeight, 0f);
                tableViewCell.isInited = true;
            }
            tableViewCell.tableView = this;
            tableViewCell.cellIndex = index;
            tableViewCell.currentHeight = currentCellHeight;

            // Needs cellIndex and currentHeight set first; the first cell into an empty list keeps
            // its offset, which reinitForPooling resets to 0.
            CalculateCellPosition(ref tableViewCell);

            // Add the cell to a container
            GameObject tCellRootGO = GetCellContainer(-tableViewCell.currentOffset - tableViewCell.currentHeight/2f, tableViewCell.cellIndex);
            Transform tCellRootTransform = tCellRootGO.transform;

            // Put the cell under the container we just got
            Transform tCellContentRootTransform = tCellRootTransform.FindChild(TAG_CELL_CONTENT_ROOT);
            tCellObject.transform.parent = tCellContentRootTransform.transform;
            tCellObject.transform.localPosition = Vector3.zero;
            tCellObject.transform.localScale = Vector3.one;

            tCellObject.name = TAG_CELL_CONTENT + tableViewCell.cellType;

            // Update the cell with the latest data through the event callback
            tCellObject = tableViewUpdateCellAtIndex(this, index, tCellObject);

            // Add the cell to the currently active cells
            cells.Add(tCellObject);

            // Sort
            cells = cells.OrderBy(x => x.GetComponent<UITableViewCell2>().cellIndex).ToList();
        }
    }

    /// <summary>
    /// Pops the most recently pooled cell of the given type, or returns null when that type has
    /// none; tableViewCellAtIndex can call this to reuse a cell.
    /// </summary>
    public GameObject dequeReusableTableViewCell(string identifier = IDENTIFIER_CELL_DEFAULT_PARAM)
    {
        GameObject returnObj = null;

        if (cellPools.ContainsKey(identifier))
        {
            List<GameObject> rl = cellPools[identifier];

            if (rl.Count > 0)
            {
                returnObj = rl[rl.Count-1];
                rl.RemoveAt(rl.Count-1);
            }
        }
        return returnObj;
    }
    
    public void CalculateCellPosition(ref UITableViewCell2 updatedCell)
    {
        int updatedIndex = updatedCell.cellIndex;

        UITableViewCell2 baseCell = cells.Count > 0 ? cells[0].GetComponent<UITableViewCell2>() : null;
        UITableViewCell2 prevCell = GetCellWithIndex(updatedIndex - 1);
        UITableViewCell2 nextCell = GetCellWithIndex(updatedIndex + 1);

        // The lowest active cell is the anchor and keeps its offset; an empty list also leaves the
        // cell untouched.
        if (baseCell == null || updatedIndex == baseCell.cellIndex)
        {
            return;
        }

        // A neighbour above places the cell right after it, and a neighbour below places it right
        // before; otherwise heights are summed from the anchor, e.g. anchor row 2 at 200 with rows
        // of 100 puts target 5 at 200 + 300 = 500.
        if (prevCell != null)
        {
            updatedCell.currentOffset = prevCell.currentOffset + prevCell.currentHeight;
        }
        else if (nextCell != null)
        {
            updatedCell.currentOffset = nextCell.currentOffset - updatedCell.currentHeight;
        }
        else if (baseCell != null)
        {
            int indexIterator = baseCell.cellIndex;
            float multiplier = (indexIterator > updatedCell.cellIndex) ? -1 : 1;

            updatedCell.currentOffset = baseCell.currentOffset;
            while (indexIterator != updatedCell.cellIndex)
            {
                // Moving up subtracts the heights of the rows from the target to the one above the
                // base; moving down adds the heights starting from the base row.
                updatedCell.currentOffset += multiplier * tableViewGetCellHeightAtIndex(this, multiplier < 0 ? indexIterator - 1 : indexIterator);
                indexIterator += (int)multiplier * 1;
            }
        }
    }

    public GameObject GetCellContainer(UITableViewCell2 cell)
    {
        Transform container = cell.transform.parent;
        // Walks up the parents until a name contains CellRoot; CellContentRoot lacks that
        // substring, so the walk passes it.
        while (!!container && !container.name.Contains(TAG_CELL_ROOT))
        {
            container = container.parent;
        }

        return container.gameObject;
    }

    public void SetCellContainerPosition(UITableViewCell2 cell, float offset)
    {
        GameObject cellContainer = GetCellContainer(cell);
        Vector3 temp = cellContainer.transform.localPosition;
        temp.y = offset;
        cellContainer.transform.localPosition = temp;
    }

    public UITableViewCell2 GetCellWithIndex(int index)
    {
        GameObject result = cells.Find(x => x.GetComponent<UITableViewCell2>().cellIndex == index);
        return result != null ? result.GetComponent<UITableViewCell2>() : null;
    }

    /// <summary>
    /// Finds the active cell by index, returns its CellRoot container to the container pool and the
    /// cell to its type's pool; an index with no active cell changes nothing.
    /// </summary>
    public void RemoveCellAtIndex(int index)
    {
        for (int i = 0; i < cells.Count; ++i)
        {
            UITableViewCell2 tmpCell = cells[i].GetComponent<UITableViewCell2>();
            
            if (tmpCell.cellIndex == index)
            {
                cells.RemoveAt(i);
                // Expects the cell directly under CellContentRoot inside CellRoot, as CellAtIndex
                // places it.
                GameObject containerGo = tmpCell.transform.parent.gameObject;
                GameObject rootGo = containerGo.transform.parent.gameObject;
                // DetachChildren frees the content root before the cell is reparented under the
                // pool container.
                containerGo.transform.DetachChildren();
                cellContainersPool.Add(rootGo);
                tmpCell.reinitForPooling();
                poolRemovedCell(tmpCell);
                break;
            }
        }
    }

    public void poolRemovedCell(UITableViewCell2 tmpCell)
    {
        if (!cellPools.ContainsKey(tmpCell.cellType))
        {
            cellPools.Add(tmpCell.cellType, new List<GameObject>());
        }

        List<GameObject> cellPool = cellPools[tmpCell.cellType];

        // Past MAX_POOLED_CELL for a type the cell is destroyed; Destroy takes effect at the end
        // of the frame, so the reparenting below still runs on it.
        if (cellPool.Count < MAX_POOLED_CELL)
        {
            cellPool.Add(tmpCell.gameObject);
        }
        else
        {
            Destroy(tmpCell.gameObject);
        }

        tmpCell.transform.parent = cellPoolContainerGO.transform;
    }

	public void SelectCellAtIndex(int index)
	{
		if (tableViewSelectCellAtIndex != null)
		{
            tableViewSelectCellAtIndex(this, index, GetCellWithIndex(index).gameObject);
		}
	}

    public void HandleCellsAnimations()
    {
        if (tableViewAnimateCellAtIndex != null)
        {
            // The ascending order matters: each cell after cells[0] is placed from its
            // already-updated predecessor, so a height change shifts every later cell while
            // cells[0] keeps its offset.
            for (int i = 0; i < cells.Count; ++i)
            {
                // cell updated
                UITableViewCell2 updatedCell = cells[i].GetComponent<UITableViewCell2>();

                float newHeight = tableViewAnimateCellAtIndex(this, updatedCell.cellIndex, cells[i]);

                updatedCell.currentHeight = newHeight;
                CalculateCellPosition(ref updatedCell);
                SetCellContainerPosition(updatedCell, -updatedCell.currentOffset - updatedCell.currentHeight / 2f);
            }
        }
    }

    public void PanelOnDragFinished()
    {
        if (numberOfCells == 0)
        {
            return;
        }

        if (snapToCells)
        {
            // The landing point is predicted from the release momentum scaled by 20, turned into a
            // local direction by subtracting the local point of the origin, and added to the
            // content offset.
            Vector3 fakeMomentum = currentMomentum * 20f;

            Vector3 PointAlongMomentum = this.transform.InverseTransformPoint(fakeMomentum);
            Vector3 PointAtZero = this.transform.InverseTransformPoint(Vector3.zero);
            Vector3 OffsetFromBase = (this.contentOffset + (PointAlongMomentum - PointAtZero));

            // Got the predicted point, now we can move down the list to find the nearest one
            float currentOffset = cells[0].GetComponent<UITableViewCell2>().currentOffset;
            int baseId = cells[0].GetComponent<UITableViewCell2>().cellIndex;

            while (currentOffset < OffsetFromBase.y && baseId < numberOfCells - (1+lastSnapToCellIndexOffset))
            {
                currentOffset += tableViewGetCellHeightAtIndex(this, baseId++);
            }
            OffsetFromBase.y = currentOffset;
            // It found the right point, but we need to keep it from going beyond the maximum, so we clamp it down
            if (OffsetFromBase.y < 0)
            {
                OffsetFromBase.y = 0;
            }

            Vector3 moveDelta = OffsetFromBase - this.contentOffset;
            // Momentum is cleared so the spring alone moves the panel; moves under 0.001 skip the
            // spring and its callback.
            currentMomentum = Vector3.zero;
            // so now we know where to move to, move there

            if (moveDelta.magnitude > 0.001f)
            {
                SpringPanel sp = SpringPanel.Begin(this.gameObject, this.transform.localPosition + moveDelta, SNAP_DEFAULT_STRENGTH);
                // The callback reads baseId as the walk left it, which is the row snapped to, and
                // looks that row up only when the spring finishes.
                sp.onFinished = delegate()
                {
                    if (tableViewSnapedToCell != null)
                    {
                        tableViewSnapedToCell(this, GetCellWithIndex(baseId));
                    }
                };
            }
        }

        // Runs whether or not snapping happened.
        if (tableViewOnDragFinished != null)
        {
            tableViewOnDragFinished();
        }
    }

    /// <summary>
    /// Sums row heights from cells[0] to the target the same way CalculateCellPosition does and
    /// springs there. It returns the target cell only if it is active now; a springStrength of 0
    /// means SNAP_DEFAULT_STRENGTH.
    /// </summary>
    public UITableViewCell2 SnapToCell(int toSnapToCellIndex, float springStrength = 0)
    {
        if (cells.Count > 0 && toSnapToCellIndex < numberOfCells)
        {
            float currentOffset = cells[0].GetComponent<UITableViewCell2>().currentOffset;
            int baseId = cells[0].GetComponent<UITableViewCell2>().cellIndex;
            float multiplier = (baseId > toSnapToCellIndex) ? -1 : 1;
            
            float snapOffsetY = currentOffset; 
            while (baseId != toSnapToCellIndex) 
            {
                snapOffsetY += multiplier * tableViewGetCellHeightAtIndex(this, multiplier < 0 ? baseId - 1 : baseId);

                baseId += (int)multiplier * 1;
            }

            Vector3 moveDelta = new Vector3(0, snapOffsetY, 0) - contentOffset;
            if (springStrength == 0)
            {
                springStrength = SNAP_DEFAULT_STRENGTH;
            }
            SpringPanel sp = SpringPanel.Begin(this.gameObject, this.transform.localPosition + moveDelta, springStrength);
            sp.onFinished = delegate()
            {
                if (tableViewSnapedToCell != null)
                {
                    tableViewSnapedToCell(this, GetCellWithIndex(baseId));
                }
            };

            return GetCellWithIndex(toSnapToCellIndex);
        }

        return null;
    }

    public void OnScrollSlider(float val)
    {
        
    }

    float lastFakeScroll = -1;

    //EVENTS

    public override void onAwakeFinish()
    {
        // Init runs from this base-class hook.
        Init();
    }

    // Update is called once per frame
    void Update()
    {
        // A change in mFakeScrollY moves the list by its new value once, not by the difference:
        // setting 5 moves 5, leaving it at 5 moves nothing, and then setting 6 moves 6 more.
        if (mFakeScrollY != lastFakeScroll)
        {
            MoveRelative(new Vector3(0, mFakeScrollY, 0));
            lastFakeScroll = mFakeScrollY;
        }

        // Runs every frame, so animated heights keep the layout updated continuously.
        HandleCellsAnimations();
	}

    public float mFakeScrollY;
}
