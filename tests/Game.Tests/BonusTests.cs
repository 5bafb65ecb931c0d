using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The day's log-in stamp card and bonus that the area screen shows on entering, on a server whose state holds
// a bonus of 500 gold a day and a card of two stamps; the opinion sent from the options; the crusade.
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

	// The bonus is given once a server day: asked again the same day, the server gives nothing more and the
	// stamp card keeps its one day.
	[Fact]
	public void TheBonusIsGivenOnceADay()
	{
		using var client = new System.Net.Http.HttpClient();
		Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/user/regist", "{\"region\":0}")["error"]);
		JsonObject first = GameServerProcess.Post(client, "ajax/user/dailybonus", "{}")["result"].AsObject();
		Assert.Equal("500 Gold", (string)first["loginBonus"]["bonusList"][0]["name"]);
		JsonObject second = GameServerProcess.Post(client, "ajax/user/dailybonus", "{}")["result"].AsObject();
		Assert.Null(second["loginBonus"]);
		Assert.Null(second["loginStamp"]);
		Assert.Equal(1, (int)second["presentNum"]);
		Assert.Equal(1, (int)GameServerProcess.Post(client, "ajax/user/loginstampget", "{}")["result"]["totalStampCount"]);
	}

	// The options' opinion button opens the form; the text sent reaches the server as the player typed it,
	// quotes and line breaks too, and the completion dialog's OK closes the form.
	public class Opinion : ScreenTest
	{
		[Fact]
		public void TheOpinionTypedInTheOptionsReachesTheServerAsTyped()
		{
			UI_Menu menu = AccountTests.OpenNamedArea();
			Assert.True(UICamera.Click(menu.transform.Find("Button Menu").gameObject));
			Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (Option) CommonMenu").gameObject));
			UI_Option option = Object.FindObjectOfType<UI_Option>();
			Assert.True(UICamera.Click(option.transform.Find("Button Opinion").gameObject));
			UI_Opinion opinion = Object.FindObjectOfType<UI_Opinion>();
			const string typed = "More \"quests\" please\nand a map/compass";
			opinion.transform.Find("Input Message").GetComponent<UIInput>().value = typed;
			Assert.True(UICamera.Click(opinion.transform.Find("ButtonSend").gameObject));

			UI_Common common = Singleton<UIManager>.I.CommonUI;
			Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
			string line = server.Requests.Single(l => l.StartsWith("ajax/opinion/post"));
			string sent = (string)JsonNode.Parse(line.Substring(line.IndexOf('{')))["msg"];
			Assert.Equal(typed, (string)JsonNode.Parse("\"" + sent + "\""));
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
			Assert.True(OutGameTests.RunUntil(() => !opinion.gameObject.activeSelf));
			Assert.Equal("", errors.ToString());
		}
	}

	// On a server whose state holds a crusade event, the area map shows the crusade button; it opens the
	// crusade with the event's boss and the player's first floor.
	public class Crusade : ScreenTest
	{
		public Crusade() : base("{\"nextUserId\": 1, \"users\": {}, \"crusade\": {\"eventId\": 3, \"eventInfo\": {\"endDate\": \"2099-01-01 00:00:00\", \"resetDate\": \"2000-01-01 00:00:00\", \"isOpen\": 1},"
			+ " \"bossMonster\": {\"name\": \"Titan\", \"level\": 40, \"hp\": 300, \"maxHp\": 1200}}}")
		{
		}

		[Fact]
		public void TheCrusadeButtonOpensTheServersEvent()
		{
			UI_Area area = OutGameTests.OpenArea();
			GameObject button = area.transform.Find("Map/Buttons/Button Crusade").gameObject;
			Assert.True(button.activeSelf);
			Assert.True(UICamera.Click(button));
			Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.isCrusade));
			Assert.Equal("Titan", area.transform.Find("Crusade/Label BossName").GetComponent<UILabel>().text);
			Assert.Equal("40", area.transform.Find("Crusade/Label MonseterLevel").GetComponent<UILabel>().text);
			Assert.Equal("1", area.transform.Find("Crusade/Label Floor").GetComponent<UILabel>().text);
			Assert.Equal("", errors.ToString());
		}
	}
}
