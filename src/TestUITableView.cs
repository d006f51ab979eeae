/*
 * Drives a UITableView of twenty cells that zoom as they reach the top. Start registers the data
 * source plus scroll and drag-finished callbacks, then reloads. On each scroll TableViewDidScroll
 * restacks every cell's container from the top: cells above the current index keep normal height,
 * the current cell and the next share a zoom between 120 and 250, and lower cells stay normal,
 * with distant cells deactivated. When a drag ends, TableViewDragFinished projects the momentum,
 * springs the table so a row lands at the top, and then turns on that cell's monster info.
 */
using UnityEngine;

public class TestUITableView : MonoBehaviour
{
    private const int NUM_CELLS = 20;
    private const float BG_SCALE_NORMAL = 110f;
    private const float BG_SCALE_ZOOM = 240f;
    private const float CELL_HEIGHT_NORMAL = 120f;
    private const float CELL_HEIGHT_ZOOM = 250f;
    
    public UITableView tableView;
    public GameObject prefabCell;

	// Use this for initialization
	void Start ()
	{
		// Registration TableView delegation
        tableView.tableViewCellAtIndex += TableViewCellAtIndex;
        tableView.tableViewNumberOfCells += TableViewNumberOfCells;
        tableView.tableViewDidScroll += TableViewDidScroll;
        tableView.onDragFinished += TableViewDragFinished;

        tableView.ReloadTableView(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public int TableViewNumberOfCells(UITableView tableView)
    {
        return NUM_CELLS;
    }
      
    public GameObject TableViewCellAtIndex(UITableView tableView, int index, Transform resusableCell)
    {
        // Reuses the table's cell when one is offered, else instantiates the prefab.
        if (resusableCell != null) {
            return resusableCell.gameObject;
        }
        GameObject cell = GameObject.Instantiate(prefabCell) as GameObject;
        return cell;
    }
    
    public void TableViewDidScroll(UITableView tableView, Vector3 offset)
    {
    	// Index of the top row, e.g. an offset of 300 gives 2 with 120-high rows.
    	int startingIndex = (int)(tableView.contentOffset.y / CELL_HEIGHT_NORMAL);
        float centerY = 0;
    	// Hiding cell !!!
        for (int i = 0; i < startingIndex && i < NUM_CELLS; i++) {
            // centerY walks down by half a height before placing and half after, so containers sit
            // edge to edge.
            centerY -= (CELL_HEIGHT_NORMAL / 2);
            Transform cell = tableView.dequeReusableTableViewCellAtIndex(i);
            MonsterCell cellEmbed = cell.GetComponent<MonsterCell>();
            if (cellEmbed != null) {
                cellEmbed.UpdateScale(0f);
            }
            Transform container = cell.parent.parent;
            container.localPosition = new Vector3(0,centerY,0);
            centerY -= (CELL_HEIGHT_NORMAL / 2);

            // if this cell is too far from top, hide cell
            cell.gameObject.SetActive(startingIndex - i < 3);
        }
        
        float cellHeight = -1f;
        Transform reusableCell  = null;
        MonsterCell visibleCell = null;
        Transform cellContainer = null;
        BoxCollider boxCollider = null;
        
        // Calculate cell scale, because each cell has a child cell that show monster information
        float cellScrollFraction = (tableView.contentOffset.y - (CELL_HEIGHT_NORMAL * startingIndex)) / CELL_HEIGHT_NORMAL;
        float zoom = Mathf.Abs(cellScrollFraction);
        
        // Set the current cell
        if (startingIndex >= 0 && startingIndex < NUM_CELLS) {
            // The current cell shrinks as the next grows: at zoom 0.5 both are 185 high, and at
            // zoom 0 the current is 250 and the next 120.
            cellHeight = Mathf.Lerp(CELL_HEIGHT_NORMAL, CELL_HEIGHT_ZOOM, 1f-zoom);
            centerY -= (cellHeight / 2);
            reusableCell = tableView.dequeReusableTableViewCellAtIndex(startingIndex);
            visibleCell = reusableCell.GetComponent<MonsterCell>();
            if (visibleCell != null) {
                visibleCell.UpdateScale(1f-zoom);
            }
            boxCollider = reusableCell.GetComponent<BoxCollider>();
            // The collider follows the zoomed height so taps match the drawn cell.
            boxCollider.size = new Vector3(540 - 8, cellHeight, 0);
            
            cellContainer = reusableCell.parent.parent;
            cellContainer.localPosition = new Vector3(0, centerY, 0);
            centerY -= (cellHeight / 2);
        }
        
        // Set the below cell of the current selected cell
        if (startingIndex + 1 >= 0 && startingIndex + 1 < NUM_CELLS) {
            cellHeight = Mathf.Lerp(CELL_HEIGHT_NORMAL, CELL_HEIGHT_ZOOM, zoom);
            centerY -= (cellHeight / 2);
            reusableCell = tableView.dequeReusableTableViewCellAtIndex(startingIndex + 1);
            visibleCell = reusableCell.GetComponentInChildren<MonsterCell>();
            if (visibleCell != null) {
                visibleCell.UpdateScale(zoom);
            }
            boxCollider = reusableCell.GetComponent<BoxCollider>();
            boxCollider.size = new Vector3(540 - 8, cellHeight, 0);
            cellContainer = reusableCell.parent.parent;
            cellContainer.localPosition = new Vector3(0, centerY, 0);
            centerY -= (cellHeight / 2);
        }

        // Showing cell
        for (int i = startingIndex + 2; i < NUM_CELLS; i++) {
            // i is negative only when startingIndex is -3 or lower, which needs an offset at least
            // three rows above the top.
            if (i < 0)
            {
                continue;
            }
            centerY -= (CELL_HEIGHT_NORMAL / 2);
            Transform cell = tableView.dequeReusableTableViewCellAtIndex(i);
            MonsterCell cellEmbed = cell.GetComponent<MonsterCell>();
            if (cellEmbed != null) {
                cellEmbed.UpdateScale(0f);
            }
            Transform container = cell.parent.parent;
            container.localPosition = new Vector3(0,centerY,0);
            centerY -= (CELL_HEIGHT_NORMAL / 2);

            // if this cell is too far from bottom, hide cell
            cell.gameObject.SetActive(i - startingIndex < 8);
        }
    }
	
	public void TableViewDragFinished()
	{
		// Check to stop on a centered cell
		Vector3 momentum = tableView.currentMomentum;
		
		// Momentum times 20 is taken as the distance the drag would still coast.
		Vector3 momentumForFinishPosition = momentum * 20f;
		
		// Converting both the point and the origin, then subtracting, gives the coast as a
		// local-space vector.
		Vector3 localOfFinishPosition = tableView.transform.InverseTransformPoint(momentumForFinishPosition);
		
		Vector3 localZero = tableView.transform.InverseTransformPoint(Vector3.zero);
		
		Vector3 finishContentOffset = tableView.contentOffset + (localOfFinishPosition-localZero);
		
		// Rounds the projected offset to the nearest row, e.g. 300 + 60 = 360 gives index 3 and a
		// correction of 360 - 300 = 60.
		int index = (int)((finishContentOffset.y+CELL_HEIGHT_NORMAL/2)/CELL_HEIGHT_NORMAL);
		float distanceToCenter = (index*CELL_HEIGHT_NORMAL)-finishContentOffset.y;
		
		// Reset momentum
		tableView.currentMomentum = Vector3.zero;
		
		// Add distance to move till center
		Vector3 realToPosition = tableView.transform.localPosition+(localOfFinishPosition-localZero);
		// Adds the correction so the spring stops exactly on the row boundary.
		realToPosition.y += distanceToCenter;
		
		// Once the spring settles, the cell now at the top shows its monster info.
		SpringPanel spring = SpringPanel.Begin(tableView.gameObject, realToPosition, 15);
		spring.onFinished = () => {
			
			int startingIndex = (int)(tableView.contentOffset.y / CELL_HEIGHT_NORMAL);
			Transform cell = tableView.dequeReusableTableViewCellAtIndex(startingIndex);
            MonsterCell cellEmbed = cell.GetComponent<MonsterCell>();
            cellEmbed.SetDisplayMonsterInfo(true);
		};
	}
}
