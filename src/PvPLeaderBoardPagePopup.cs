/*
 * Page picker popup for the leaderboard: a UITableView2 lists 25-row page ranges, slid in and out
 * by a TweenPosition. The first table cell is an inactive spacer, so cell i stands for page index
 * i - 1. Selecting a page passes its 0-based index to didSelectPage.
 */
using UnityEngine;
using System;

public class PvPLeaderBoardPagePopup : GUIController {
	private const int MAX_ROWS = 1000;
	private const int ROWS_PER_PAGE = 25;
	private const float CELL_HEIGHT = 78f;
	public UITableView2 tablePage;
	public GameObject prefabOpponentCell;	
	
	public TweenPosition tweenPosition;
	
	private int mTotalPages ;
	private int mSelectedPage;
	
	public Action<int> didSelectPage;
	
	void Awake()
	{
		tablePage.tableViewNumberOfCells = TableViewNumberOfCells;
		tablePage.tableViewCellAtIndex = TableViewCellAtIndex;
		tablePage.tableViewUpdateCellAtIndex = TableViewUpdateCellAtIndex;
		tablePage.tableViewGetCellHeightAtIndex = TableViewGetCellHeightAtIndex;
		tablePage.tableViewSelectCellAtIndex = TableViewSelectCellAtIndex;
		tablePage.tableViewDidScroll = TableViewDidScroll;
	}

	void Update()
	{
	}
	
	public void ShowPages(bool bShow, int selectedPageIndex = 0, int totalPages = 0)
	{
		if(bShow)
		{
			mTotalPages = totalPages;
			mSelectedPage = selectedPageIndex;
			tablePage.Reload();
			// The selected page sits at cell mSelectedPage + 1, so this snaps to the row just
			// above it.
			tablePage.SnapToCell(mSelectedPage, 0f);
			// Clears a deactivate handler from an earlier hide, so a show does not end with the
			// popup switched off.
			tweenPosition.onFinished = null;
			tablePage.lastSnapToCellIndexOffset = mTotalPages > 1 ? 1 : 0;
			tablePage.disableDragIfFits = mTotalPages <= 1;
		}
		else
		{
			// Hiding plays the tween backwards and deactivates the object once it finishes.
			tweenPosition.onFinished = (UITweener tween) => {
				gameObject.SetActive(false);
			};
		}
		tweenPosition.Play(bShow);
	}
	
	public static string PageRangeAtIndex(int index)
	{
		// Example: index 0 gives "1 - 25" and index 3 gives "76 - 100".
		int firstRow = index * ROWS_PER_PAGE;
		int lastRow = firstRow + ROWS_PER_PAGE;
		return string.Format("{0} - {1}", firstRow + 1, lastRow);
	}
	
	#region UITableView Delegate
	public int TableViewNumberOfCells(UITableView2 tableView)
	{
		// One cell per page plus the leading spacer.
		return mTotalPages + 1;
	}

	public GameObject TableViewCellAtIndex(UITableView2 tableView, int index)
	{
		GameObject cell = tableView.dequeReusableTableViewCell("Default");
		if(cell == null)
		{
			cell = Instantiate(prefabOpponentCell) as GameObject;
		}
		cell.SetActive(true);
		return cell;
	}

	public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int index, GameObject cellObject)
	{
		bool isFirst = index == 0;
		cellObject.SetActive(!isFirst);
		if(!isFirst)
		{
			PvPPageNumberRow row = cellObject.GetComponent<PvPPageNumberRow>();
			int pageIndex = index - 1;
			// Marks the current page and tells the row whether it is the last one.
			row.SetPage(PageRangeAtIndex(pageIndex), pageIndex == mSelectedPage, pageIndex == mTotalPages - 1);
		}
		return cellObject;
	}

	public void TableViewSelectCellAtIndex(UITableView2 tableView, int index, GameObject selectedCell)
	{
		if(index == 0)
		{
			return;
		}
		int pageIndex = index - 1;
		if(didSelectPage != null)
		{
			didSelectPage(pageIndex);
		}
	}

	public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index)
	{
		return CELL_HEIGHT;
	}

	public void TableViewDidScroll(UITableView2 tableView, Vector3 offset)
	{
	}
	#endregion
}
