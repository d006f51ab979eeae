/*
 * Lists friends in a scrolling table. Show creates the popup through PopupManager, stores the
 * friend array, subscribes the data-source and delegate methods on the table view, and hooks the
 * close button. The table then asks for the cell count, reusable or new cells, fixed 110-unit
 * heights and row content, which FriendView fills in. Closing hides the popup, runs the optional
 * callback and destroys it.
 */
using System;
using UnityEngine;

public class FriendListPopup : Popup
{
    private const int ITEM_HEIGHT = 110;

    public GameObject prefabCell;
    public GameObject listContainer;
    public UITableView2 tableView;
    public UIBaseButton closeButton;

    private Friend[] friendList;
    private System.Action closeCallback;

    public FriendListPopup()
    {
    }

    /// <summary>
    /// Returns null and logs an error when there is no PopupManager.
    /// </summary>
    private static FriendListPopup Create()
    {
        FriendListPopup popup = null;
        PopupManager instance = PopupManager.Instance;
        if (instance != null)
        {
            popup = instance.CreatePopup<FriendListPopup>(instance.friendListPrefab);
        }
        else
        {
            Debug.LogError("Null PopupManager");
        }

        return popup;
    }

    public static void Show(Friend[] friends, System.Action onClose = null)
    {
        FriendListPopup popup = FriendListPopup.Create();
        popup.gameObject.SetActive(true);
        // Tapping the background does not close this popup; only the close button does.
        popup.hideOnTapBackground = false;

        popup.friendList = friends;
        popup.SetupTableViewDelegate();
        popup.closeCallback = onClose;

        popup.closeButton.Clicked += popup.OnCloseClicked;
        popup.Show();
    }

    private void SetupTableViewDelegate()
    {
        // The handlers are added on every call, so this runs once per popup instance, from Show.
        tableView.tableViewCellAtIndex += TableViewCellAtIndex;
        tableView.tableViewNumberOfCells += TableViewNumberOfCells;
        tableView.tableViewUpdateCellAtIndex += TableViewUpdateCellAtIndex;
        tableView.tableViewGetCellHeightAtIndex += TableViewGetCellHeightAtIndex;
        tableView.tableViewAnimateCellAtIndex += TableViewAnimateCellAtIndex;

        // The first cell is always selected, dragging stays on even when the list fits, and
        // scrolling snaps to whole cells.
        tableView.selectedBehaviourMode = UITableView2.TableViewBehaviourMode.FirstCellAlwaysSelected;
        tableView.disableDragIfFits = false;
        tableView.snapToCells = true;
    }

    private void OnCloseClicked(UIBaseButton btn)
    {
        Hide();
        if (closeCallback != null)
        {
            closeCallback();
        }

        Destroy(gameObject);
    }

    //
    // Implementation of UITableView2 Data Source
    //
    public int TableViewNumberOfCells(UITableView2 tableView)
    {
        // friendList must be set before the table asks for it; an empty array gives zero rows.
        return friendList.Length;
    }

    public void TableViewSelectCellAtIndex(UITableView2 tableView, int index, GameObject selectedCell)
    {
        // Not used
    }

    public void TableViewSnapedToCell(UITableView2 tableView, UITableViewCell2 cell)
    {
        // Not used
    }

    public void OnTableBehaviorSelectedCell(UITableView2 tableView, UITableViewCell2 cell, UITableViewCell2 lastSelectedCell)
    {
        // Not used
    }

    public GameObject TableViewCellAtIndex(UITableView2 tableView, int index)
    {
        GameObject theCell = null;

        // Reuses a cell tagged Default when one is available. Otherwise it returns a new prefab
        // instance, which does not get the layer change that reused cells get.
        theCell = tableView.dequeReusableTableViewCell("Default");
        if (theCell == null)
        {
            Debug.Log("*** TableViewCellAtIndex: " + index);
            return Instantiate(prefabCell) as GameObject;
        }

        theCell.layer = gameObject.layer;
        return theCell;
    }

    public float TableViewAnimateCellAtIndex(UITableView2 tableView, int index, GameObject animatedCell)
    {

        return ITEM_HEIGHT;
    }

    //
    // Implementation of UITableView2 Delegate
    //
    public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index)
    {
        return ITEM_HEIGHT;
    }

    public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int position, GameObject toUpdateCell)
    {
        FriendView friendView = toUpdateCell.GetComponent<FriendView>();
        // position indexes friendList directly, so it has to stay below TableViewNumberOfCells.
        friendView.ShowFriend(friendList[position]);

        return toUpdateCell;
    }

    public void TableViewDidScroll(UITableView2 tableView, Vector3 offset)
    {
        // Not used
    }

    public void TableViewDragFinished()
    {
        // Not used
    }
}
