/*
 * Serializable PvP opponent with user id, name, points, average strength and the opponent's
 * monsters.
 */
using Utl = Utility;

[System.Serializable]
public class PvPOpponentModel : Model
{
    public int       uid;
    public string    name;
    public int       vp;                 //battle point
    public int       avg_strength;       //gp  //match point                     
    public PvPOpponentMonster[] monsters;


}
