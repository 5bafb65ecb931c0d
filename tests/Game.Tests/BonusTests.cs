using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The day's log-in stamp card and bonus that the area screen shows on entering, on a server whose state holds
// a bonus of 500 gold a day and a card of two stamps; the crusade.
public class BonusTests : ScreenTest
{
	public BonusTests() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": [{\"type\": 2, \"val\": \"500\", \"name\": \"500 Gold\"}],"
		+ " \"loginStampCard\": [{\"number\": 1, \"type\": 2, \"val\": \"300\"}, {\"number\": 2, \"type\": 8, \"val\": \"101,3\"}]}")
	{
	}

	static UI_DailyBonus Bonus() => Object.FindObjectOfType<UI_DailyBonus>();

	// A new player's first day: the stamp card shows its first stamp of two stamped, its close button brings
	// the bonus screen, a tap closes that and the player counts the present it put in the box.
	[Fact]
	public void TheFirstDaysStampCardAndBonusShowAndTheBonusLandsInThePresents()
	{
		UI_Title title = OutGameTests.OpenTitleAfterTutorial();
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_LoginStamp>() != null));
		UI_LoginStamp stamp = Object.FindObjectOfType<UI_LoginStamp>();
		Assert.True(stamp.transform.Find("Stamp 1/Sprite Stamp").gameObject.activeSelf);
		Assert.False(stamp.transform.Find("Stamp 2/Sprite Stamp").gameObject.activeSelf);
		Assert.Equal("x3", stamp.transform.Find("Stamp 2/Label Reward Num").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(stamp.transform.Find("Button Close").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Bonus() != null && Bonus().gameObject.activeSelf));
		InputFeed.PressMouse(Vector3.zero);
		Assert.True(OutGameTests.RunUntil(() => Bonus() == null));
		InputFeed.ReleaseMouse(Vector3.zero);
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_Player.status.presentNum);
		Assert.Equal("", errors.ToString());
	}

	// On a server whose state holds a crusade event, the area map shows the crusade button; it opens the
	// crusade with the event's boss and the player's first floor, and its reward button the ranking's rewards.
	public class Crusade : ScreenTest
	{
		public Crusade() : base("{\"nextUserId\": 1, \"users\": {}, \"crusade\": {\"eventId\": 3, \"rankingId\": 7, \"eventInfo\": {\"endDate\": \"2099-01-01 00:00:00\", \"resetDate\": \"2000-01-01 00:00:00\", \"isOpen\": 1},"
			+ " \"bossMonster\": {\"name\": \"Titan\", \"level\": 40, \"hp\": 300, \"maxHp\": 1200},"
			+ " \"rankingRewardList\": [{\"fromRank\": 1, \"toRank\": 3, \"boxRarity\": 0, \"rewards\": [{\"type\": 5, \"num\": 50}]}],"
			+ " \"totalRewardList\": [{\"point\": 100, \"rewardName\": \"Crystals\", \"boxRarity\": 2, \"rewards\": [{\"type\": 5, \"num\": 10}]}]}}")
		{
		}

		static string[] RewardRows(UI_GuildRankingReward rewards) => rewards.transform.Find("List/Grid").Cast<Transform>().Select(row => row.Find("Label Condition").GetComponent<UILabel>().text).ToArray();

		static UI_Area OpenCrusade()
		{
			UI_Area area = OutGameTests.OpenArea();
			GameObject button = area.transform.Find("Map/Buttons/Button Crusade").gameObject;
			Assert.True(button.activeSelf);
			Assert.True(UICamera.Click(button));
			Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.isCrusade));
			return area;
		}

		[Fact]
		public void TheCrusadeButtonOpensTheServersEvent()
		{
			UI_Area area = OpenCrusade();
			Assert.Equal("Titan", area.transform.Find("Crusade/Label BossName").GetComponent<UILabel>().text);
			Assert.Equal("40", area.transform.Find("Crusade/Label MonseterLevel").GetComponent<UILabel>().text);
			Assert.Equal("1", area.transform.Find("Crusade/Label Floor").GetComponent<UILabel>().text);
			Assert.True(UICamera.Click(area.transform.Find("Crusade/Button Reward").gameObject));
			UI_GuildRankingReward rewards = Object.FindObjectOfType<UI_GuildRankingReward>();
			Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/guild/rankingrewardlist") && line.Contains("\"rankingId\":7"))));
			// The ranking's rows, then the total points' rows on their tab; the close button closes the list and uncovers the crusade page.
			Assert.True(OutGameTests.RunUntil(() => RewardRows(rewards).SequenceEqual(new[] { "1-3" })));
			Assert.True(UICamera.Click(rewards.transform.Find("Button Tab Total").gameObject));
			Assert.True(OutGameTests.RunUntil(() => RewardRows(rewards).SequenceEqual(new[] { "100pt Crystals" })));
			Assert.True(UICamera.Click(rewards.transform.Find("Button Close").gameObject));
			Assert.True(OutGameTests.RunUntil(() => rewards == null));
			Assert.False(area.m_CrusadeInfo.m_ColliderBG.gameObject.activeSelf);
			Assert.Equal("", errors.ToString());
		}

		// The crusade page's back button leads back to the area map (the leader idle again), whose crusade button
		// opens the page anew.
		[Fact]
		public void TheCrusadePagesBackButtonLeadsBackToTheMap()
		{
			UI_Area area = OpenCrusade();
			Assert.True(UICamera.Click(area.transform.Find("Crusade/Button (btn_back) Crusade").gameObject));
			Assert.False(Singleton<GlobalDataManager>.I.isCrusade);
			Assert.False(string.IsNullOrEmpty(area.m_MapInfo.m_Character.currentAnimationName));
			Assert.True(OutGameTests.RunUntil(() => !area.transform.Find("m_OverAll").gameObject.activeSelf));
			Assert.True(UICamera.Click(area.transform.Find("Map/Buttons/Button Crusade").gameObject));
			Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.isCrusade));
			Assert.Equal(2, server.Requests.Count(line => line.StartsWith("ajax/crusade/event")));
			Assert.Equal("", errors.ToString());
		}

		// The crusade page's party button opens the crusade's party list with the player's cards and their HP and SP
		// gauges; cancelled, it leaves the crusade page.
		[Fact]
		public void TheCrusadePartyListsThePlayersCards()
		{
			UI_Area area = OpenCrusade();
			Assert.True(UICamera.Click(area.transform.Find("Crusade/Button Party").gameObject));
			UI_UnitCrusadeList party = null;
			Assert.True(OutGameTests.RunUntil(() => (party = Object.FindObjectOfType<UI_UnitCrusadeList>()) != null && party.StockUnitListItems.Any(i => i.gameObject.activeInHierarchy)));
			UI_UnitListItem hero = party.StockUnitListItems.First(i => i.gameObject.activeInHierarchy);
			Assert.Equal("Hero", hero.m_Unit.Name);
			Assert.True(hero.transform.Find("HP SP").gameObject.activeSelf);
			Assert.True(UICamera.Click(party.transform.Find("Button Cancel").gameObject));
			Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_UnitCrusadeList>() == null));
			Assert.True(Singleton<GlobalDataManager>.I.isCrusade);
			Assert.Equal("", errors.ToString());
		}
	}

	// A crusade event past its endDate is not held: the area map shows no crusade button.
	public class CrusadeEnded : ScreenTest
	{
		public CrusadeEnded() : base("{\"nextUserId\": 1, \"users\": {}, \"crusade\": {\"eventId\": 3, \"eventInfo\": {\"endDate\": \"2001-01-01 00:00:00\", \"resetDate\": \"2000-01-01 00:00:00\", \"isOpen\": 1}}}")
		{
		}

		[Fact]
		public void AnEndedCrusadeShowsNoButton()
		{
			UI_Area area = OutGameTests.OpenArea();
			Assert.False(area.transform.Find("Map/Buttons/Button Crusade").gameObject.activeSelf);
			Assert.Equal(0, Singleton<GlobalDataManager>.I.crusadeEventId);
		}
	}
}
