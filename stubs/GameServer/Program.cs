// Stand-in for the game's API server (not the real server): a plain HTTP server on 127.0.0.1 that
// answers the "ajax/..." requests the game's NetworkManager posts, with JSON in the shape the
// game's models read: {"error": <code>, "result": {...}}. Each player is kept in a small state
// file (state.json beside the program) and is found by the "sid" session cookie that register and
// log-in hand out. A path this stand-in does not know is answered 404, which reaches the game's
// error path.
//
// Run: dotnet run --project stubs/GameServer [port]   (or GAME_SERVER_PORT; default 8780)
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int p) ? p : 8780;
string statePath = Environment.GetEnvironmentVariable("GAME_SERVER_STATE") ?? Path.Combine(AppContext.BaseDirectory, "state.json");
var server = new GameServer(statePath);
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"GameServer listening on http://127.0.0.1:{port}/ (state: {statePath})");
while (true)
{
	HttpListenerContext context = await listener.GetContextAsync();
	try
	{
		server.Handle(context);
	}
	catch (Exception e)
	{
		Console.WriteLine(e.Message);
		try
		{
			context.Response.StatusCode = 500;
		}
		catch (ObjectDisposedException)
		{
		}
	}
	try
	{
		context.Response.Close();
	}
	catch (ObjectDisposedException)
	{
	}
}

// The numbers behind the game's App.Network.Error names that this stand-in answers.
static class Errors
{
	public const int None = 0;
	public const int AuthFailed = 100;
	public const int BanUser = 101;
	public const int Maintenance = 102;
	public const int RegisterRegionInvalid = 105;
	public const int RegisterGoogleValidationFalse = 108;
	public const int WcatLoginDifferentEmailOrPassword = 109;
	public const int WcatNotInputEmail = 110;
	public const int WcatNotInputPassword = 111;
	public const int WcatChangePasswordDifferentNewPasswordConfirm = 112;
	public const int WcatChangePasswordDifferentPassword = 113;
	public const int WcatChangePasswordTooShort = 118;
	public const int WcatChangeSecretQuestionNotInputedSecretAnswer = 119;
	public const int WcatChangeSecretQuestionNotSelected = 120;
	public const int CrystalNotEnough = 128;
	public const int GoldChargeIsNotEnabled = 131;
	public const int QuestNotOpen = 135;
	public const int ItemNotUse = 155;
	public const int TradeItemNotEnough = 157;
	public const int UserSetPasswordDbError = 123;
	public const int UserResetParentPassDbError = 124;
}

class Reply(int error, JsonNode result)
{
	public int Error = error;
	public JsonNode Result = result;
	public string SetSession;
	// Fields a reply carries beside "error" and "result".
	public JsonObject Extra;
}

partial class GameServer
{
	// Weapon types 1..8 in the game's Refer.WeaponType order; a weapon id carries its type in the
	// ten-thousands digit, a card id in the hundred-thousands digit.
	static readonly string[] WeaponTypeNames = { "Sword", "Axe", "Bow", "Rod", "Glove", "Spear", "DoubleSword", "RiderLance" };

	readonly string m_StatePath;
	readonly JsonObject m_State;
	readonly Dictionary<string, Func<JsonObject, JsonObject, Reply>> m_Routes;

	// The town master the game ships (Data/TownMaster.json, copied beside this program): build times.
	readonly JsonObject m_TownMaster;

