// Stands in for the game server's crystal shop: the packages, the debit transactions it opens for the platform's bank, and closing a paid one, which credits its crystals once.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>The platform's word that a transaction was charged: never, unless a test's own call sets it.</summary>
		public bool PaymentsApproved;

		/// <summary>The player's transactions by id (Data["transactions"], made on first use): {sku_id, state open|closed}.</summary>
		static JObject Transactions(PlayerState pl)
		{
			if (!(pl.Data["transactions"] is JObject)) pl.Data["transactions"] = new JObject();
			return (JObject)pl.Data["transactions"];
		}

		/// <summary>The packages on sale: a JSON array of {sku_id, coin_amount, crystal_amount}.</summary>
		[Api("/payment/crystals")]
		JToken PaymentCrystals(Request r)
		{
			return State.Data["payment"]["crystals"].DeepClone();
		}

		static JObject Transaction(string id, string sku, bool success, int code = 0, string message = "")
		{
			return new JObject { ["transaction_id"] = id, ["sku_id"] = sku, ["success"] = success, ["error_code"] = code, ["error_msg"] = message };
		}

		/// <summary>Opens a debit transaction for a package, for the platform's bank to charge.</summary>
		[Api("/payment/create_transaction")]
		JToken PaymentCreateTransaction(Request r)
		{
			string sku = (string)r.Data["sku_id"];
			if (!State.Data["payment"]["crystals"].Any(c => (string)c["sku_id"] == sku)) return Transaction(null, sku, false, 400, "Unknown sku_id " + sku);
			string id = State.NewToken();
			Transactions(r.Player)[id] = new JObject { ["sku_id"] = sku, ["state"] = "open" };
			return Transaction(id, sku, true);
		}

		/// <summary>Closes the caller's open transaction the bank has charged and credits its crystals; an unknown or closed one credits nothing.</summary>
		[Api("/payment/purchase_item")]
		JToken PaymentPurchaseItem(Request r)
		{
			PlayerState pl = r.Player;
			string id = (string)r.Data["transaction_id"] ?? "";
			JObject t = Transactions(pl)[id] as JObject;
			if (t == null || (string)t["state"] != "open" || !PaymentsApproved) return Transaction(id, (string)r.Data["sku_id"], false, 402, "Not purchased");
			t["state"] = "closed";
			JToken item = State.Data["payment"]["crystals"].First(c => (string)c["sku_id"] == (string)t["sku_id"]);
			pl.Crystal += (int)item["crystal_amount"];
			return Transaction(id, (string)t["sku_id"], true);
		}
	}
}
