/*
 * Recovery model with monster id, type and recover cost type, and no route.
 */
using UnityEngine;

public class ApiRecoverPostData : Model {
	public string user_monster_id;
	public int type;
	public int recover_cost_type;
}
