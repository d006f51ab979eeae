/// <summary>
/// One arena node in the PvP stage view.
/// </summary>
[System.Serializable]
public class PvPArenaStageNode
{
    public int arena_id;                //rank id  
    public string name;
    public int status;                  //status of arena
}
