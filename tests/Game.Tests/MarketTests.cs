using System.Linq;
using Xunit;

/// <summary>The farmer's market: its offers and poster, and a draw paid in crystals.</summary>
public class MarketTests
{
	[Fact]
	public void BuyingAnEggSpendsCrystalsAndAddsTheDrawnMonster()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			player.Command("click startGameButton");
			player.Command("wait 2");
			GameServer.PlayerState me = player.Server.State.PlayerByUid(UserData.Instance.User.uid);
			int monsters = me.Monsters.Count, crystals = me.Crystal;

			player.Command("click wgtFarmerMarket");
			player.Command("wait 2");
			Assert.Same(FarmerMarketState.Instance, State.currentState);
			Assert.Contains("txtUserCrystal label=\"" + crystals + "\"", player.Dump());
			Assert.Contains("description label=\"Hatches one monster, rare ones included.\"", player.Dump());
			// The unread poster pops up; a swipe closes it and the server holds it read.
			player.Command("drag popupPoster(Clone)/scrollerHolder/scroller 0 300");
			Assert.DoesNotContain("popupPoster(Clone)", player.Dump());
			Assert.Equal(new[] { 1 }, me.Data["posters_read"].Select(x => (int)x));

			player.Command("click Farmer(Clone)/swipePageHolder/swipePage/marketPage(Clone)/marketItem(Clone)/imageHolder/image");
			Assert.Contains("txtCost label=", player.Dump());
			player.Command("click popupConfirm(Clone)/btnGachaHolder/btnGacha");
			player.Command("wait 10");

			// The egg costs 5 crystals and hatches one monster drawn from its gacha.
			Assert.Equal(crystals - 5, me.Crystal);
			Assert.Equal(monsters + 1, me.Monsters.Count);
			Assert.Contains(player.Server.Log, l => l == "/v1/market/gacha 200");
			Assert.Contains((int)me.Monsters.Last()["monster_id"], new[] { 5, 6, 7, 8, 9 });
			Assert.DoesNotMatch("Holder/(animGacha|animGachaOverlay|marketPage|marketItem|fingerObject|popupConfirm|popupNotEnough|popupResult|pfbDetailInfo|pfbPagination)\\s", player.Dump());
			player.Command("drag popupResult(Clone)/swipePageHolder/swipePage 0 300");
			Assert.DoesNotContain("popupResult(Clone)", player.Dump());
			// Back home, the breaking news lists the draw.
			player.Command("click btnBack");
			player.Command("wait 3");
			player.Command("click wgtBreakingNews");
			player.Command("wait 2");
			Assert.Contains("breakingNewsPopup(Clone)/1/monsterName label=\"" + me.Monsters.Last()["name"] + "\"", player.Dump());
		}
	}
}
