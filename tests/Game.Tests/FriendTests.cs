using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The friend screen as a player reaches it: from the area screen's common menu, once the player has a name.
public class FriendTests : ScreenTest
{
	// Another player, registered and named on the server, who follows the given player.
	static void RegisterFollower(string name, int followUserId)
	{
		using var client = new HttpClient();
		foreach (var (path, body) in new[] { ("ajax/user/regist", "{\"region\":0}"), ("ajax/user/setname", "{\"name\":\"" + name + "\"}"), ("ajax/friend/follow", "{\"friendUserId\":" + followUserId + "}") })
		{
			Assert.Equal(0, (int)GameServerProcess.Post(client, path, body)["error"]);
		}
	}

	internal static string Text(Component root, string path) => root.transform.Find(path).GetComponent<UILabel>().text;

	internal static string[] Names(UI_Friend friend) => friend.GetComponentsInChildren<UI_FriendListItem>().Select(item => Text(item, "Label Name")).ToArray();

	// Clicks and waits until the screen's requests are answered (the game blocks input until then).
	internal static void Click(Component root, string path)
	{
		Assert.True(UICamera.Click(root.transform.Find(path).gameObject));
		Assert.True(OutGameTests.RunUntil(() => !Singleton<UIManager>.I.CommonUI.FrontalCollider));
	}

	internal static void OpenFriendFromTheCommonMenu()
	{
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		Assert.True(UICamera.Click(menu.transform.Find("Button Menu").gameObject));
		Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (Friend) CommonMenu").gameObject));
	}

	// The name prompt sets the name; a follower is followed back from the follower list and then stands on
	// the follow list; unfollow takes it off, deleting the follower empties the follower list, and the
	// quest button leaves the screen.
	[Fact]
	public void AFollowerFollowedBackIsListedAndUnfollowAndDeleteTakeItOff()
	{
		OutGameTests.OpenArea();
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		UI_InputUserName input = UnityEngine.Object.FindObjectOfType<UI_InputUserName>();
		input.transform.Find("Input Name").GetComponent<UIInput>().value = "Hero";
		Assert.True(UICamera.Click(input.transform.Find("Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => data.m_Player.info.IsModiedName));
		RegisterFollower("Rival", data.m_Player.info.id);

		OpenFriendFromTheCommonMenu();
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Friend>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
		UI_Friend friend = UnityEngine.Object.FindObjectOfType<UI_Friend>();
		Assert.True(OutGameTests.RunUntil(() => Text(friend, "Label Page") == "1/1" && !Singleton<UIManager>.I.CommonUI.FrontalCollider));
		Assert.Equal("0/20", Text(friend, "Label Follow Num"));
		Assert.Equal("1/100", Text(friend, "Label Follower Num"));
		Assert.Empty(Names(friend));

		Click(friend, "Button Tab Follower");
		Assert.Equal(new[] { "Rival" }, Names(friend));
		Click(friend.GetComponentInChildren<UI_FriendListItem>(), "Button Root");
		UI_FriendDetail detail = friend.GetComponentInChildren<UI_FriendDetail>();
		Assert.Equal("Rival", Text(detail, "Label Name"));
		Click(detail, "Button Follow");
		Assert.Equal("1/20", Text(friend, "Label Follow Num"));
		Click(friend, "Button Tab Follow");
		Assert.Equal(new[] { "Rival" }, Names(friend));

		Click(detail, "Button UnFollow");
		Assert.Equal("0/20", Text(friend, "Label Follow Num"));
		Assert.Empty(Names(friend));
		Click(friend, "Button Tab Follower");
		Click(friend.GetComponentInChildren<UI_FriendListItem>(), "Button BG");
		Assert.Equal("0/100", Text(friend, "Label Follower Num"));
		Assert.Empty(Names(friend));
		Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());

		Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>() != null));
		Assert.True(friend == null);
	}

	// A device that holds another player's friend-link code, under the key that log-in names, asks at the area
	// whether to follow that player; yes makes the two follow each other. The common menu's mutual-follow button
	// shows this player's own link, which Copy puts on the clipboard.
	[Fact]
	public void AFriendLinksCodeFollowsItsPlayerBackAndTheMenuShowsThePlayersOwnLink()
	{
		using var other = new HttpClient();
		GameServerProcess.Post(other, "ajax/user/regist", "{\"region\":0}");
		GameServerProcess.Post(other, "ajax/user/setname", "{\"name\":\"Linker\"}");
		string link = (string)GameServerProcess.Post(other, "ajax/friend/followlink", "{}")["result"]["link"];
		UI_Title title = OutGameTests.OpenTitleAfterTutorial(user => user["userInfo"]["modiedName"] = 1);
		PlayerPrefs.SetString(GlobalDataManager.APPARGKEY_FRIENDLINK, link.Substring(link.LastIndexOf('/') + 1));
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => SocialTests.DialogSays(Message.Common_msg.MUTUALFOLLOW_CONFIRM)));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => SocialTests.DialogSays(Message.Common_msg.MUTUALFOLLOW_COMPLETE)));
		int me = Singleton<GlobalDataManager>.I.m_Player.info.id;
		foreach (string list in new[] { "ajax/friend/followlist", "ajax/friend/followerlist" })
		{
			Assert.Equal(me, (int)GameServerProcess.Post(other, list, "{\"page\":1}")["result"]["friendInfoList"][0]["userInfo"]["id"]);
		}
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => SocialTests.DialogSays(Message.Common_msg.RECOMMEND_SETTING)));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));

		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		Assert.True(UICamera.Click(menu.transform.Find("Button Menu").gameObject));
		Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (MutualFollow) CommonMenu").gameObject));
		Transform window = null;
		Assert.True(OutGameTests.RunUntil(() => (window = menu.transform.Find("UI_MutualFollow(Clone)/Menu Base")) != null && window.gameObject.activeSelf));
		Assert.True(UICamera.Click(window.Find("Button Copy").gameObject));
		Assert.Equal(link.Substring(0, link.LastIndexOf('/') + 1) + me, GUIUtility.systemCopyBuffer);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// A player without a name gets the locked message instead of the friend screen.
	[Fact]
	public void WithoutANameTheFriendButtonShowsTheLockedMessage()
	{
		OutGameTests.OpenArea();
		OpenFriendFromTheCommonMenu();
		EngineLoop.Run(3);
		Assert.True(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		Assert.Equal(OutGameManager.Scene.Area, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.False(Singleton<OutGameManager>.I.IsChangingScene());
	}
}
