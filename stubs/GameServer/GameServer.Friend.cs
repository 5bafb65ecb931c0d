// Stand-in for the game's API server, the friend routes: each player's follows are the user ids
// kept under "follows" in the player's state; a player's followers are the players whose follows
// hold that player. Any other registered player can be followed. Also the name a player sets,
// which the friend screen waits for.
using System.Text.Json.Nodes;

partial class GameServer
{
	// The numbers behind the game's App.Network.Error names of the friend routes.
	const int ErrFriendFollowerMax = 167;
	const int ErrFriendFollowAlready = 168;
	const int ErrFriendFollowMax = 169;
	const int ErrFriendFollowMe = 170;
	const int ErrFriendMutualFollowMax = 175;
	const int ErrFriendMutualFollowMaxForTarget = 176;

	const int FriendFollowerMax = 100;
	const int FriendPageSize = 10;

	static JsonArray Follows(JsonObject user)
	{
		if (user["follows"] == null)
		{
			user["follows"] = new JsonArray();
		}
		return user["follows"].AsArray();
	}

	static int UserId(JsonObject user) => (int)user["userInfo"]["id"];

	static bool IsFollowing(JsonObject user, int userId) => Follows(user).Any(id => (int)id == userId);

	IEnumerable<JsonObject> Followers(JsonObject user) => Users.Select(u => u.Value.AsObject()).Where(u => IsFollowing(u, UserId(user)));

	JsonObject UserById(int userId) => Users[userId.ToString()]?.AsObject();

	// A player as the game's FriendInfo reads it, seen by user; one without a stock weapon carries its card's type's default.
	static JsonObject FriendInfo(JsonObject user, JsonObject friend) => new()
	{
		["following"] = IsFollowing(user, UserId(friend)),
		["follower"] = IsFollowing(friend, UserId(user)),
		["userInfo"] = new JsonObject { ["id"] = UserId(friend), ["name"] = friend["userInfo"]["name"].DeepClone() },
		["userStatus"] = new JsonObject { ["level"] = friend["userStatus"]["level"].DeepClone(), ["guildId"] = GuildIdOf(friend) },
		["card"] = friend["cards"].AsArray().FirstOrDefault()?.DeepClone() ?? new JsonObject(),
		["weapon"] = friend["weapons"].AsArray().FirstOrDefault()?.DeepClone() ?? Weapon((int)friend["cards"][0]["cId"] / 100000 % 10, "0"),
	};

	// The helpers a quest offers: the players user follows, then the other players, as the game's
	// HelperInfo reads them.
	JsonArray Helpers(JsonObject user)
	{
		var helpers = new JsonArray();
		foreach (JsonObject helper in Users.Select(u => u.Value.AsObject()).Where(u => u != user).OrderBy(u => IsFollowing(user, UserId(u)) ? 0 : 1))
		{
			JsonObject info = FriendInfo(user, helper);
			info["guildMemberFlag"] = GuildIdOf(helper) != 0 && GuildIdOf(helper) == GuildIdOf(user);
			helpers.Add(info);
		}
		if (m_State["noHelperQuests"] != null)
		{
			helpers.Add(new JsonObject { ["nobodyState"] = 1 });
		}
		return helpers;
	}

	// A quest that the state's top-level noHelperQuests lists may be played without a helper (helperFlag): the
	// helpers then end with the no-helper row (nobodyState 1), which the game lists for such a quest only.
	JsonObject WithHelperFlag(JsonObject quest)
	{
		if (m_State["noHelperQuests"]?.AsArray().Any(id => (int)id == (int)quest["questId"]) == true)
		{
			quest["helperFlag"] = 1;
		}
		return quest;
	}

	Reply FriendTop(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		return Ok(new JsonObject
		{
			["followNum"] = Follows(user).Count,
			["followMaxNum"] = (int)user["userStatus"]["maxFollow"],
			["followerNum"] = Followers(user).Count(),
			["followerMaxNum"] = FriendFollowerMax,
		});
	}

