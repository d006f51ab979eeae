/// <summary>
/// One area of the adventure map. status is a bitmask of AreaStatusMask, e.g. CLEARED | OPEN is
/// 0x05. Area 1000 is the event area.
/// </summary>
public class Area : Model
{
	public int area_id;
	public string name;
	public int status;

	public bool IsOpen()
	{
		return (status & (int)AreaStatusMask.OPEN) != 0;
	}
}
