using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The e-mail account: registered from the options' account button, logged into on a second device from the
// title's advanced button, its password and secret question changed, and a forgotten password set anew by the
// log-in screen's reminder.
public class EmailAccountTests : ScreenTest
{
	static UI_Common Common => Singleton<UIManager>.I.CommonUI;

	static void Click(Component root, string path)
	{
		Assert.True(UICamera.Click(root.transform.Find(path).gameObject));
	}

	static void Type(Component root, string path, string text)
	{
		root.transform.Find(path).GetComponent<UIInput>().value = text;
	}

	// The player picks the popup's choice of that index.
	static void Choose(Component root, string path, int index)
	{
		UIPopupList popup = root.transform.Find(path).GetComponent<UIPopupList>();
		popup.value = popup.items[index];
	}

	// The dialog that opens shows the message and closes by its OK button.
	static void AnswerDialog(Message.Common_msg message)
	{
		Assert.True(OutGameTests.RunUntil(() => Common.IsOpenDialog()));
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(message), Common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(Common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !Common.IsOpenDialog()));
	}

	// From the named area's menu, the options' account button: the account menu.
	static UI_AccountRegister OpenAccountMenu()
	{
		UI_Menu menu = AccountTests.OpenNamedArea();
		Click(menu, "Button Menu");
		Click(menu, "Common Menu/Button (Option) CommonMenu");
		Click(UnityEngine.Object.FindObjectOfType<UI_Option>(), "Button Account");
		EngineLoop.Run(1);
		return UnityEngine.Object.FindObjectOfType<UI_AccountRegister>();
	}

	// The account menu: hero@example.com is registered with the password secret1 and the third secret question, after
	// a first try without a password is refused.
	static UI_AccountRegister RegisterAccount()
	{
		UI_AccountRegister register = OpenAccountMenu();
		Click(register, "Menu/Button Menu Wcat");
		Type(register, "Wcat/Input Email", "hero@example.com");
		Click(register, "Wcat/Button Wcat OK");
		AnswerDialog(Message.Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE);

		Type(register, "Wcat/Input Password", "secret1");
		Type(register, "Wcat/Input Confirm Password", "secret1");
		Choose(register, "Wcat/Popup Secret Question", 2);
		Type(register, "Wcat/Input Secret Answer", "Tama");
		Click(register, "Wcat/Button Wcat OK");
		AnswerDialog(Message.Common_msg.REGISTER_COMPLETE_ACCOUNT);
		Assert.True(register.transform.Find("Menu").gameObject.activeSelf);
		return register;
	}

	// The title's advanced button on a device that holds no account: the log-in screen's menu.
	static UI_AccountLogin OpenLogin()
	{
		UI_Title title = OutGameTests.OpenTitle();
		Click(title, "Button (btn_advanced)");
		return UnityEngine.Object.FindObjectOfType<UI_AccountLogin>();
	}

	static void LogIn(UI_AccountLogin login, string password)
	{
		Click(login, "Menu/Button Menu Wcat");
		Type(login, "Wcat/Input Email", "hero@example.com");
		Type(login, "Wcat/Input Password", password);
		Click(login, "Wcat/Button Wcat OK");
		AnswerDialog(Message.Common_msg.ACCOUNT_LOGIN_SUCCESS);
	}

	[Fact]
	public void AnAccountRegisteredInTheOptionsLogsInOnASecondDevice()
	{
		RegisterAccount();
		Assert.Single(server.Requests, line => line.StartsWith("ajax/regist/createwcataccount"));

		// The second device: the game starts again with a data folder of its own, which holds no account.
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), "second"));
		LogIn(OpenLogin(), "secret1");
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>() != null));
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_Player.info.id);
		Assert.Equal("Hero", Singleton<GlobalDataManager>.I.m_Player.info.name);
		Assert.Equal(Singleton<GlobalDataManager>.I.m_Account.token, SaveData.GetData<GlobalDataManager.Account>(SaveData.Key.Account).token);
		Assert.Equal("", errors.ToString());
	}

	// The player's last request was ten minutes ago: the e-mail log-in on a second device counts that time, and the
	// area's top menu shows the rest-bonus item it made.
	[Fact]
	public void AnEmailLogInAfterTenMinutesAwayShowsOneRestBonusItem()
	{
		OutGameTests.OpenTitleAfterTutorial(user =>
		{
			user["email"] = "hero@example.com";
			user["password"] = "secret1";
		});
		EngineLoop.Reset();
		FieldTests.EditPlayers(user => user["restBonusCounted"] = DateTime.UtcNow.AddSeconds(-600).ToString("yyyy-MM-dd HH:mm:ss"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), "second"));
		LogIn(OpenLogin(), "secret1");
		Transform top = Singleton<OutGameManager>.I.Menu.transform.Find("m_TopMenu");
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>() != null && top.gameObject.activeInHierarchy));
		Assert.Equal("1", top.Find("m_LabelRestItems").GetComponent<UILabel>().text);
		Assert.Equal("", errors.ToString());
	}

	// The account menu's password button, then the change window: the current password, a new one of six letters,
	// the shortest the game takes, and its confirmation.
	static void ChangePassword(UI_AccountRegister register, string menuButton)
	{
		Click(register, menuButton);
		Type(register, "Change Password/Input Old Password", "secret1");
		Type(register, "Change Password/Input New Password", "abc123");
		Type(register, "Change Password/Input Confirm Password", "abc123");
		Click(register, "Change Password/ButtonChenge");
	}

	// A new password of six letters, the shortest the game takes, and the fifth question with its answer.
	[Fact]
	public void TheAccountsPasswordAndSecretQuestionChange()
	{
		UI_AccountRegister register = RegisterAccount();
		ChangePassword(register, "Menu/Button Menu Wcat Password");
		AnswerDialog(Message.Common_msg.REGISTER_COMPLETE_PASSWORD);
		Assert.False(register.transform.Find("Change Password").gameObject.activeSelf);

		Click(register, "Menu/Button Menu Question");
		Choose(register, "Change Question/Popup Secret Question", 4);
		Type(register, "Change Question/Input Secret Answer", "Pochi");
		Click(register, "Change Question/ButtonChenge");
		AnswerDialog(Message.Common_msg.REGISTER_COMPLETE_QUESTION);
		Assert.False(register.transform.Find("Change Question").gameObject.activeSelf);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/regist/changesecretquestion") && line.Contains("\"secretQuestionType\":5"));
		Assert.Equal("", errors.ToString());
	}

	// Google sign-in is not rebuilt: no Google account is linked, so its password change is refused as a wrong current
	// password, in a dialog that leaves the change window open.
	[Fact]
	public void TheGooglePasswordChangeIsRefused()
	{
		UI_AccountRegister register = OpenAccountMenu();
		ChangePassword(register, "Menu/Button Menu Google Password");
		Assert.True(OutGameTests.RunUntil(() => Common.IsOpenDialog()));
		// The game's OK dialog of a refused input, not its retry dialog of a failed request.
		Assert.False(Common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject.activeSelf);
		Assert.True(UICamera.Click(Common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !Common.IsOpenDialog()));
		Assert.True(register.transform.Find("Change Password").gameObject.activeSelf);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/regist/changepasswordgoogle"));
		Assert.Equal("", errors.ToString());
	}

	// On a server that holds the account, the reminder sets a new password for the right answer to the account's
	// question, and the account logs in with it.
	public class Reminder : ScreenTest
	{
		public Reminder() : base("{\"nextUserId\": 2, \"users\": {\"1\": {\"session\": \"s1\", \"uh\": \"h1\", \"email\": \"hero@example.com\", \"password\": \"secret1\","
			+ " \"secretQuestionType\": 3, \"secretQuestionAnswer\": \"Tama\", \"userInfo\": {\"id\": 1, \"name\": \"Hero\"}, \"userStatus\": {\"level\": 1},"
			+ " \"cards\": [], \"weapons\": [], \"accessories\": [], \"items\": [], \"decks\": []}}}")
		{
		}

		[Fact]
		public void TheReminderSetsANewPasswordThatLogsIn()
		{
			UI_AccountLogin login = OpenLogin();
			Click(login, "Menu/Button Menu Remind");
			Type(login, "Reminder/Input Email", "hero@example.com");
			Choose(login, "Reminder/Popup Secret Question", 2);
			Type(login, "Reminder/Input Secret Answer", "Tama");
			Type(login, "Reminder/Input New Password", "secret9");
			Click(login, "Reminder/Button Remind OK");
			AnswerDialog(Message.Common_msg.REGISTER_COMPLETE_PASSWORD);
			Assert.True(login.transform.Find("Menu").gameObject.activeSelf);

			LogIn(login, "secret9");
			Assert.Equal("Hero", Singleton<GlobalDataManager>.I.m_Player.info.name);
		}
	}
}
