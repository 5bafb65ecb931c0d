using System;
using System.Linq;
using System.Reflection;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The co-op portal, reached from the area screen by the bottom menu's portal button: its top menu lists the
// co-op missions, its room list the rooms that other players have opened, and the quest button leaves again.
public class PortalTests : ScreenTest
{
	readonly CoopRelay relay = CoopTests.StartRelay();
	readonly HttpClient other = new HttpClient();

	public override void Dispose()
	{
		base.Dispose();
		relay.Stop();
		Environment.SetEnvironmentVariable("GAME_COOP_URL", null);
		other.Dispose();
	}

	// Another player, straight through the API server.
	JsonObject Post(string path, string body) => GameServerProcess.Post(other, path, body)["result"].AsObject();

	// The other player, named Host, opens a room of the quest (quest 1 unless told) to everyone; this player goes from
	// the area screen to the portal and opens its room list (edit, if given, sets this player up first). Answers the
	// room's id.
	string OpenRoomList(out UI_Portal portal, int questId = 1, Action<JsonNode> edit = null)
	{
		Post("ajax/user/regist", "{\"d\":\"other\",\"region\":0}");
		Post("ajax/user/setname", "{\"name\":\"Host\"}");
		string id = (string)Post("ajax/coop/create", "{\"questId\":" + questId + ",\"gt\":0}")["userLobby"]["id"];
		Post("ajax/coop/publish", "{\"id\":\"" + id + "\",\"isFollow\":0,\"gt\":0}");

		OutGameTests.OpenArea(edit);
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_portal)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Portal && !manager.IsChangingScene()
			&& UnityEngine.Object.FindObjectOfType<UI_Portal>() != null && UnityEngine.Object.FindObjectOfType<UI_Portal>().transform.Find("Top").gameObject.activeSelf));
		portal = UnityEngine.Object.FindObjectOfType<UI_Portal>();
		// The top menu lists the co-op missions that the server answered.
		Assert.Equal(new[] { "Location 1", "Location 2", "Location 3" }, portal.transform.Find("Top/Mission List New/List").GetComponentsInChildren<UILabel>().Select(label => label.text));

		Assert.True(UICamera.Click(portal.transform.Find("Top/Button Room List").gameObject));
		Transform rooms = portal.transform.Find("Mutual Follower Room/List/Items");
		Assert.True(OutGameTests.RunUntil(() => rooms.childCount > 0));
		return id;
	}

	[Fact]
	public void ThePortalListsAnotherPlayersRoomToJoinAndTheQuestButtonLeavesIt()
	{
		string id = OpenRoomList(out UI_Portal portal);
		Assert.Equal(UI_Portal.Place.MutualFollowerRoom, portal.CurrentPlace);
		Assert.Equal(new[] { "Host", "Quest 1", "★" }, portal.transform.Find("Mutual Follower Room/List/Items/0").GetComponentsInChildren<UILabel>().Select(label => label.text));
		Assert.False(portal.transform.Find("Mutual Follower Room/Label Nothing").gameObject.activeSelf);

		// Picking the room joins it: the room shows its quest and its host in the first slot.
		Assert.True(UICamera.Click(portal.transform.Find("Mutual Follower Room/List/Items/0").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.CurrentPlace == UI_Portal.Place.Room));
		Assert.True(Singleton<CoopManager>.I.IsCoop);
		Assert.Equal("Quest 1", portal.transform.Find("Room/titleLabel").GetComponent<UILabel>().text);
		Assert.Equal("Host", portal.transform.Find("Room/Slots/Slot 0/Player/Label Name").GetComponent<UILabel>().text);
		Assert.Equal(2, Post("ajax/coop/server", "{\"id\":\"" + id + "\"}")["userLobby"]["slotInfos"].AsArray().Count(slot => (int)slot["status"] == (int)RoomModel.SlotInfo.Status.APPLIED));

		// The quest button leaves the room and the portal.
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Area && !manager.IsChangingScene()));
		EngineLoop.Run(10);
		Assert.Null(UnityEngine.Object.FindObjectOfType<UI_Portal>());
		Assert.Equal(1, Post("ajax/coop/server", "{\"id\":\"" + id + "\"}")["userLobby"]["slotInfos"].AsArray().Count(slot => (int)slot["status"] == (int)RoomModel.SlotInfo.Status.APPLIED));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// A room that its host closed after the list came: joining it fails with the search message, and the list
	// stands again once the player closes it.
	[Fact]
	public void JoiningARoomThatWasClosedTellsSoAndKeepsTheList()
	{
		string id = OpenRoomList(out UI_Portal portal);
		Post("ajax/coop/cancel", "{\"id\":\"" + id + "\",\"gt\":0}");
		Assert.True(UICamera.Click(portal.transform.Find("Mutual Follower Room/List/Items/0").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH), common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
		Assert.False(Singleton<CoopManager>.I.IsCoop);

		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !common.IsOpenDialog()));
		EngineLoop.Run(5);
		Assert.Equal(UI_Portal.Place.MutualFollowerRoom, portal.CurrentPlace);
		Assert.Equal(1, portal.transform.Find("Mutual Follower Room/List/Items").childCount);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// This player joins the other's room from the room list by taps; the other's manager, beside the game's, sets the
	// room up as its owner. Answers the owner's manager once it knows this player.
	CoopManager JoinBesideTheOwnersManager(out UI_Portal portal, int questId = 1, Action<JsonNode> edit = null)
	{
		string id = OpenRoomList(out portal, questId, edit);
		UI_Portal shown = portal;
		Assert.True(UICamera.Click(portal.transform.Find("Mutual Follower Room/List/Items/0").gameObject));
		Assert.True(OutGameTests.RunUntil(() => shown.CurrentPlace == UI_Portal.Place.Room));
		return TheOwnersManager(id);
	}

	// The other's manager, beside the game's, sets the room up as its owner, in the game type that the room was made
	// for. Answers it once it knows this player.
	CoopManager TheOwnersManager(string id, CoopManager.GameType gameType = CoopManager.GameType.Coop4)
	{
		CoopManager guest = Singleton<CoopManager>.I;
		CoopManager owner = new GameObject("CoopManager owner").AddComponent<CoopManager>();
		typeof(Singleton<CoopManager>).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, guest);
		owner.gameType = gameType;
		RoomModel.Param room = JSONSerializer.Deserialize<RoomModel.Param>(Post("ajax/coop/server", "{\"id\":\"" + id + "\"}").ToJsonString());
		owner.SetupRoom(room, room.userLobby.hostUserId);
		Assert.True(OutGameTests.RunUntil(() => owner.GetComponent<ValnetixWebSocket>().IsConnected() && owner.GetClientInfo(guest.GetLocalAccessId()) != null));
		return owner;
	}

	// The co-op battle's start between two CoopManagers: this player joins the other's room and readies by taps; the
	// other's manager, beside the game's, starts the match. This player generates the room's quest, goes in game, sets its
	// stage up on its own and tells the owner, and the owner's stage-in takes it into the stage. Answers the owner's
	// manager.
	CoopManager StartCoopBattle(int questId = 1, Action<JsonNode> edit = null)
	{
		CoopManager owner = JoinBesideTheOwnersManager(out UI_Portal portal, questId, edit);
		// The guest's decide tells the owner it is ready.
		Assert.True(UICamera.Click(portal.transform.Find("Room/Button Decide").gameObject));
		return EnterTheMatch(owner);
	}

	// The area map's two-player game: the other player's room of quest 2, made by its area's multi-battle button, which
	// this player's button in the same area joins; its yes readies this player beside the owner's manager, which starts
	// the match as above.
	CoopManager StartTwoPlayerBattle()
	{
		// The other player has passed the tutorial's gacha: its leader holds the sword drawn there.
		string otherId = Post("ajax/user/regist", "{\"d\":\"other\",\"region\":0}")["userId"].ToString();
		Action<JsonNode> withTheSword = OutGameTests.WithTheDrawnSword(user => { });
		server.Restart(state => withTheSword(state["users"][otherId]));
		string id = (string)Post("ajax/coop/create", "{\"questId\":2,\"gt\":" + (int)CoopManager.GameType.Single2p + "}")["userLobby"]["id"];
		UI_Area area = OutGameTests.OpenArea();
		GameObject button = area.transform.Find("Map/Buttons/Button Coop").gameObject;
		Assert.True(OutGameTests.RunUntil(() => button.activeInHierarchy));
		Assert.True(UICamera.Click(button));
		Assert.True(OutGameTests.RunUntil(() => Singleton<CoopManager>.I.RoomInfo?.userLobby?.id == id));
		CoopManager owner = TheOwnersManager(id, CoopManager.GameType.Single2p);
		Assert.True(UICamera.Click(area.transform.Find("Coop/Button (btn_coop_yes)").gameObject));
		return EnterTheMatch(owner);
	}

	CoopManager EnterTheMatch(CoopManager owner)
	{
		CoopManager guest = Singleton<CoopManager>.I;
		Assert.True(OutGameTests.RunUntil(() => owner.GetClientInfo(guest.GetLocalAccessId()).status == CoopManager.ClientStatus.READY));
		owner.SendRoomPacketBroadcast(new Coop_Model_MatchStart(), false, false);
		Assert.True(RunLongUntil(() => owner.GetClientInfo(guest.GetLocalAccessId()).status == CoopManager.ClientStatus.SYNC_COMPLETE));
		Assert.True(guest.IsInGame());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/coopgenerate"));
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.userContinueTokens.Count);
		Assert.NotNull(guest.GetMySlot().continueToken);
		Assert.IsType<StageManagerStateSetting>(Singleton<StageManager>.I.StateContext.CurrentState);

		owner.SetSettingCompleteStatus();
		var stageIn = new Coop_Model_StageManagerStageIn();
		stageIn.dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.STAGE_MANAGER_ID;
		owner.SendInGameStatePacketBroadcast(stageIn);
		Assert.True(RunLongUntil(() => Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying));
		return owner;
	}

	[Fact]
	public void TheOwnersMatchStartTakesTheGuestIntoTheRoomsBattle()
	{
		StartCoopBattle();
		Assert.Equal(2, Singleton<InGameManager>.I.players.Count(player => player != null));
		// The co-op battle is not kept as a quest to take up again alone on the next start.
		Assert.Null(SaveData.GetData<InGameManager.SaveData>(SaveData.Key.InGame));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// In the two-player battle of the area's room, quest 2's own monster stands, and the other's leader comes in as
	// this player's buddy beside it, with its gauges. The clear carries the room's game type, and past the result this
	// player leaves the room for the area; once the other has left too, the room is gone.
	[Fact]
	public void TheAreasTwoPlayerBattleBringsTheOthersLeaderAsTheBuddyAndItsClearLeavesTheRoom()
	{
		CoopManager owner = StartTwoPlayerBattle();
		Monster monster = Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>());
		Assert.Equal(200, monster.Hp);
		Assert.Same(Singleton<InGameManager>.I.buddyMembers[0], Singleton<InGameManager>.I.InGameUI.uiInGameHelper.Player);

		string id = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
		monster.Hp = 1;
		QuestTests.StrikeTheLiveMonsters(0);
		Assert.True(monster.IsDead());
		owner.SendInGameStatePacketBroadcast(new Coop_Model_StageManagerStageClear { dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.STAGE_MANAGER_ID });
		Assert.True(RunLongUntil(() => UnityEngine.Object.FindObjectOfType<UI_Result>() != null));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/complete") && line.Contains("\"gt\":" + (int)CoopManager.GameType.Single2p));
		EngineLoop.Run(60);
		QuestTests.LeaveTheResult(UnityEngine.Object.FindObjectOfType<UI_Result>());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/cancel"));
		Post("ajax/coop/cancel", "{\"id\":\"" + id + "\",\"gt\":" + (int)CoopManager.GameType.Single2p + "}");
		Assert.Null(Post("ajax/coop/server", "{\"id\":\"" + id + "\"}")["userLobby"]);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// Retiring from the area room's battle leaves the room and ends in the area.
	[Fact]
	public void ARetireFromTheAreasTwoPlayerBattleLeavesTheRoomForTheArea()
	{
		StartTwoPlayerBattle();
		string id = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
		Assert.True(UICamera.Click(Singleton<InGameManager>.I.InGameUI.transform.Find("Button Pause").gameObject));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_InGamePauseMenu>().transform.Find("Button Retire").gameObject));
		Assert.True(UICamera.Click(Singleton<UIManager>.I.CommonUI.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area && !Singleton<OutGameManager>.I.IsChangingScene()));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/cancel"));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/retire"));
		Assert.Equal(1, Post("ajax/coop/server", "{\"id\":\"" + id + "\"}")["userLobby"]["slotInfos"].AsArray().Count(slot => (int)slot["status"] == (int)RoomModel.SlotInfo.Status.APPLIED));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The co-op battle plays the room's quest, the event quest 8 (one stage, a monster of 250 hp), to its result: its 30
	// experience for this player, and the other member's clear of the same room pays it and marks the quest cleared.
	[Fact]
	public void TheCoopBattlePlaysTheRoomsQuestAndItsClearPaysEachMember()
	{
		CoopManager owner = StartCoopBattle(8);
		Monster monster = Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>());
		Assert.Equal(250, monster.Hp);
		// Left with a blow's hp, as this player alone, whom the monster's blows may end first, would seldom bring it down.
		monster.Hp = 1;
		QuestTests.StrikeTheLiveMonsters(0);
		Assert.True(monster.IsDead());
		// The owner, whose field is cleared as well, clears the stage for its guest.
		owner.SendInGameStatePacketBroadcast(new Coop_Model_StageManagerStageClear { dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.STAGE_MANAGER_ID });
		Assert.True(RunLongUntil(() => UnityEngine.Object.FindObjectOfType<UI_Result>() != null));
		UI_Result result = UnityEngine.Object.FindObjectOfType<UI_Result>();
		Assert.True(OutGameTests.RunUntil(() => result.transform.Find("Label Exp").GetComponent<UILabel>().text == "30"));
		// The clear carries the room's game type, and the result is the co-op one: the team's battle points stand in the
		// sub-missions' place.
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/complete") && line.Contains("\"gt\":0"));
		Assert.True(result.transform.Find("Window Battle Point").gameObject.activeSelf);
		Assert.False(result.transform.Find("Window Sub Mission").gameObject.activeSelf);

		string id = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
		string generated = Post("ajax/coop/coopgenerate", "{\"id\":\"" + id + "\"}")["qt"].ToString();
		JsonObject status = Post("ajax/coop/complete", "{\"qt\":\"" + generated + "\",\"gt\":0}")["userStatus"].AsObject();
		Assert.Equal(30, (int)status["after"]["exp"] - (int)status["before"]["exp"]);
		Assert.Equal(4, (int)Post("ajax/quest/eventlist", "{}")["quests"][0]["questStatus"]);
		// Past the result this player leaves the room for the portal; once the other has left too, the room is gone.
		Assert.True(RunLongUntil(() => result.transform.Find("Button Player Next").gameObject.activeInHierarchy));
		QuestTests.LeaveTheResult(result, OutGameManager.Scene.Portal);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/cancel"));
		Post("ajax/coop/cancel", "{\"id\":\"" + id + "\",\"gt\":0}");
		Assert.Null(Post("ajax/coop/server", "{\"id\":\"" + id + "\"}")["userLobby"]);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// This player's character, left with a blow's hp, walks up to the room's monster and strikes it, and the monster's
	// blow takes it down.
	static Player DownByTheMonster()
	{
		Player mine = (Player)Singleton<CharacterManager>.I.myChara;
		mine.Hp = 1;
		Monster monster = UnityEngine.Object.FindObjectsOfType<Monster>().First(m => !m.IsDead());
		FieldTests.Walk(monster.transform.position, () => Vector3.Distance(mine.transform.position, monster.transform.position) < 1.5f);
		FieldTests.Tap();
		Assert.True(RunLongUntil(() => mine.IsDead()));
		return mine;
	}

	// Whether one of the common interface's open lines or dialogs tells the text; its active button of that name.
	static bool Shows(string text) => Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<UILabel>().Any(label => label.name == "Label Body" && label.gameObject.activeInHierarchy && label.text == text);

	static GameObject Button(string name) => Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<UIButton>().First(button => button.name == name && button.gameObject.activeInHierarchy).gameObject;

	// This player's party is down in the area's room: the co-op continue dialog asks at the room's cost with the
	// continues left; Yes and Yes pay ajax/coop/continueone, and the character stands again and plays on.
	[Fact]
	public void APartyDownInTheAreasRoomContinuesForCrystalsAndPlaysOn()
	{
		CoopManager owner = StartTwoPlayerBattle();
		// Each player holds that many crystals (the game reads them again at its next answer).
		FieldTests.EditPlayers(user => user["userStatus"]["crystal"] = 5);
		Player mine = DownByTheMonster();
		Assert.True(RunLongUntil(() => Shows("CONTINUE_QUESTION\nCONTINUE_REMAIN_COUNT")));
		Assert.Equal(5, Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.continueCostList.one);
		Assert.Equal(2, Singleton<CoopManager>.I.GetRemainContinueCount());
		Assert.True(UICamera.Click(Button("Button Yes")));
		Assert.True(OutGameTests.RunUntil(() => Shows("CONTINUE_DESIDE_CONFIRMATION")));
		Assert.True(UICamera.Click(Button("Button Yes")));
		Assert.True(OutGameTests.RunUntil(() => mine.IsAlive()));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/continueone"));
		Assert.Equal(mine.MaxHp, mine.Hp);
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		Assert.Equal(1, Singleton<CoopManager>.I.GetRemainContinueCount());
		Assert.False(Singleton<UIManager>.I.CommonUI.CoopContinueDialog.IsEnable());

		Monster monster = Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>());
		monster.Hp = 1;
		QuestTests.StrikeTheLiveMonsters(0);
		Assert.True(monster.IsDead());
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// In the portal's room the other's character goes down on this player's field and stands again with full hp when
	// the other continues.
	[Fact]
	public void TheOthersCharacterDownInThePortalsRoomStandsAgainOnItsContinue()
	{
		CoopManager owner = StartCoopBattle();
		Player theirs = Singleton<InGameManager>.I.players.First(player => player != null && player != Singleton<CharacterManager>.I.myChara);
		int objectId = Singleton<StageManager>.I.GetStageObjectId(theirs);
		owner.SendInGameStatePacketBroadcast(new Coop_Model_CharacterDead { dest_object_id = objectId });
		Assert.True(RunLongUntil(() => theirs.IsDead()));
		Assert.False(Singleton<UIManager>.I.CommonUI.CoopContinueDialog.IsEnable());

		owner.SendInGameEventPacketBroadcast(new Coop_Model_Continue { playerId = Array.IndexOf(Singleton<InGameManager>.I.players, theirs) });
		Assert.True(RunLongUntil(() => theirs.IsAlive()));
		Assert.Equal(theirs.MaxHp, theirs.Hp);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// Without crystals the continue's Yes and Yes are refused with the shortage dialog; its No brings the co-op continue
	// dialog back, the character still down.
	[Fact]
	public void AContinueInThePortalsRoomWithoutCrystalsShowsTheShortage()
	{
		StartCoopBattle();
		Player mine = DownByTheMonster();
		Assert.True(RunLongUntil(() => Shows("CONTINUE_QUESTION\nCONTINUE_REMAIN_COUNT")));
		Assert.True(UICamera.Click(Button("Button Yes")));
		Assert.True(UICamera.Click(Button("Button Yes")));
		Assert.True(OutGameTests.RunUntil(() => Shows("CMN_CRYSTAL_SHORTAGE_AND_BUY")));
		Assert.True(UICamera.Click(Button("Button No")));
		Assert.True(OutGameTests.RunUntil(() => Shows("CONTINUE_QUESTION\nCONTINUE_REMAIN_COUNT")));
		Assert.True(mine.IsDead());
		Assert.Equal(2, Singleton<CoopManager>.I.GetRemainContinueCount());
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The co-op continue dialog's Retire, once confirmed, leaves the area's room for the area as the pause's retire does.
	[Fact]
	public void TheContinueDialogsRetireLeavesTheAreasRoomForTheArea()
	{
		StartTwoPlayerBattle();
		DownByTheMonster();
		Assert.True(RunLongUntil(() => Singleton<UIManager>.I.CommonUI.CoopContinueDialog.transform.Find("Button Retire").gameObject.activeSelf));
		Assert.True(UICamera.Click(Button("Button Retire")));
		Assert.True(OutGameTests.RunUntil(() => Shows("CONTINUE_RETIRE_CONFIRMATION")));
		Assert.True(UICamera.Click(Button("Button Yes")));
		Assert.True(RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area && !Singleton<OutGameManager>.I.IsChangingScene()));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/cancel"));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/retire"));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// With both of the room's continues paid, the next fall shows the retire line dialog, whose Retire leaves the
	// portal's room for the portal.
	[Fact]
	public void WithNoContinueLeftTheRetireDialogLeavesThePortalsRoom()
	{
		StartCoopBattle();
		// Each player holds that many crystals (the game reads them again at its next answer).
		FieldTests.EditPlayers(user => user["userStatus"]["crystal"] = 10);
		for (int continues = 0; continues < 2; continues++)
		{
			Player mine = DownByTheMonster();
			Assert.True(RunLongUntil(() => Shows("CONTINUE_QUESTION\nCONTINUE_REMAIN_COUNT")));
			Assert.True(UICamera.Click(Button("Button Yes")));
			Assert.True(UICamera.Click(Button("Button Yes")));
			Assert.True(OutGameTests.RunUntil(() => mine.IsAlive()));
		}
		DownByTheMonster();
		Assert.True(RunLongUntil(() => Shows("PORTAL_NO_CONTINUE_DIALOG_MSG")));
		Assert.False(Singleton<UIManager>.I.CommonUI.CoopContinueDialog.IsEnable());
		Assert.True(UICamera.Click(Button("Button Retire")));
		Assert.True(RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Portal && !Singleton<OutGameManager>.I.IsChangingScene()));
		Assert.Equal(2, server.Requests.Count(line => line.StartsWith("ajax/coop/continueone")));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/retire"));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// When the other's character falls too while this player's continue dialog waits, every player is down: the quest
	// fails, the dialog goes, and past the defeat dialog this player is back in the area.
	[Fact]
	public void WhenEveryPlayerIsDownTheAreasRoomsQuestFails()
	{
		CoopManager owner = StartTwoPlayerBattle();
		DownByTheMonster();
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(RunLongUntil(() => common.CoopContinueDialog.IsEnable()));
		Player theirs = Singleton<InGameManager>.I.players.First(player => player != null && player != Singleton<CharacterManager>.I.myChara);
		owner.SendInGameStatePacketBroadcast(new Coop_Model_CharacterDead { dest_object_id = Singleton<StageManager>.I.GetStageObjectId(theirs) });
		Assert.True(RunLongUntil(() => Singleton<StageManager>.I.IsFailed));
		Assert.False(common.CoopContinueDialog.IsEnable());
		Assert.True(RunLongUntil(() => common.DefeatedDialog.gameObject.activeSelf));
		Assert.True(UICamera.Click(common.DefeatedDialog.transform.Find("Button Close").gameObject));
		Assert.True(RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area && !Singleton<OutGameManager>.I.IsChangingScene()));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/retire"));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// A co-op clear pays the quest's 100 battle points: this player, 10 short of the first class's end (1000), sees the class
	// up over the result, whose OK goes on to the second class in the battle point window.
	[Fact]
	public void ACoopClearPastTheClasssEndPlaysTheClassUpOverTheResult()
	{
		CoopManager owner = StartCoopBattle(8, user => user["userStatus"]["bp"] = 990);
		Monster monster = Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>());
		monster.Hp = 1;
		QuestTests.StrikeTheLiveMonsters(0);
		owner.SendInGameStatePacketBroadcast(new Coop_Model_StageManagerStageClear { dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.STAGE_MANAGER_ID });
		Assert.True(RunLongUntil(() => UnityEngine.Object.FindObjectOfType<UI_ClassUp>() != null));
		UI_ClassUp classUp = UnityEngine.Object.FindObjectOfType<UI_ClassUp>();
		Transform window = UnityEngine.Object.FindObjectOfType<UI_Result>().transform.Find("Window Battle Point");
		Assert.Equal("Class 1", window.Find("Label Bp Class").GetComponent<UILabel>().text);
		EngineLoop.Run(2);
		Assert.True(UICamera.Click(classUp.transform.Find("Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => classUp == null && window.Find("Label Bp").GetComponent<UILabel>().text == "100"));
		Assert.Equal("Class 2", window.Find("Label Bp Class").GetComponent<UILabel>().text);
		Assert.Equal("1,090", window.Find("Label Total Bp").GetComponent<UILabel>().text);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// In the co-op battle this player's drag and tap reach the owner's manager as the player's move and action,
	// addressed to this player's character; the owner's move and attack, sent through the relay, walk and swing
	// the owner's character on this player's field.
	[Fact]
	public void EachPlayerSeesTheOthersMovesAndAttacks()
	{
		CoopManager owner = StartCoopBattle();
		Player mine = (Player)Singleton<CharacterManager>.I.myChara;
		Player theirs = Singleton<InGameManager>.I.players.First(player => player != null && player != mine);
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.MoveMouse(new Vector3(400, 380, 0));
		EngineLoop.Run(10);
		InputFeed.ReleaseMouse(new Vector3(400, 380, 0));
		EngineLoop.Run(30);
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
		Assert.True(OutGameTests.RunUntil(() => mine.PacketReceiver.packets.Any(packet => packet is Coop_Model_PlayerMove) && mine.PacketReceiver.packets.Any(packet => packet is Coop_Model_PlayerAction)), errors.ToString());

		Vector3 start = theirs.transform.position;
		var move = new Coop_Model_PlayerMove { speed = 5f, direction = Vector3.forward, position = start };
		move.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(theirs);
		owner.SendInGameStatePacketBroadcast(move);
		Assert.True(OutGameTests.RunUntil(() => theirs.transform.position.z - start.z > 1f), errors.ToString());
		var attack = new Coop_Model_PlayerAction { skillId = theirs.GetNormalAttackSkillId(0), initialPosition = theirs.transform.position };
		attack.dest_object_id = move.dest_object_id;
		owner.SendInGameStatePacketBroadcast(attack);
		Assert.True(OutGameTests.RunUntil(() => theirs.StateContext.CurrentState is PlayerStateAction), errors.ToString());
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// In the room the members stand as their characters; an emotion tapped by this player is played by its
	// character at the other player's side.
	[Fact]
	public void AnEmotionTappedInTheRoomIsPlayedByTheSendersCharacterAtTheOther()
	{
		CoopManager owner = JoinBesideTheOwnersManager(out UI_Portal portal);
		Assert.True(OutGameTests.RunUntil(() => owner.SlotList[1].lobbyPlayer != null && Singleton<CoopManager>.I.SlotList[0].lobbyPlayer != null));
		Player character = owner.SlotList[1].lobbyPlayer;

		Assert.True(UICamera.Click(portal.transform.Find("Room/Emotion/Menu Button").gameObject));
		Assert.True(UICamera.Click(portal.transform.Find("Room/Emotion/BG/Banzai").gameObject));
		Assert.True(OutGameTests.RunUntil(() => character.StateContext.CurrentState is CharacterStateAction));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// From the room list back to the top, then the mission, difficulty and quest rows to the quest's join choices.
	UI_Portal OpenQuestSelect()
	{
		OpenRoomList(out UI_Portal portal);
		Assert.True(UICamera.Click(portal.transform.Find("Mutual Follower Room/Button Cancel").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.transform.Find("Top").gameObject.activeSelf));
		Assert.True(UICamera.Click(portal.transform.Find("Top/Mission List New/List/0").gameObject));
		Transform difficulty = portal.transform.Find("Difficulty/List/Items");
		Assert.True(OutGameTests.RunUntil(() => difficulty.childCount > 0));
		Assert.True(UICamera.Click(difficulty.GetChild(0).Find("Button BG").gameObject));
		Transform quests = portal.transform.Find("Quest/List/Items");
		Assert.True(OutGameTests.RunUntil(() => quests.Find("UI_QuestListItem(Clone)") != null));
		Assert.True(UICamera.Click(quests.Find("UI_QuestListItem(Clone)/Button BG").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.CurrentPlace == UI_Portal.Place.Select));
		return portal;
	}

	// A random join finds no room once the other player closed its own, and tells so; it joins the room that the
	// other player opens again.
	[Fact]
	public void ARandomJoinTellsWhenNoRoomIsOpenAndJoinsAPublishedOne()
	{
		UI_Portal portal = OpenQuestSelect();
		string id = (string)Post("ajax/coop/server", "{\"id\":\"1\"}")["userLobby"]["id"];
		Post("ajax/coop/cancel", "{\"id\":\"" + id + "\",\"gt\":0}");
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(UICamera.Click(portal.transform.Find("Select/ButtonRandom").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH), common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !common.IsOpenDialog()));

		id = (string)Post("ajax/coop/create", "{\"questId\":1,\"gt\":0}")["userLobby"]["id"];
		Post("ajax/coop/publish", "{\"id\":\"" + id + "\",\"isFollow\":0,\"gt\":0}");
		Assert.True(UICamera.Click(portal.transform.Find("Select/ButtonRandom").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.CurrentPlace == UI_Portal.Place.Room));
		Assert.Equal(id, Singleton<CoopManager>.I.RoomInfo.userLobby.id);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The quest list's random join, at the chosen difficulty, finds no room and tells so.
	[Fact]
	public void TheQuestListsRandomJoinTellsWhenNoRoomIsFound()
	{
		UI_Portal portal = OpenQuestSelect();
		Assert.True(UICamera.Click(portal.transform.Find("Select/ButtonBack").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.CurrentPlace == UI_Portal.Place.Quest));
		portal.transform.Find("Quest").gameObject.SendMessage("OnButton", new GameObject("ButtonRandom"));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH), common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// A room found by its number: from the mission, difficulty and quest rows to the number pad; a wrong number is
	// refused once, the room's own number joins it.
	[Fact]
	public void TheNumberPadRefusesAWrongRoomNumberAndJoinsByTheRoomsOwn()
	{
		UI_Portal portal = OpenQuestSelect();
		Assert.True(UICamera.Click(portal.transform.Find("Select/ButtonJoin").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.CurrentPlace == UI_Portal.Place.Search));

		UI_Common common = Singleton<UIManager>.I.CommonUI;
		foreach (string number in new[] { "99999", "00001" })
		{
			foreach (char digit in number)
			{
				Assert.True(UICamera.Click(portal.transform.Find("Search/Button" + digit).gameObject));
			}
			Assert.True(UICamera.Click(portal.transform.Find("Search/ButtonJoin").gameObject));
			Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() || portal.CurrentPlace == UI_Portal.Place.Room));
			if (number == "99999")
			{
				Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH), common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
				Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
				Assert.True(OutGameTests.RunUntil(() => !common.IsOpenDialog()));
			}
		}
		Assert.Equal(UI_Portal.Place.Room, portal.CurrentPlace);
		Assert.Equal("00001", Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The area map's multi-battle button joins a room of the area's quests that another player opened and shows its
	// number; the room's yes readies this player.
	[Fact]
	public void TheAreasMultiBattleButtonJoinsARoomOfTheArea()
	{
		Post("ajax/user/regist", "{\"d\":\"other\",\"region\":0}");
		Post("ajax/user/setname", "{\"name\":\"Host\"}");
		JsonObject room = Post("ajax/coop/create", "{\"questId\":2,\"gt\":0}");
		Post("ajax/coop/publish", "{\"id\":\"" + (string)room["userLobby"]["id"] + "\",\"isFollow\":0,\"gt\":0}");

		UI_Area area = OutGameTests.OpenArea();
		GameObject button = area.transform.Find("Map/Buttons/Button Coop").gameObject;
		Assert.True(OutGameTests.RunUntil(() => button.activeInHierarchy));
		Assert.True(UICamera.Click(button));
		UILabel number = area.transform.Find("Coop/Party Number/Label").GetComponent<UILabel>();
		Assert.True(OutGameTests.RunUntil(() => number.text == (string)room["userLobby"]["partyNumber"]));
		Assert.Equal((string)room["userLobby"]["id"], Singleton<CoopManager>.I.RoomInfo.userLobby.id);
		Assert.Equal("Host", area.transform.Find("Coop/Party Slots/Slot 0/Player/Label Name").GetComponent<UILabel>().text);
		// The room's emotion menu, as the portal room's, lists the six emotions in their order; closed without a choice
		// it plays nothing, and Bowing plays on this player's lobby character and on its copy at the owner's side.
		CoopManager owner = TheOwnersManager((string)room["userLobby"]["id"]);
		Player mine = null, copy = null;
		Assert.True(OutGameTests.RunUntil(() => (mine = Singleton<CoopManager>.I.SlotList[1].lobbyPlayer) != null && (copy = owner.SlotList[1].lobbyPlayer) != null));
		Transform emotion = area.transform.Find("Coop/Emotion");
		Assert.Equal(new[] { Message.Common_msg.EMOTION_HANDWAVE, Message.Common_msg.EMOTION_BOWING, Message.Common_msg.EMOTION_BANZAI, Message.Common_msg.EMOTION_HIGHFIVE,
			Message.Common_msg.EMOTION_DOGEZA, Message.Common_msg.EMOTION_DISTRESS }.Select(Singleton<MessageManager>.I.GetMessage), emotion.Find("BG").GetComponentsInChildren<UILabel>().Select(label => label.text));
		foreach (string tapped in new[] { "Menu Button", "Menu Button", "Menu Button", "BG/Bowing" })
		{
			Assert.True(OutGameTests.RunUntil(() => emotion.GetComponent<iTween>() == null));
			Assert.True(mine.StateContext.CurrentState is CharacterStateIdle && copy.StateContext.CurrentState is CharacterStateIdle);
			Assert.True(UICamera.Click(emotion.Find(tapped).gameObject));
		}
		Assert.IsType<CharacterStateAction>(mine.StateContext.CurrentState);
		Assert.True(OutGameTests.RunUntil(() => copy.StateContext.CurrentState is CharacterStateAction));
		// The guest's yes readies it.
		Assert.True(UICamera.Click(area.transform.Find("Coop/Button (btn_coop_yes)").gameObject));
		Assert.Equal(CoopManager.ClientStatus.READY, Singleton<CoopManager>.I.GetLocalClientInfo().status);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// With no room of the area open, the multi-battle button creates one of the area's quests open for co-op, with
	// this player as its owner.
	[Fact]
	public void TheAreasMultiBattleButtonCreatesARoomWhenNoneIsOpen()
	{
		UI_Area area = OutGameTests.OpenArea();
		GameObject button = area.transform.Find("Map/Buttons/Button Coop").gameObject;
		Assert.True(OutGameTests.RunUntil(() => button.activeInHierarchy));
		Assert.True(UICamera.Click(button));
		Assert.True(OutGameTests.RunUntil(() => Singleton<CoopManager>.I.IsCoop && Singleton<CoopManager>.I.RoomInfo != null), errors.ToString());
		Assert.True(Singleton<CoopManager>.I.IsRoomOwner());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/create"));
		UILabel number = area.transform.Find("Coop/Party Number/Label").GetComponent<UILabel>();
		Assert.True(OutGameTests.RunUntil(() => number.text == Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber));
		Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		// The other player's button in the same area finds this room.
		Post("ajax/user/regist", "{\"d\":\"other\",\"region\":0}");
		string found = (string)Post("ajax/coop/joinnormal", "{\"areaId\":" + Singleton<GlobalDataManager>.I.m_CurrentArea.areaId + ",\"hard\":0,\"gt\":" + (int)CoopManager.GameType.Single2p + "}")["userLobby"]["id"];
		Assert.Equal(Singleton<CoopManager>.I.RoomInfo.userLobby.id, found);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// This player creates a room by taps and the other player's manager joins it and readies; the owner's decide asks
	// the guest to accept, and the guest's accept starts the match: the owner generates the room's quest and goes in
	// game. (The guest's manager stands for a player that starts on its own side: it does not start here.)
	[Fact]
	public void TheOwnersDecideStartsTheMatchOnceTheGuestAccepts()
	{
		UI_Portal portal = OpenQuestSelect();
		Assert.True(UICamera.Click(portal.transform.Find("Select/ButtonCreate").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.CurrentPlace == UI_Portal.Place.Room));
		CoopManager owner = Singleton<CoopManager>.I;
		RoomModel.Param room = JSONSerializer.Deserialize<RoomModel.Param>(Post("ajax/coop/apply", "{\"partyNumber\":\"" + owner.RoomInfo.userLobby.partyNumber + "\"}").ToJsonString());
		CoopManager guest = new GameObject("CoopManager guest").AddComponent<CoopManager>();
		typeof(Singleton<CoopManager>).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, owner);
		guest.SetupRoom(room, room.userLobby.slotInfos[1].userInfo.userId);
		FieldInfo phase = typeof(CoopManager).GetField("m_Phase", BindingFlags.Instance | BindingFlags.NonPublic);
		phase.SetValue(guest, Enum.Parse(phase.FieldType, "InGame"));
		Assert.True(OutGameTests.RunUntil(() => owner.GetClientInfo(guest.GetLocalAccessId()) != null && guest.GetComponent<ValnetixWebSocket>().IsConnected()));
		guest.GetLocalClientInfo().status = CoopManager.ClientStatus.READY;
		guest.SendRoomPacketBroadcast(new Coop_Model_ClientStatus { status = (int)CoopManager.ClientStatus.READY }, false, false);

		GameObject decide = portal.transform.Find("Room/Button Decide").gameObject;
		Assert.True(OutGameTests.RunUntil(() => decide.GetComponent<UIButton>().isEnabled));
		Assert.True(UICamera.Click(decide));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_CONFIRM_READY_START), common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/coop/coopgenerate"))), errors.ToString());
		Assert.True(owner.IsInGame());
		Assert.True(RunLongUntil(() => Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateSetting));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The event quest's co-op row, above its helpers, makes a room of the event quest; the other player joins it by
	// its number.
	[Fact]
	public void TheEventQuestsCoopRowMakesARoomThatTheOtherJoins()
	{
		QuestDataTests.OpenEventLocation(server);
		UI_Area area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		GameObject overAll = area.transform.Find("m_OverAll").gameObject;
		Assert.True(OutGameTests.RunUntil(() => area.m_LocationInfo.m_QuestListItems.Count > 0 && !overAll.activeSelf));
		Assert.True(UICamera.Click(area.m_LocationInfo.m_QuestListItems[0].transform.Find("Button BG").gameObject));
		Assert.True(OutGameTests.RunUntil(() => area.m_FriendInfo.m_FriendListItems.Count > 0 && !overAll.activeSelf));
		Assert.True(UICamera.Click(area.m_FriendInfo.m_FriendListItems.First(item => item.m_FriendInfo == null).transform.Find("Button BG").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<CoopManager>.I.RoomInfo?.userLobby != null), errors.ToString());
		Assert.Equal(8, Singleton<CoopManager>.I.RoomInfo.userLobby.questId);
		Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());

		Post("ajax/user/regist", "{\"d\":\"other\",\"region\":0}");
		Assert.Equal(Singleton<CoopManager>.I.RoomInfo.userLobby.id, (string)Post("ajax/coop/apply", "{\"partyNumber\":\"" + Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber + "\"}")["userLobby"]["id"]);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// In this player's room the weapon button opens the weapon edit with the leader standing in it.
	[Fact]
	public void TheRoomsWeaponButtonOpensTheWeaponEdit()
	{
		UI_Portal portal = OpenQuestSelect();
		Assert.True(UICamera.Click(portal.transform.Find("Select/ButtonCreate").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.CurrentPlace == UI_Portal.Place.Room));
		Assert.True(UICamera.Click(portal.transform.Find("Room/Button Weapon").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_WeaponEditList>() != null && UnityEngine.Object.FindObjectOfType<Player>() != null));
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The other player's room invites by a link whose code this device holds under the key that log-in names: the
	// start enters the room at the portal, whose invite window shows the room's notice and link, and Copy puts the
	// link on the clipboard.
	[Fact]
	public void ADeviceHoldingARoomsInviteCodeEntersTheRoomWhoseInviteCopiesTheLink()
	{
		Post("ajax/user/regist", "{\"d\":\"other\",\"region\":0}");
		Post("ajax/user/setname", "{\"name\":\"Host\"}");
		JsonObject lobby = Post("ajax/coop/create", "{\"questId\":1,\"gt\":0}")["userLobby"].AsObject();
		string link = (string)lobby["inviteLink"];
		UI_Title title = OutGameTests.OpenTitleAfterTutorial();
		PlayerPrefs.SetString(GlobalDataManager.APPARGKEY_INVITETOMULTI, link.Substring(link.LastIndexOf('/') + 1));
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Portal>()?.CurrentPlace == UI_Portal.Place.Room));
		Assert.Equal((string)lobby["id"], Singleton<CoopManager>.I.RoomInfo.userLobby.id);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/coop/apply") && line.Contains("\"inviteMultiCode\":\"" + lobby["partyNumber"] + "\""));

		UI_Portal portal = UnityEngine.Object.FindObjectOfType<UI_Portal>();
		Assert.True(UICamera.Click(portal.transform.Find("Room/Button Invite").gameObject));
		Transform invite = portal.transform.Find("Room/UI_InviteToMulti(Clone)/Menu Base");
		Assert.Equal(((string)lobby["notice"]).Replace("<BR>", "\n"), invite.Find("Label Detail").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(invite.Find("Button Copy").gameObject));
		Assert.Equal(link, GUIUtility.systemCopyBuffer);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// In the other player's room this player stands as its hand's leader, not as the card it drew at the gacha; its
	// Chara button opens the card list of its deck: the card chosen there, a spear's, leads the deck, stands in the room's
	// slot for both players (as its lobby character too, which plays its emotion at both sides) and goes into the battle,
	// where its emotion plays too: each emotion button's label names the emotion that it plays and logs.
	[Fact]
	public void TheRoomsCharaButtonTakesTheChosenCardIntoTheRoomAndTheBattle()
	{
		// Its second card, a spear user: out of the hand (ucId 3: the other's hero is 1, this one's 2).
		CoopManager owner = JoinBesideTheOwnersManager(out UI_Portal portal, 1, user => user["decks"][0]["units"].AsArray().Add(QuestTests.AddCard(user, "3", 10600100, "Lancer", -1)));
		Assert.Equal("Hero", portal.transform.Find("Room/Slots/Slot 1/Player/Leader").GetComponentInChildren<UI_UnitListItem>().m_Unit.Card.name);
		Assert.True(UICamera.Click(portal.transform.Find("Room/Button Chara").gameObject));
		UI_UnitCoopList list = null;
		Assert.True(OutGameTests.RunUntil(() => (list = UnityEngine.Object.FindObjectOfType<UI_UnitCoopList>()) != null && list.StockUnitListItems.Any(i => i.gameObject.activeInHierarchy)));
		Assert.True(UICamera.Click(list.StockUnitListItems.Single(i => i.m_Unit.Card.name == "Lancer").gameObject));
		Transform join = null;
		Assert.True(OutGameTests.RunUntil(() => (join = list.transform.Find("UI_UnitMenu(Clone)/Button Join")) != null && join.gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(join.gameObject));
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => list == null && Singleton<CoopManager>.I.RoomInfo.userLobby.slotInfos[1].userInfo.card.name == "Lancer"));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/updatedeck") && line.Contains("\"ueid0\":\"3\""));
		Assert.Equal("Lancer", portal.transform.Find("Room/Slots/Slot 1/Player/Leader").GetComponentInChildren<UI_UnitListItem>().m_Unit.Card.name);
		Assert.Equal("Lancer", (string)Post("ajax/coop/server", "{\"id\":\"" + Singleton<CoopManager>.I.RoomInfo.userLobby.id + "\"}")["userLobby"]["slotInfos"][1]["userInfo"]["card"]["name"]);
		Assert.True(OutGameTests.RunUntil(() => Singleton<CoopManager>.I.SlotList[1].lobbyPlayer?.unit.Card.name == "Lancer"));
		// The other's manager asks the server for the room, as its room screen does every few seconds.
		owner.UpdateRoomInfo(null);
		Assert.True(OutGameTests.RunUntil(() => owner.SlotList[1].lobbyPlayer?.unit.Card.name == "Lancer"));
		Assert.True(UICamera.Click(portal.transform.Find("Room/Emotion/Menu Button").gameObject));
		Assert.True(UICamera.Click(portal.transform.Find("Room/Emotion/BG/Bowing").gameObject));
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_BOWING), portal.transform.Find("Room/Emotion/BG/Bowing/Label").GetComponent<UILabel>().text);
		Assert.True(OutGameTests.RunUntil(() => owner.SlotList[1].lobbyPlayer.StateContext.CurrentState is CharacterStateAction));
		Assert.IsType<CharacterStateAction>(Singleton<CoopManager>.I.SlotList[1].lobbyPlayer.StateContext.CurrentState);

		Assert.True(UICamera.Click(portal.transform.Find("Room/Button Decide").gameObject));
		EnterTheMatch(owner);
		Player mine = (Player)Singleton<CharacterManager>.I.myChara;
		Assert.Equal("Lancer", mine.unit.Card.name);
		Transform emotion = Singleton<InGameManager>.I.InGameUI.emotionMenu.transform;
		// Each of the six buttons' label names the emotion whose log line it adds (a message's text is its id's name).
		foreach (Transform button in emotion.Find("BG"))
		{
			Assert.True(OutGameTests.RunUntil(() => mine.StateContext.CurrentState is CharacterStateIdle));
			Assert.True(UICamera.Click(emotion.Find("Menu Button").gameObject));
			Assert.True(UICamera.Click(button.gameObject));
			Assert.IsType<CharacterStateAction>(mine.StateContext.CurrentState);
			string log = button.Find("Label").GetComponent<UILabel>().text.Replace("EMOTION_", "EMOTION_LOG_");
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<UI_EventLog>(), line => line.label.text.EndsWith(log));
		}
		// After the emotions played out, a drag cuts the last one short and walks the hero, and so does the next drag.
		for (int drag = 0; drag < 2; ++drag)
		{
			Vector3 start = mine.transform.position;
			FieldTests.Walk(start + Vector3.forward * 10f, () => Vector3.Distance(start, mine.transform.position) > 1f);
		}
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The room's Chara list opens with the leader in its one slot: the hand's Lancer dropped on it takes it, and
	// Decide takes the Lancer into the room's slot.
	[Fact]
	public void AUnitDroppedOnTheLeadersSlotTakesItIntoTheRoom()
	{
		// The Lancer, in the hand behind the leader (ucId 3: the other's hero is 1, this one's 2).
		JoinBesideTheOwnersManager(out UI_Portal portal, 1, user => user["decks"][0]["units"].AsArray().Add(QuestTests.AddCard(user, "3", (int)user["cards"][0]["cId"], "Lancer", 1)));
		Assert.True(UICamera.Click(portal.transform.Find("Room/Button Chara").gameObject));
		UI_UnitCoopList list = null;
		Assert.True(OutGameTests.RunUntil(() => (list = UnityEngine.Object.FindObjectOfType<UI_UnitCoopList>()) != null && list.StockUnitListItems.Any(i => i.gameObject.activeInHierarchy)
			&& list.transform.Find("Slots/Slot 0").localPosition.y == 0f));
		Assert.Equal("Hero", list.SelectUnits[0].Card.name);
		PartyTests.Drag(list.StockUnitListItems.Single(i => i.m_Unit?.Card.name == "Lancer"), list.SelectUnitListItems[0].GetComponent<BoxCollider>());
		Assert.Equal("Lancer", list.SelectUnits[0].Card.name);
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => list == null && Singleton<CoopManager>.I.RoomInfo.userLobby.slotInfos[1].userInfo.card.name == "Lancer"));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/updatedeck") && line.Contains("\"ueid0\":\"3\""));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// This player creates a room of the quest and opens it to its followers only: the other player finds it only
	// once the two follow each other, and the room's open slots wait for a follower.
	[Fact]
	public void ARoomOpenedToFollowersIsListedForAMutualFollowerOnly()
	{
		UI_Portal portal = OpenQuestSelect();
		Assert.True(UICamera.Click(portal.transform.Find("Select/ButtonCreate").gameObject));
		Assert.True(OutGameTests.RunUntil(() => portal.CurrentPlace == UI_Portal.Place.Room));
		GameObject online = portal.transform.Find("Room/Button Online 4").gameObject;
		Assert.True(OutGameTests.RunUntil(() => online.activeInHierarchy && online.GetComponent<UIButton>().isEnabled));
		Assert.True(UICamera.Click(online));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Transform dialog = portal.transform.Find("Room/Open Online Dialog");
		Assert.True(OutGameTests.RunUntil(() => dialog.gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(dialog.Find("FollowRandomMatching").gameObject));
		GameObject waiting = portal.transform.Find("Room/Messages/Publish 1").gameObject;
		Assert.True(OutGameTests.RunUntil(() => waiting.activeSelf));
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WAIT_FOLLOWER), waiting.GetComponent<UILabel>().text);
		Assert.False(portal.transform.Find("Room/Messages/Publish 0").gameObject.activeSelf);

		string mine = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
		Post("ajax/coop/cancel", "{\"id\":\"1\",\"gt\":0}");
		Assert.Empty(Post("ajax/coop/publishlist", "{}")["lobbies"].AsArray());
		Post("ajax/friend/mutualfollow", "{\"targetCode\":\"" + Singleton<GlobalDataManager>.I.m_Player.info.id + "\"}");
		Assert.Equal(mine, (string)Post("ajax/coop/apply", "{\"isRandom\":true,\"questId\":" + Singleton<CoopManager>.I.RoomInfo.userLobby.questId + "}")["userLobby"]["id"]);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The in-game loading and fades run on real time: a few seconds of frames.
	static bool RunLongUntil(Func<bool> done)
	{
		for (int i = 0; i < 4 && !done(); i++)
		{
			OutGameTests.RunUntil(done);
		}
		return done();
	}
}
