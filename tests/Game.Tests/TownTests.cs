using System;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The town through its own managers and menus, with its requests going through NetworkManager to the
// API server stand-in: a building placed and its construction finished, and a building moved.
public class TownTests : ScreenTest
{
	static bool RunUntil(Func<bool> done) => OutGameTests.RunUntil(done);

	// The start to the title, a new player registered, then the out-game scene changes to the town.
	internal static TownManager OpenTown()
	{
		OutGameTests.OpenTitle();
		bool registered = false;
		Singleton<NetworkManager>.I.Request<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, new UserRegisterSendParam(), ret =>
		{
			Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
			Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
			Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
			Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
			registered = ret.Error == App.Network.Error.None;
		});
		Assert.True(RunUntil(() => registered));
		// A cleared quest pays the gold that buildings cost.
		bool paid = false;
		Singleton<NetworkManager>.I.Request<QuestCompleteSendParam, QuestCompleteModel>("ajax/quest/complete", new QuestCompleteSendParam { gold = 1000 }, ret =>
		{
			Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus.after;
			paid = true;
		});
		Assert.True(RunUntil(() => paid));
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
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
}
