/*
 * Serializable arena record with its id, status, name and reward resource ids.
 */
using System.Collections.Generic;

[System.Serializable]
public class PvPArenaModel : Model
{
    public int arena_id;
    public int status;
    public string name;
    public List<string> reward_resource_ids;
}
