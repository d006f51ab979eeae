using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The bank: its packages, and buying crystals through the platform's bank.</summary>
public class BankTests
{
	[Fact]
	public void TheBankShowsTheCrystalBalanceAndLoadsThePackages()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			player.Command("click startGameButton");
			player.Command("wait 2");
			player.Command("click wgtBank");
			player.Command("wait 2");

			Assert.Same(BankState.Instance, State.currentState);
			Assert.Contains("purchaseComponent/crystalLabelHolder/crystalLabel label=\"" + player.Server.State.PlayerByUid(1000001).Crystal + "\"", player.Dump());
			Assert.Contains(player.Server.Log, l => l == "/v1/payment/crystals 200");
		}
	}

	/// <summary>
	/// A package tapped on the bank screen is paid through the platform's bank: unpaid, the game
	/// says the funds are short and credits nothing; paid, and closed by the server, the crystals
	/// are credited and shown.
	/// </summary>
	[Fact]
	public void APackageTappedOnTheBankIsCreditedOnlyWhenPaid()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			player.Command("click startGameButton");
			player.Command("wait 2");
			// Home's notice box closes first, so the only box later on is the bank's.
			player.Command("click button1");
			player.Command("wait 1");
			GameServer.PlayerState me = player.Server.State.PlayerByUid(UserData.Instance.User.uid);
			int crystals = me.Crystal;
			JArray packages = (JArray)player.Server.State.Data["payment"]["crystals"];
			player.Command("click wgtBank");
			player.Command("wait 2");
			string screen = player.Dump();
			Assert.Contains("PurchasePackage1/price label=\"" + packages[0]["coin_amount"] + "\"", screen);
			Assert.Contains("PurchasePackage1/crystals label=\"" + packages[0]["crystal_amount"] + "\"", screen);
			Assert.Contains("PurchasePackage3/crystals label=\"" + packages[2]["crystal_amount"] + "\"", screen);

			player.Command("click PurchasePackage1");
			player.Command("wait 1");
			Assert.Contains("MessageBox(Clone)/messageLabelHolder/messageLabel label=\"You do not have enough funds for this purchase.\"", player.Dump());
			Assert.Equal(crystals, me.Crystal);
			Assert.DoesNotContain(player.Server.Log, l => l.StartsWith("/v1/payment/purchase_item"));
			// The box's OK opens the platform's bank to top up, which closes at once here.
			player.Command("click MessageBox(Clone)/button2Holder/button2");
			player.Command("wait 1");
			Assert.DoesNotContain("MessageBox(Clone)", player.Dump());

			try
			{
				Mobage.BankDebit.approvePurchases = true;
				player.Server.PaymentsApproved = true;
				player.Command("click PurchasePackage1");
				player.Command("wait 2");
			}
			finally
			{
				Mobage.BankDebit.approvePurchases = false;
			}
			int paid = crystals + (int)packages[0]["crystal_amount"];
			Assert.Equal(paid, me.Crystal);
			screen = player.Dump();
			Assert.Contains("MessageBox(Clone)/messageLabelHolder/messageLabel label=\"Thank you for your purchase!\"", screen);
			Assert.Contains("purchaseComponent/crystalLabelHolder/crystalLabel label=\"" + paid + "\"", screen);
		}
	}
}
