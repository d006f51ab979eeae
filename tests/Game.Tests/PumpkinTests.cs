using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The pumpkin patch: a crop grows on the server clock, a picked pumpkin pays out and goes into the
/// diary; planting over a crop asks first and costs seeds.
/// </summary>
public class PumpkinTests
{
	static GamePlayer ToGarden(out GameServer.PlayerState me)
	{
		GamePlayer player = GamePlayer.Boot();
		player.Command("click startGameButton");
		player.Command("wait 3");
		me = player.Server.State.PlayerByUid(UserData.Instance.User.uid);
		player.Command("click wgtPumpkin");
		player.Command("wait 2");
		Assert.Same(PumpkinState.Instance, State.currentState);
		return player;
	}

	[Fact]
	public void AnHourCropRipensAndAPickedPumpkinPaysOutIntoTheDiary()
	{
		GameServer.PlayerState me;
		using (GamePlayer player = ToGarden(out me))
		{
			// The hour's crop holds only seed pumpkins (50 seeds each, diary order 1).
			player.Server.State.Data["garden"]["grow"][0]["pool"] = JArray.Parse("[{\"pumpkin_id\":1,\"weight\":1}]");
			int seeds = me.Seed;
			Assert.Contains("lblSeed label=\"" + seeds + "\"", player.Dump());

			player.Command("click btnGrow");
			Assert.Contains("PkgGrowGarden(Clone)/oneHourButtonHolder/oneHourButton", player.Dump());
			player.Command("click oneHourButton");
			player.Command("wait 2");
			Assert.Equal(seeds - 100, me.Seed);
			Assert.Contains("lblRemaining label=\"00:59:", player.Dump());
			Assert.True(UserData.Instance.User.IsPumpkinInProgress);

			long now = player.Server.State.Now();
			player.Server.State.Clock = () => now + 3600;
			player.Command("click btnHome");
			player.Command("wait 2");
			player.Command("click wgtPumpkin");
			player.Command("wait 2");
			Assert.Equal(4, player.Dump().Split('\n').Count(l => l.EndsWith("pfPumpkinItem(Clone)/Sprite Pumpkin sprite=1")));
			Assert.DoesNotMatch("Holder/pfPumpkinItem\\s", player.Dump());

			player.Command("click gridOfPumpkin/pfPumpkinItem(Clone)");
			player.Command("wait 2");
			Assert.Equal(seeds - 50, me.Seed);
			Assert.Contains("You just got[-]\\n[d49418]50 Seeds!", player.Dump());
			Assert.Equal(3, player.Dump().Split('\n').Count(l => l.EndsWith("pfPumpkinItem(Clone)/Sprite Pumpkin sprite=1")));

			player.Command("click btnDiary");
			player.Command("wait 2");
			Assert.Contains("completionRate label=\"1%\"", player.Dump());
			Assert.Contains("Page/1/indicator/Label label=\"1\"", player.Dump());
			Assert.DoesNotMatch("Holder/pfListItem\\s", player.Dump());
			player.Command("click pumpkinTable/pfListItem(Clone)");
			player.Command("wait 2");
			Assert.Contains("PumpkinName label=\"[c89e1f]Name:[-] Seed Pumpkin\"", player.Dump());
			Assert.Equal(1, (int)me.Data["garden"]["diary"].Single(d => (int)d["pumpkin_id"] == 1)["if_read"]);
		}
	}

	[Fact]
	public void TheCountdownKeepsToTheCropsEndTime()
	{
		GameServer.PlayerState me;
		using (GamePlayer player = ToGarden(out me))
		{
			// An hour's crop shows the last 10 s left when they are left (not seconds early), then ripens on time.
			player.Command("click btnGrow");
			player.Command("click oneHourButton");
			player.Command("wait 3590");
			Assert.Contains("lblRemaining label=\"00:00:10\"", player.Dump());
			player.Command("wait 10");
			Assert.Equal(4, player.Dump().Split('\n').Count(l => l.EndsWith("pfPumpkinItem(Clone)")));
		}
	}

	[Fact]
	public void PlantingOverAGrowingCropAsksThenThrowsItAwayAndNeedsTheSeeds()
	{
		GameServer.PlayerState me;
		using (GamePlayer player = ToGarden(out me))
		{
			player.Command("click btnGrow");
			player.Command("click oneHourButton");
			player.Command("wait 2");
			me.Seed = 399;

			// A crop is growing: the hold-up comes first, and going on throws the crop away.
			player.Command("click btnGrow");
			Assert.Contains("continueHoldUpButton", player.Dump());
			player.Command("click continueHoldUpButton");
			player.Command("wait 2");
			Assert.Equal(0, (int)me.User["pumpkin"]["hours"]);
			Assert.Empty((JArray)me.Data["garden"]["crop"]);
			Assert.DoesNotContain("continueHoldUpButton", player.Dump());
			Assert.Contains("eightHourButton", player.Dump());

			// The night's crop costs 400 seeds.
			player.Command("click eightHourButton");
			player.Command("wait 2");
			Assert.Contains("messageLabel label=\"You do not have enough seeds.\"", player.Dump());
			Assert.Equal(399, me.Seed);
			Assert.Equal(0, (int)me.User["pumpkin"]["hours"]);

			// With the seeds, the night's 16 pumpkins ripen into the 4 by 4 grid, each in a cell of its own.
			me.Seed = 400;
			player.Command("click btnGrow");
			player.Command("click eightHourButton");
			player.Command("wait 2");
			long now = player.Server.State.Now();
			player.Server.State.Clock = () => now + 8 * 3600;
			player.Command("click btnHome");
			player.Command("wait 2");
			player.Command("click wgtPumpkin");
			player.Command("wait 2");
			Transform[] cells = player.Find("gridOfPumpkin").transform.Cast<Transform>().Where(t => t.name == "pfPumpkinItem(Clone)").ToArray();
			Assert.Equal(16, cells.Length);
			Assert.Equal(4, cells.Select(t => t.localPosition.x).Distinct().Count());
			Assert.Equal(4, cells.Select(t => t.localPosition.y).Distinct().Count());
			Assert.Equal(16, cells.Select(t => t.localPosition).Distinct().Count());
		}
	}
}
