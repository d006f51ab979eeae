/*
 * Holds layout and pooling state for one UITableView2 cell and forwards clicks to that table's
 * selection handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITableViewCell2 : UIDragPanelContents {

//  objects
	public UITableView2 tableView = null;
	public int cellIndex = -1;
    public string cellType = UITableView2.IDENTIFIER_CELL_DEFAULT;
    public Dictionary<object, object> tempData = new Dictionary<object, object>();
//  

    public float currentHeight;
    public float currentOffset;
    public bool isInited = false;

    /// <summary>
    /// Clears index, height and offset so a pooled cell is placed fresh; isInited and cellType
    /// survive.
    /// </summary>
    public void reinitForPooling()
    {
        cellIndex = -1;
        currentHeight = 0f;
        currentOffset = 0f;
    }

	void Awake()
	{

	}

	void OnClick()
	{
		if (tableView != null)
		{
			tableView.SelectCellAtIndex(cellIndex);
		}
	}
}
