using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The town through its own managers and menus, with its requests going through NetworkManager to the
// API server stand-in: a building placed and its construction finished, and a building moved.
public class TownTests : ScreenTest
{
	static bool RunUntil(Func<bool> done) => OutGameTests.RunUntil(done);

	// The start to the area screen with a new player, then the menu's town button.
	internal static TownManager OpenTown() => OpenTown(() => OutGameTests.OpenArea());

	internal static TownManager OpenTown(Action openArea)
	{
		openArea();
		// A cleared quest pays the gold that buildings cost.
		bool paid = false;
		Singleton<NetworkManager>.I.Request<QuestCompleteSendParam, QuestCompleteModel>("ajax/quest/complete", new QuestCompleteSendParam { gold = 1000 }, ret =>
		{
			Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus.after;
			paid = true;
		});
		Assert.True(RunUntil(() => paid));
		Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button (btn_bottom_simcity)").gameObject));
		Assert.True(RunUntil(() => Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.State.CurrentState is TownStateIdle));
		return Singleton<TownManager>.I;
	}

	// Taps a button of the town's panel.
	internal static void Tap(TownManager town, string path)
	{
		Transform button = town.TownPanel.transform.Find(path);
		Assert.True(RunUntil(() => button.gameObject.activeInHierarchy && !Singleton<UIManager>.I.CommonUI.FrontalCollider));
		Assert.True(UICamera.Click(button.gameObject));
		EngineLoop.Run(2);
	}

	// A finger touches the top of the building where no building in front hides it and no citizen stands on the
	// line under the finger (a touch on a citizen greets it instead), and lifts.
	internal static void TapField(Building building)
	{
		Camera camera = Singleton<CameraManager>.I.root3D;
		Vector3 screen = Vector3.zero;
		bool Free(float x, float z)
		{
			screen = camera.WorldToScreenPoint(building.transform.position + new Vector3(building.Data.gridX * Building.GridSize * x, Building.GridSize * 0.9f, building.Data.gridZ * Building.GridSize * z));
			Ray ray = camera.ScreenPointToRay(screen);
			return Physics.Raycast(ray, out RaycastHit top, Mathf.Infinity, 1 << LayerMask.NameToLayer("StageObject")) && top.collider.GetComponentInParent<Building>() == building
				&& !Array.Exists(Physics.SphereCastAll(ray.origin, Building.GridSize / 4f, ray.direction, Mathf.Infinity, 1 << LayerMask.NameToLayer("Friend")), hit => hit.collider.GetComponentInParent<TownCitizenController>() != null);
		}
		float[] places = { 0.5f, 0.2f, 0.8f };
		Assert.True(RunUntil(() => !Singleton<TownManager>.I.IsRegulateUI && Array.Exists(places, x => Array.Exists(places, z => Free(x, z)))));
		InputFeed.PressMouse(screen);
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(screen);
		EngineLoop.Run(2);
	}

	// A finger touches the ground of the cell (x, z), away from the region where the citizens stand, and lifts.
	static void TapGround(int x, int z)
	{
		Assert.True(RunUntil(() => !Singleton<TownManager>.I.IsRegulateUI));
		Vector3 screen = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(new Vector3((x + 0.5f) * Building.GridSize, 0f, (z + 0.5f) * Building.GridSize));
		InputFeed.PressMouse(screen);
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(screen);
		EngineLoop.Run(2);
	}

	// The shop's button, a category, a building's row: the building stands in move mode, and Decide sends it to
	// the carpenters.
	static Building Place(TownManager town, string category, int bId)
	{
		Tap(town, "MainMenu/Button Shop");
		Tap(town, "MainMenu/ShopMenu/Category/Button " + category);
		Tap(town, "MainMenu/ShopMenu/List/Panel/" + bId + "/Button Build");
		Building placed = town.GetTargetBuilding();
		Assert.Equal(bId, placed.Data.bId);
		Tap(town, "BuildingMoveMenu/Buttons/Button Decide");
		Assert.True(RunUntil(() => placed.Info != null && placed.Info.ubId > 0));
		return placed;
	}

