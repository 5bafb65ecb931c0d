using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The guild, board and mission screens the menu opens over the area screen, reached by the menu's buttons,
// with the API server stand-in behind them.
public class SocialTests : ScreenTest
{
	static UI_Menu Menu => Singleton<OutGameManager>.I.Menu;
	static UI_Common Common => Singleton<UIManager>.I.CommonUI;

	static void Click(Component screen, string path) => Assert.True(UICamera.Click(screen.transform.Find(path).gameObject));

	static bool DialogSays(Message.Common_msg message) => Common.IsOpenDialog()
		&& Common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text == Singleton<MessageManager>.I.GetMessage(message);

	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	static string Text(Component screen, string path) => screen.transform.Find(path).GetComponent<UILabel>().text;

	[Fact]
	public void TheGuildButtonOpensTheGuildScreenWhereANewPlayerCreatesAGuild()
	{
		OutGameTests.OpenArea();
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildSearch>() != null));
		// A player with no guild gets the join tab with the guild search, the create tab beside it.
		UI_NewGuild newGuild = Find<UI_NewGuild>();
		Assert.True(newGuild.transform.Find("Join").gameObject.activeSelf);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/guild/search"));

		Click(newGuild, "Button Tab Create");
		Assert.True(newGuild.transform.Find("Create").gameObject.activeSelf);
		Assert.Equal("0", Text(newGuild, "Create/Label Cost"));
		newGuild.transform.Find("Create/Input Name").GetComponent<UIInput>().value = "Knights";
		Click(newGuild, "Create/Button Create");
		Assert.True(Common.IsOpenDialog());
		Common.CloseDialog(Dialog.Result.Yes);
		// The created logo, then the completion message; closing it closes the guild screen.
		Assert.True(OutGameTests.RunUntil(() => DialogSays(Message.Common_msg.GUILD_CREATE_GUILD_COMPLETE)));
		Common.CloseDialog(Dialog.Result.Yes);
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));
		Assert.NotEqual(0, Singleton<GlobalDataManager>.I.m_Player.status.guildId);

		// Opened again, the screen shows the player's own guild.
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildShowInfo>() != null));
		UI_GuildShowInfo info = Find<UI_GuildShowInfo>();
		Assert.NotNull(Find<UI_MyGuild>());
		Assert.Equal("Knights", Text(info, "Label Name"));
		Assert.Equal("1/30", Text(info, "Label Member Count"));
		Assert.True(info.transform.Find("Button Edit").gameObject.activeSelf);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// Another player's guild, kept on the server, is found by the search and joined from its info screen; a
	// guild of a taken name is refused.
	[Fact]
	public void AGuildAnotherPlayerCreatedIsFoundAndJoined()
	{
		OutGameTests.OpenArea();
		using (var client = new HttpClient())
		{
			GameServerProcess.Post(client, "ajax/user/regist", "{}");
			Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/guild/create", "{\"name\":\"Rangers\",\"needRank\":1}")["error"]);
			Assert.Equal(178, (int)GameServerProcess.Post(client, "ajax/guild/create", "{\"name\":\"rangers\"}")["error"]);
		}

		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildListItem>() != null));
		UI_GuildListItem item = Find<UI_GuildListItem>();
		Assert.Equal("Rangers", Text(item, "Button BG/Label Name"));
		Assert.Equal("1/30", Text(item, "Button BG/Label Member Num"));
		Click(item, "Button BG");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildShowInfo>() != null));
		UI_GuildShowInfo info = Find<UI_GuildShowInfo>();
		Assert.Equal("Rangers", Text(info, "Label Name"));
		Assert.Equal("1/30", Text(info, "Label Member Count"));

		int guildId = item.m_guildInfo.id;
		Click(info, "Button Join");
		Assert.True(OutGameTests.RunUntil(() => DialogSays(Message.Common_msg.GUILD_JOIN_GUILD_COMPLETE)));
		Common.CloseDialog(Dialog.Result.Yes);
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));
		Assert.Equal(guildId, Singleton<GlobalDataManager>.I.m_Player.status.guildId);
		Assert.True(Singleton<GlobalDataManager>.I.m_Player.status.isJoinGuild);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	[Fact]
	public void TheChatButtonOpensTheBoardWhereAPostedMessageIsKept()
	{
		OutGameTests.OpenArea();
		Click(Menu, "Button Chat");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Board>() != null && server.Requests.Any(line => line.StartsWith("ajax/board/list")) && !Common.FrontalCollider));
		UI_Board board = Find<UI_Board>();
		Assert.True(board.transform.Find("Global").gameObject.activeSelf);
		Assert.True(board.transform.Find("Global/Label Empty").gameObject.activeSelf);

		board.transform.Find("Global/Input").GetComponent<UIInput>().value = "Hello \"all\"";
		Click(board, "Global/Button Send");
		Assert.True(OutGameTests.RunUntil(() => board.GetComponentInChildren<UI_BoardListItem>() != null));
		Assert.Equal(string.Empty, Text(board, "Global/Input/Label"));

		// Opened again, the board shows the message the server kept, as the player's own.
		Click(board, "Button Close");
		EngineLoop.RunFrame();
		Click(Menu, "Button Chat");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_BoardListItem>() != null));
		UI_BoardListItem item = Find<UI_BoardListItem>();
		Assert.True(item.transform.Find("m_TextBalloonMe").gameObject.activeSelf);
		Assert.Equal("Hello \"all\"", item.transform.Find("m_TextBalloonMe/m_MessageTextField").GetComponent<UI_FlexibleTextField>().text);
		Assert.False(Find<UI_Board>().transform.Find("Global/Label Empty").gameObject.activeSelf);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	[Fact]
	public void TheMissionButtonOpensTheMissionsWhereAClearedMissionPaysItsGold()
	{
		OutGameTests.OpenArea();
		Click(Menu, "Button Achievement");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_TownMissionListItem>() != null));
		UI_TownMission missions = Find<UI_TownMission>();
		// The first opening shows the quest missions: the rank to reach, still under way.
		UI_TownMissionListItem item = Find<UI_TownMissionListItem>();
		Assert.True(missions.transform.Find("Mission").gameObject.activeSelf);
		Assert.Equal("1/2", Text(item, "Sprite BG (Normal)/Label Status"));

		Click(missions, "Button Daily");
		Assert.True(OutGameTests.RunUntil(() => missions.transform.Find("Daily").GetComponentInChildren<UI_TownMissionListItem>() != null));
		item = missions.transform.Find("Daily").GetComponentInChildren<UI_TownMissionListItem>();
		Assert.True(item.transform.Find("Sprite BG (Clear)").gameObject.activeSelf);
		Click(item, "Sprite BG (Clear)");
		Assert.True(OutGameTests.RunUntil(() => DialogSays(Message.Common_msg.TOWN_MISSION_RESULT_RECEIVE)));
		Common.CloseDialog(Dialog.Result.Yes);
		Assert.True(OutGameTests.RunUntil(() => item == null && missions.transform.Find("Daily").GetComponentInChildren<UI_TownMissionListItem>() != null));

		// The mission is received: the row shows it achieved and the gold stands in the top menu.
		item = missions.transform.Find("Daily").GetComponentInChildren<UI_TownMissionListItem>();
		Assert.True(item.transform.Find("Sprite BG (Achieved)").gameObject.activeSelf);
		Assert.Equal(100, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		Assert.Equal("100", Text(Menu, "m_TopMenu/m_LabelGold"));
		Click(missions, "Button Close");
		EngineLoop.RunFrame();
		Assert.True(missions == null);
		Assert.DoesNotContain("Exception", errors.ToString());
	}
}
