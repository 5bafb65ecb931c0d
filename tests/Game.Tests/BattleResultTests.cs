using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Quest 1 played by taps to its end: a killed monster leaves the field, the result lists the picked-up items and
// quest/complete carries what the run took and used.
public class BattleResultTests : ScreenTest
{
	static Character Player
	{
		get { return Singleton<CharacterManager>.I.myChara; }
	}

	// Walks up to the target and taps the normal attack until done holds.
	static void StrikeUntil(Component target, System.Func<bool> done)
	{
		FieldTests.Walk(target.transform.position, () => Vector3.Distance(Player.transform.position, target.transform.position) < 1.2f);
		for (int taps = 0; taps < 20 && !done(); taps++)
		{
			InputFeed.PressMouse(new Vector3(400, 300, 0));
			EngineLoop.RunFrame();
			InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
			EngineLoop.Run(30);
		}
	}

	[Fact]
	public void AKilledMonsterLeavesTheFieldAndGoesNotIntoTheNextStage()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Monster monster = Object.FindObjectsOfType<Monster>().Single();
		StrikeUntil(monster, monster.IsDead);
		Assert.True(OutGameTests.RunUntil(() => monster == null));
		Assert.DoesNotContain(Singleton<CharacterManager>.I.characters, character => character is Monster);

