// Stands in for the game server's dojo: the practice enemies.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>ApiDojo {enemies}: the dojo's monsters at the level of the caller's strongest monster. The practice itself changes nothing here.</summary>
		[Api("/dojo")]
		JToken Dojo(Request r)
		{
			int level = r.Player.Monsters.Max(m => (int)m["level"]);
			return new JObject { ["enemies"] = new JArray(State.Data["dojo"]["enemies"].Select(id => State.NewMonster((int)id, level))) };
		}
	}
}
