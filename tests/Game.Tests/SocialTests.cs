using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The guild, board and mission screens the menu opens over the area screen, reached by the menu's buttons,
// with the API server stand-in behind them.
public class SocialTests : ScreenTest
{
	// A server whose guilds cost no crystals.
	internal const string FreeGuilds = "{\"nextUserId\": 1, \"users\": {}, \"guildJewelNumForCreate\": 0}";

	public SocialTests() : base(FreeGuilds)
	{
	}

	static UI_Menu Menu => Singleton<OutGameManager>.I.Menu;
	static UI_Common Common => Singleton<UIManager>.I.CommonUI;

	internal static void Click(Component screen, string path) => Assert.True(UICamera.Click(screen.transform.Find(path).gameObject));

	internal static bool DialogSays(Message.Common_msg message) => Common.IsOpenDialog()
		&& Common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text == Singleton<MessageManager>.I.GetMessage(message);

	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	static string Text(Component screen, string path) => screen.transform.Find(path).GetComponent<UILabel>().text;

	// A player with no guild gets the join tab with the guild search, the create tab beside it; the create tab
	// shows the price, and its Create asks to confirm.
	static UI_NewGuild CreateByTaps(string name)
	{
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildSearch>() != null));
		UI_NewGuild newGuild = Find<UI_NewGuild>();
		Assert.True(newGuild.transform.Find("Join").gameObject.activeSelf);
		Click(newGuild, "Button Tab Create");
		Assert.True(newGuild.transform.Find("Create").gameObject.activeSelf);
		newGuild.transform.Find("Create/Input Name").GetComponent<UIInput>().value = name;
		Click(newGuild, "Create/Button Create");
		Assert.True(Common.IsOpenDialog());
		Common.CloseDialog(Dialog.Result.Yes);
		return newGuild;
	}

	[Fact]
	public void TheGuildButtonOpensTheGuildScreenWhereANewPlayerCreatesAGuild()
	{
		OutGameTests.OpenArea();
		UI_NewGuild newGuild = CreateByTaps("Knights");
		Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/guild/search"))));
		Assert.Equal("0", Text(newGuild, "Create/Label Cost"));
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

	// Another player's guild, kept on the server, is found by the search and joined from its info screen.
	[Fact]
	public void AGuildAnotherPlayerCreatedIsFoundAndJoined()
	{
		OutGameTests.OpenArea();
		using (var client = new HttpClient())
		{
			GameServerProcess.Post(client, "ajax/user/regist", "{}");
			Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/guild/create", "{\"name\":\"Rangers\",\"needRank\":1}")["error"]);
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

	// A guild that takes players by approval is asked to take the player from its info screen, whose join button
	// then stays off; the info screen closes by its button. Once the master approves, the guild is the player's.
	[Fact]
	public void AJoinRequestFromTheGuildsInfoIsApprovedByItsMaster()
	{
		OutGameTests.OpenArea();
		using (var client = new HttpClient())
		{
			GameServerProcess.Post(client, "ajax/user/regist", "{}");
			int guildId = (int)GameServerProcess.Post(client, "ajax/guild/create", "{\"name\":\"Rangers\",\"needRank\":1,\"acceptType\":1}")["result"]["guildInfo"]["id"];

			Click(Menu, "Button Guild");
			Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildListItem>() != null));
			Click(Find<UI_GuildListItem>(), "Button BG");
			Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildShowInfo>() != null));
			UI_GuildShowInfo info = Find<UI_GuildShowInfo>();
			Click(info, "Button Join");
			Assert.True(OutGameTests.RunUntil(() => !info.transform.Find("Button Join").GetComponent<UIButton>().isEnabled));
			Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.guildId);
			Click(Find<UI_FriendGuild>(), "Button Close");
			Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));

			string approval = "{\"guildId\":" + guildId + ",\"targetUserId\":" + Singleton<GlobalDataManager>.I.m_Player.info.id + ",\"isApprove\":1}";
			Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/guild/approvaljoin", approval)["error"]);
		}
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildShowInfo>() != null && Find<UI_MyGuild>() != null));
		Assert.Equal("Rangers", Text(Find<UI_GuildShowInfo>(), "Label Name"));
		Assert.Equal("", errors.ToString());
	}

	// The game's player makes a guild through the game's own request, as the create tab sends it.
	internal static int CreateGuild(string name, GuildInfoModel.GuildAcceptType acceptType)
	{
		var param = new GuildCreateSendParam { name = name, acceptType = (int)acceptType, needRank = 1, country = 1 };
		GuildCreateModel created = null;
		Singleton<NetworkManager>.I.Request<GuildCreateSendParam, GuildCreateModel>(GuildCreateModel.URL, param, ret => created = ret);
		Assert.True(OutGameTests.RunUntil(() => created != null));
		return created.result.guildInfo.id;
	}

	internal static UI_EditGuild OpenEditGuild()
	{
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildShowInfo>() != null));
		Click(Find<UI_GuildShowInfo>(), "Button Edit");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_EditGuild>() != null));
		return Find<UI_EditGuild>();
	}

	internal static void CloseDialogs(Message.Common_msg message)
	{
		Assert.True(OutGameTests.RunUntil(() => DialogSays(message)));
		Common.CloseDialog(Dialog.Result.Yes);
	}

	// The master edits the guild from its info screen: the editor shows the guild, the accept type steps
	// on, and the change is kept on the server and closes the guild screen.
	[Fact]
	public void TheMasterEditsTheGuild()
	{
		OutGameTests.OpenArea();
		CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Public);
		UI_EditGuild edit = OpenEditGuild();
		Assert.Equal("Knights", Text(edit, "Label Name"));
		Assert.True(edit.transform.Find("Edit").gameObject.activeSelf);
		Assert.Equal("GUILD_ACCEPTTYPE_PUBLIC", Text(edit, "Edit/Label Accept Type"));
		Click(edit, "Edit/Button Accept Type Next");
		Assert.Equal("GUILD_ACCEPTTYPE_APPROVE", Text(edit, "Edit/Label Accept Type"));
		edit.transform.Find("Edit/Input Description").GetComponent<UIInput>().value = "Raids on Sunday";
		Click(edit, "Edit/Button Edit");
		CloseDialogs(Message.Common_msg.GUILD_EDIT_CONFIRM);
		CloseDialogs(Message.Common_msg.GUILD_EDIT_GUILD_COMPLETE);
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));

		// Opened again, the editor shows the kept change.
		edit = OpenEditGuild();
		Assert.Equal("GUILD_ACCEPTTYPE_APPROVE", Text(edit, "Edit/Label Accept Type"));
		Assert.Equal("Raids on Sunday", Text(edit, "Edit/Input Description/Label"));
		Assert.Equal("", errors.ToString());
	}

	// The editor's Edit, confirmed; the completion closes the guild screen.
	static void SendTheEdit(UI_EditGuild edit)
	{
		Click(edit, "Edit/Button Edit");
		CloseDialogs(Message.Common_msg.GUILD_EDIT_CONFIRM);
		CloseDialogs(Message.Common_msg.GUILD_EDIT_GUILD_COMPLETE);
	}

	// The editor's country list: Back closes it as it was; a country picked shows on the editor and is sent by the edit.
	[Fact]
	public void TheMasterPicksTheGuildsCountryFromTheList()
	{
		OutGameTests.OpenArea();
		CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Public);
		UI_EditGuild edit = OpenEditGuild();
		Click(edit, "Edit/Button Country");
		UI_GuildSelectCountry list = edit.GetComponentInChildren<UI_GuildSelectCountry>();
		Click(list, "Button Back");
		EngineLoop.RunFrame();
		Assert.True(list == null);
		Assert.Equal("Japan", Text(edit, "Edit/Label Country"));
		Click(edit, "Edit/Button Country");
		list = edit.GetComponentInChildren<UI_GuildSelectCountry>();
		Assert.Equal("France", Text(list, "List/Grid/4/Label"));
		Click(list, "List/Grid/4");
		EngineLoop.RunFrame();
		Assert.True(list == null);
		Assert.Equal("France", Text(edit, "Edit/Label Country"));
		SendTheEdit(edit);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/guild/edit") && line.Contains("\"country\":4,"));
		Assert.Equal("", errors.ToString());
	}

	// The flag editor steps the colour, design and accessory round from the first: OK keeps the flag on the editor,
	// which the edit sends; Back drops what was stepped.
	[Fact]
	public void TheMasterStepsTheGuildsFlag()
	{
		OutGameTests.OpenArea();
		CreateByTaps("Knights");
		CloseDialogs(Message.Common_msg.GUILD_CREATE_GUILD_COMPLETE);
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));
		UI_EditGuild edit = OpenEditGuild();
		UI_GuildFlag flag = edit.transform.Find("Flag").GetComponentInChildren<UI_GuildFlag>();
		Click(edit, "Edit/Button Flag");
		UI_EditGuildFlag editor = edit.GetComponentInChildren<UI_EditGuildFlag>();
		foreach (string button in new[] { "Button Color Prev", "Button Design Next", "Button Design Next", "Button Accessory Prev" })
		{
			Click(editor, button);
		}
		Assert.Equal("flag_design_3", editor.transform.Find("Flag/Design").GetComponent<UISprite>().spriteName);
		Click(editor, "Button OK");
		EngineLoop.RunFrame();
		Assert.True(editor == null);
		Assert.Equal("flag_accessory_7", flag.transform.Find("m_AccessoryImage").GetComponent<UISprite>().spriteName);
		Assert.Equal(GuildInfoHelper.GetFlagColor(9), flag.transform.Find("m_DesignImage").GetComponent<UISprite>().color);

		Click(edit, "Edit/Button Flag");
		editor = edit.GetComponentInChildren<UI_EditGuildFlag>();
		Click(editor, "Button Design Prev");
		Click(editor, "Button Back");
		EngineLoop.RunFrame();
		Assert.True(editor == null);
		Assert.Equal("flag_design_3", flag.transform.Find("m_DesignImage").GetComponent<UISprite>().spriteName);
		SendTheEdit(edit);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/guild/edit") && line.Contains("\"flagColor\":9,\"flagDesign\":3,\"flagAccessory\":7"));
		Assert.Equal("", errors.ToString());
	}

	// Another player asks to join a guild that takes players by approval; its master finds the request on the
	// scout board and approves it, and the player is a member.
	[Fact]
	public void TheMasterApprovesAJoinRequestOnTheScoutBoard()
	{
		OutGameTests.OpenArea();
		int guildId = CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Approve);
		using (var client = new HttpClient())
		{
			GameServerProcess.Post(client, "ajax/user/regist", "{}");
			string guild = "{\"guildId\":" + guildId + ",\"message\":\"\"}";
			Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/guild/requestjoin", guild)["error"]);

			Click(Menu, "Button Chat");
			Assert.True(OutGameTests.RunUntil(() => Find<UI_Board>() != null && !Common.FrontalCollider));
			UI_Board board = Find<UI_Board>();
			Click(board, "Button Tab Party");
			Assert.True(OutGameTests.RunUntil(() => Find<UI_BoardListItem>() != null));
			UI_BoardListItem item = Find<UI_BoardListItem>();
			Assert.True(item.transform.Find("Request Join Guild").gameObject.activeSelf);
			Click(item, "Request Join Guild/Button Yes");
			// The scout board is read again, the request gone.
			Assert.True(OutGameTests.RunUntil(() => item == null && board.transform.Find("Party/Label Empty").gameObject.activeSelf));
		}
		// The guild's info counts the new member.
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildShowInfo>() != null));
		Assert.Equal("2/30", Text(Find<UI_GuildShowInfo>(), "Label Member Count"));
		Assert.Equal("", errors.ToString());
	}

	// A master leaves only as the last member: with a member left the guild is kept; the master puts the
	// member out from the member list and stays, then leaves, and the guild is disbanded.
	[Fact]
	public void TheMasterPutsTheMemberOutAndLeavingLastDisbandsTheGuild()
	{
		OutGameTests.OpenArea();
		int guildId = CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Public);
		using (var client = new HttpClient())
		{
			GameServerProcess.Post(client, "ajax/user/regist", "{}");
			GameServerProcess.Post(client, "ajax/user/setname", "{\"name\":\"Rook\"}");
			Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/guild/join", "{\"guildId\":" + guildId + "}")["error"]);

			UI_EditGuild edit = OpenEditGuild();
			Click(edit, "Member Edit/Button Withdraw");
			CloseDialogs(Message.Common_msg.GUILD_WITHDRAW_CONFIRM);
			CloseDialogs(Message.Common_msg.ERR_GUILD_PERMISSION_DENIED);
			Assert.Equal(guildId, Singleton<GlobalDataManager>.I.m_Player.status.guildId);

			Click(edit, "Member Edit/Button Withdraw Member");
			Assert.True(edit.transform.Find("Member").gameObject.activeSelf);
			UI_EditGuildMember members = edit.GetComponentInChildren<UI_EditGuildMember>();
			Transform rook = members.transform.Find("List/Grid").Cast<Transform>().Single(row => row.GetComponentInChildren<UILabel>().text == "Rook");
			Assert.True(UICamera.Click(rook.gameObject));
			CloseDialogs(Message.Common_msg.GUILD_WITHDRAW_MEMBER_CONFIRM);
			CloseDialogs(Message.Common_msg.GUILD_DISMISS_GUILD_COMPLETE);
			Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));
			Assert.Equal(guildId, Singleton<GlobalDataManager>.I.m_Player.status.guildId);

			edit = OpenEditGuild();
			Assert.Equal("1/30", Text(Find<UI_GuildShowInfo>(), "Label Member Count"));
			Click(edit, "Member Edit/Button Withdraw");
			CloseDialogs(Message.Common_msg.GUILD_WITHDRAW_CONFIRM);
			CloseDialogs(Message.Common_msg.GUILD_WITHDRAW_GUILD_COMPLETE);
			Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));
			Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.guildId);
		}
		// The guild search finds no guild.
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildSearch>() != null && server.Requests.Any(line => line.StartsWith("ajax/guild/search")) && !Common.FrontalCollider));
		Assert.Null(Find<UI_GuildListItem>());
		Assert.Equal("", errors.ToString());
	}

	// The guild search's advanced search lists the guilds whose level and asked rank lie in its ranges; ranges that no
	// guild meets leave the list empty, and Reset sets the ranges back to all of them. The fourth row stands below the
	// list's clipped region: a finger's drag on the first brings it in, the release pulls the list back with it inside,
	// the buttons above the list stand still, and the fourth row tapped shows its guild.
	[Fact]
	public void TheAdvancedGuildSearchFindsGuildsByLevelAndRank()
	{
		int rangers = 0;
		foreach ((string name, int rank) in new[] { ("Knights", 1), ("Dragons", 1), ("Night Owls", 1), ("Rangers", 5) })
		{
			using var client = new HttpClient();
			GameServerProcess.Post(client, "ajax/user/regist", "{}");
			rangers = (int)GameServerProcess.Post(client, "ajax/guild/create", "{\"name\":\"" + name + "\",\"needRank\":" + rank + "}")["result"]["guildInfo"]["id"];
		}
		server.Restart(state => state["guilds"][rangers.ToString()]["level"] = 4);
		OutGameTests.OpenArea();
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildSearch>() != null && server.Requests.Any(line => line.StartsWith("ajax/guild/search")) && !Common.FrontalCollider));
		UI_GuildSearch search = Find<UI_GuildSearch>();
		string[] Listed() => search.GetComponentsInChildren<UI_GuildListItem>().Select(item => Text(item, "Button BG/Label Name")).ToArray();
		UI_GuildAdvancedSearch Search(params string[] levelsAndRanks)
		{
			Click(search, "Button Advanced Search");
			UI_GuildAdvancedSearch advanced = search.GetComponentInChildren<UI_GuildAdvancedSearch>();
			string[] inputs = { "Input Min Level", "Input Max Level", "Input Min Rank", "Input Max Rank" };
			for (int i = 0; i < levelsAndRanks.Length; i++)
			{
				advanced.transform.Find(inputs[i]).GetComponent<UIInput>().value = levelsAndRanks[i];
			}
			return advanced;
		}

		Click(Search("3", "10", "5", "20"), "Button Search");
		Assert.True(OutGameTests.RunUntil(() => Listed().SequenceEqual(new[] { "Rangers" })));
		Click(Search("50", "60"), "Button Search");
		Assert.True(OutGameTests.RunUntil(() => Listed().Length == 0 && !Common.FrontalCollider));
		Assert.Contains("\"minLevel\":50,\"maxLevel\":60", server.Requests.Last(line => line.StartsWith("ajax/guild/search")));
		Assert.False(Common.IsOpenDialog());
		UI_GuildAdvancedSearch reset = Search();
		Click(reset, "Button Reset");
		Assert.Equal(new[] { "1", "100", "1", "100" }, reset.GetComponentsInChildren<UIInput>().Select(input => input.value));
		Click(reset, "Button Search");
		Assert.True(OutGameTests.RunUntil(() => Listed().SequenceEqual(new[] { "Knights", "Dragons", "Night Owls", "Rangers" })));

		Camera camera = Singleton<UIManager>.I.SystemGUICamera.camera;
		Transform last = search.GetComponentsInChildren<UI_GuildListItem>()[3].transform, advanced = search.transform.Find("Button Advanced Search");
		Vector3 placed = advanced.position;
		float below = camera.WorldToScreenPoint(last.position).y;
		Assert.True(below < 0f);
		(float dragged, float released) = TownTests.DragUp(search.GetComponentInChildren<UI_GuildListItem>().transform.Find("Button BG").gameObject, last, 600f, camera);
		Assert.Equal(below + 600f, dragged);
		Assert.InRange(released, 0f, dragged - 1f);
		Assert.Equal(placed, advanced.position);
		Click(last, "Button BG");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GuildShowInfo>() != null));
		Assert.Equal("Rangers", Text(Find<UI_GuildShowInfo>(), "Label Name"));
		Assert.Equal("", errors.ToString());
	}

	// The ranking tab of the player's guild lists the guilds in their order, no ranking event being held.
	[Fact]
	public void TheRankingTabListsTheGuilds()
	{
		OutGameTests.OpenArea();
		using (var client = new HttpClient())
		{
			GameServerProcess.Post(client, "ajax/user/regist", "{}");
			GameServerProcess.Post(client, "ajax/guild/create", "{\"name\":\"Rangers\",\"needRank\":1}");
		}
		CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Public);
		Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_MyGuild>() != null));
		UI_MyGuild myGuild = Find<UI_MyGuild>();
		Click(myGuild, "Button Tab Ranking");
		Assert.True(OutGameTests.RunUntil(() => myGuild.GetComponentsInChildren<UI_GuildListItem>().Length == 2));
		UI_GuildRanking ranking = myGuild.GetComponentInChildren<UI_GuildRanking>();
		Assert.True(ranking.transform.Find("No Event").gameObject.activeSelf);
		Assert.Equal(new[] { "Rangers", "Knights" }, ranking.GetComponentsInChildren<UI_GuildListItem>().Select(item => Text(item, "Button BG/Label Name")));
		Assert.False(myGuild.transform.Find("MyGuild").gameObject.activeSelf);
		Click(myGuild, "Button Tab MyGuild");
		Assert.True(myGuild.transform.Find("MyGuild").gameObject.activeSelf);
		Assert.Equal("", errors.ToString());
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

	// On a server that asks its price for a guild, a new player's crystals don't pay for one: the shortage is
	// shown, and no guild is made.
	public class AtItsPrice : ScreenTest
	{
		[Fact]
		public void ANewPlayersGuildIsRefusedForWantOfCrystals()
		{
			OutGameTests.OpenArea();
			Assert.Equal("50", Text(CreateByTaps("Knights"), "Create/Label Cost"));
			CloseDialogs(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY);
			Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.guildId);
		}
	}
}