		FieldTests.WalkIntoTheWarp();
		Monster next = Object.FindObjectsOfType<Monster>().Single();
		Assert.Equal(50, next.Hp);
		Assert.Same(next, Singleton<CharacterManager>.I.characters.Single(character => character is Monster));
		Assert.Equal(string.Empty, errors.ToString());
	}

	[Fact]
	public void TheResultListsTheItemsPickedUp()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		// The first stage's treasure box holds a skip ticket.
		StrikeUntil(Object.FindObjectOfType<TreasureBox>(), () => Singleton<InGameManager>.I.result.itemIds.Count > 0);
		UI_Result result = QuestTests.KillTheMonsterToTheResult();
		UI_ResultDropItem item = result.GetComponentsInChildren<UI_ResultDropItem>().First();
		Assert.True(QuestTests.RunLongUntil(() => item.m_Texture.mainTexture != null));
		Assert.Equal("item_9900110", item.m_Texture.mainTexture.name);
		Assert.Equal("x1", item.GetComponentsInChildren<UILabel>(true).Single(label => label.name == "Label Num").text);
		Assert.Equal(string.Empty, errors.ToString());
	}

	[Fact]
	public void TheCompletedQuestCarriesTheHitsTakenAndTheSkillsUsed()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Monster monster = Object.FindObjectsOfType<Monster>().Single();
		// The monster's blows hurt and poison the player, who then plays the skill of the skill button.
		FieldTests.Walk(monster.transform.position, () => Player.Hp < Player.MaxHp);
		Assert.True(UICamera.Click(Object.FindObjectsOfType<UI_SkillButton>().Single(button => button.name == "UI_SkillButton00").gameObject));
		EngineLoop.Run(60);
		QuestTests.KillTheMonsterToTheResult();

		string line = server.Requests.Single(request => request.StartsWith("ajax/quest/complete"));
		JsonNode sent = JsonNode.Parse(line.Substring(line.IndexOf('{')));
		Assert.True((int)sent["totalDamageCount"] > 0);
		Assert.True((int)sent["totalDamageAmount"] >= (int)sent["totalDamageCount"]);
		Assert.True((int)sent["totalBadStatusCount"] > 0);
		Assert.Equal(0, (int)sent["totalDeadCount"]);
		Assert.Equal(1, (int)sent["totalUseActionSkillNum"]);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Quest 1 to its result, for a player that edit sets up (the state through user.Root).
	static UI_Result ClearTheFirstQuest(System.Action<JsonNode> edit)
	{
		QuestTests.StartQuest(OutGameTests.OpenArea(edit));
		return QuestTests.KillTheMonsterToTheResult();
	}

	// The state's accessory drops give quest 1's clear two rings: the first dialog's Own keeps its ring, the second's
	// Sell, confirmed, sells it for 100 gold; the result then goes on.
	[Fact]
	public void ADroppedAccessoryIsKeptByOwnOrSoldBySell()
	{
		UI_Result result = ClearTheFirstQuest(user => user.Root["accessoryDrops"] = JsonNode.Parse("{\"1\":[{\"aId\":1,\"name\":\"Ring\"},{\"aId\":1,\"name\":\"Ring\"}]}"));
		UI_ResultAccessoryDialog dialog = null;
		Assert.True(QuestTests.RunLongUntil(() => (dialog = result.GetComponentInChildren<UI_ResultAccessoryDialog>()) != null));
		Assert.Equal("Ring", dialog.transform.Find("Anchor/Anchor Dialog/Accessory Name/Boarder/Label Name").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(dialog.transform.Find("Anchor/Anchor Dialog/Button Own").gameObject));
		UI_ResultAccessoryDialog first = dialog;
		Assert.True(OutGameTests.RunUntil(() => (dialog = result.GetComponentInChildren<UI_ResultAccessoryDialog>()) != null && dialog != first));
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		Assert.True(UICamera.Click(dialog.transform.Find("Anchor/Anchor Dialog/Button Sell").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() && common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => result.GetComponentInChildren<UI_ResultAccessoryDialog>() == null && result.transform.Find("Button Player Next").gameObject.activeInHierarchy));
		Assert.Equal(gold + 100, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		Assert.Equal("1", Assert.Single(Singleton<GlobalDataManager>.I.m_Player.stockAccessories).uaId);
		QuestTests.LeaveTheResult(result);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// While the state holds a guild ranking, the clear of a guild's member pays its 30 points: the ranking's window
	// shows them after the result's stars, with the total reward of 30 points reached and the next one's progress, and
	// its OK goes on with the result.
	[Fact]
	public void AGuildMembersClearShowsItsGuildRankingPointsAndOkGoesOn()
	{
		UI_Result result = ClearTheFirstQuest(user =>
		{
			user.Root["guildRanking"] = JsonNode.Parse("{\"point\":30,\"totalRewards\":[{\"point\":30,\"getMoney\":500},{\"point\":120,\"getMoney\":1000}]}");
			user.Root["guilds"] = JsonNode.Parse("{\"1\":{\"id\":1,\"name\":\"Rangers\",\"level\":1,\"exp\":0,\"description\":\"\",\"acceptType\":0,\"needRank\":1,\"minRank\":1,\"country\":1,\"flagColor\":1,\"flagDesign\":1,\"flagAccessory\":1,\"requests\":[]}}");
			user["userStatus"]["guildId"] = 1;
			user["userStatus"]["isJoinGuild"] = true;
		});
		UI_ResultGuildRanking ranking = null;
		Assert.True(QuestTests.RunLongUntil(() => (ranking = result.GetComponentInChildren<UI_ResultGuildRanking>()) != null));
		Assert.True(OutGameTests.RunUntil(() => ranking.GetComponentInChildren<UI_ResultGuildRankingListItem>() != null));
		Assert.Equal("30", ranking.transform.Find("Content/Label Get Point").GetComponent<UILabel>().text);
		Assert.Equal("30/120", ranking.transform.Find("Content/Next Total Reward/Label Point").GetComponent<UILabel>().text);
		Assert.Single(ranking.GetComponentsInChildren<UI_ResultGuildRankingListItem>());
		Assert.True(UICamera.Click(ranking.transform.Find("Content/Button OK").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => ranking == null && result.transform.Find("Button Player Next").gameObject.activeInHierarchy));
		QuestTests.LeaveTheResult(result);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// While the state's campaign runs and the rest bonus holds an item, the clear pays quest 1's 15 experience twice and
	// half again; while the player window tells it, the result shows the campaign's boost logo and the rest bonus's beside it.
	[Fact]
	public void ABoostedResultShowsTheCampaignAndRestBonusLogosWithItsExperience()
	{
		UI_Result result = ClearTheFirstQuest(user =>
		{
			user.Root["campaign"] = JsonNode.Parse("{\"boostRatio\":2,\"endDate\":\"2099-12-31 00:00:00\"}");
			user["userStatus"]["restBonusPoints"] = 600;
		});
		Transform boost = result.transform.Find("Place Logo Boost 1"), rest = result.transform.Find("Place Logo Boost 2");
		Assert.True(QuestTests.RunLongUntil(() => boost.gameObject.activeInHierarchy && rest.gameObject.activeInHierarchy));
		Assert.Equal("45", result.transform.Find("Label Exp").GetComponent<UILabel>().text);
		Assert.Equal("logo_kyoryokuboost(Clone)", boost.GetChild(0).name);
		Assert.NotNull(boost.GetChild(0).GetComponent<LogoItemBoost>());
		Assert.Equal("logo_restbonus_050(Clone)", rest.GetChild(0).name);
		Assert.Equal(string.Empty, errors.ToString());
	}
}
