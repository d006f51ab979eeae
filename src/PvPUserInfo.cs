/// <summary>
/// Player's arena status for PvP.
/// </summary>
[System.Serializable]
public class PvPUserInfo
{
    public int arena_id;                //rank id  
    public int remaining_time;
    public int status;                  //status of arena
    public string arena_name;           //rank arena name
    public double time;
}