	public GameServer(string statePath)
	{
		m_StatePath = statePath;
		string townMasterPath = Path.Combine(AppContext.BaseDirectory, "TownMaster.json");
		m_TownMaster = File.Exists(townMasterPath) ? JsonNode.Parse(File.ReadAllText(townMasterPath)).AsObject() : new JsonObject { ["cityBuildingMasterArr"] = new JsonArray() };
		m_State = File.Exists(statePath) ? JsonNode.Parse(File.ReadAllText(statePath)).AsObject() : new JsonObject { ["nextUserId"] = 1, ["users"] = new JsonObject() };
		m_Routes = new()
		{
			["ajax/user/checkregist"] = CheckRegist,
			["ajax/user/regist"] = Register,
			["ajax/regist/authwcat"] = AuthWcat,
			// Sign-in services: no Google account can be validated here.
			["ajax/regist/authgoogle"] = (user, send) => Fail(Errors.RegisterGoogleValidationFalse),
			["ajax/regist/createwcataccount"] = CreateWcatAccount,
			["ajax/regist/changepasswordwcat"] = ChangePassword,
			// Sign-in services: no Google account is linked here, so the current password sent never is its password.
			["ajax/regist/changepasswordgoogle"] = (user, send) => Fail(user == null ? Errors.AuthFailed : Errors.WcatChangePasswordDifferentPassword),
			["ajax/regist/changesecretquestion"] = ChangeSecretQuestion,
			["ajax/regist/reminderwcat"] = ReminderWcat,
			["ajax/user/tutorialsteplog"] = TutorialStepLog,
			["ajax/user/getlanguagelist"] = (user, send) => Ok(new JsonObject { ["num"] = 1, ["languages"] = new JsonArray("1") }),
			["ajax/user/assetbundleversion"] = (user, send) => new Reply(Errors.None, new JsonObject()) { Extra = new JsonObject { ["useSplitBundle"] = false } },
			["ajax/deck/defaultweapon"] = (user, send) => Ok(new JsonObject { ["weapons"] = DefaultWeapons() }),
			["ajax/deck/alllist"] = (user, send) => user == null ? Fail(Errors.AuthFailed) : Ok(Stock(user)),
			["ajax/deck/updateeditdeckstep"] = (user, send) => user == null ? Fail(Errors.AuthFailed) : Ok(new JsonObject()),
			["ajax/deck/updatedeck"] = UpdateDeck,
			["ajax/deck/updateequipment"] = UpdateEquipment,
			["ajax/deck/updateattachment"] = UpdateAttachment,
			["ajax/deck/updateaccessoryfavorite"] = (user, send) => UpdateFavorite(user, send["userAccessoryIds"], "accessories", "uaId"),
			["ajax/deck/sellaccessory"] = DeckSellAccessory,
			["ajax/deck/cardtradelist"] = CardTradeList,
			["ajax/deck/execardtrade"] = ExeCardTrade,
			["ajax/racekiller/master"] = (user, send) => Ok(new JsonObject { ["groups"] = new JsonArray() }),
			["ajax/user/dailybonus"] = DailyBonus,
			["ajax/opinion/post"] = OpinionPost,
			["ajax/present/list"] = PresentList,
			["ajax/present/receive"] = PresentReceive,
			["ajax/serial/list"] = SerialList,
			["ajax/serial/input"] = SerialInput,
			["ajax/user/birthday"] = UserBirthday,
			["ajax/user/setpassword"] = UserSetPassword,
			["ajax/user/resetparentpass"] = UserResetParentPass,
			["ajax/item/sellitemcheckaddition"] = ItemSell,
			["ajax/item/itemshoplist"] = ItemShopList,
			["ajax/item/buyitembycrystal"] = BuyItemByCrystal,
			["ajax/item/useboost"] = UseBoost,
			// Billing: the crystal packs are listed, but no purchase is allowed.
			["ajax/user/purchaseitemlist"] = PurchaseItemList,
			["ajax/gold/canpurchase"] = (user, send) => Fail(Errors.GoldChargeIsNotEnabled),
			["ajax/quest/getdream"] = QuestGetDream,
			["ajax/quest/generate"] = QuestGenerate,
			["ajax/explore/list"] = ExploreList,
			["ajax/explore/updatedeck"] = ExploreUpdateDeck,
			["ajax/explore/start"] = ExploreStart,
			["ajax/explore/shorten"] = ExploreShorten,
			["ajax/explore/complete"] = ExploreComplete,
			["ajax/explore/cancel"] = ExploreCancel,
			["ajax/quest/complete"] = QuestComplete,
			["ajax/quest/dropitemlist"] = QuestDropItemList,
			["ajax/quest/continueone"] = QuestContinue,
			["ajax/quest/continueall"] = QuestContinue,
			["ajax/quest/retire"] = QuestRetire,
			["ajax/quest/talkread"] = QuestTalkRead,
			["ajax/quest/skipcomplete"] = QuestSkipComplete,
			["ajax/area/list"] = AreaList,
			["ajax/world/list"] = (user, send) => Ok(new JsonObject { ["worlds"] = new JsonArray(World(1, user)) }),
			["ajax/quest/eventlist"] = QuestEventList,
			["ajax/user/loginstampget"] = LoginStamp,
			["ajax/crusade/info"] = (user, send) => Ok(new JsonObject { ["eventId"] = CrusadeEventId }),
			["ajax/crusade/event"] = CrusadeEvent,
			["ajax/crusade/cardlist"] = CrusadeCardList,
			["ajax/crusade/generate"] = CrusadeGenerate,
			["ajax/crusade/complete"] = CrusadeComplete,
			["ajax/crusade/continueone"] = CrusadeContinue,
			// A crusade floor's retire ends it unpaid, as a quest's; the player stays on that floor.
			["ajax/crusade/retire"] = QuestRetire,
			["ajax/crusade/reset"] = CrusadeReset,
			["ajax/quest/list"] = QuestList,
			["ajax/city/info"] = OwnCityInfo,
			["ajax/city/build"] = CityBuild,
			["ajax/city/complete"] = CityComplete,
			["ajax/city/move"] = CityMove,
			["ajax/city/keep"] = CityKeep,
			["ajax/city/levelup"] = CityLevelup,
			["ajax/city/greet"] = CityGreet,
			["ajax/city/compose"] = CityCompose,
			["ajax/city/money"] = CityMoney,
			["ajax/city/bulkmoneys"] = CityBulkMoneys,
			["ajax/city/buildcrystal"] = CityBuildCrystal,
			["ajax/city/levelupcrystal"] = CityBuildCrystal,
			["ajax/city/cancel"] = CityCancel,
			["ajax/city/destroy"] = CityDestroy,
			["ajax/city/setrotation"] = CitySetRotation,
			["ajax/city/evolution"] = CityEvolution,
			["ajax/city/carpenter"] = CityCarpenter,
			["ajax/city/script"] = CityScript,
			["ajax/city/endtalkevent"] = CityEndTalkEvent,
			["ajax/city/master"] = (user, send) => Ok(m_TownMaster.DeepClone()),
			["ajax/city/shoplist"] = CityShopList,
			["ajax/city/shoptradelist"] = CityShopTradeList,
			["ajax/city/exeshoptrade"] = CityExeShopTrade,
			["ajax/city/delete"] = CityDelete,
			// The towns a player can visit are those of the players it follows.
			["ajax/city/friendlist"] = FriendFollowList,
			["ajax/city/friendinfo"] = (user, send) => user == null ? Fail(Errors.AuthFailed) : CityInfo(UserById((int?)send["friendUserId"] ?? 0), new JsonObject()),
			["ajax/gacha/info"] = GachaInfo,
			["ajax/gacha/weaponinfo"] = GachaWeaponInfo,
			["ajax/gacha/exe"] = GachaExe,
			["ajax/gacha/weaponexe"] = GachaWeaponExe,
			["ajax/gacha/mapexe"] = GachaMapExe,
			["ajax/gacha/mapweaponexe"] = GachaMapWeaponExe,
			["ajax/deck/getcompoweapondatalist"] = DeckGetCompoWeaponDataList,
			["ajax/deck/compoweapon"] = DeckCompoWeapon,
			["ajax/deck/sellweapon"] = DeckSellWeapon,
			["ajax/deck/updateweaponfavorite"] = (user, send) => UpdateFavorite(user, send["userWeaponIds"], "weapons", "uwId"),
			["ajax/deck/evolveweapon"] = DeckEvolveWeapon,
			["ajax/deck/weapontradelist"] = WeaponTradeList,
			["ajax/deck/exeweapontrade"] = DeckTradeWeapon,
			["ajax/deck/usercarddetail"] = DeckUserCardDetail,
			["ajax/deck/usercarddetailweaponskill"] = DeckUserCardDetailWeaponSkill,
			["ajax/coop/questlist"] = CoopQuestList,
			["ajax/coop/create"] = CoopCreate,
			["ajax/coop/apply"] = CoopApply,
			["ajax/coop/joinnormal"] = CoopJoinNormal,
			["ajax/coop/server"] = CoopServer,
			["ajax/coop/cancel"] = CoopCancel,
			["ajax/coop/publish"] = CoopPublish,
			["ajax/coop/publishlist"] = CoopPublishList,
			["ajax/coop/coopgenerate"] = CoopGenerate,
			["ajax/coop/continueone"] = CoopContinue,
			["ajax/coop/continueall"] = CoopContinue,
			// A member's clear of the room's quest, as quest/complete.
			["ajax/coop/complete"] = QuestComplete,
			["ajax/user/setname"] = UserSetName,
			["ajax/friend/top"] = FriendTop,
			["ajax/friend/followlist"] = FriendFollowList,
			["ajax/friend/followerlist"] = FriendFollowerList,
			["ajax/friend/follow"] = FriendFollow,
			["ajax/friend/unfollow"] = FriendUnfollow,
			["ajax/friend/deletefollower"] = FriendDeleteFollower,
			["ajax/friend/mutualfollow"] = FriendMutualFollow,
			["ajax/friend/followlink"] = FriendFollowLink,
			["ajax/restbonusrefill/info"] = RestBonusRefillInfo,
			["ajax/restbonusrefill/purchaserefill"] = RestBonusRefillPurchase,
			// Sign-in services: no SNS account is linked here, so none offers a log-in reward.
			["ajax/user/snsinfo"] = (user, send) => user == null ? Fail(Errors.AuthFailed) : Ok(new JsonObject { ["infoList"] = new JsonArray() }),
			["ajax/user/setstopper"] = (user, send) => SetStopper(user, 1),
			["ajax/user/resetstopper"] = (user, send) => SetStopper(user, 0),
			["ajax/guild/showmyguild"] = GuildShowMyGuild,
			["ajax/guild/search"] = GuildSearch,
			["ajax/guild/show"] = GuildShowOne,
			["ajax/guild/create"] = GuildCreate,
			["ajax/guild/join"] = GuildJoin,
			["ajax/guild/requestjoin"] = GuildRequestJoin,
			["ajax/guild/edit"] = GuildEdit,
			["ajax/guild/withdraw"] = GuildWithdraw,
			["ajax/guild/approvaljoin"] = GuildApprovalJoin,
			["ajax/guild/delegatemaster"] = GuildDelegateMaster,
			["ajax/guild/delegatesubmaster"] = (user, send) => GuildSetSubMaster(user, send, GuildRoleMember, GuildRoleSubMaster),
			["ajax/guild/removesubmaster"] = (user, send) => GuildSetSubMaster(user, send, GuildRoleSubMaster, GuildRoleMember),
			["ajax/guild/rankinglist"] = GuildRankingList,
			["ajax/guild/rankingrewardlist"] = GuildRankingRewardList,
			["ajax/guild/coopactivity"] = (user, send) => user == null ? Fail(Errors.AuthFailed) : Ok(new JsonObject { ["success"] = 1 }),
			["ajax/board/list"] = BoardList,
			["ajax/board/post"] = BoardPost,
			["ajax/board/guildlist"] = BoardGuildList,
			["ajax/board/guildpost"] = BoardGuildPost,
			["ajax/board/partylist"] = BoardPartyList,
			["ajax/board/scout"] = BoardScout,
			["ajax/board/removescoutrequest"] = BoardRemoveScoutRequest,
			["ajax/board/coopinvite"] = BoardCoopInvite,
			["ajax/citymission/list"] = TownMissionList,
			["ajax/citymission/complete"] = TownMissionComplete,
			["ajax/skilltree/list"] = SkillTreeList,
			["ajax/skilltree/learnskill"] = SkillTreeLearnSkill,
			["ajax/deck/exceed"] = DeckExceed,
		};
	}

