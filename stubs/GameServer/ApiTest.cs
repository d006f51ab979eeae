// Stands in for the game server's monster status path that the developer test scene calls: the HP and SP of each of the player's monsters.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>MonsterStatusModel {monsters: MonsterBase[]}: each of the player's monsters' hp, sp and current values.</summary>
		[Api("/monster_status")]
		JToken MonsterStatus(Request r)
		{
			return new JObject
			{
				["monsters"] = new JArray(r.Player.Monsters.Children<JObject>().Select(m => new JObject
				{
					["monster_id"] = m["monster_id"], ["user_monster_id"] = m["user_monster_id"],
					["hp"] = m["hp"], ["sp"] = m["sp"], ["current_hp"] = m["current_hp"], ["current_sp"] = m["current_sp"]
				}))
			};
		}
	}
}
