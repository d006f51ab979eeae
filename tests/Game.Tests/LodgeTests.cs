using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The lodge and its screens: team, gift box, news, profile and wall, collection book and settings.</summary>
public class LodgeTests
{
	/// <summary>Boots, starts the game and walks from the home screen into the lodge.</summary>
	static GamePlayer BootIntoLodge(System.Action<GameServer.PlayerState> seed = null)
	{
		GamePlayer player = GamePlayer.Boot();
		if (seed != null) seed(Held(player));
		player.Command("click startGameButton");
		player.Command("wait 2");
		player.Command("click wgtLodge");
		player.Command("wait 2");
		Assert.Same(LodgeState.Instance, State.currentState);
		return player;
	}

	static GameServer.PlayerState Held(GamePlayer player)
	{
		return player.Server.State.PlayerByUid(UserData.Instance.User.uid);
	}

	[Fact]
	public void TheLodgeButtonsReachTheirScreensAndComeBack()
	{
		using (GamePlayer player = BootIntoLodge())
		{
			// The news badge counts the unread pages; the first page is read as the screen opens.
			JArray news = (JArray)player.Server.State.Data["post_news"];
			Assert.Contains("wgtNews/Idicator/Label label=\"" + news.Count + "\"", player.Dump());
			player.Command("click wgtNews");
			Assert.Same(NewsState.Instance, State.currentState);
			Assert.Contains("PageContentList(Clone)/" + news.Last["news_id"] + "/Background texture=BG_page-1", player.Dump());
			Assert.DoesNotMatch("Holder/pfPageIndicator\\s", player.Dump());
			player.Command("click News(Clone)/backToHomeHolder/backToHome");
			Assert.Same(LodgeState.Instance, State.currentState);
			Assert.Contains("wgtNews/Idicator/Label label=\"" + (news.Count - 1) + "\"", player.Dump());

			player.Command("click wgtCollection");
			Assert.Same(CollectionState.Instance, State.currentState);
			player.Command("click Collection(Clone)/buttonBackHolder/buttonBack");
			Assert.Same(LodgeState.Instance, State.currentState);

			player.Command("click wgtProfile");
			Assert.Same(ProfileState.Instance, State.currentState);
			player.Command("click Profile(Clone)/buttonBackHolder/buttonBack");
			Assert.Same(LodgeState.Instance, State.currentState);

			player.Command("click buttonSetting");
			Assert.Contains("/Settings(Clone)/monsterButtonHolder/monsterButton/sprImageHolder/sprImage sprite=check_on", player.Dump());
			player.Command("click backButton");
			Assert.DoesNotContain("/Settings(Clone)/", player.Dump());

			player.Command("click Lodge(Clone)/backToHomeHolder/backToHome");
			player.Command("wait 1");
			Assert.Same(MainMenuState.Instance, State.currentState);
		}
	}

	[Fact]
	public void TheTeamChosenOnTheTeamScreenBecomesTheCurrentTeamOnBack()
	{
		using (GamePlayer player = BootIntoLodge())
		{
			player.Command("click wgtDeck");
			Assert.Same(MyDeckState.Instance, State.currentState);
			Assert.Contains("popupDecks/textLabelHolder/textLabel label=\"Team 1\"", player.Dump());
			Assert.DoesNotMatch("Holder/(prefabSelectMonster|ellipseDefaultItem|spriteMonsterShadowPrefab|prefabLeaderCheck|prefabRemoveCheck)\\s", player.Dump());

			// In the list, the rows of the empty Team 3 show none of Team 1's skill icons, and the row template is no row.
			player.Command("click buttonDeckMode");
			player.Command("select popupDecks Team 3");
			string list = player.Dump();
			Assert.DoesNotMatch("gridMonsters/prefabMonsterRow\\(Clone\\)/.*skill\\d texture=", list);
			Assert.DoesNotContain("prefabMonsterRowHolder/prefabMonsterRow/", list);

			player.Command("select popupDecks Team 2");
			player.Command("click MyDeckController(Clone)/buttonBackHolder/buttonBack");
			player.Command("wait 1");
			Assert.Same(LodgeState.Instance, State.currentState);
			Assert.True((bool)Held(player).Decks[1]["is_current"]);
			Assert.False((bool)Held(player).Decks[0]["is_current"]);
		}
	}

