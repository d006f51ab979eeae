/*
 * Shows the announcements in anouncementModel.news as rows of a UITableView2 whose callbacks are
 * wired in Awake. TableViewCellAtIndex reuses or creates a row, and TableViewUpdateCellAtIndex
 * fills it and resets its colours. Selecting a row opens a popup with the full content and, for an
 * unread item, queues its news_id in readList and sets if_read to 1. The back button posts any
 * queued ids before returning to the main menu, and goes straight back when none are queued. Init
 * must run after the model holds its news list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnnouncementController : GUIController
{
    public UITableView2 tableView;
    public GameObject backToHome;
    public GameObject prefabCell;
    public AnnouncementPopup announcementPopup;
    private List<int> readList;
    public Announcement anouncementModel;

    void Awake()
    {
        // The spinner is shown on both paths, and nothing here hides it before the state change.
        UIEventListener.Get(backToHome).onClick += go =>
        {
            ViewsManager.Instance.ShowLoadingSpiner(true, true);
            // readList is null before Start runs and again after a successful post, so both cases
            // skip the request.
            if (readList != null && readList.Count > 0)
            {
                // Navigation happens only in the success callback, and a failed post retries with
                // the same callback, so the menu is reached only after the server accepts the ids.
                PostDataToServer(delegate{
                    readList = null;
                    SimpleApiCache.Instance.DirtyFlag(SimpleApiCache.ANNOUNCEMENT);
                    State.setState(MainMenuState.Instance, null, false, false);
                });
            }
            else
            {
                State.setState(MainMenuState.Instance, null, false, false);
            }
        };

        tableView.tableViewCellAtIndex += TableViewCellAtIndex;
        tableView.tableViewNumberOfCells += TableViewNumberOfCells;
        tableView.tableViewDidScroll += TableViewDidScroll;
        tableView.tableViewSelectCellAtIndex += TableViewSelectCellAtIndex;
        tableView.onDragFinished += TableViewDragFinished;
        tableView.tableViewUpdateCellAtIndex += TableViewUpdateCellAtIndex;
        tableView.tableViewGetCellHeightAtIndex += TableViewGetCellHeightAtIndex;
        tableView.tableViewAnimateCellAtIndex += TableViewAnimateCellAtIndex;
        tableView.tableViewSnapedToCell += TableViewSnapedToCell;
        // OnTableBehaviorSelectedCell is assigned, not added, so it is the single handler for
        // highlight changes.
        tableView.selectedBehaviourMode = UITableView2.TableViewBehaviourMode.FirstCellAlwaysSelected;

        tableView.tableViewBehaviorSelectedCell = OnTableBehaviorSelectedCell;
    }

    void Start()
    {
        // Created in Start, so taps before Start would find it null.
        readList = new List<int>();
    }

    void Update()
    {

    }

    public void Init()
    {
        tableView.Reload();
    }

    public int TableViewNumberOfCells(UITableView2 tableView)
    {
        // Row i maps directly to news[i] in the update and read paths.
        return anouncementModel.news.Count;
    }

    /// <summary>
    /// The news index comes from the cell's UITableViewCell2.cellIndex, not from the table's index
    /// argument.
    /// </summary>
    void ReadAnnouncement(GameObject selectedCell)
    {
        var cell = selectedCell.GetComponent<AnnouncementCell>();
        cell.readIcon.gameObject.SetActive(true);
        // Only unread items are queued; the item is then marked read so reopening it in the same
        // visit does not add its id again.
        if (anouncementModel.news[selectedCell.GetComponent<UITableViewCell2>().cellIndex].if_read == 0)
        {
            readList.Add(anouncementModel.news[selectedCell.GetComponent<UITableViewCell2>().cellIndex].news_id);
            anouncementModel.news[selectedCell.GetComponent<UITableViewCell2>().cellIndex].if_read = 1;
        }
        else
        {
            anouncementModel.news[selectedCell.GetComponent<UITableViewCell2>().cellIndex].if_read = 1;
        }
        cell.readIcon.gameObject.SetActive(false);

        AnnouncementPopup popup = PopupManager.Instance.CreatePopup(announcementPopup);
        popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -400);
        // Tapping the background does not close it; only ClosePopupCallback hides it.
        popup.hideOnTapBackground = false;

        popup.lblDescription.text = anouncementModel.news[selectedCell.GetComponent<UITableViewCell2>().cellIndex].content;
        popup.ClosePopupCallback = () =>
        {
            popup.Hide(null);
        };

        popup.Show();
        // Depth is set to -400 again after Show, so the popup ends there whatever Show did to its
        // position.
        popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -400);
    }

    /// <summary>
    /// Serializes readList as news_ids with ToString and sends it as a POST to
    /// ApiUpdateAnnouncement. On error, the network dialog's retry calls this method again with the
    /// same callback and the current readList.
    /// </summary>
    void PostDataToServer(HttpRequest.OnSuccess onSuccessCallBack = null)
    {
        Dictionary<string, string> requestDict = new Dictionary<string, string>();
        ApiAnnouncementStatus requestData = new ApiAnnouncementStatus();
        requestData.news_ids = readList;
        string request = requestData.ToString();
        Debug.Log("post data: " + request);

        requestDict.Add("data", request);
        ServerApi.Instance.ReadObject<ServerApiResponse<GiftList>, GiftList>(ApiAnnouncementStatus.ApiUpdateAnnouncement, request, err =>
            ViewsManager.Instance.ShowNetworkError(
                () =>
                    PostDataToServer(onSuccessCallBack), null, null
                ), onSuccessCallBack, RequestType.POST);
    }

    public void TableViewSelectCellAtIndex(UITableView2 tableView, int index, GameObject selectedCell)
    {
        ReadAnnouncement(selectedCell);
    }

    public void TableViewSnapedToCell(UITableView2 tableView, UITableViewCell2 cell)
    {

    }

    public void OnTableBehaviorSelectedCell(UITableView2 tableView, UITableViewCell2 cell, UITableViewCell2 lastSelectedCell)
    {
        if (lastSelectedCell != null)
        {
            AnnouncementCell lastCell = lastSelectedCell.GetComponent<AnnouncementCell>();  
			// Dividing by 255f maps 0–255 channels to Unity's 0–1 range. The previous row returns
			// to a tan background (186,150,107) with cream text (237,228,192), the same colours
			// TableViewUpdateCellAtIndex applies.
			lastCell.bg.color = new Color(186 / 255f, 150 / 255f, 107 / 255f);
            lastCell.title.color = new Color(237 / 255f, 228 / 255f, 192 / 255f, 1);
            lastCell.date.color = new Color(237 / 255f, 228 / 255f, 192 / 255f, 1);
        }
        if (cell != null)
        {
            AnnouncementCell cur = cell.GetComponent<AnnouncementCell>();
            // The new selection gets a white background with dark red text (159,14,12).
            cur.bg.color = Color.white;
            cur.title.color = new Color(159 / 255f, 14 / 255f, 12 / 255f, 1);
            cur.date.color = new Color(159 / 255f, 14 / 255f, 12 / 255f, 1);
        }
    }

    public GameObject TableViewCellAtIndex(UITableView2 tableView, int index)
    {
        GameObject cell = null;

        // A reused cell keeps old state; TableViewUpdateCellAtIndex resets colours and readIcon.
        cell = tableView.dequeReusableTableViewCell("Default");
        if (cell == null)
        {
            // Reached when the pool has no "Default" cell to reuse.
            return Instantiate(prefabCell) as GameObject;
        }
        return cell;
    }

    public float TableViewAnimateCellAtIndex(UITableView2 tableView, int index, GameObject animatedCell)
    {
        return 127;
    }

    public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index)
    {
        // Every row is a fixed 127 high, and the animate callback returns the same value.
        return 127;
    }

    public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int position, GameObject toUpdateCell)
    {
        AnnouncementCell cell = toUpdateCell.GetComponent<AnnouncementCell>();  
        // The row shows only the content shortened by FitWord with 83; the full text appears only
        // in the popup.
        cell.title.text = GUIHelper.FitWord(anouncementModel.news[position].content, 83);
        // "h" is a 12-hour hour with no AM/PM marker.
        cell.date.text = Utility.ConvertTimestampToLocal(anouncementModel.news[position].date).ToString("M/d/yyyy h:mm");
        if (anouncementModel.news[position].if_read == 1)
        {
            cell.readIcon.gameObject.SetActive(false);
        }
        else
        {
            // The unread icon shows for any if_read value other than 1.
            cell.readIcon.gameObject.SetActive(true);
        }
        cell.bg.color = new Color(186 / 255f, 150 / 255f, 107 / 255f);
        cell.title.color = new Color(237 / 255f, 228 / 255f, 192 / 255f, 1);
        cell.date.color = new Color(237 / 255f, 228 / 255f, 192 / 255f, 1);

        return toUpdateCell;
    }

    public void TableViewDidScroll(UITableView2 tableView, Vector3 offset)
    {
    }
	
	void OnGUI(){
	}

    public void TableViewDragFinished()
    {

    }
}
