/// <summary>
/// PvP home page data from the server.
/// </summary>
[System.Serializable]
public class PvPMainPageModel : Model {
	public int 					status;                 //1: inpvp, 0: outpvp
    public bool                 is_first_time;          //if_first_time pop up arena registration
    public bool                 is_registration_arena;  //pops up frm pvp home
    public int                  remaining_time;         //remaining time left until end of event
	public PvPArenaModel        arena;                  //name of arena/event and rank status and name
	public int 					deck_id;
	public int 					vp;                     //VP points
	public int 					rank;                   //rank
    public PvPOpponentModel[]   opponents;
    public int                  remaining_combo_time;   //remaining time until combo streak reset
    public int                  combo_count;            //3 time battle and combo > 3 :: 3 or 4 or 5
    public MonsterStats[]                deck;                   //player deck monsters
    public int                  win_num;                //number of win battle
    public int                  lose_num;               //number of lose battle
    public double                 time_combo;             //time of last win in pvp
    public double                 time;                   //server time

    public GlobalStory[]        global_stories;

	/// <summary>
	/// Index of the first deck slot whose is_leader is non-zero. Falls back to 0 when none is
	/// marked, even if slot 0 is null. A null deck throws.
	/// </summary>
	public int leaderIndex{
		get{
			for(int i = 0; i < deck.Length; i++){
				if(deck[i] != null && deck[i].is_leader != 0)   return i;
			}
			return 0;
		}
	}
}
