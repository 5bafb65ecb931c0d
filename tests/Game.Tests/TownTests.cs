using System;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The town through its own managers and menus, with its requests going through NetworkManager to the
// API server stand-in: a building placed and its construction finished, and a building moved.
public class TownTests : ScreenTest
{
	static bool RunUntil(Func<bool> done) => OutGameTests.RunUntil(done);

	// The start to the area screen with a new player, then the menu's town button.
	internal static TownManager OpenTown()
	{
		OutGameTests.OpenArea();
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

	// Places a building as the shop does: built at x, z, in move mode, then Decide sends it to the carpenters.
	static Building Place(TownManager town, int bId, int x, int z)
	{
		Building placed = null;
		town.StartCoroutine(town.Build(1, Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == bId), x, z, 0, b => placed = b));
		Assert.True(RunUntil(() => placed != null));
		town.SetConstructBuilding(placed);
		town.SelectBuilding(placed);
		town.MoveMenu.SendMessage("OnClickDecide");
		Assert.True(RunUntil(() => placed.Info != null && placed.Info.ubId > 0));
		return placed;
	}

	// The build time passes on the clock; the finished building, tapped, reports its completion.
	static void Finish(TownManager town, Building building)
	{
		building.ConstructStartTime = building.ConstructStartTime.AddSeconds(-building.GetBuildingInfo().time);
		Assert.True(RunUntil(() => building.StateContext.CurrentState is BuildingStateConstructionComplete));
		town.SelectBuilding(building);
		Assert.True(RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == building.Info.ubId).status == (int)Refer.TownBuildingStatusType.Complecated));
	}

	[Fact]
	public void APlacedBuildingIsBuiltAndItsConstructionFinishes()
	{
		TownManager town = OpenTown();
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		Building house = Place(town, 1, 3, 3);
		Assert.Equal((int)BuildingModel.Status.Construction, house.Info.status);
		Assert.Equal(gold - house.GetBuildingInfo().money, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr, o => o.ubId == house.Info.ubId);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/build user=1 {\"bId\":1,\"posX\":3,\"posZ\":3}"));

		EngineLoop.Run(10);
		Assert.IsType<BuildingStateConstruction>(house.StateContext.CurrentState);
		Finish(town, house);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/complete user=1 {\"ubId\":" + house.Info.ubId + ","));
	}

	[Fact]
	public void ABuildingDraggedInMoveModeMovesOnDecide()
	{
		TownManager town = OpenTown();
		Building house = Place(town, 1, 3, 3);
		Finish(town, house);

		town.SelectBuilding(house);
		town.BuildingMenu.SendMessage("OnClickMove");
		Assert.Equal(Building.MoveMode.BuildingMove, house.MoveStateMode);
		// Dragged from the building's middle two cells to the left.
		Camera camera = Singleton<CameraManager>.I.root3D;
		Vector3 middle = house.transform.position + new Vector3(Building.GridSize, 0f, Building.GridSize);
		Vector3 from = camera.WorldToScreenPoint(middle);
		Vector3 to = camera.WorldToScreenPoint(middle + new Vector3(-2f * Building.GridSize, 0f, 0f));
		InputFeed.PressMouse(from);
		EngineLoop.RunFrame();
		InputFeed.MoveMouse(to);
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(to);
		EngineLoop.RunFrame();
		Assert.Equal(1, house.PosX);
		Assert.Equal(3, house.PosZ);

		town.MoveMenu.SendMessage("OnClickDecide");
		Assert.True(RunUntil(() => server.Requests.Exists(line => line.StartsWith("ajax/city/move user=1 {\"bId\":-1,\"bLevel\":-1,\"ubId\":" + house.Info.ubId + ",\"posX\":1,\"posZ\":3"))));
		// The town as the server now keeps it has the building at its new place.
		TownModel town2 = null;
		Singleton<NetworkManager>.I.Request<TownModel.ChangeTheme, TownModel>(TownModel.path, new TownModel.ChangeTheme(), ret => town2 = ret);
		Assert.True(RunUntil(() => town2 != null));
		TownModel.BuiltBuildingInfo moved = town2.result.userCityBuildingArr.Find(o => o.ubId == house.Info.ubId);
		Assert.Equal(1, moved.posX);
		Assert.Equal(3, moved.posZ);
	}

	[Fact]
	public void WhileTheOnlyCarpenterBuildsASecondPlacementIsRefused()
	{
		TownManager town = OpenTown();
		Place(town, 1, 3, 3);
		Building flowers = null;
		town.StartCoroutine(town.Build(1, Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == 5), 1, 1, 0, b => flowers = b));
		Assert.True(RunUntil(() => flowers != null));
		town.SetConstructBuilding(flowers);
		town.SelectBuilding(flowers);
		town.MoveMenu.SendMessage("OnClickDecide");
		EngineLoop.Run(10);

		Assert.True(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		Assert.Equal(Building.MoveMode.Construct, flowers.MoveStateMode);
		Assert.Null(flowers.Info);
		Assert.Single(server.Requests.FindAll(line => line.StartsWith("ajax/city/build")));
	}

	static void ClickDialog(string button)
	{
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/" + button).gameObject));
		EngineLoop.Run(2);
	}

	[Fact]
	public void AStoredBuildingLeavesTheMapForTheStorage()
	{
		TownManager town = OpenTown();
		Building house = Place(town, 1, 3, 3);
		Finish(town, house);
		int ubId = house.Info.ubId;

		town.SelectBuilding(house);
		town.BuildingMenu.SendMessage("OnClickInfo");
		Assert.True(RunUntil(() => town.BuildingInfoMenu.gameObject.activeSelf));
		Assert.StartsWith("House", town.BuildingInfoMenu.transform.Find("Dialog/Label Title").GetComponent<UILabel>().text);
		town.BuildingInfoMenu.SendMessage("OnClickStorage");
		ClickDialog("Button Yes");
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
		Building house = Place(town, 1, 3, 3);
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.crystal);

		town.SelectBuilding(house);
		town.BuildingMenu.SendMessage("OnClickComplete");
		BuildingSkipMenu skip = town.TownPanel.transform.Find("UI_BuildingSkip").GetComponent<BuildingSkipMenu>();
		Assert.True(skip.gameObject.activeInHierarchy);
		Assert.True(skip.GetNeedCristal() > 0);
		Assert.Equal(skip.GetNeedCristal().ToString(), skip.transform.Find("Dialog/Label Crystal").GetComponent<UILabel>().text);
		skip.SendMessage("OnClickAction");
		ClickDialog("Button No");

		Assert.IsType<BuildingStateConstruction>(house.StateContext.CurrentState);
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/city/complete"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void ALevelUpConfirmedPaysAndBuildsTheNextLevel()
	{
		TownManager town = OpenTown();
		Building house = Place(town, 1, 3, 3);
		Finish(town, house);
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;

		town.SelectBuilding(house);
		town.BuildingMenu.SendMessage("OnClickLevelUp");
		Assert.True(town.BuildingConfirmMenu.gameObject.activeInHierarchy);
		town.BuildingConfirmMenu.SendMessage("OnButtonOK");
		Assert.True(RunUntil(() => house.Info.bLevel == 2));
		Assert.Equal(2, house.Level);
		Assert.True(house.isStartup);
		Assert.Equal(gold - 300, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/levelup user=1 {\"ubId\":" + house.Info.ubId + "}"));

		Finish(town, house);
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == house.Info.ubId).bLevel);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void TheDecksCardsWalkTheTownAndATappedOneIsGreetedOnceADay()
	{
		TownManager town = OpenTown();
		TownCharacter citizen = UnityEngine.Object.FindObjectOfType<TownCharacter>();
		Assert.NotNull(citizen);
		Assert.Equal(0, citizen.GreetFlag);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.decks[0].units, o => o.Card.UcId == citizen.Card.UcId);

		citizen.OnSelectPlayer();
		Assert.True(RunUntil(() => !town.IsRegulateUI && server.Requests.Exists(line => line.StartsWith("ajax/city/greet user=1 {\"ucId\":\"" + citizen.Card.UcId + "\"}"))));
		Assert.True(RunUntil(() => citizen.Card.love == 1));
		Assert.Equal(1, citizen.GreetFlag);
		citizen.OnSelectPlayer();
		EngineLoop.Run(5);
		Assert.Single(server.Requests.FindAll(line => line.StartsWith("ajax/city/greet")));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void TheRecordButtonShowsThePlayersLimitsAndCloses()
	{
		TownManager town = OpenTown();
		town.MainMenu.SendMessage("OnButtonBrigade");
		UI_BrigadeStatus record = UnityEngine.Object.FindObjectOfType<UI_BrigadeStatus>();
		Assert.NotNull(record);
		Assert.Equal(Singleton<GlobalDataManager>.I.m_Player.status.maxCost + "(+0)", record.transform.Find("Panel Detail/Label Deck Max").GetComponent<UILabel>().text);

		record.SendMessage("OnButtonClose");
		EngineLoop.Run(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType<UI_BrigadeStatus>());
		Assert.Equal("", errors.ToString());
	}

	// Another player, Mia (user 2), whom the player follows; the outing button then lists her town.
	static TravelListMenu OpenTravelList(TownManager town)
	{
		using (var client = new System.Net.Http.HttpClient())
		{
			Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/user/regist", "{\"region\":0}")["error"]);
			Assert.Equal(0, (int)GameServerProcess.Post(client, "ajax/user/setname", "{\"name\":\"Mia\"}")["error"]);
		}
		bool followed = false;
		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>("ajax/friend/follow", new FriendFollowSendParam { friendUserId = 2 }, ret => followed = true);
		Assert.True(RunUntil(() => followed));

		town.MainMenu.SendMessage("OnClickOdekake", town.MainMenu.gameObject);
		TravelListMenu list = UnityEngine.Object.FindObjectOfType<TravelListMenu>();
		Assert.True(RunUntil(() => !Singleton<UIManager>.I.CommonUI.FrontalCollider && list.transform.Find("Grid/0") != null));
		return list;
	}

	[Fact]
	public void TheOutingButtonListsTheFollowedPlayersTowns()
	{
		TownManager town = OpenTown();
		TravelListMenu list = OpenTravelList(town);
		Assert.Equal("Mia", list.transform.Find("Grid/0/Label Name").GetComponent<UILabel>().text);
		Assert.Equal("1/1", list.transform.Find("Label Page").GetComponent<UILabel>().text);

		Assert.True(UICamera.Click(list.transform.Find("Button Back").gameObject));
		EngineLoop.Run(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TravelListMenu>());
		Assert.IsType<TownStateIdle>(town.State.CurrentState);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void AFollowedPlayersTownIsVisitedAndLeft()
	{
		TownManager town = OpenTown();
		Place(town, 1, 3, 3);
		// The default weapons, which the title fetches on a registered player's start, arm the friend's walkers.
		bool armed = false;
		Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, ret => { Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result; armed = true; });
		Assert.True(RunUntil(() => armed));
		TravelListMenu list = OpenTravelList(town);
		Assert.True(UICamera.Click(list.transform.Find("Grid/0").gameObject));
		Assert.True(RunUntil(() => Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.NowPlayingMode == TownManager.PlayingMode.Odekake && Singleton<TownManager>.I.State.CurrentState is TownStateIdle));
		Assert.Single(Singleton<TownManager>.I.Data.userCityBuildingArr);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/city/friendinfo user=1 {\"friendUserId\":2}"));

		GameObject odekakeMenu = Singleton<TownManager>.I.TownPanel.transform.Find("OdekakeMenu").gameObject;
		odekakeMenu.SendMessage("OnClickReturn", odekakeMenu);
		Assert.True(RunUntil(() => Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.NowPlayingMode == TownManager.PlayingMode.MyHome && Singleton<TownManager>.I.State.CurrentState is TownStateIdle));
		Assert.Equal(2, Singleton<TownManager>.I.Data.userCityBuildingArr.Count);
		Assert.Equal("", errors.ToString());
	}
}