	// The build time passes; the finished building, tapped on the field, reports its completion.
	static void Finish(TownManager town, Building building)
	{
		System.Threading.Thread.Sleep(building.GetBuildingInfo().time * 1000);
		Assert.True(RunUntil(() => building.StateContext.CurrentState is BuildingStateConstructionComplete));
		TapField(building);
		Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == building.Info.ubId).status == (int)Refer.TownBuildingStatusType.Complecated));
	}

	// The building tapped on the field, its menu's level-up, and the level-up confirmed.
	static void LevelUp(TownManager town, Building building)
	{
		TapField(building);
		Tap(town, "BuildingMenu/Base/Button LevelUp");
		Tap(town, "UI_BuildingConfirm/Buttons/Button LevelUp");
	}

	[Fact]
	public void APlacedBuildingIsBuiltAndItsConstructionFinishes()
	{
		TownManager town = OpenTown();
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		Building house = Place(town, "House", 1);
		Assert.Equal((int)BuildingModel.Status.Construction, house.Info.status);
		Assert.Equal(gold - house.GetBuildingInfo().money, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr, o => o.ubId == house.Info.ubId);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/build user=1 {\"bId\":1,\"posX\":" + house.PosX + ",\"posZ\":" + house.PosZ + "}"));

		EngineLoop.Run(10);
		Assert.IsType<BuildingStateConstruction>(house.StateContext.CurrentState);
		Finish(town, house);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/complete user=1 {\"ubId\":" + house.Info.ubId + ","));
	}

	[Fact]
	public void ABuildingDraggedInMoveModeMovesOnDecide()
	{
		TownManager town = OpenTown();
		Building house = Place(town, "House", 1);
		Finish(town, house);

		int x = house.PosX, z = house.PosZ;
		TapField(house);
		Tap(town, "BuildingMenu/Base/Button Move");
		Assert.Equal(Building.MoveMode.BuildingMove, house.MoveStateMode);
		// Dragged from the building's middle two cells to the right.
		Camera camera = Singleton<CameraManager>.I.root3D;
		Vector3 middle = house.transform.position + new Vector3(Building.GridSize, 0f, Building.GridSize);
		Vector3 from = camera.WorldToScreenPoint(middle);
		Vector3 to = camera.WorldToScreenPoint(middle + new Vector3(2f * Building.GridSize, 0f, 0f));
		InputFeed.PressMouse(from);
		EngineLoop.RunFrame();
		InputFeed.MoveMouse(to);
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(to);
		EngineLoop.RunFrame();
		Assert.Equal(x + 2, house.PosX);
		Assert.Equal(z, house.PosZ);

		Tap(town, "BuildingMoveMenu/Buttons/Button Decide");
		Assert.True(RunUntil(() => server.Requests.Exists(line => line.StartsWith("ajax/city/move user=1 {\"bId\":-1,\"bLevel\":-1,\"ubId\":" + house.Info.ubId + ",\"posX\":" + (x + 2) + ",\"posZ\":" + z))));
		// The town as the server now keeps it has the building at its new place.
		TownModel town2 = null;
		Singleton<NetworkManager>.I.Request<TownModel.ChangeTheme, TownModel>(TownModel.path, new TownModel.ChangeTheme(), ret => town2 = ret);
		Assert.True(RunUntil(() => town2 != null));
		TownModel.BuiltBuildingInfo moved = town2.result.userCityBuildingArr.Find(o => o.ubId == house.Info.ubId);
		Assert.Equal(x + 2, moved.posX);
		Assert.Equal(z, moved.posZ);
	}

	[Fact]
	public void WhileTheOnlyCarpenterBuildsASecondPlacementIsRefused()
	{
		TownManager town = OpenTown();
		Place(town, "House", 1);
		Tap(town, "MainMenu/Button Shop");
		Tap(town, "MainMenu/ShopMenu/Category/Button Decoration");
		Tap(town, "MainMenu/ShopMenu/List/Panel/5/Button Build");
		Building flowers = town.GetTargetBuilding();
		Tap(town, "BuildingMoveMenu/Buttons/Button Decide");
		EngineLoop.Run(10);

		Assert.True(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		Assert.Equal(Building.MoveMode.Construct, flowers.MoveStateMode);
		Assert.Null(flowers.Info);
		Assert.Single(server.Requests.FindAll(line => line.StartsWith("ajax/city/build")));
	}

	static void ClickDialog(string button)
	{
		// The dialog that stands once the one before has closed (a dialog opened over another waits for its close).
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		GameObject target = null;
		Assert.True(RunUntil(() => common.IsOpenDialog() && (target = common.CurrentDialog.transform.Find("Anchor/" + button)?.gameObject) != null && target.activeInHierarchy && target.GetComponent<Collider>().enabled));
		Assert.True(UICamera.Click(target));
		EngineLoop.Run(2);
	}

	// The building's info, its storage button and Yes.
	static void Store(TownManager town, Building building)
	{
		TapField(building);
		Tap(town, "BuildingMenu/Base/Button Info");
		Tap(town, "BuildingInfo/Dialog/Button Storage");
		ClickDialog("Button Yes");
	}

	[Fact]
	public void AStoredBuildingLeavesTheMapForTheStorage()
	{
		TownManager town = OpenTown();
		// The info window stands hidden until a building's info is tapped, and its Close hides it again.
		Assert.False(town.BuildingInfoMenu.gameObject.activeInHierarchy);
		Building house = Place(town, "House", 1);
		Finish(town, house);
		int ubId = house.Info.ubId;
		TapField(house);
		// The menu's row stands centred: it starts half its width left of the menu, its buttons 10 apart.
		Transform row = town.BuildingMenu.transform.Find("Base");
		Transform last = row.Cast<Transform>().Where(b => b.gameObject.activeSelf).OrderBy(b => b.localPosition.x).Last();
		Assert.Equal(-(last.localPosition.x + last.GetComponent<BoxCollider>().size.x) / 2f, row.localPosition.x, 3);
		Tap(town, "BuildingMenu/Base/Button Info");
		Tap(town, "BuildingInfo/Dialog/Button Close");
		Assert.False(town.BuildingInfoMenu.gameObject.activeInHierarchy);
		Assert.Null(town.GetTargetBuilding());

		Store(town, house);
		Assert.StartsWith("House", town.BuildingInfoMenu.transform.Find("Dialog/Label Title").GetComponent<UILabel>().text);
		Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.town.keepList.Exists(o => o.bId == 1 && o.num == 1)));
		Assert.True(house == null);
		Assert.DoesNotContain(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr, o => o.ubId == ubId);

		TownModel kept = null;
		Singleton<NetworkManager>.I.Request<TownModel.ChangeTheme, TownModel>(TownModel.path, new TownModel.ChangeTheme(), ret => kept = ret);
		Assert.True(RunUntil(() => kept != null));
		Assert.DoesNotContain(kept.result.userCityBuildingArr, o => o.ubId == ubId);
		Assert.Contains(kept.result.keepList, o => o.bId == 1 && o.bLevel == 1 && o.num == 1);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void SkippingAConstructionWithoutCrystalsIsRefused()
	{
		TownManager town = OpenTown();
		Building house = Place(town, "House", 1);
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.crystal);

		TapField(house);
		Tap(town, "BuildingMenu/Base/Button Complete");
		BuildingSkipMenu skip = town.TownPanel.transform.Find("UI_BuildingSkip").GetComponent<BuildingSkipMenu>();
		Assert.True(skip.gameObject.activeInHierarchy);
		Assert.True(skip.GetNeedCristal() > 0);
		Assert.Equal(skip.GetNeedCristal().ToString(), skip.transform.Find("Dialog/Label Crystal").GetComponent<UILabel>().text);
		Tap(town, "UI_BuildingSkip/Button Skip");
		ClickDialog("Button No");

		Assert.IsType<BuildingStateConstruction>(house.StateContext.CurrentState);
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/city/complete"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void ALevelUpConfirmedPaysAndBuildsTheNextLevel()
	{
		TownManager town = OpenTown();
		Building house = Place(town, "House", 1);
		Finish(town, house);
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;

		LevelUp(town, house);
		Assert.True(RunUntil(() => house.Info.bLevel == 2));
		Assert.Equal(2, house.Level);
		Assert.True(house.isStartup);
		Assert.Equal(gold - 300, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/levelup user=1 {\"ubId\":" + house.Info.ubId + "}"));

		Finish(town, house);
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == house.Info.ubId).bLevel);
		Assert.Equal("", errors.ToString());
	}

	// A level-up that the server refuses for want of gold asks for a retry; with the gold back, Yes builds the next
	// level, not the one after it.
	[Fact]
	public void ALevelUpRetriedAfterARefusalBuildsTheNextLevel()
	{
		TownManager town = OpenTown();
		Building house = Place(town, "House", 1);
		Finish(town, house);
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		server.Restart(state => state["users"]["1"]["userStatus"]["gold"] = 0);

		LevelUp(town, house);
		Assert.True(RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog()));
		server.Restart(state => state["users"]["1"]["userStatus"]["gold"] = gold);
		ClickDialog("Button Yes");
		Assert.True(RunUntil(() => house.Info.bLevel == 2));
		Assert.Equal(2, house.Level);
	}

	// A next level whose only gain is agility, which has no stat row: the level-up's confirm shows no parameter section.
	[Fact]
	public void ALevelUpGainingOnlyAgilityShowsNoParameterSection()
	{
		TownManager town = OpenTown();
		Building house = Place(town, "House", 1);
		Finish(town, house);
		BuildingModel.BuildingInfo next = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == 1).cityBuildlingLevelMasterArr.Find(o => o.bLevel == 2);
		next.costUp = 0;
		next.agiUp = 5f;
		TapField(house);
		Tap(town, "BuildingMenu/Base/Button LevelUp");
		Assert.False(town.TownPanel.transform.Find("UI_BuildingConfirm/confirmParam").gameObject.activeSelf);
	}

	// A finger touches the walking citizen and lifts.
	static void TapCitizen(TownCharacter citizen)
	{
		Assert.True(RunUntil(() => !Singleton<TownManager>.I.IsRegulateUI));
		Vector3 screen = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(citizen.transform.position + Vector3.up);
		InputFeed.PressMouse(screen);
		InputFeed.ReleaseMouse(screen);
		EngineLoop.Run(2);
	}

	[Fact]
	public void TheDecksCardsWalkTheTownAndATappedOneIsGreetedOnceADayAndTellsItsTalk()
	{
		TownManager town = OpenTown();
		TownCharacter citizen = UnityEngine.Object.FindObjectOfType<TownCharacter>();
		Assert.NotNull(citizen);
		Assert.Equal(0, citizen.GreetFlag);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.decks[0].units, o => o.Card.UcId == citizen.Card.UcId);

		TapCitizen(citizen);
		Assert.True(RunUntil(() => server.Requests.Exists(line => line.StartsWith("ajax/city/greet user=1 {\"ucId\":\"" + citizen.Card.UcId + "\"}"))));
		Assert.True(RunUntil(() => citizen.Card.love == 1));
		Assert.Equal(1, citizen.GreetFlag);
		// The love opens the card's first talk, which plays and is reported seen.
		Assert.True(RunUntil(() => server.Requests.Exists(line => line.StartsWith("ajax/city/endtalkevent user=1 {\"ucId\":\"" + citizen.Card.UcId + "\"}"))));
		Assert.True(RunUntil(() => !town.IsRegulateUI && citizen.Card.talkEventName0Status == 2));
		Assert.False(citizen.HasActiveEvent());
		TapCitizen(citizen);
		EngineLoop.Run(5);
		Assert.Single(server.Requests.FindAll(line => line.StartsWith("ajax/city/greet")));
		Assert.Equal("", errors.ToString());
	}

	// A citizen whose talk is open stands with its event balloon, whose tap greets it and plays the talk.
	[Fact]
	public void ACitizensBalloonPlaysItsOpenTalk()
	{
		TownManager town = OpenTown(() => OutGameTests.OpenArea(user =>
		{
			user["cards"][0]["talkEventName0Status"] = 1;
		}));
		TownCharacter citizen = UnityEngine.Object.FindObjectOfType<TownCharacter>();
		GameObject balloon = town.transform.Find("EventLogo(Clone)").gameObject;
		Assert.True(RunUntil(() => balloon.activeSelf));
		Assert.True(UICamera.Click(balloon));
		Assert.True(RunUntil(() => server.Requests.Exists(line => line.StartsWith("ajax/city/endtalkevent user=1 {\"ucId\":\"1\"}"))));
		Assert.True(RunUntil(() => citizen.Card.talkEventName0Status == 2 && !balloon.activeSelf));
		Assert.Equal("", errors.ToString());
	}

	// A card's talk over a location without its own camera plays; Skip during its background fade stops at its screen
	// fade-in, and its first line then waits for a tap.
	[Fact]
	public void ATalkOverALocationWithoutACameraPlaysAndSkipDuringItsBackgroundFadeStopsAtTheScreensFadeIn()
	{
		TownManager town = OpenTown(() => OutGameTests.OpenArea(user =>
		{
			user["cards"][0]["talkEventName0"] = "talk_card_fade_back";
			user["cards"][0]["talkEventName0Status"] = 1;
		}));
		GameObject balloon = town.transform.Find("EventLogo(Clone)").gameObject;
		Assert.True(RunUntil(() => balloon.activeSelf));
		Assert.True(UICamera.Click(balloon));
		UI_Talk talk = Singleton<UIManager>.I.CommonUI.Talk;
		UITexture fade = talk.transform.Find("Texture Fade BG").GetComponent<UITexture>();
		Assert.True(RunUntil(() => fade.color.a > 0f && fade.color.a < 1f));
		Assert.True(UICamera.Click(talk.transform.Find("Button Skip Talk").gameObject));
		Assert.True(RunUntil(() => Singleton<UIManager>.I.CommonUI.FadeTexture.color.a <= 0f && TutorialTests.TalkLines(talk).Length > 0));
		EngineLoop.Run(30);
		Assert.Equal(new[] { "Talk 1" }, TutorialTests.TalkLines(talk));
	}

	[Fact]
	public void TheRecordButtonShowsThePlayersLimitsAndCloses()
	{
		TownManager town = OpenTown();
		Tap(town, "MainMenu/Brigade/Button Record");
		UI_BrigadeStatus record = UnityEngine.Object.FindObjectOfType<UI_BrigadeStatus>();
		Assert.NotNull(record);
		Assert.Equal(Singleton<GlobalDataManager>.I.m_Player.status.maxCost + "(+0)", record.transform.Find("Panel Detail/Label Deck Max").GetComponent<UILabel>().text);
		bool Shown(string page) => record.transform.Find(page).gameObject.activeSelf;
		string Label(string path) => record.transform.Find(path).GetComponent<UILabel>().text;

		// Each tab shows its own page; a weapon's button slides in that weapon's bonuses, a tribe's its own.
		Tap(town, "UI_BrigadeStatus(Clone)/Button Weapon");
		Assert.True(Shown("Panel Weapon") && !Shown("Panel Detail") && !Shown("Panel Tribe"));
		Assert.Equal("TOWN_SWORD", Label("Panel Weapon/AddParam/Label Title"));
		// The page slides in before a weapon's button answers.
		Assert.True(RunUntil(() => record.transform.Find("Panel Weapon/AddParam").localPosition.x == 0f));
		Tap(town, "UI_BrigadeStatus(Clone)/Panel Weapon/Button Axe");
		Assert.True(RunUntil(() => Label("Panel Weapon/AddParam/Label Title") == "TOWN_AXE"));
		Tap(town, "UI_BrigadeStatus(Clone)/Button Tribe");
		Assert.True(Shown("Panel Tribe") && !Shown("Panel Weapon"));
		Assert.Equal("Human", Label("Panel Tribe/AddParam/Label Title"));
		Tap(town, "UI_BrigadeStatus(Clone)/Button Detail");
		Assert.True(Shown("Panel Detail") && !Shown("Panel Tribe"));

		Tap(town, "UI_BrigadeStatus(Clone)/Button Close");
		Assert.Null(UnityEngine.Object.FindObjectOfType<UI_BrigadeStatus>());
		Assert.Equal("", errors.ToString());
	}

	// The hide button takes the town's interface away; a tap on the town goes full screen, the next brings it back.
	[Fact]
	public void TheHideButtonTakesTheInterfaceAwayAndTapsBringItBack()
	{
		TownManager town = OpenTown();
		GameObject shop = town.TownPanel.transform.Find("MainMenu/Button Shop").gameObject;
		Tap(town, "MainMenu/Brigade/Button UIOff");
		Assert.True(RunUntil(() => shop.transform.localScale == Vector3.zero));
		Assert.True(town.isScreenShotMode);
		foreach (bool hidden in new[] { true, false })
		{
			EngineLoop.Run(20);
			InputFeed.PressMouse(new Vector3(300, 500, 0));
			EngineLoop.RunFrame();
			InputFeed.ReleaseMouse(new Vector3(300, 500, 0));
			EngineLoop.Run(2);
			Assert.Equal(hidden, town.isScreenShotMode);
		}
		Assert.True(RunUntil(() => shop.transform.localScale == Vector3.one));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void ABuildingsInfoShowsOnlyItsOwnStatusSection()
	{
		TownManager town = OpenTown();
		Building house = Place(town, "House", 1);
		Finish(town, house);
		Transform dialog = town.BuildingInfoMenu.transform.Find("Dialog");
		bool Shown(string section) => dialog.Find(section).gameObject.activeInHierarchy;

		TapField(house);
		Tap(town, "BuildingMenu/Base/Button Info");
		Assert.True(Shown("Max Status/Deck"));
		Assert.Equal(Singleton<GlobalDataManager>.I.m_Player.status.maxCost + "(+2)", dialog.Find("Max Status/Deck/Label Value").GetComponent<UILabel>().text);
		Assert.False(Shown("Weapon Status") || Shown("Production Status"));
		Tap(town, "BuildingInfo/Dialog/Button Close");

		// The gate's level gains only agility, which has no stat row: still no section.
		Building gate = town.Buildings.Find(o => o.Data.category == (int)Building.BuildType.GATE);
		gate.GetBuildingInfo().agiUp = 5f;
		TapField(gate);
		Tap(town, "BuildingMenu/Base/Button Info");
		Assert.False(Shown("Max Status/Deck") || Shown("Weapon Status") || Shown("Production Status"));
		Tap(town, "BuildingInfo/Dialog/Button Close");

		// The gold mine, built (a touch on it would collect, so it is selected as the touch would select it): its
		// production section, without the other two.
		Building mine = Place(town, "Resource", (int)Building.Type.GoldMine);
		Finish(town, mine);
		town.SelectBuilding(mine);
		Tap(town, "BuildingMenu/Base/Button Info");
		Assert.True(Shown("Production Status"));
		Assert.False(Shown("Max Status") || Shown("Weapon Status"));
		Assert.Equal("", errors.ToString());
	}

	// Other players, Mia, Noa, Ren and Sol (users 2-5) and count - 4 more, whom the player follows; the outing button
	// then lists their towns, ten a page.
	static TravelListMenu OpenTravelList(TownManager town, int count = 4)
	{
		string[] names = { "Mia", "Noa", "Ren", "Sol", "Ada", "Bob", "Cal", "Dee", "Eli", "Fay", "Gus", "Hal", "Ivy", "Jon" };
		for (int i = 0; i < count; i++)
		{
			using (var client = new System.Net.Http.HttpClient())
			{
				Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/user/regist", "{\"region\":0}")["error"]);
				Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/user/setname", "{\"name\":\"" + names[i] + "\"}")["error"]);
			}
			bool followed = false;
			Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>("ajax/friend/follow", new FriendFollowSendParam { friendUserId = i + 2 }, ret => followed = true);
			Assert.True(RunUntil(() => followed));
		}

		Tap(town, "MainMenu/Button Odekake");
		TravelListMenu list = UnityEngine.Object.FindObjectOfType<TravelListMenu>();
		Assert.True(RunUntil(() => !Singleton<UIManager>.I.CommonUI.FrontalCollider && list.transform.Find("List/Grid/3") != null));
		return list;
	}

	[Fact]
	public void TheOutingButtonListsTheFollowedPlayersTowns()
	{
		TownManager town = OpenTown();
		TravelListMenu list = OpenTravelList(town);
		Assert.Equal("Mia", list.transform.Find("List/Grid/0/Label Name").GetComponent<UILabel>().text);
		Assert.Equal("1/1", list.transform.Find("Label Page").GetComponent<UILabel>().text);

		Assert.True(UICamera.Click(list.transform.Find("Button Back").gameObject));
		EngineLoop.Run(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TravelListMenu>());
		Assert.IsType<TownStateIdle>(town.State.CurrentState);
		Assert.Equal("", errors.ToString());
	}

	// A finger pressed on a list's row, moved up by dy and lifted, as NGUI sends it: the screen height of watched while
	// the finger is held and after the release.
	internal static (float dragged, float released) DragUp(GameObject row, Transform watched, float dy, Camera camera)
	{
		UICamera.Notify(row, "OnPress", true);
		UICamera.Notify(row, "OnDrag", new Vector2(0f, dy));
		EngineLoop.RunFrame();
		float dragged = camera.WorldToScreenPoint(watched.position).y;
		UICamera.Notify(row, "OnPress", false);
		EngineLoop.RunFrame();
		return (dragged, camera.WorldToScreenPoint(watched.position).y);
	}

	[Fact]
	public void AFollowedPlayersTownIsVisitedAndLeftForTheTownWithItsConstruction()
	{
		TownManager town = OpenTown();
		int house = Place(town, "House", 1).Info.ubId;
		// The default weapons, which the title fetches on a registered player's start, arm the friend's walkers.
		bool armed = false;
		Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, ret => { Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result; armed = true; });
		Assert.True(RunUntil(() => armed));
		TravelListMenu list = OpenTravelList(town, 14);
		// Next lays the second page's first row, Gus's, where Mia's stood.
		Vector3 first = list.transform.Find("List/Grid/0").position;
		Assert.True(UICamera.Click(list.transform.Find("Button Next").gameObject));
		Assert.True(RunUntil(() => !Singleton<UIManager>.I.CommonUI.FrontalCollider && list.transform.Find("Label Page").GetComponent<UILabel>().text == "2/2"));
		Assert.Equal(first, list.transform.Find("List/Grid/0").position);
		// Jon's row, the fourth, stands below the screen; Gus's, dragged up, brings it on, and the release pulls the
		// list back to its last row. Back stands still.
		Camera camera = Singleton<UIManager>.I.UICamera.camera;
		Transform back = list.transform.Find("Button Back"), jon = list.transform.Find("List/Grid/3");
		Vector3 placed = back.position;
		float below = camera.WorldToScreenPoint(jon.position).y;
		Assert.True(below < 0f);
		(float dragged, float released) = DragUp(list.transform.Find("List/Grid/0").gameObject, jon, 500f, camera);
		Assert.Equal(below + 500f, dragged);
		Assert.InRange(released, 0f, dragged - 1f);
		Assert.Equal(placed, back.position);
		Assert.True(UICamera.Click(jon.gameObject));
		Assert.True(RunUntil(() => Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.NowPlayingMode == TownManager.PlayingMode.Odekake && Singleton<TownManager>.I.State.CurrentState is TownStateIdle));
		Assert.Equal(4, Singleton<TownManager>.I.Data.userCityBuildingArr.Count);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/friendinfo user=1 {\"friendUserId\":15}"));

		Tap(Singleton<TownManager>.I, "OdekakeMenu/Button Return");
		Assert.True(RunUntil(() => Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.NowPlayingMode == TownManager.PlayingMode.MyHome && Singleton<TownManager>.I.State.CurrentState is TownStateIdle));
		Assert.Equal(5, Singleton<TownManager>.I.Data.userCityBuildingArr.Count);
		// The house under construction stands again in the town.
		Assert.Contains(Singleton<TownManager>.I.Buildings, o => o.Info.ubId == house);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void AFinishedGoldMinesGoldIsCollectedByATouch()
	{
		TownManager town = OpenTown();
		Building mine = Place(town, "Resource", (int)Building.Type.GoldMine);
		Finish(town, mine);
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		System.Threading.Thread.Sleep(500);
		Assert.True(RunUntil(() => mine.IsAccumulateProduction()));

		TapField(mine);
		Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.status.gold > gold));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/bulkmoneys user=1 {\"ubIds\":[" + mine.Info.ubId + "]}"));
		Assert.False(town.BuildingMenu.gameObject.activeSelf);
		Assert.Equal("", errors.ToString());
	}

	// A producing building of bId full when the town opens: its window reads what the collect then pays into the
	// status's field that held reads. A touch on a building with produce collects it, so it is selected as the touch
	// would select it.
	void TheWindowAtTheTownsEntryShowsWhatTheCollectPays(int bId, Func<UserStatusModel.Param, int> held)
	{
		TownManager town = OpenTown(() =>
		{
			OutGameTests.OpenArea();
			server.Restart(state => state["users"]["1"]["city"]["buildings"].AsArray().Add(new System.Text.Json.Nodes.JsonObject { ["ubId"] = 5, ["bId"] = bId, ["bLevel"] = 1, ["posX"] = 2, ["posZ"] = 2, ["status"] = 1, ["rotation"] = 0, ["updatedTime"] = DateTime.Now.ToString("s"), ["productionTime"] = DateTime.Now.AddMinutes(-10).ToString("o") }));
		});
		Building building = town.Buildings.Find(o => o.Info.ubId == 5);
		building.GetProductionValue(out int now, out int max);
		town.SelectBuilding(building);
		Tap(town, "BuildingMenu/Base/Button Info");
		string production = town.BuildingInfoMenu.transform.Find("Dialog/Production Status/Slider/Label Value").GetComponent<UILabel>().text;
		Tap(town, "BuildingInfo/Dialog/Button Close");

		int before = held(Singleton<GlobalDataManager>.I.m_Player.status);
		TapField(building);
		Assert.True(RunUntil(() => held(Singleton<GlobalDataManager>.I.m_Player.status) > before));
		Assert.Equal(held(Singleton<GlobalDataManager>.I.m_Player.status) - before + "/" + max, production);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void AGoldMinesWindowAtTheTownsEntryShowsWhatTheCollectPays() => TheWindowAtTheTownsEntryShowsWhatTheCollectPays((int)Building.Type.GoldMine, status => status.gold);

	// An aether well (bId 3) pays aether, by its level's addSoul.
	[Fact]
	public void AnAetherWellsWindowAtTheTownsEntryShowsTheAetherTheCollectPays() => TheWindowAtTheTownsEntryShowsWhatTheCollectPays(3, status => status.soul);

	[Fact]
	public void TheMissionBoardOpensTheTownMissionsWhereAMissionsRewardIsTaken()
	{
		TownManager town = OpenTown();
		Building board = town.Buildings.Find(o => o.IsTownMissionBoard());
		TapField(board);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_TownMissionListItem>() != null));
		Assert.False(town.BuildingMenu.gameObject.activeSelf);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/citymission/list"));

		// The board opens the day's missions; the cleared one pays its gold.
		Transform daily = UnityEngine.Object.FindObjectOfType<UI_TownMission>().transform;
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		Assert.True(RunUntil(() => daily.Find("Daily").GetComponentInChildren<UI_TownMissionListItem>() != null));
		Assert.True(UICamera.Click(daily.Find("Daily").GetComponentInChildren<UI_TownMissionListItem>().transform.Find("Sprite BG (Clear)").gameObject));
		ClickDialog("Button OK");
		Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.status.gold == gold + 100));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/citymission/complete user=1 {\"page\":0,\"type\":1,\"ids\":[\"1\"]}"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void AStoredBuildingIsPlacedAgainFromTheShopsStorage()
	{
		TownManager town = OpenTown();
		Building house = Place(town, "House", 1);
		Finish(town, house);
		Store(town, house);
		Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.town.keepList.Count == 1));

		Tap(town, "MainMenu/Button Shop");
		Tap(town, "MainMenu/ShopMenu/Category/Button Storage");
		Tap(town, "MainMenu/ShopMenu/List/Panel/Item(Clone)/Button Build");
		Building placed = town.Buildings.Find(o => o.MoveStateMode == Building.MoveMode.StorageMove);
		Assert.NotNull(placed);
		Tap(town, "BuildingMoveMenu/Buttons/Button Decide");
		Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.town.keepList.Count == 0 && placed.Info != null && placed.Info.ubId > 0));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/move user=1 {\"bId\":1,\"bLevel\":1,"));
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr, o => o.ubId == placed.Info.ubId && o.status == (int)Refer.TownBuildingStatusType.Complecated);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void TwoFlowerBedsAreComposedIntoAFountain()
	{
		TownManager town = OpenTown();
		Building first = Place(town, "Decoration", 5);
		Finish(town, first);
		Building second = Place(town, "Decoration", 5);
		Finish(town, second);

		TapField(first);
		Tap(town, "BuildingMenu/Base/Button Compose");
		Tap(town, "UI_BuildingCompose/Dialog/3_Button/BuildButton_Enable");
		ClickDialog("Button Yes");
		Assert.True(RunUntil(() => town.Buildings.Exists(o => o != null && o.Data.bId == 6)));
		Assert.DoesNotContain(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr, o => o.bId == 5);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr, o => o.bId == 6);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/compose user=1 {\"baseId\":" + first.Info.ubId + ",\"buildingId\":6,"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void ACancelledConstructionLeavesTheTownAndGivesItsGoldBack()
	{
		TownManager town = OpenTown();
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		Building house = Place(town, "House", 1);
		int ubId = house.Info.ubId;

		TapField(house);
		Tap(town, "BuildingMenu/Base/Button Cancel");
		ClickDialog("Button Yes");
		Assert.True(RunUntil(() => house == null && Singleton<GlobalDataManager>.I.m_Player.status.gold == gold));
		Assert.DoesNotContain(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr, o => o.ubId == ubId);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/cancel user=1 {\"ubId\":" + ubId));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void ATownsRockIsTornDownForItsGold()
	{
		TownManager town = OpenTown();
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		Building rock = town.Buildings.Find(o => o.Data.category == (int)Building.BuildType.WALL);
		int ubId = rock.Info.ubId;

		TapField(rock);
		Assert.Equal("50", town.BuildingMenu.transform.Find("Base/Button Destroy/ValueItem/ValueLabel").GetComponent<UILabel>().text);
		Tap(town, "BuildingMenu/Base/Button Destroy");
		Assert.True(RunUntil(() => rock.StateContext.CurrentState is BuildingStateConstructionComplete));
		Assert.Equal(gold - 50, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		TapField(rock);
		Assert.True(RunUntil(() => rock == null));
		Assert.DoesNotContain(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr, o => o.ubId == ubId);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/destroy user=1 {\"ubId\":" + ubId + "}"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void AGateTurnedInItsMenuSendsItsDirectionWhenTheMenuCloses()
	{
		TownManager town = OpenTown();
		Building gate = town.Buildings.Find(o => o.Data.category == (int)Building.BuildType.GATE);

		TapField(gate);
		Tap(town, "BuildingMenu/Base/Button Rotate");
		Assert.Equal(Refer.TownDirectionType.Type1, gate.DirectionType);
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/city/setrotation"));
		TapGround(11, 0);
		Assert.False(town.BuildingMenu.gameObject.activeSelf);
		Assert.True(RunUntil(() => gate.Info.rotation == (int)Refer.TownDirectionType.Type1));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/setrotation user=1 {\"ubId\":[" + gate.Info.ubId + "],\"rotation\":[1]}"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void AFinishedTradePostTradesGoldForACoin()
	{
		TownManager town = OpenTown();
		Building post = Place(town, "House", 9);
		Finish(town, post);
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;

		TapField(post);
		Tap(town, "BuildingMenu/Base/Button TradeShop");
		UI_TradeShopListItem item = null;
		Assert.True(RunUntil(() => (item = UnityEngine.Object.FindObjectOfType<UI_TradeShopListItem>()) != null && !Singleton<UIManager>.I.CommonUI.FrontalCollider));
		Assert.Equal("Gold Coin", item.transform.Find("Label Name").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(item.transform.Find("Button Trade").gameObject));
		ClickDialog("Button Yes");
		ClickDialog("Button OK");
		Assert.Equal(gold - 100, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.stockItems, o => o.iId == 201 && o.num == 1);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/exeshoptrade user=1 {\"id\":1,\"bId\":9,"));

		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_TradeShop>().transform.Find("Button Close").gameObject));
		EngineLoop.Run(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType<UI_TradeShop>());
		Assert.Equal("", errors.ToString());
	}

	// A player whose cards have seen four of their five talks and have one point of love left to their most.
	void OpenTownWithCardsNearTheirMostLove() => OpenTown(() =>
	{
		OutGameTests.OpenArea();
		server.Restart(state =>
		{
			foreach (System.Text.Json.Nodes.JsonNode card in state["users"]["1"]["cards"].AsArray())
			{
				card["love"] = 4;
				for (int i = 0; i < 4; i++)
				{
					card["talkEventName" + i + "Status"] = 2;
				}
			}
		});
	});

	[Fact]
	public void ACitizenWithItsMostLoveAfterItsLastTalkEvolvesThroughTheGiftMenu()
	{
		OpenTownWithCardsNearTheirMostLove();
		TownManager town = Singleton<TownManager>.I;
		TownCharacter citizen = UnityEngine.Object.FindObjectOfType<TownCharacter>();
		int cardId = citizen.Card.cId;

		TapCitizen(citizen);
		Assert.True(RunUntil(() => town.GiftMenu.gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(town.GiftMenu.transform.Find("Button OK").gameObject));
		UI_CharaEvolu evolution = null;
		Assert.True(RunUntil(() => (evolution = UnityEngine.Object.FindObjectOfType<UI_CharaEvolu>()) != null));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/evolution user=1 {\"ucId\":\"" + citizen.Card.UcId + "\"}"));
		Assert.Equal(cardId + 1, town.EvoluCardId);

		// A tap goes back to the town, which tells the evolution.
		Assert.True(UICamera.Click(evolution.gameObject));
		ClickDialog("Button OK");
		Assert.True(RunUntil(() => !Singleton<TownManager>.I.IsEvolu));
		Assert.Equal("", errors.ToString());
	}

	// A citizen awakened once whose state holds the items of its second awakening (costs2) offers it after its seventh
	// talk: the gift menu's second mode with its help button, and the awakening takes the items.
	[Fact]
	public void ACitizenAwakenedOnceAwakensASecondTimeForTheItemsItsStateNames()
	{
		OpenTown(() => OutGameTests.OpenArea(user =>
		{
			JsonNode card = user["cards"][0];
			card["evolveStep"] = 1;
			card["costs2"] = new JsonArray(new JsonObject { ["iId"] = 301, ["name"] = "Soul Stone", ["num"] = 2 });
			for (int i = 0; i < 8; i++)
			{
				card["talkEventName" + i + "Status"] = i < 6 ? 2 : 1;
			}
			user["items"].AsArray().Add(new JsonObject { ["iId"] = 301, ["name"] = "Soul Stone", ["num"] = 3 });
		}));
		TownManager town = Singleton<TownManager>.I;
		TapCitizen(UnityEngine.Object.FindObjectOfType<TownCharacter>());
		Assert.True(RunUntil(() => town.GiftMenu.gameObject.activeInHierarchy));
		Assert.Equal("TOWN_EVO2_TITLE", town.GiftMenu.transform.Find("Label Title").GetComponent<UILabel>().text);
		Assert.Equal("x 2", town.GiftMenu.transform.Find("Items/Item 0/Label Need").GetComponent<UILabel>().text);
		// The help opens its page in the web view, which this build does not have.
		Assert.True(UICamera.Click(town.GiftMenu.transform.Find("Button Help").gameObject));
		Assert.True(town.GiftMenu.gameObject.activeInHierarchy);

		Assert.True(UICamera.Click(town.GiftMenu.transform.Find("Button OK").gameObject));
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_CharaEvolu>() != null));
		Assert.True(town.IsSecondEvolu);
		Assert.Equal(2, (int)town.EvolutionCardAfter.evolveStep);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.stockItems, o => o.iId == 301 && o.num == 1);
		Assert.Equal("", errors.ToString());
	}

	// On a server whose day's bonus is 60 crystals, received from the present box.
	public class WithCrystals : ScreenTest
	{
		public WithCrystals() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": [{\"type\": 5, \"val\": \"60\", \"name\": \"60 Crystals\"}]}")
		{
		}

		static TownManager OpenTown() => TownTests.OpenTown(() => ShopTests.OpenAreaWithPresentsReceived(1));

		[Fact]
		public void AnotherCarpenterIsHiredForCrystals()
		{
			TownManager town = OpenTown();
			Transform menu = town.TownPanel.transform.Find("UI_CarpenterMenu/Menu");
			Assert.Equal("0/1", menu.Find("Label Num").GetComponent<UILabel>().text);
			Assert.Equal("50", menu.Find("Button Add/Label Crystal").GetComponent<UILabel>().text);

			Tap(town, "UI_CarpenterMenu/Menu/Button Add");
			ClickDialog("Button OK");
			Assert.True(RunUntil(() => menu.Find("Label Num").GetComponent<UILabel>().text == "0/2"));
			Assert.Equal(2, Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum);
			Assert.Equal(10, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
			Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/carpenter user=1 {\"nowCarpenterNum\":1,\"nowCrystal\":60}"));
			Assert.Equal("", errors.ToString());
		}

		[Fact]
		public void SkippingAConstructionPaysItsCrystalsAndFinishesIt()
		{
			TownManager town = OpenTown();
			Building house = Place(town, "House", 1);
			Assert.Equal(60, Singleton<GlobalDataManager>.I.m_Player.status.crystal);

			TapField(house);
			Tap(town, "BuildingMenu/Base/Button Complete");
			int need = town.TownPanel.transform.Find("UI_BuildingSkip").GetComponent<BuildingSkipMenu>().GetNeedCristal();
			Tap(town, "UI_BuildingSkip/Button Skip");
			Assert.True(RunUntil(() => house.StateContext.CurrentState is BuildingStateConstructionComplete));
			TapField(house);
			Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == house.Info.ubId).status == (int)Refer.TownBuildingStatusType.Complecated));
			Assert.Equal(60 - need, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
			Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/complete user=1 {\"ubId\":" + house.Info.ubId + ",\"bUseCrystal\":1"));
			Assert.Equal("", errors.ToString());
		}
	}

	// On a server whose state holds a sum mission of the day: a silver chest of two skip tickets and 500 gold, for one
	// other mission received.
	public class WithASumMission : ScreenTest
	{
		public WithASumMission() : base("{\"nextUserId\": 1, \"users\": {}, \"sumTownMissions\": [{\"id\": \"10\", \"type\": 1, \"name\": \"Receive a mission\", \"goal\": 1, \"chest\": 2, \"present\": \"2:8,2,0,9900110:2,500,0,0\"}]}")
		{
		}

		// The day's missions, where the mission's row of the title stands on that background.
		static UI_TownMissionListItem Row(string background, string title)
		{
			UI_TownMissionListItem row = null;
			Assert.True(RunUntil(() => (row = UnityEngine.Object.FindObjectOfType<UI_TownMission>().transform.Find("Daily").GetComponentsInChildren<UI_TownMissionListItem>()
				.FirstOrDefault(item => item.transform.Find(background).gameObject.activeSelf && item.transform.Find(background + "/Label Title").GetComponent<UILabel>().text == title)) != null));
			return row;
		}

		static UI_ItemsDialog ItemsDialog(string title)
		{
			UI_ItemsDialog dialog = null;
			Assert.True(RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<UI_ItemsDialog>()) != null));
			Assert.Equal(title, dialog.transform.Find("Anchor/Label Title").GetComponent<UILabel>().text);
			Assert.Equal(new[] { "×2", "×500" }, dialog.transform.Find("Anchor/Items").GetComponentsInChildren<UI_TownMissionIcon>().Select(icon => icon.transform.Find("m_LabelValue").GetComponent<UILabel>().text));
			return dialog;
		}

		// Its chest shows its rewards (a gold mission's chest takes no tap); once the day's login mission is received, its
		// receipt pays them.
		[Fact]
		public void ASumMissionsChestShowsItsRewardsWhichItsReceiptPays()
		{
			OutGameTests.OpenArea();
			Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button Achievement").gameObject));
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_TownMission>() != null));
			Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_TownMission>().transform.Find("Button Daily").gameObject));
			Assert.False(UICamera.Click(Row("Sprite BG (Clear)", "Log in today").transform.Find("Chest").gameObject));
			Assert.True(UICamera.Click(Row("Sprite BG (Normal)", "Receive a mission").transform.Find("Chest").gameObject));
			Assert.True(UICamera.Click(ItemsDialog("ACHIEVEMENT_CHEST_SILVER").transform.Find("Anchor/Button OK").gameObject));

			Assert.True(UICamera.Click(Row("Sprite BG (Clear)", "Log in today").transform.Find("Sprite BG (Clear)").gameObject));
			ClickDialog("Button OK");
			int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
			Assert.True(UICamera.Click(Row("Sprite BG (Clear)", "Receive a mission").transform.Find("Sprite BG (Clear)").gameObject));
			Assert.True(UICamera.Click(ItemsDialog("ACHIEVEMENT_CHEST_SILVER").transform.Find("Anchor/Button OK").gameObject));
			Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.stockItems.Exists(item => item.iId == 9900110 && item.num == 2)));
			Assert.Equal(gold + 500, Singleton<GlobalDataManager>.I.m_Player.status.gold);
			Assert.Contains(server.Requests, line => line.StartsWith("ajax/citymission/complete user=1 {\"page\":0,\"type\":1,\"ids\":[\"10\"]}"));
			Assert.Equal("", errors.ToString());
		}
	}

	// On a server whose state holds six sum missions of the day: with the day's login, seven rows in the day's list, whose
	// clipped region shows three, in the screen's middle.
	public class WithSevenMissionsOfTheDay : ScreenTest
	{
		public WithSevenMissionsOfTheDay() : base("{\"nextUserId\": 1, \"users\": {}, \"sumTownMissions\": [" + string.Join(", ", Enumerable.Range(1, 6)
			.Select(i => "{\"id\": \"" + (10 + i) + "\", \"type\": 1, \"name\": \"Receive " + i + "\", \"goal\": " + i + ", \"chest\": 1, \"present\": \"1:2,100,0,0\"}")) + "]}")
		{
		}

		// The first row stands on the screen; dragged up, the list stops where its last three rows stand in the region, the
		// last one where a finger meets the list; dragged down, it pulls back to its first.
		[Fact]
		public void TheDaysMissionListIsDraggedToItsLastRowsAndPullsBack()
		{
			OutGameTests.OpenArea();
			Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button Achievement").gameObject));
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_TownMission>() != null));
			Transform missions = UnityEngine.Object.FindObjectOfType<UI_TownMission>().transform;
			Assert.True(UICamera.Click(missions.Find("Button Daily").gameObject));
			Transform list = missions.Find("Daily/List");
			Assert.True(RunUntil(() => list.childCount == 7));
			Assert.Equal(165f, list.GetChild(0).position.y);
			QuestTests.DragAcross(list.gameObject, new Vector2(0f, 1000f));
			Assert.Equal(4 * 165f, list.localPosition.y);
			Assert.Equal(-165f, list.GetChild(6).position.y);
			Camera camera = Singleton<UIManager>.I.SystemGUICamera.camera;
			Assert.True(Physics.Raycast(camera.ScreenPointToRay(camera.WorldToScreenPoint(list.GetChild(6).position + Vector3.right * 200f)), out RaycastHit hit, 1000f, camera.cullingMask));
			Assert.Same(list, hit.collider.transform);
			QuestTests.DragAcross(list.gameObject, new Vector2(0f, -1000f));
			Assert.Equal(0f, list.localPosition.y);
			Assert.Equal("", errors.ToString());
		}
	}
}