	public void Handle(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath.Trim('/');
		string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
		JsonObject send = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body).AsObject();
		JsonObject user = FindUser(context.Request.Cookies["sid"]?.Value);
		Console.WriteLine($"{path} user={(user == null ? "-" : user["userInfo"]["id"])} {body}");

		// The startup download's files: there is no art, so each file is a blank placeholder, an empty answer.
		if (path.StartsWith("assets/"))
		{
			return;
		}
		if (!m_Routes.TryGetValue(path, out var route))
		{
			context.Response.StatusCode = 404;
			return;
		}
		// The rest bonus grows with the time passed: each answer carries it as it stands now.
		if (user != null)
		{
			RestBonus(user);
		}
		// While the state file holds the maintenance flag, every request is answered with the maintenance error.
		Reply reply = (bool?)m_State["maintenance"] == true ? Fail(Errors.Maintenance) : route(user, send);
		Save();
		if (reply.SetSession != null)
		{
			context.Response.Headers.Add("Set-Cookie", "sid=" + reply.SetSession + "; path=/");
		}
		var answer = new JsonObject { ["error"] = reply.Error, ["result"] = reply.Result };
		foreach (var field in reply.Extra ?? new JsonObject())
		{
			answer[field.Key] = field.Value.DeepClone();
		}
		byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write(bytes);
	}

	static Reply Ok(JsonNode result) => new(Errors.None, result);
	static Reply Fail(int error) => new(error, new JsonObject());

	JsonObject Users => m_State["users"].AsObject();

	JsonObject FindUser(string session)
	{
		if (string.IsNullOrEmpty(session))
		{
			return null;
		}
		return Users.Select(u => u.Value.AsObject()).FirstOrDefault(u => (string)u["session"] == session);
	}

	void Save() => File.WriteAllText(m_StatePath, m_State.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

	static string NewToken() => Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();

	// The links that players share, by the names of the game's app arguments: a device that opens one keeps the
	// link's code (its last segment) under the preference key of the same name, which log-in's lKeys hands the game.
	const string AppArgFriendLink = "friendlink";
	const string AppArgInviteToMulti = "invitetomulti";

	static string AppLink(string name, string code) => "app://" + name + "/" + code;

	// The reply of register, check and log-in: the player's info, status (its rest bonus brought to now, as a log-in
	// has no session that counted it) and stock.
	static JsonObject Login(JsonObject user)
	{
		RestBonus(user);
		JsonObject result = Stock(user);
		result["userId"] = user["userInfo"]["id"].DeepClone();
		result["uh"] = user["uh"].DeepClone();
		result["userInfo"] = user["userInfo"].DeepClone();
		result["userStatus"] = user["userStatus"].DeepClone();
		result["isResetUser"] = 0;
		result["enableFollowMatch"] = 1;
		result["isExploreOpen"] = true;
		result["exploreTutorial"] = false;
		result["recommendUpdate"] = false;
		// The app arguments: each link's name and the device's preference key that its code is kept under.
		result["lKeys"] = new JsonArray(AppArgFriendLink + ":" + AppArgFriendLink, AppArgInviteToMulti + ":" + AppArgInviteToMulti);
		result["achievements"] = new JsonArray();
		return result;
	}

	static JsonObject Stock(JsonObject user) => new()
	{
		["cards"] = user["cards"].DeepClone(),
		["weapons"] = user["weapons"].DeepClone(),
		["accessories"] = user["accessories"].DeepClone(),
		["items"] = user["items"].DeepClone(),
		["decks"] = user["decks"].DeepClone(),
	};

	static JsonArray DefaultWeapons()
	{
		var weapons = new JsonArray();
		for (int type = 1; type <= WeaponTypeNames.Length; type++)
		{
			weapons.Add(Weapon(type, "0"));
		}
		return weapons;
	}

	static JsonObject Weapon(int type, string uwId) => InnWeapon(type * 10000 + 1, uwId, 1);

	Reply CheckRegist(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return new Reply(Errors.AuthFailed, new JsonObject { ["recommendUpdate"] = false });
		}
		user["region"] = (int?)send["region"] ?? 0;
		// A player the state file marks banned is refused, with the info that the BAN screen shows.
		return new Reply((bool?)user["banned"] == true ? Errors.BanUser : Errors.None, Login(user));
	}

	Reply Register(JsonObject user, JsonObject send)
	{
		if ((int?)send["region"] < 0)
		{
			return Fail(Errors.RegisterRegionInvalid);
		}
		int id = (int)m_State["nextUserId"];
		m_State["nextUserId"] = id + 1;
		Users[id.ToString()] = user = new JsonObject
		{
			["session"] = NewToken(),
			["uh"] = NewToken(),
			["region"] = (int?)send["region"] ?? 0,
			["userInfo"] = new JsonObject { ["id"] = id, ["name"] = string.Empty, ["languageFlag"] = (int?)send["languageId"] ?? 0, ["justTouchLimit"] = WeaponTypeValues(0) },
			["userStatus"] = new JsonObject { ["level"] = 1, ["exp"] = 0, ["expPrev"] = 0, ["expNext"] = ExpNext(1), ["gold"] = 0, ["crystal"] = 0, ["soul"] = 0, ["deckNo"] = 0, ["maxCost"] = 20, ["maxWeapon"] = 100, ["maxFollow"] = 20, ["bulkdownload"] = true, ["isAccessoryOpen"] = true, ["tutorial"] = new JsonObject { ["step"] = TutorialStep.CreateUser } },
			["cards"] = new JsonArray(),
			["weapons"] = new JsonArray(),
			["accessories"] = new JsonArray(),
			["items"] = new JsonArray(),
		};
		// The starter card's ucId is the next free one among all players' cards; its unit is the deck's first (ueId "1").
		string ucId = NextStockId(user, "cards", "ucId");
		user["cards"].AsArray().Add(StarterCard(ucId));
		user["decks"] = new JsonArray(new JsonObject { ["units"] = new JsonArray(DeckUnit("1", ucId, "0", 0)) });
		return new Reply(Errors.None, Login(user)) { SetSession = (string)user["session"] };
	}

	// An e-mail account call without its e-mail address or password is refused with the error for what is missing.
	static Reply MissingCredentials(string email, string password)
	{
		if (string.IsNullOrEmpty(email))
		{
			return Fail(Errors.WcatNotInputEmail);
		}
		if (string.IsNullOrEmpty(password))
		{
			return Fail(Errors.WcatNotInputPassword);
		}
		return null;
	}

	Reply AuthWcat(JsonObject user, JsonObject send)
	{
		string email = (string)send["email"];
		string password = (string)send["password"];
		Reply missing = MissingCredentials(email, password);
		if (missing != null)
		{
			return missing;
		}
		JsonObject found = Users.Select(u => u.Value.AsObject()).FirstOrDefault(u => (string)u["email"] == email && (string)u["password"] == password);
		if (found == null)
		{
			return Fail(Errors.WcatLoginDifferentEmailOrPassword);
		}
		found["session"] = NewToken();
		return new Reply(Errors.None, Login(found)) { SetSession = (string)found["session"] };
	}

	Reply CreateWcatAccount(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string email = (string)send["email"];
		string password = (string)send["password"];
		Reply missing = MissingCredentials(email, password);
		if (missing != null)
		{
			return missing;
		}
		if (password != (string)send["confirmPassword"])
		{
			return Fail(Errors.WcatChangePasswordDifferentNewPasswordConfirm);
		}
		user["email"] = email;
		user["password"] = password;
		user["secretQuestionType"] = (int?)send["secretQuestionType"] ?? 0;
		user["secretQuestionAnswer"] = (string)send["secretQuestionAnswer"] ?? string.Empty;
		return Ok(user["userInfo"].DeepClone());
	}

	Reply ChangePassword(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string newPassword = (string)send["newPassword"] ?? string.Empty;
		if ((string)send["currentPassword"] != (string)user["password"])
		{
			return Fail(Errors.WcatChangePasswordDifferentPassword);
		}
		if (newPassword.Length < 6)
		{
			return Fail(Errors.WcatChangePasswordTooShort);
		}
		if (newPassword != (string)send["newPasswordConfirm"])
		{
			return Fail(Errors.WcatChangePasswordDifferentNewPasswordConfirm);
		}
		user["password"] = newPassword;
		return Ok(new JsonObject { ["success"] = 1 });
	}

	Reply ChangeSecretQuestion(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		if (((int?)send["secretQuestionType"] ?? 0) <= 0)
		{
			return Fail(Errors.WcatChangeSecretQuestionNotSelected);
		}
		if (string.IsNullOrEmpty((string)send["secretQuestionAnswer"]))
		{
			return Fail(Errors.WcatChangeSecretQuestionNotInputedSecretAnswer);
		}
		user["secretQuestionType"] = (int)send["secretQuestionType"];
		user["secretQuestionAnswer"] = (string)send["secretQuestionAnswer"];
		return Ok(new JsonObject { ["success"] = 1 });
	}

	// The world of this stand-in: areas 1 to 3, each with one location and its quests; quest 2's helpers are
	// the players, the others' is an NPC. Area 3 holds a quest of each rule that a quest's data can give (Quests.json).
	static readonly Dictionary<int, int[]> AreaQuests = new() { [1] = new[] { 1, 2 }, [2] = new[] { 7 }, [3] = new[] { 9, 10, 11, 12, 13, 14 } };

	static JsonObject Quest(int questId, int locationId = 1) => new()
	{
		["questId"] = questId,
		["name"] = "Quest " + questId,
		["locationId"] = locationId,
		["appear"] = 1,
		["questStatus"] = 1,
		["teamBp"] = 100,
		["npc"] = questId == 2 ? new JsonArray() : Npcs(),
	};

	static JsonObject Card(string ucId, int cardId) => WithTalkEvents(cardId, new JsonObject
	{
		["ucId"] = ucId,
		["cId"] = cardId,
		["modelId"] = cardId,
		["name"] = "Hero",
		["rar"] = 1,
		["lv"] = 1,
		["heroFlag"] = 1,
		["hp"] = 100,
		["sp"] = 100,
		["atk"] = 10,
		["def"] = 10,
		["hit"] = 10,
		["agi"] = 10,
		["comboNum"] = 3,
		["asId1"] = 1,
	});

	// A card carries its eight story talks (talkEventName0..7), locked until its story opens them, and the love
	// that its first five talks take (loveMax).
	static JsonObject WithTalkEvents(int cardId, JsonObject card)
	{
		for (int i = 0; i < 8; i++)
		{
			card["talkEventName" + i] = "talk_card_" + cardId + "_" + i;
			card["talkEventName" + i + "Status"] = 0;
		}
		card["loveMax"] = LoveTalkEvents;
		return card;
	}

	Reply QuestGetDream(JsonObject user, JsonObject send) => Ok(new JsonObject
	{
		["card"] = Card("0", 100001),
		["weapon"] = Weapon(1, "0"),
		["quest"] = Quest(1),
	});

	Reply QuestGenerate(JsonObject user, JsonObject send)
	{
		int questId = (int?)send["qid"] ?? 1;
		if (questId != DreamQuestId && !AreaQuests.Values.Any(quests => quests.Contains(questId)) && !EventQuestIds.Contains(questId) && questId != TutorialWalkQuestId && (user == null || !IsExploreMapQuest(user, questId)))
		{
			return Fail(Errors.QuestNotOpen);
		}
		int hard = (int?)send["hard"] ?? 0;
		string token = string.IsNullOrEmpty((string)send["qt"]) ? NewToken() : (string)send["qt"];
		JsonObject generated = Battle(new JsonObject { ["qt"] = token, ["ct"] = NewToken(), ["continueCostList"] = new JsonObject { ["one"] = ContinueCost, ["all"] = ContinueCost } }, questId, hard);
		WithTutorialTalk(user, questId, generated);
		if (user != null)
		{
			user["generatedQuestId"] = questId;
			user["playing"] = new JsonObject { ["qt"] = token, ["questId"] = questId, ["exp"] = QuestExp(questId, hard) };
		}
		return Ok(generated);
	}

	// A cleared quest pays the gold and souls the game reports picking up, and its experience raised by the
	// experience boost, a campaign and a rest-bonus item, with the rewards of GameServer.Rewards.cs; the stock comes
	// back as it now stands, and the result's drops name the items and accessories paid.
	Reply QuestComplete(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject status = user["userStatus"].AsObject();
		PayBp(status, 0);
		JsonNode before = status.DeepClone();
		ClearTutorialQuest(user);
		JsonObject exploreRewards = ExploreMapClear(user);
		status["gold"] = (int)status["gold"] + ((int?)send["gold"] ?? 0);
		status["soul"] = (int)status["soul"] + ((int?)send["soul"] ?? 0);
		JsonArray drops = PayDrops(user, send);
		JsonObject retRewards = QuestGameRewards(user, send);
		JsonArray accessories = DropAccessories(user, (string)send["qt"]);
		JsonObject guildRanking = PayGuildRanking(user, (string)send["qt"]);
		int expBoost = BoostQuestExp(user, (string)send["qt"]);
		int campaign = CampaignQuestExp(user, (string)send["qt"]);
		int restBonus = UseRestBonus(user, (string)send["qt"]);
		JoinAreaClearCard(user, (string)send["qt"]);
		ClearQuest(user, (string)send["qt"]);
		JsonObject result = Stock(user);
		result["hasTownMissionClear"] = HasTownMissionClear(user) ? 1 : 0;
		result["townMissionClearExpire"] = TownMissionClearExpire(user);
		result["isExploreOpen"] = true;
		result["userStatus"] = new JsonObject { ["before"] = before, ["after"] = status.DeepClone(), ["expInfos"] = ExpInfos((int)status["level"]), ["bpInfos"] = BpInfos((int)status["bpLevel"]) };
		result["openBuildList"] = OpenBuildList((int)before["level"], (int)status["level"]);
		result["boostFlag"] = BoostFlag(expBoost, campaign);
		result["restBonusAdditionalPercentage"] = restBonus;
		retRewards["drops"] = new JsonObject { ["getItems"] = drops, ["getAccessories"] = accessories };
		if (guildRanking != null)
		{
			retRewards["guildRankingRewards"] = guildRanking;
		}
		retRewards["exploreRewards"] = exploreRewards;
		result["retRewards"] = retRewards;
		return Ok(result);
	}

	Reply AreaList(JsonObject user, JsonObject send) => Ok(World((int?)send["wid"] ?? 1, user));

	JsonObject World(int worldId, JsonObject user) => new()
	{
		["id"] = worldId,
		["name"] = "World",
		["areas"] = new JsonArray(AreaQuests.Keys.Select(areaId => (JsonNode)new JsonObject { ["areaId"] = areaId, ["name"] = "Area " + areaId, ["isEvent"] = m_State["eventAreaIds"]?.AsArray().Any(id => (int)id == areaId) == true ? 1 : 0, ["hasAreaCleard"] = AreaStatus(user, areaId) == 3, ["questList"] = QuestListOf(user, areaId) }).ToArray()),
	};

	Reply QuestList(JsonObject user, JsonObject send) => AreaQuests.ContainsKey((int?)send["aid"] ?? 1) ? Ok(QuestListOf(user, (int?)send["aid"] ?? 1)) : Fail(Errors.QuestNotOpen);

	JsonObject QuestListOf(JsonObject user, int areaId = 1) => AreaEnd(areaId, new()
	{
		["areaStatus"] = AreaStatus(user, areaId),
		["locations"] = Locations(user, areaId),
		["quests"] = new JsonArray(TutorialOrder(user, AreaQuests[areaId]).Select(questId => (JsonNode)WithHelperFlag(QuestOf(user, questId, areaId))).Concat(TutorialWalkQuests(user, areaId)).ToArray()),
		["areaClear"] = AreaClearOf(user, areaId),
		["friends"] = user == null ? new JsonArray() : Helpers(user),
		["multiFlag"] = 1,
		// The town missions are shown where the player's town has its town mission board (bId 2).
		["showTownMission"] = user != null && City(user)["buildings"].AsArray().Any(b => (int)b["bId"] == 2) ? 1 : 0,
		["mapGachas"] = MapGachas(areaId),
	});

	Reply ReminderWcat(JsonObject user, JsonObject send)
	{
		string email = (string)send["email"];
		if (string.IsNullOrEmpty(email))
		{
			return Fail(Errors.WcatNotInputEmail);
		}
		JsonObject found = Users.Select(u => u.Value.AsObject()).FirstOrDefault(u => (string)u["email"] == email
			&& (int?)u["secretQuestionType"] == (int?)send["secretQuestionType"] && (string)u["secretQuestionAnswer"] == (string)send["secretQuestionAnswer"]);
		if (found == null)
		{
			return Fail(Errors.WcatLoginDifferentEmailOrPassword);
		}
		found["password"] = (string)send["newPassword"];
		return Ok(new JsonObject { ["success"] = 1 });
	}

	// The steps the game logs are kept in the order they come; the tutorial's step itself moves where a stage is done.
	Reply TutorialStepLog(JsonObject user, JsonObject send)
	{
		if (user != null)
		{
			if (user["tutorialStepLog"] == null)
			{
				user["tutorialStepLog"] = new JsonArray();
			}
			user["tutorialStepLog"].AsArray().Add((int?)send["step"] ?? 0);
			// Step 2 ends the startup download: the player is not asked to download again.
			if ((int?)send["step"] == 2)
			{
				user["userStatus"]["bulkdownload"] = false;
			}
		}
		return Ok(new JsonObject());
	}

	// The town: each player's placed buildings, kept under "city" in the player's state. A town
	// starts with its base, the bId 0 building, and its town mission board, bId 2.
	static JsonObject City(JsonObject user)
	{
		if (user["city"] == null)
		{
			var town = new JsonObject { ["ubId"] = 1, ["bId"] = 0, ["bLevel"] = 1, ["posX"] = 5, ["posZ"] = 5, ["status"] = 1, ["rotation"] = 0, ["updatedTime"] = DateTime.Now.ToString("s") };
			var board = new JsonObject { ["ubId"] = 2, ["bId"] = 2, ["bLevel"] = 1, ["posX"] = 8, ["posZ"] = 2, ["status"] = 1, ["rotation"] = 0, ["updatedTime"] = DateTime.Now.ToString("s") };
			// The town's gate, and a rock that blocks the ground until it is torn down.
			var gate = new JsonObject { ["ubId"] = 3, ["bId"] = 8, ["bLevel"] = 1, ["posX"] = 8, ["posZ"] = 8, ["status"] = 1, ["rotation"] = 0, ["updatedTime"] = DateTime.Now.ToString("s") };
			var rock = new JsonObject { ["ubId"] = 4, ["bId"] = 7, ["bLevel"] = 1, ["posX"] = 10, ["posZ"] = 4, ["status"] = 1, ["rotation"] = 0, ["updatedTime"] = DateTime.Now.ToString("s") };
			user["city"] = new JsonObject { ["nextUbId"] = CityFirstBuiltUbId, ["buildings"] = new JsonArray(town, board, gate, rock) };
		}
		return user["city"].AsObject();
	}

	// The ubIds below this one are the buildings every town starts with.
	const int CityFirstBuiltUbId = 5;

	static JsonObject CityBuilding(JsonObject user, int ubId) => City(user)["buildings"].AsArray().Select(b => b.AsObject()).FirstOrDefault(b => (int)b["ubId"] == ubId);

	Reply CityInfo(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject city = City(user);
		if (((int?)send["shipThemeOrder"] ?? -1) >= 0)
		{
			city["shipThemeOrder"] = (int)send["shipThemeOrder"];
		}
		JsonNode region = m_TownMaster["cityRegionMasterArr"]?.AsArray().FirstOrDefault(r => (int)r["id"] == 1);
		// Each finished building's production time so far, which its window counts on from as the collect pays.
		JsonArray buildings = city["buildings"].DeepClone().AsArray();
		foreach (JsonObject building in buildings.Select(b => b.AsObject()).Where(b => (int)b["status"] == 1 && b["productionTime"] != null))
		{
			building["spendTime"] = SpendTime(building).ToString();
		}
		return Ok(new JsonObject
		{
			["regionId"] = 1,
			["carpenterNum"] = (int?)city["carpenterNum"] ?? (int?)region?["carpenterNum"] ?? 1,
			["crystalForCarpenter"] = CarpenterCrystal,
			// Visits, compose and the trade shop are open to every player here.
			["enableFriendCity"] = 1,
			["enableShopList"] = 0,
			["enableUnion"] = 1,
			["isOpenUnion"] = 1,
			["unionOpenLv"] = 1,
			// 0: the town places its buildings one by one (Build), each with its model and info.
			["buildNum"] = 0,
			["shipThemeOrder"] = (int?)city["shipThemeOrder"] ?? 0,
			["userCityBuildingArr"] = buildings,
			["keepList"] = CityKeepList(user).DeepClone(),
			["walkCardArr"] = CityWalkCards(user),
			["isExploreOpen"] = true,
			["townMissionClearExpire"] = TownMissionClearExpire(user),
			["hasTownMissionNew"] = HasTownMissionNew(user) ? 1 : 0,
			["townMissionNewExpire"] = TownMissionNewExpire(user),
		});
	}

	// A building starts at level 1 under construction, for the gold and the time its master level gives.
	Reply CityBuild(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int bId = (int?)send["bId"] ?? 0;
		JsonNode level = MasterLevel(bId, 1);
		if (level == null || !Pay(user, "gold", (int?)level["money"] ?? 0))
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject city = City(user);
		int ubId = (int)city["nextUbId"];
		city["nextUbId"] = ubId + 1;
		var building = new JsonObject
		{
			["ubId"] = ubId,
			["bId"] = bId,
			["bLevel"] = 1,
			["posX"] = (int?)send["posX"] ?? 0,
			["posZ"] = (int?)send["posZ"] ?? 0,
			["status"] = 0,
			["rotation"] = 0,
			["buildRestTime"] = TimeSpan.FromSeconds((int?)level["time"] ?? 0).ToString(),
			["updatedTime"] = DateTime.Now.ToString("s"),
		};
		city["buildings"].AsArray().Add(building);
		JsonObject result = building.DeepClone().AsObject();
		result["userStatus"] = user["userStatus"].DeepClone();
		result["items"] = user["items"].DeepClone();
		result["achievements"] = new JsonArray();
		return Ok(result);
	}

	Reply CityComplete(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject building = CityBuilding(user, (int?)send["ubId"] ?? 0);
		if (building == null)
		{
			return Fail(Errors.AuthFailed);
		}
		// Before its time is up a building is finished only for crystals, one per started minute left.
		int crystal = (int)Math.Ceiling(Math.Max(0, RestSeconds(building)) / (int)m_TownMaster["skipCrystalPerSecond"]);
		if (crystal > 0 && (((int?)send["bUseCrystal"] ?? 0) == 0 || !Pay(user, "crystal", crystal)))
		{
			return Fail(Errors.CrystalNotEnough);
		}
		// A building torn down leaves the town once its time is up.
		if ((int)building["status"] == 2)
		{
			City(user)["buildings"].AsArray().Remove(building);
		}
		Complete(building);
		EndLaterTutorial(user, TutorialStep.TownEnd);
		// A completion pays no experience here, so the player's rank and the buildings it opens stay.
		return Ok(CityChanged(user, new JsonObject { ["regionId"] = 1, ["openBuildList"] = new JsonArray() }));
	}

	Reply CityMove(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject building = CityBuilding(user, (int?)send["ubId"] ?? 0);
		int restNum = 0;
		if (building == null)
		{
			// A stored building is taken out of the storage to the place given.
			JsonObject kept = CityKeepList(user).Select(k => k.AsObject()).FirstOrDefault(k => (int)k["bId"] == ((int?)send["bId"] ?? -1) && (int)k["bLevel"] == ((int?)send["bLevel"] ?? -1));
			if (kept == null)
			{
				return Fail(Errors.AuthFailed);
			}
			kept["num"] = restNum = (int)kept["num"] - 1;
			if (restNum <= 0)
			{
				CityKeepList(user).Remove(kept);
			}
			JsonObject city = City(user);
			building = new JsonObject { ["ubId"] = (int)city["nextUbId"], ["bId"] = (int)kept["bId"], ["bLevel"] = (int)kept["bLevel"], ["rotation"] = 0, ["updatedTime"] = DateTime.Now.ToString("s") };
			city["nextUbId"] = (int)city["nextUbId"] + 1;
			Complete(building);
			city["buildings"].AsArray().Add(building);
		}
		building["posX"] = (int?)send["posX"] ?? 0;
		building["posZ"] = (int?)send["posZ"] ?? 0;
		return Ok(CityChanged(user, new JsonObject { ["buildingInfo"] = building.DeepClone(), ["buildingRestNum"] = restNum }));
	}
}
