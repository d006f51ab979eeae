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
	/// PurchaseItemButton's call, made directly: the Bank placeholder prefab has no PurchasePackage
	/// buttons to click.
	/// </summary>
	[Fact]
	public void CrystalsAreCreditedOnlyForAPaidTransaction()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			player.Command("click startGameButton");
			player.Command("wait 2");
			GameServer.PlayerState me = player.Server.State.PlayerByUid(UserData.Instance.User.uid);
			int crystals = me.Crystal;
			IAPurchase.IAPStatus? result = null;
			object failure = null;

			IAPurchase.Instance.PurchaseItem("crystal_10", (response, status, error) => { result = status; failure = error; });
			player.Command("wait 1");
			Assert.Equal(IAPurchase.IAPStatus.Error, result);
			Assert.Equal((int)IAPurchase.IAPErrors.UNSUFFICIENT_FUNDS, ((ApiError)failure).code);
			Assert.Equal(crystals, me.Crystal);
			Assert.DoesNotContain(player.Server.Log, l => l.StartsWith("/v1/payment/purchase_item"));

			try
			{
				Mobage.BankDebit.approvePurchases = true;
				player.Server.PaymentsApproved = true;
				IAPurchase.Instance.PurchaseItem("crystal_10", (response, status, error) => { result = status; });
				player.Command("wait 1");
			}
			finally
			{
				Mobage.BankDebit.approvePurchases = false;
			}
			Assert.Equal(IAPurchase.IAPStatus.Success, result);
			Assert.Equal(crystals + 10, me.Crystal);
		}
	}
}
