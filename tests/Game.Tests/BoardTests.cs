using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The board as players meet on it, on a server whose guilds cost nothing: a post's writer followed from the post
// and picked as a quest's helper, scouted into a guild, or read on the guild's board; and the guild's master
// handing the guild over.
public class BoardTests : ScreenTest
{
	public BoardTests() : base(SocialTests.FreeGuilds)
	{
	}

	static UI_Menu Menu => Singleton<OutGameManager>.I.Menu;

	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

	// Another player, registered and named on the server, who does what the calls say.
	internal static HttpClient Player(string name, params (string path, string body)[] calls)
	{
		var client = new HttpClient();
		foreach (var (path, body) in new[] { ("ajax/user/regist", "{}"), ("ajax/user/setname", "{\"name\":\"" + name + "\"}") }.Concat(calls))
		{
			Assert.Equal(0, (int)GameServerProcess.Post(client, path, body)["error"]);
		}
		return client;
	}

	static UI_Board OpenBoard()
	{
		SocialTests.Click(Menu, "Button Chat");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Board>() != null && !Singleton<UIManager>.I.CommonUI.FrontalCollider));
		return Find<UI_Board>();
	}

	static int MyId => Singleton<GlobalDataManager>.I.m_Player.info.id;

	// A tap on the post of another player opens its menu, whose profile follows the writer.
	static UI_Board FollowAPostsWriter()
	{
		UI_Board board = OpenBoard();
		Assert.True(OutGameTests.RunUntil(() => Find<UI_BoardListItem>() != null));
		Assert.Single(Object.FindObjectsOfType<UI_Board>());
		SocialTests.Click(Find<UI_BoardListItem>(), "Text Balloon Other");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_BoardSubMenu>() != null));
		SocialTests.Click(Find<UI_BoardSubMenu>(), "Button Profile");
		UI_FriendDetail detail = Find<UI_FriendDetail>();
		Assert.Equal("Rival", detail.transform.Find("Label Name").GetComponent<UILabel>().text);
		SocialTests.Click(detail, "Button Follow");
		Assert.True(OutGameTests.RunUntil(() => detail.transform.Find("Button UnFollow").gameObject.activeSelf));
		return board;
	}

	// The followed writer follows back: the friend screen lists the writer among the player's follows and followers.
	[Fact]
	public void APostsWriterFollowedFromItsProfileFollowsBack()
	{
		OutGameTests.OpenArea();
		using HttpClient rival = Player("Rival", ("ajax/board/post", "{\"roomType\":1,\"roomId\":1,\"message\":\"Hi\"}"));
		UI_Board board = FollowAPostsWriter();
		Assert.Equal(0, (int)GameServerProcess.Post(rival, "ajax/friend/follow", "{\"friendUserId\":" + MyId + "}")["error"]);
		SocialTests.Click(board, "Button Close");
		EngineLoop.RunFrame();

		UI_InputUserName input = Find<UI_InputUserName>();
		input.transform.Find("Input Name").GetComponent<UIInput>().value = "Hero";
		SocialTests.Click(input, "Button OK");
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName));
		FriendTests.OpenFriendFromTheCommonMenu();
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Friend>() != null && FriendTests.Text(Find<UI_Friend>(), "Label Page") == "1/1" && !Singleton<UIManager>.I.CommonUI.FrontalCollider));
		UI_Friend friend = Find<UI_Friend>();
		Assert.Equal(new[] { "Rival" }, FriendTests.Names(friend));
		FriendTests.Click(friend, "Button Tab Follower");
		Assert.Equal(new[] { "Rival" }, FriendTests.Names(friend));
		Assert.Equal("", errors.ToString());
	}

	// The second quest's helpers are the other players, the followed ones first: the followed writer of a post
	// is the helper the player picks.
	[Fact]
	public void AFollowedPlayerIsPickedAsTheQuestsHelper()
	{
		UI_Area area = OutGameTests.OpenArea();
		using HttpClient stranger = Player("Stranger");
		using HttpClient rival = Player("Rival", ("ajax/board/post", "{\"roomType\":1,\"roomId\":1,\"message\":\"Hi\"}"));
		SocialTests.Click(FollowAPostsWriter(), "Button Close");
		// The world map's first area enters the area again, which lists the helpers anew.
		SocialTests.Click(area, "Map/Buttons/Button (btn_back) Map");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_World>()?.transform.Find("Area List").childCount > 0));
		Assert.True(UICamera.Click(Find<UI_World>().transform.Find("Area List").GetChild(0).gameObject));
		Assert.True(OutGameTests.RunUntil(() => area == null && Find<UI_Area>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
		area = Find<UI_Area>();
		GameObject overAll = area.transform.Find("m_OverAll").gameObject;
		Assert.True(OutGameTests.RunUntil(() => !overAll.activeSelf));
		SocialTests.Click(Find<UI_AreaLocation>(), "Sprite");
		Assert.True(OutGameTests.RunUntil(() => area.m_LocationInfo.m_QuestListItems.Count == 2 && !overAll.activeSelf));
		SocialTests.Click(area.m_LocationInfo.m_QuestListItems[1], "Button BG");
		// The quest's co-op row comes first, then the helpers.
		Assert.True(OutGameTests.RunUntil(() => area.m_FriendInfo.m_FriendListItems.Count == 3 && !overAll.activeSelf));
		Assert.Null(area.m_FriendInfo.m_FriendListItems[0].m_FriendInfo);
		Assert.Equal(new[] { "Rival", "Stranger" }, area.m_FriendInfo.m_FriendListItems.Skip(1).Select(item => item.m_FriendInfo.userInfo.name));
		SocialTests.Click(area.m_FriendInfo.m_FriendListItems[1], "Button BG");
		Assert.True(OutGameTests.RunUntil(() => area.m_DeckInfo.m_DeckListItems.Count > 0 && !overAll.activeSelf));
		Assert.Equal("Rival", Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.name);
		Assert.True(Singleton<GlobalDataManager>.I.m_HelperInfo.following);
		Assert.Equal("", errors.ToString());
	}

	// A guild's master, out of the player's sight, scouts the player; the scout board's Join takes the player in
	// and the scout leaves the board.
	[Fact]
	public void AScoutedPlayerJoinsTheGuildFromTheScoutBoard()
	{
		OutGameTests.OpenArea();
		using HttpClient rival = Player("Rival", ("ajax/guild/create", "{\"name\":\"Rangers\",\"needRank\":1,\"acceptType\":1}"),
			("ajax/board/scout", "{\"targetUser\":" + MyId + ",\"message\":\"Join us\"}"));
		UI_Board board = OpenBoard();
		SocialTests.Click(board, "Button Tab Party");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_BoardListItem>() != null));
		UI_BoardListItem item = Find<UI_BoardListItem>();
		Assert.True(item.transform.Find("Scout").gameObject.activeSelf);
		SocialTests.Click(item, "Scout/Button Join");
		SocialTests.CloseDialogs(Message.Common_msg.GUILD_JOIN_GUILD_COMPLETE);
		Assert.NotEqual(0, Singleton<GlobalDataManager>.I.m_Player.status.guildId);
		Assert.True(OutGameTests.RunUntil(() => item == null && board.transform.Find("Party/Label Empty").gameObject.activeSelf));
		Assert.Equal("", errors.ToString());
	}

	// The master taps another player's post and sends the scout dialog's message to its writer.
	[Fact]
	public void AMasterScoutsAPostsWriter()
	{
		OutGameTests.OpenArea();
		SocialTests.CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Public);
		// The guild screen tells the game the player's guild.
		SocialTests.Click(Menu, "Button Guild");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_MyGuild>() != null));
		SocialTests.Click(Find<UI_Guild>(), "Button Close");
		using HttpClient rival = Player("Rival", ("ajax/board/post", "{\"roomType\":1,\"roomId\":1,\"message\":\"Hi\"}"));
		int rivalId = (int)GameServerProcess.Post(rival, "ajax/user/checkregist", "{}")["result"]["userId"];
		OpenBoard();
		Assert.True(OutGameTests.RunUntil(() => Find<UI_BoardListItem>() != null));
		SocialTests.Click(Find<UI_BoardListItem>(), "Text Balloon Other");
		Assert.True(OutGameTests.RunUntil(() => Find<UI_BoardSubMenu>() != null));
		SocialTests.Click(Find<UI_BoardSubMenu>(), "Button Scout");
		UI_Scout scout = Find<UI_Scout>();
		// The dialog grows in before its buttons take taps.
		Assert.True(OutGameTests.RunUntil(() => scout.transform.Find("Bg").localScale == Vector3.one));
		SocialTests.Click(scout, "Bg/Button OK");
		Assert.True(OutGameTests.RunUntil(() => scout == null && server.Requests.Any(line => line.StartsWith("ajax/board/scout") && line.Contains("\"targetUser\":" + rivalId + ","))));
		Assert.Equal("", errors.ToString());
	}

	// The master's guild, which Rook joins and posts on; the board opened on its guild tab.
	static UI_Board OpenTheGuildTabWithAMembersPost()
	{
		OutGameTests.OpenArea();
		int guildId = SocialTests.CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Public);
		using HttpClient rook = Player("Rook", ("ajax/guild/join", "{\"guildId\":" + guildId + "}"), ("ajax/board/guildpost", "{\"message\":\"Raid at nine\"}"));
		UI_Board board = OpenBoard();
		SocialTests.Click(board, "Button Tab Guild");
		return board;
	}

	// A member's post on the guild's board is read by the master on the guild tab.
	[Fact]
	public void AMembersGuildPostIsReadOnTheGuildTab()
	{
		UI_Board board = OpenTheGuildTabWithAMembersPost();
		Assert.True(OutGameTests.RunUntil(() => board.transform.Find("Guild").GetComponentInChildren<UI_BoardListItem>() != null));
		UI_BoardListItem item = board.transform.Find("Guild").GetComponentInChildren<UI_BoardListItem>();
		Assert.Equal("Rook", item.transform.Find("Text Balloon Other/Label Name").GetComponent<UILabel>().text);
		Assert.Equal("Raid at nine", item.transform.Find("Text Balloon Other/m_MessageTextField").GetComponent<UI_FlexibleTextField>().text);
		Assert.Equal("", errors.ToString());
	}

	// The return key in the global and the guild chat's input posts the text as Send does.
	[Fact]
	public void TheEnterKeyInTheChatsInputPostsItsText()
	{
		OutGameTests.OpenArea();
		SocialTests.CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Public);
		UI_Board board = OpenBoard();
		void Enter(string tab, string path, string text)
		{
			UIInput input = board.transform.Find(tab + "/Input").GetComponent<UIInput>();
			Assert.True(OutGameTests.RunUntil(() => !Singleton<UIManager>.I.CommonUI.FrontalCollider));
			input.value = text;
			input.Submit();
			Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith(path) && line.Contains("\"message\":\"" + text + "\"")) && input.value == ""));
		}
		Enter("Global", "ajax/board/post", "Hello all");
		SocialTests.Click(board, "Button Tab Guild");
		Enter("Guild", "ajax/board/guildpost", "Hello guild");
		Assert.Equal("", errors.ToString());
	}

	// A tap on the icon of a member's post opens the unit detail of the poster's unit.
	[Fact]
	public void AGuildPostsIconOpensItsPostersUnitDetail()
	{
		UI_Board board = OpenTheGuildTabWithAMembersPost();
		UI_BoardUnitListItem icon = null;
		Assert.True(OutGameTests.RunUntil(() => (icon = board.transform.Find("Guild").GetComponentInChildren<UI_BoardUnitListItem>()) != null));
		Assert.True(UICamera.Click(icon.gameObject));
		Assert.True(OutGameTests.RunUntil(() => Find<UI_UnitDetail>() != null
			&& server.Requests.Any(line => line.StartsWith("ajax/deck/usercarddetail") && line.Contains("\"ucId\":\"" + icon.m_Unit.ucId + "\""))));
		Assert.Equal("", errors.ToString());
	}

	// A tap on the icon of another player's post, registered before this player (each player's first card was ucId 1),
	// opens the detail of the poster's card as another player's: its leader skill on its parameter page, without the
	// parts that the player's own card shows (its Enhance button among them).
	[Fact]
	public void APostsIconOpensThePostersCardAsAnotherPlayers()
	{
		using HttpClient rook = Player("Rook", ("ajax/board/post", "{\"roomType\":1,\"roomId\":1,\"message\":\"Hi\"}"));
		server.Restart(state => state["users"]["1"]["cards"][0]["lsName"] = "Iron Wall");
		OutGameTests.OpenArea();
		UI_Board board = OpenBoard();
		UI_BoardUnitListItem icon = null;
		Assert.True(OutGameTests.RunUntil(() => (icon = board.GetComponentInChildren<UI_BoardUnitListItem>()) != null));
		Assert.True(UICamera.Click(icon.gameObject));
		Transform page = null;
		Assert.True(OutGameTests.RunUntil(() => (page = Find<UI_UnitDetail>()?.transform.Find("Anchor Page/Page Panel/Grid/Page Param")) != null
			&& page.gameObject.activeInHierarchy));
		Assert.Equal("Iron Wall", page.Find("helperLeaderSkillName").GetComponent<UILabel>().text);
		Assert.False(Find<UI_UnitDetail>().transform.Find("pageSubPartsRoot").gameObject.activeSelf);
		Assert.Equal("", errors.ToString());
	}

	// A member's unread post, made while the player was away, comes as a notice row when the menu opens; its tap opens
	// the board on the guild tab.
	[Fact]
	public void ANoticeOfAMembersPostOpensTheGuildBoard()
	{
		using HttpClient rook = Player("Rook", ("ajax/guild/create", "{\"name\":\"Rangers\",\"needRank\":1,\"acceptType\":0}"),
			("ajax/board/guildpost", "{\"message\":\"Raid at nine\"}"));
		OutGameTests.OpenArea(user =>
		{
			user["userStatus"]["guildId"] = 1;
			user["userStatus"]["isJoinGuild"] = true;
			user["guildRole"] = 0;
		});
		UI_BoardNotifyListItem row = null;
		Assert.True(OutGameTests.RunUntil(() => (row = Find<UI_BoardNotifyListItem>()) != null));
		Assert.Equal("Raid at nine", row.transform.Find("Message/Label Comment").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(row.gameObject));
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Board>()?.transform.Find("Guild").GetComponentInChildren<UI_BoardListItem>() != null));
		Assert.True(Find<UI_Board>().transform.Find("Guild").gameObject.activeSelf);
		Assert.Equal("", errors.ToString());
	}

	// The master hands the guild to a member from the member list: the guild screen closes, and the player, a
	// member now, leaves the guild that a master could leave only as its last member.
	[Fact]
	public void TheMasterHandsTheGuildToAMember()
	{
		OutGameTests.OpenArea();
		int guildId = SocialTests.CreateGuild("Knights", GuildInfoModel.GuildAcceptType.Public);
		using HttpClient rook = Player("Rook", ("ajax/guild/join", "{\"guildId\":" + guildId + "}"));
		UI_EditGuild edit = SocialTests.OpenEditGuild();
		SocialTests.Click(edit, "Member Edit/Button Delegate Master");
		UI_EditGuildMember members = edit.GetComponentInChildren<UI_EditGuildMember>();
		Transform row = members.transform.Find("List/Grid").Cast<Transform>().Single(r => r.GetComponentInChildren<UILabel>().text == "Rook");
		Assert.True(UICamera.Click(row.gameObject));
		SocialTests.CloseDialogs(Message.Common_msg.GUILD_DELEGATE_GUILD_MASTER_CONFIRM);
		SocialTests.CloseDialogs(Message.Common_msg.GUILD_DELEGATE_GUILD_MASTER_COMPLETE);
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));

		SocialTests.Click(SocialTests.OpenEditGuild(), "Member Edit/Button Withdraw");
		SocialTests.CloseDialogs(Message.Common_msg.GUILD_WITHDRAW_CONFIRM);
		SocialTests.CloseDialogs(Message.Common_msg.GUILD_WITHDRAW_GUILD_COMPLETE);
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Guild>() == null));
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.guildId);
		Assert.Equal("", errors.ToString());
	}
}
