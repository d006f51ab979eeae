/*
 * Forwards clicks on this cell to its table view's SelectCellAtIndex.
 */
using UnityEngine;

public class UITableViewCell : UIDragPanelContents {

//  objects
	public UITableView tableView = null;
	public int cellIndex;
//  

	void OnClick()
	{
		if (tableView != null)
		{
			tableView.SelectCellAtIndex(cellIndex);
		}
	}
}