	// One page (from 1) of the players that user follows or that follow user.
	Reply FriendList(JsonObject user, JsonObject send, IEnumerable<JsonObject> friends)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		List<JsonObject> all = friends.ToList();
		int page = Math.Max(1, (int?)send["page"] ?? 1);
		var list = new JsonArray();
		foreach (JsonObject friend in all.Skip((page - 1) * FriendPageSize).Take(FriendPageSize))
		{
			list.Add(FriendInfo(user, friend));
		}
		return Ok(new JsonObject
		{
			["pageNumMax"] = Math.Max(1, (all.Count + FriendPageSize - 1) / FriendPageSize),
			["friendInfoList"] = list,
		});
	}

	Reply FriendFollowList(JsonObject user, JsonObject send) => FriendList(user, send, user == null ? null : Follows(user).Select(id => UserById((int)id)).Where(u => u != null));

	Reply FriendFollowerList(JsonObject user, JsonObject send) => FriendList(user, send, user == null ? null : Followers(user));

	Reply FriendFollow(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int friendUserId = (int?)send["friendUserId"] ?? 0;
		JsonObject friend = UserById(friendUserId);
		if (friend == null || friend == user)
		{
			return Fail(ErrFriendFollowMe);
		}
		if (IsFollowing(user, friendUserId))
		{
			return Fail(ErrFriendFollowAlready);
		}
		if (Follows(user).Count >= (int)user["userStatus"]["maxFollow"])
		{
			return Fail(ErrFriendFollowMax);
		}
		if (Followers(friend).Count() >= FriendFollowerMax)
		{
			return Fail(ErrFriendFollowerMax);
		}
		Follows(user).Add(friendUserId);
		return Ok(new JsonObject());
	}

	static void Unfollow(JsonObject user, int userId)
	{
		JsonArray follows = Follows(user);
		JsonNode found = follows.FirstOrDefault(id => (int)id == userId);
		if (found != null)
		{
			follows.Remove(found);
		}
	}

	Reply FriendUnfollow(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		Unfollow(user, (int?)send["friendUserId"] ?? 0);
		return Ok(new JsonObject());
	}

	Reply FriendDeleteFollower(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject follower = UserById((int?)send["friendUserId"] ?? 0);
		if (follower != null)
		{
			Unfollow(follower, UserId(user));
		}
		return Ok(new JsonObject());
	}

	// A friend link: the target, named by its user id as its code, and the player follow each
	// other; a dry run only names the target.
	Reply FriendMutualFollow(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject target = int.TryParse((string)send["targetCode"], out int targetUserId) ? UserById(targetUserId) : null;
		if (target == null || target == user)
		{
			return Fail(ErrFriendFollowMe);
		}
		if (IsFollowing(user, targetUserId) && IsFollowing(target, UserId(user)))
		{
			return Fail(ErrFriendFollowAlready);
		}
		if (!IsFollowing(user, targetUserId) && Follows(user).Count >= (int)user["userStatus"]["maxFollow"])
		{
			return Fail(ErrFriendMutualFollowMax);
		}
		if (!IsFollowing(target, UserId(user)) && Follows(target).Count >= (int)target["userStatus"]["maxFollow"])
		{
			return Fail(ErrFriendMutualFollowMaxForTarget);
		}
		if ((int?)send["dryRun"] != 1)
		{
			if (!IsFollowing(user, targetUserId))
			{
				Follows(user).Add(targetUserId);
			}
			if (!IsFollowing(target, UserId(user)))
			{
				Follows(target).Add(UserId(user));
			}
		}
		return Ok(new JsonObject { ["targetUserId"] = targetUserId, ["targetUserName"] = target["userInfo"]["name"].DeepClone() });
	}

	// The player's own friend link, which carries its code (the player's user id) to another player's device, with
	// the player's follows and followers counted against their maxima; the share message is the link alone.
	Reply FriendFollowLink(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		return Ok(new JsonObject
		{
			["link"] = AppLink(AppArgFriendLink, UserId(user).ToString()),
			["followMaxCnt"] = (int)user["userStatus"]["maxFollow"],
			["followCnt"] = Follows(user).Count,
			["notice"] = "Send your link to a player.<BR>Opened on its device, it follows you and you follow it back.",
			["message"] = "{0}",
			["openTwitter"] = 0,
			["campaignInfo"] = new JsonObject { ["current"] = Followers(user).Count(), ["max"] = FriendFollowerMax },
		});
	}

	// The name a player chose; the reply is the player's info, now marked as named.
	Reply UserSetName(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		user["userInfo"]["name"] = (string)send["name"] ?? string.Empty;
		user["userInfo"]["modiedName"] = 1;
		return Ok(user["userInfo"].DeepClone());
	}
}