	/// <summary>
	/// Renaming the current team through the rename popup (another team's name refused), turning the wheel to its second monster and making it the
	/// leader, turning on to the third and removing it, then tapping the emptied slot and picking the first monster the
	/// picker offers: the server holds the new name, the new leader, the emptied slot and then the picked monster in it.
	/// </summary>
	[Fact]
	public void RenamingTheTeamChangingItsLeaderAndSwappingAMemberIsKeptOnTheServer()
	{
		using (GamePlayer player = BootIntoLodge())
		{
			JObject deck = (JObject)Held(player).Decks[0];
			player.Command("click wgtDeck");

			player.Command("click buttonEditDeckName");
			player.Command("type prefabSetDeckNamePopup(Clone)/deckNameHolder/deckName Hunters");
			player.Command("click prefabSetDeckNamePopup(Clone)/buttonOK");
			player.Command("wait 1");
			Assert.Contains("popupDecks/textLabelHolder/textLabel label=\"Hunters\"", player.Dump());
			Assert.Equal("Hunters", (string)deck["name"]);

			// Names are compared without case: another team's name is refused and nothing is sent.
			player.Command("click buttonEditDeckName");
			player.Command("type prefabSetDeckNamePopup(Clone)/deckNameHolder/deckName team 2");
			player.Command("click prefabSetDeckNamePopup(Clone)/buttonOK");
			Assert.Contains("messageLabel label=\"A team with this name already exists.\"", player.Dump());
			Assert.Equal("Hunters", (string)deck["name"]);

			// A 60-pixel swipe on the 600-wide touch area turns the wheel one slot, its momentum included.
			player.Command("drag ItemContent -60 0");
			player.Command("wait 1");
			string next = (string)deck["monsters"][1];
			player.Command("click buttonLeader");
			player.Command("click ItemAccessory");
			player.Command("wait 1");
			Assert.Equal(next, (string)deck["leader"]);

			player.Command("drag ItemContent -60 0");
			player.Command("wait 1");
			player.Command("click buttonRemove");
			player.Command("click ItemAccessory");
			player.Command("click buttonRemove");
			player.Command("wait 1");
			Assert.Equal("", (string)deck["monsters"][2]);

			player.Command("click ItemDefault");
			player.Command("wait 1");
			string cell = "prefabSelectMonster(Clone)/tableViewHolder/tableView/RootTransform/CellRoot0/CellContentRoot/CellContentDefault";
			string picked = player.Find(cell + "/monsterNameHolder/monsterName").GetComponent<UILabel>().text;
			Assert.DoesNotMatch("Holder/prefabCell\\s", player.Dump());
			player.Command("click " + cell);
			player.Command("wait 1");
			Assert.Equal(picked, UserData.Instance.User.getMonsterByID((string)deck["monsters"][2]).name);
			Assert.DoesNotContain("prefabSelectMonster(Clone)", player.Dump());
		}
	}

	[Fact]
	public void AcceptingAllGiftsMovesThemToThePlayerAndEmptiesTheBox()
	{
		using (GamePlayer player = BootIntoLodge())
		{
			GameServer.PlayerState held = Held(player);
			int seed = held.Seed, crystal = held.Crystal, points = held.BonusPoint, monsters = held.Monsters.Count;

			player.Command("click wgtGift");
			Assert.Same(GiftState.Instance, State.currentState);
			Assert.Contains("giftName label=\"Welcome seeds\"", player.Dump());
			Assert.Contains("totalGift label=\"5/100\"", player.Dump());
			Assert.Equal(5, player.Dump().Split('\n').Count(l => l.Contains("/giftName label=")));
			Assert.DoesNotMatch("Holder/(prefabCell|gachaAnimPrefab)\\s", player.Dump());

			player.Command("click btnAcceptAll");
			Assert.Contains("totalGift label=\"0/100\"", player.Dump());
			Assert.Empty((JArray)held.Data["gifts"]);
			Assert.Equal(seed + 400, held.Seed);
			Assert.Equal(crystal + 5, held.Crystal);
			Assert.Equal(points + 10, held.BonusPoint);
			Assert.Equal(monsters + 1, held.Monsters.Count);

			player.Command("click Gifts(Clone)/backToHomeHolder/backToHome");
			player.Command("wait 1");
			Assert.Same(LodgeState.Instance, State.currentState);
			Assert.Equal(0u, UserData.Instance.User.post_box.gifts);
			Assert.DoesNotContain("/Lodge(Clone)/wgtGiftHolder/wgtGift\n", player.Dump());
		}
	}

