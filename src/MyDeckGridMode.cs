/*
 * Shows the deck as six fixed rows, each paired with an overlay placed in a second grid.
 * reloadGrid builds the rows once and refreshes them from monsterModelByIndex. Taps and holds on a
 * row are caught by an attached OnHoldDetection and routed by the selecting state that
 * GridOnSelectUpdateMonster stores. mIndexLeader remembers the last leader row, so a leader change
 * can redraw the previous leader too.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyDeckGridMode : MonoBehaviour
{

    #region Fields
    /// <summary>
    /// Row indexes run 0 to 5; UpdateRowAtIndex ignores anything outside that range.
    /// </summary>
    private const int NUMBER_OF_ROWS = 6;

    #endregion

    public delegate MonsterStats MonsterModelByIndex(int index, out bool isLeader);
    public MonsterModelByIndex monsterModelByIndex;

    public delegate void DidMonsterAtIndex(int index);

    public DidMonsterAtIndex didSelectRemoveMonsterAtIndex;
    public DidMonsterAtIndex didSelectLeaderMonsterAtIndex;
    public DidMonsterAtIndex startAddNewMonster;
    public DidMonsterAtIndex didHoldMonsterAtIndex;
    public DidMonsterAtIndex didReleaseHoldMonsterAtIndex;

    #region UI objects
    public UISlicedSprite spriteTableBG;
    public MonsterRowDetail prefabMonsterRow;
    public MonsterRowOverlay prefabMonsterRowOverlay;
    public UIGrid gridMonsters;
    public UIGrid gridOverlay;


    #endregion

    /// <summary>
    /// Passed to every row's DisplayMonsterModel call.
    /// </summary>
    public bool hideEmptyCellText;

    MyDeckController.SelectingMonsterState mSelectMonsterState;

    /// <summary>
    /// Filled once by InitGrid; a list position is also the row's slot index.
    /// </summary>
    List<MonsterRowDetail> mListRows = new List<MonsterRowDetail>();
    bool mInitialized = false;
    /// <summary>
    /// -1 until a row reports a leader, and it is not cleared when the leader moves, so it names
    /// the last row seen as leader.
    /// </summary>
    int mIndexLeader = -1;

    public List<MonsterRowDetail> Rows
    {
        get { return mListRows; }
    }

    void Awake()
    {

    }

    void Start()
    {
        // If the delegate is still unset here, reloadGrid returns without building rows; a later
        // reloadGrid or RefreshGrid builds them.
        reloadGrid();
    }

    void InitGrid()
    {
        mInitialized = true;
        mListRows.Clear();

        for (int i = 0; i < NUMBER_OF_ROWS; i++)
        {
            MonsterRowDetail row = Instantiate(prefabMonsterRow) as MonsterRowDetail;
            MonsterRowOverlay overlay = Instantiate(prefabMonsterRowOverlay) as MonsterRowOverlay;

            row.transform.parent = gridMonsters.transform;
            row.transform.localPosition = Vector3.zero;
            row.transform.localScale = Vector3.one;

            overlay.transform.parent = gridOverlay.transform;
            overlay.transform.localPosition = Vector3.zero;
            overlay.transform.localScale = Vector3.one;

            row.overlay = overlay;

            row.rowIndex = i;
            // A per-iteration copy so each lambda keeps its own row index instead of the shared
            // loop variable.
            int indexAtBinding = i;

            // OnHoldDetection suppresses the click that follows a completed hold, so a row gets
            // either onClick or onHold.
            OnHoldDetection onHold = row.gameObject.AddComponent<OnHoldDetection>();
            onHold.onClick = obj =>
            {
                _DidClickRowAtIndex(indexAtBinding);
            };

            onHold.onHold = obj =>
            {
                _DidHoldAtIndex(indexAtBinding);
            };
            mListRows.Add(row);
        }
        gridMonsters.Reposition();
        gridOverlay.Reposition();
    }

    public void reloadGrid()
    {
        if (monsterModelByIndex == null)
        {
            return;
        }

        // Rows are created only on the first successful reload; later reloads just redraw them.
        if (!mInitialized)
        {
            InitGrid();
        }

        for (int i = 0; i < NUMBER_OF_ROWS; i++)
        {
            UpdateRowAtIndex(i);
        }

    }

    public void GridOnSelectUpdateMonster(MyDeckController.SelectingMonsterState selectingState)
    {
        mSelectMonsterState = selectingState;
    }

    
    public void UpdateRowAtIndex(int index)
    {
        if (index < 0 || index >= NUMBER_OF_ROWS) return;
        
		bool isLeader;
        MonsterStats monsterAtIndex = monsterModelByIndex(index, out isLeader);
        MonsterRowDetail row = mListRows[index];
        row.DisplayMonsterModel(monsterAtIndex, isLeader, hideEmptyCellText);
        if (isLeader) mIndexLeader = index;
    }

    /// <summary>
    /// With no selecting state, a tap on a non-leader row starts an add and returns without a
    /// redraw. In the leader state the previous leader row is redrawn, then the tapped row. In the
    /// remove state only the tapped row is redrawn. The selection delegates are called without null
    /// checks.
    /// </summary>
    public void _DidClickRowAtIndex(int index)
    {
        switch (mSelectMonsterState)
        {
            case MyDeckController.SelectingMonsterState.SelectingNone:
			bool isLeader;
			monsterModelByIndex(index, out isLeader);
			if (startAddNewMonster != null && !isLeader) startAddNewMonster(index);
                return;
            case MyDeckController.SelectingMonsterState.SelectingLeader:
                didSelectLeaderMonsterAtIndex(index);
                if (mIndexLeader >= 0) UpdateRowAtIndex(mIndexLeader);
                break;
            case MyDeckController.SelectingMonsterState.SelectingRemove:
                didSelectRemoveMonsterAtIndex(index);
                break;
        }

        UpdateRowAtIndex(index);
    }

    public void DidAddNewMonster(int index)
    {
        UpdateRowAtIndex(index);
    }

    /// <summary>
    /// Redraws the last known leader row as well as the given one, since the change may have moved
    /// the leader.
    /// </summary>
    public void RefreshMonsterAtIndex(int index)
    {
        if (mIndexLeader >= 0) UpdateRowAtIndex(mIndexLeader);
        UpdateRowAtIndex(index);
    }

    private void _DidHoldAtIndex(int index)
    {
        if (didHoldMonsterAtIndex != null) didHoldMonsterAtIndex(index);
    }


    private void _DidReleaseHoldAtIndex(int index)
    {
        if (didReleaseHoldMonsterAtIndex != null) didReleaseHoldMonsterAtIndex(index);
    }

     public void RefreshGrid()
     {
         reloadGrid();
     }

}
