/*
 * Shows the PvP leaderboard for one arena, one page of rows at a time, loaded by a POST to
 * /pvp/leaderboard. A page of -1 asks for the page holding the player, and the table then scrolls
 * to that player's row. The clip height is measured once, after Start, and the table reports zero
 * cells until a successful load sets mDataLoaded. Back, a failed request or an empty leaderboard
 * call onHideLeaderBoard.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PvPLeaderBoard : GUIController {
	private const float CELL_HEIGHT = 160f;

	public GameObject btnBack;
	public GameObject btnHelp;
	
	public UILabel lblRankPage;
	public GameObject btnRankPage;

	public UILabel lblVP;
	public UITableView2 tableOpponents;
	public GameObject prefabOpponentCell;

	public GameObject tableTopOrigin;
	public GameObject tableRoot;
	
	public GameObject btnFindMe;
	public GameObject btnReward;

	public Action onHideLeaderBoard;

	private bool mDataLoaded;
	
	private PvPLeaderBoardModel mData;
	private int mArenaId;
	/// <summary>
	/// Position of the player's row within mData.rows, set only by a page -1 load.
	/// </summary>
	private int mMyRankIndex;
	public RewardPopup rewardPopup;

	private bool mIsCanCalculateTableSize = false;
	private bool mCalculatedTableSize = false;
	private RewardPopup popup;
	
	void Awake()
	{
		tableOpponents.tableViewNumberOfCells = TableViewNumberOfCells;
		tableOpponents.tableViewCellAtIndex = TableViewCellAtIndex;
		tableOpponents.tableViewUpdateCellAtIndex = TableViewUpdateCellAtIndex;
		tableOpponents.tableViewGetCellHeightAtIndex = TableViewGetCellHeightAtIndex;
		tableOpponents.tableViewSelectCellAtIndex = TableViewSelectCellAtIndex;
		tableOpponents.tableViewDidScroll = TableViewDidScroll;

		UIEventListener.Get(btnBack).onClick += (GameObject go) => {
			// Clears the overlay tap handler that ShowSelectPage may have set.
			UIEventListener.Get(ViewsManager.Instance.OverlayBackground).onClick = null;
			if(onHideLeaderBoard != null)
			{
				onHideLeaderBoard();
			}
		};
		UIEventListener.Get(btnReward).onClick = Reward;
		UIEventListener.Get(btnFindMe).onClick = FindMe;
		UIEventListener.Get(btnRankPage).onClick = ShowSelectPage;

		if(!UserData.Instance.IsCompleteTutorial((int)Place.PVP))
		{
			GUIHelper.EnableWidgetButton(btnHelp, false, false);
		}
		UIEventListener.Get(btnHelp).onClick = (GameObject go) => {
			GUIHelper.ShowHelp(DevelopmentSettings.HELP_FIGHT_CLUB, null);
		};
	}

	void Start()
	{
		mDataLoaded = false;
		mIsCanCalculateTableSize = true;
	}
	
	private void CalculateTableSize()
	{
		Vector4 clipRange = tableOpponents.panel.clipRange;
		Vector3 topPosition = tableTopOrigin.transform.position;
		topPosition = tableRoot.transform.InverseTransformPoint(topPosition);
		Vector3 tablePosition = tableOpponents.transform.position;
		tablePosition = tableRoot.transform.InverseTransformPoint(tablePosition);
		float height = Mathf.Abs(tablePosition.y - topPosition.y);
		clipRange.w = height;
		clipRange.y = height / 2f;
		tableOpponents.panel.clipRange = clipRange;
	}
	
	public void LoadPage(int arena_id, int page)
	{
		mArenaId = arena_id;
		// Stores the arena first; the one-argument LoadPage and later page changes send mArenaId.
		LoadPage(page);

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("arena_id", mArenaId);
		TrackEvent.Intance.LogEvent("fright_club_leader_board", AnalyticPositionConstant.FRIGHT_CLUB_LEADER_BOARD, parameters, null);
	}
	
	private void LoadPage(int page)
	{
		mDataLoaded = false;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);

		Dictionary<string, int> parameters = new Dictionary<string, int>();
		parameters.Add("arena_id", mArenaId);
		parameters.Add("page", page);
		string json = JsonFx.Json.JsonWriter.Serialize(parameters);

		// The first callback receives failures as an ApiError, the second the parsed model.
		// Release builds hide the error code.
		ServerApi.Instance.ReadObject<ServerApiResponse<PvPLeaderBoardModel>, PvPLeaderBoardModel>("/pvp/leaderboard", json, (object response) => {
			ViewsManager.Instance.HideLoadingSpiner(false);
			Debug.LogWarning(response);
			ApiError error = response as ApiError;
			if(error != null)
			{
				string message = DevelopmentSettings.mode == DevelopmentSettings.Mode.Release
					? error.message
					: "Error Code: " + error.code.ToString() + "\n" + error.message;
				MessageBox.Show("Oops!", message, "OK", null, false, () => {
					if(onHideLeaderBoard != null)
					{
						onHideLeaderBoard();
					}
				}, null, null, null, false);
			}
		}, (object response) => {
			ViewsManager.Instance.HideLoadingSpiner(false);
			mDataLoaded = true;

			// Ranks below 1 or above 1000 only get a message; the table and labels keep their
			// previous contents.
			if(page == -1)
			{
				PvPLeaderBoardModel model = response as PvPLeaderBoardModel;
				if(model.ranking > 1000 || model.ranking < 1)
				{
					string message = model.ranking < 1
						? LocalizationText.GetText("PVP_NOT_RANKED")
						: string.Format(LocalizationText.GetText("PVP_CURRENT_RANK"), model.ranking);
					MessageBox.Show("TOP PLAYERS", message, "OK", null, false, null, null, null, null, false);
					return;
				}
				for(int i = 0; i < model.rows.Length; ++i)
				{
					if(model.rows[i].is_me)
					{
						mMyRankIndex = i;
						break;
					}
				}
			}

			mData = response as PvPLeaderBoardModel;
			// A total_page of 0 closes the board after the message.
			if(mData.total_page == 0)
			{
				MessageBox.Show("Oops!", LocalizationText.GetText("PVP_AVAILABLE_SOON"), "OK", null, false, () => {
					if(onHideLeaderBoard != null)
					{
						onHideLeaderBoard();
					}
				}, null, null, null, false);
				return;
			}

			lblVP.text = "" + mData.vp;
			// Pages from the server start at 1, while PageRangeAtIndex takes a 0-based index: page
			// 3 shows "51 - 75".
			lblRankPage.text = PvPLeaderBoardPagePopup.PageRangeAtIndex(mData.page - 1);

			// Reloads the table and, for a page -1 load, snaps so the player's row is visible. If
			// all rows fit, it snaps to the top.
			Action reloadCallback = () => {
				tableOpponents.Reload();
				if(page == -1)
				{
					if(mData.rows.Length * CELL_HEIGHT <= TableHeight())
					{
						tableOpponents.SnapToCell(0, 0f);
					}
					else
					{
						// If the player's row and the rows below it fill the view, that row goes
						// at the top. Otherwise the table scrolls back so the view ends near the
						// bottom of the list. Example: a 640-high view holds 4 rows of 160, so a
						// list of 22 rows snaps to row 18.
						int rowsBelow = mData.rows.Length - mMyRankIndex;
						if(rowsBelow * CELL_HEIGHT >= TableHeight())
						{
							tableOpponents.SnapToCell(mMyRankIndex, 0f);
						}
						else
						{
							int firstIndex = mData.rows.Length - (int)(TableHeight() / CELL_HEIGHT);
							firstIndex = Mathf.Max(0, firstIndex);
							tableOpponents.SnapToCell(firstIndex, 0f);
						}
					}
				}
			};

			// As in the battle page, a load finishing before Start defers measuring and reloading
			// by one frame.
			if(!mCalculatedTableSize)
			{
				Action refreshCallback = () => {
					CalculateTableSize();
					mCalculatedTableSize = true;
					tableOpponents.Refresh();
				};
				if(!mIsCanCalculateTableSize)
				{
					SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() => {
						refreshCallback();
						reloadCallback();
					});
					return;
				}
				refreshCallback();
			}
			reloadCallback();
		}, RequestType.POST);
	}
	
	public void FindMe(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1f);
		LoadPage(-1);
	}

	public void Reward(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1f);
		// The reward popup is created on first use and reused after that.
		if(!popup)
		{
			popup = PopupManager.Instance.CreatePopup<RewardPopup>(rewardPopup);
		}
		popup.hideOnTapBackground = false;
		popup.Show();
	}

	public void ShowSelectPage(GameObject go)
	{
		// The popup receives the current page 0-based and selections are sent back 1-based.
		// Tapping the overlay hides the popup and drops this handler.
		ViewsManager.Instance.ShowOverlayBackground(true, false);
		PvPLeaderBoardPagePopup pagePopup = ViewsManager.Instance.GetController<PvPLeaderBoardPagePopup>(GUIController.GUIType.POPUP);
		pagePopup.gameObject.SetActive(true);
		pagePopup.ShowPages(true, mData.page - 1, mData.total_page);
		pagePopup.didSelectPage = (int index) => {
			pagePopup.ShowPages(false, 0, 0);
			LoadPage(index + 1);
		};
		UIEventListener.Get(ViewsManager.Instance.OverlayBackground).onClick = (GameObject obj) => {
			pagePopup.ShowPages(false, 0, 0);
			ViewsManager.Instance.HideOverlayBackground(true);
			UIEventListener.Get(ViewsManager.Instance.OverlayBackground).onClick = null;
		};
	}
	
	private bool IsShowScroll()
	{
		return TableHeight() < TableContentHeight();
	}

	private float TableContentHeight()
	{
		// Zero before the first successful load, so IsShowScroll is then false.
		return mDataLoaded ? mData.rows.Length * CELL_HEIGHT : 0f;
	}

	private float TableHeight()
	{
		return tableOpponents.panel.clipRange.w;
	}
	
	#region UITableView Delegate
	public int TableViewNumberOfCells(UITableView2 tableView)
	{
		// Cells are created and filled only once data has loaded; until then the table is told
		// there are none.
		return mDataLoaded ? mData.rows.Length : 0;
	}

	public GameObject TableViewCellAtIndex(UITableView2 tableView, int index)
	{
		GameObject cell = null;
		if(mDataLoaded)
		{
			cell = tableView.dequeReusableTableViewCell("Default");
			if(cell == null)
			{
				cell = Instantiate(prefabOpponentCell) as GameObject;
			}
		}
		return cell;
	}

	public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int index, GameObject cellObject)
	{
		if(mDataLoaded)
		{
			PvPLeaderBoardCell cell = cellObject.GetComponent<PvPLeaderBoardCell>();
			cell.ShowOpponentInfo(mData.rows[index]);
			return cellObject;
		}
		return null;
	}

	public void TableViewSelectCellAtIndex(UITableView2 tableView, int index, GameObject selectedCell)
	{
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