	[Fact]
	public void TheProfileShowsTheTeamAtItsLeaderAndKeepsAnEditedStatus()
	{
		using (GamePlayer player = BootIntoLodge())
		{
			UserModel me = UserData.Instance.User;
			player.Command("click wgtProfile");
			Assert.Contains("labelUserName label=\"" + me.nickname + "\"", player.Dump());
			string leader = me.getMonsterByID(me.decks[me.getCurrentDeckIndex()].leader).name;
			Assert.Contains("currentMonsterName label=\"" + leader + "\"", player.Dump());
			Assert.DoesNotMatch("Holder/(prefabProfileInputStatusPopup|spriteMonsterShadowPrefab|ellipseDefaultItem)\\s", player.Dump());
			// A hold on the wheel's front monster opens its detail; a swipe up closes it.
			player.Command("hold ItemRoot#1/ItemContentRoot/ItemContent 0.5");
			Assert.Contains("SkillPopup(Clone)/lblMonsterNameHolder/lblMonsterName label=\"[402b12]" + leader + "[-]\"", player.Dump());
			player.Command("drag SkillPopup(Clone)/touchComponentHolder/touchComponent 0 120");

			player.Command("click buttonEditStatus");
			player.Command("type prefabProfileInputStatusPopup(Clone)/statusTextHolder/statusText Out hunting");
			player.Command("click prefabProfileInputStatusPopup(Clone)/buttonEnterTextHolder/buttonEnterText");

			Assert.Contains("labelUserStatus label=\"Out hunting\"", player.Dump());
			Assert.Equal("Out hunting", (string)Held(player).Data["comment"]);
		}
	}

	/// <summary>A post shows cut at 60 characters at the top of the wall; holding it shows all of it.</summary>
	[Fact]
	public void APostOnTheWallShowsAtTheTopAndCountsOnTheProfile()
	{
		using (GamePlayer player = BootIntoLodge())
		{
			player.Command("click wgtProfile");
			player.Command("click buttonPost");
			Assert.Same(PostState.Instance, State.currentState);

			const string text = "Hello wall, the pumpkins are ripe and the crows are back in the barn";
			player.Command("click buttonComment");
			player.Command("type prefabProfileInputStatusPopup(Clone)/statusTextHolder/statusText " + text);
			player.Command("click prefabProfileInputStatusPopup(Clone)/buttonEnterTextHolder/buttonEnterText");
			JToken post = ((JArray)Held(player).Data["wall"]).Single();
			Assert.Equal(UserData.Instance.User.uid, (int)post["comment_uid"]);
			Assert.Contains("postElementPrefab(Clone)/labelMessageHolder/labelMessage label=\"" + text.Substring(0, 60) + "...\"", player.Dump());
			Assert.DoesNotMatch("Holder/(postElementPrefab|prefabProfileInputStatusPopup|prefabConfirmRemovePopup)\\s", player.Dump());

			player.Command("hold postElementPrefab(Clone) 1");
			Assert.Contains("prefabProfileInputStatusPopup(Clone)/statusTextHolder/statusText/labelHolder/label label=\"" + text + "\"", player.Dump());
			player.Command("click prefabProfileInputStatusPopup(Clone)/buttonOkHolder/buttonOk");

			// A second post takes the top and the focus; Delete, pressed off the list, removes that post.
			player.Command("click buttonComment");
			player.Command("type prefabProfileInputStatusPopup(Clone)/statusTextHolder/statusText Second post");
			player.Command("click prefabProfileInputStatusPopup(Clone)/buttonEnterTextHolder/buttonEnterText");
			player.Command("click buttonDelete");
			player.Command("click prefabConfirmRemovePopup(Clone)/btnConfirmHolder/btnConfirm");
			Assert.Equal(text, (string)((JArray)Held(player).Data["wall"]).Single()["comment"]);

			player.Command("click Post(Clone)/buttonBackHolder/buttonBack");
			player.Command("wait 1");
			Assert.Same(ProfileState.Instance, State.currentState);
			Assert.Contains("labelPost label=\"1\"", player.Dump());
		}
	}

