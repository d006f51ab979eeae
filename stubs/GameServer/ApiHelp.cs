// Stands in for the game server's help articles: the client keeps a cached copy and asks only for what changed.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>HelpItemList {help, is_replace, last_updated} from help.json. With no cache (last_updated 0), or a cached count
		/// that differs from the articles as they stood at last_updated, the whole list replaces the cache; otherwise only the
		/// articles updated after last_updated come, to be merged by help_id.</summary>
		[Api("/help")]
		JToken Help(Request r)
		{
			JArray all = (JArray)State.Data["help"];
			long since = (long?)r.Data["last_updated"] ?? 0;
			int count = (int?)r.Data["count"] ?? -1;
			bool replace = since == 0 || count != all.Count(h => (long)h["updated"] <= since);
			var sent = all.Where(h => replace || (long)h["updated"] > since).Select(h =>
			{
				JObject item = (JObject)h.DeepClone();
				item.Remove("updated");
				return item;
			});
			return new JObject
			{
				["help"] = new JArray(sent),
				["is_replace"] = replace ? "true" : "false",
				["last_updated"] = all.Max(h => (long)h["updated"])
			};
		}
	}
}