	/// <summary>The monster book counts the kinds the player has, draws every row, opens a tapped monster's detail (the
	/// first of its row: the pointer stays at the left edge) and the sort button turns it into the skill book, whose sixth column
	/// opens its own skill.</summary>
	[Fact]
	public void TheCollectionCountsTheMonstersThePlayerHasAndTurnsToTheSkills()
	{
		using (GamePlayer player = BootIntoLodge())
		{
			Held(player).Monsters.Add(player.Server.State.NewMonster(7, 1));
			player.Command("click wgtCollection");
			JArray monsters = (JArray)player.Server.State.Data["monsters"];
			int had = Held(player).Monsters.Select(m => (int)m["monster_id"]).Distinct().Count();
			string dump = player.Dump();
			Assert.Contains("bottomTextObject label=\"" + had + "/" + monsters.Count + "\"", dump);
			Assert.Contains("CellRoot" + (monsters.Count - 1) / 5 + "/CellContentRoot/CellContentTypeMonster/Monster1", dump);
			Assert.DoesNotMatch("Holder/(prefabCell|prefabSkillCell)\\s", dump);

			player.Command("click CellRoot0/CellContentRoot/CellContentTypeMonster/Monster1");
			Assert.Contains("SkillPopup(Clone)/lblMonsterNameHolder/lblMonsterName label=\"[402b12]" + monsters[0]["name"] + "[-]\"", player.Dump());

			player.Command("click buttonSort");
			int skills = ((JArray)player.Server.State.Data["skills"]).Count;
			int known = Held(player).Monsters.SelectMany(m => m["skills"].Select(k => (int)k["skill_id"])).Distinct().Count();
			Assert.Contains("bottomTextObject label=\"" + known + "/" + skills + "\"", player.Dump());

			// Pumpking's Quake, the sixth skill, opens from the row's sixth column.
			player.Command("click CellRoot0/CellContentRoot/CellContentTypeSkill/Skill6");
			Assert.Contains("SkillDetail(Clone)/prefabSkillHolder/prefabSkill/skillNameHolder/skillName label=\"Quake\"", player.Dump());

			// A filter that leaves short rows, then ALL again, shows the full rows; after a turn to the monsters and back
			// the filter is ALL, so the same element can be chosen again.
			player.Command("select popupFilter FIRE");
			player.Command("select popupFilter ALL");
			Assert.Contains("CellRoot0/CellContentRoot/CellContentTypeSkill/Skill6 texture=", player.Dump());
			player.Command("select popupFilter FIRE");
			string fire = player.Dump().Split('\n').Single(l => l.Contains("bottomTextObject label="));
			player.Command("click buttonSort");
			player.Command("click buttonSort");
			player.Command("select popupFilter FIRE");
			Assert.Contains(fire, player.Dump());
		}
	}

	[Fact]
	public void ChoosingTheMonsterAvatarInTheSettingsIsKept()
	{
		// The Facebook picture was chosen earlier, on this device and on the server.
		using (GamePlayer player = BootIntoLodge(p => { p.User["avatar_type"] = 1; UserData.Instance.User.avatar_type = 1; }))
		{
			player.Command("click buttonSetting");
			Assert.Contains("monsterButton/sprImageHolder/sprImage sprite=check_off", player.Dump());

			player.Command("click monsterButton");
			Assert.Contains("monsterButton/sprImageHolder/sprImage sprite=check_on", player.Dump());
			Assert.Equal(0, (int)Held(player).User["avatar_type"]);
		}
	}

	/// <summary>A change of avatar that the server refuses goes back to the avatar held, and is not sent again.</summary>
	[Fact]
	public void AnAvatarChangeTheServerRefusesGoesBackOnce()
	{
		using (GamePlayer player = BootIntoLodge(p => { p.User["avatar_type"] = 1; UserData.Instance.User.avatar_type = 1; }))
		{
			FacebookAndroid.TestAccessToken = "token";
			try
			{
				player.Server.Failing[ApiCommon.ChangeAvatar] = 500;
				player.Command("click buttonSetting");
				player.Command("click monsterButton");
				player.Command("wait 3");
				Assert.Single(player.Server.Log, l => l.Contains(ApiCommon.ChangeAvatar));
				Assert.Contains("monsterButton/sprImageHolder/sprImage sprite=check_off", player.Dump());
			}
			finally
			{
				FacebookAndroid.TestAccessToken = null;
			}
		}
	}
}
