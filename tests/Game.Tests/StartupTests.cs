using System.Linq;
using UnityEngine;
using Xunit;

// The first start of a new player: the startup download fetches the opening files and the tips' pictures from
// the server under its own screen, whose skip button cuts it short; a banned player and a server in maintenance
// stop at the title.
public class StartupTests : ScreenTest
{
	static UI_Common Common => Singleton<UIManager>.I.CommonUI;

	static int FileCount => DownloadFileDefines.FilesOpenning.Length + DownloadFileDefines.FilesTipsImage.Length;

	// A tap on start as a new player: the register, then the download's screen.
	static UI_BulkDownloadInfo StartDownload()
	{
		UI_Title title = OutGameTests.OpenTitle();
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_BulkDownloadInfo>() != null));
		return Object.FindObjectOfType<UI_BulkDownloadInfo>();
	}

	static void AssertDownloadCompleteDialog()
	{
		Assert.True(OutGameTests.RunUntil(() => Common.IsOpenDialog()));
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BULK_DOWNLOAD_COMPLETE), Common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ANewPlayersFirstStartDownloadsEveryFileAndGoesOnToTheDream()
	{
		UI_BulkDownloadInfo info = StartDownload();
		GameObject panel = info.gameObject;
		// The screen's label follows the count on its own next frame.
		UILabel total = info.transform.Find("Label Progress Total").GetComponent<UILabel>();
		Assert.True(OutGameTests.RunUntil(() => Singleton<NetworkManager>.I.BulkDownloadCompleteCount > 0 && total.text.EndsWith("/" + FileCount)));

		AssertDownloadCompleteDialog();
		Assert.Equal(FileCount, Singleton<NetworkManager>.I.BulkDownloadCompleteCount);
		Assert.True(info == null && panel == null);
		Assert.True(UICamera.Click(Common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Dream));
		Assert.Equal(FileCount, server.Requests.Count(line => line.StartsWith("assets/")));
		Assert.Equal(new[] { "{\"step\":1}", "{\"step\":2}", "{\"step\":3}" }, server.Requests.Where(line => line.StartsWith("ajax/user/tutorialsteplog")).Select(line => line.Substring(line.IndexOf('{'))).Take(3));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void TheSkipButtonEndsTheDownloadEarly()
	{
		UI_BulkDownloadInfo info = StartDownload();
		Assert.True(UICamera.Click(info.transform.Find("Button Skip").gameObject));
		AssertDownloadCompleteDialog();
		Assert.InRange(Singleton<NetworkManager>.I.BulkDownloadCompleteCount, 0, FileCount - 1);
	}

	// The device holds the account of player 1, whom the server's state marks banned.
	public class Banned : ScreenTest
	{
		public Banned() : base("{\"nextUserId\": 2, \"users\": {\"1\": {\"session\": \"s1\", \"uh\": \"h1\", \"banned\": true, \"userInfo\": {\"id\": 1}, \"userStatus\": {\"level\": 1},"
			+ " \"cards\": [], \"weapons\": [], \"accessories\": [], \"items\": [], \"decks\": []}}}")
		{
		}

		[Fact]
		public void ABannedPlayerSeesTheBanScreenWithItsIdAndNoStartButton()
		{
			SaveData.SetData(SaveData.Key.Account, new GlobalDataManager.Account { token = "sid=s1" });
			SaveData.Save();
			OutGameTests.Boot();
			Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_BAN>() != null));
			Assert.Equal(1, Object.FindObjectOfType<UI_BAN>().m_UserId);
			OutGameTests.RunUntil(() => false);
			Assert.False(Object.FindObjectOfType<UI_Title>().transform.Find("Button (btn_start)").gameObject.activeSelf);
		}
	}

	public class Maintenance : ScreenTest
	{
		public Maintenance() : base("{\"nextUserId\": 1, \"users\": {}, \"maintenance\": true}")
		{
		}

		// The title's check is answered with the maintenance error: its dialog's OK asks again, and the start button
		// stays hidden meanwhile.
		[Fact]
		public void AServerInMaintenanceShowsItsDialogAtTheTitleAndAsksAgain()
		{
			OutGameTests.Boot();
			Assert.True(OutGameTests.RunUntil(() => Singleton<UIManager>.IsValid() && Common.IsOpenDialog()));
			Assert.Single(server.Requests, line => line.StartsWith("ajax/user/checkregist"));
			Assert.True(UICamera.Click(Common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
			Assert.True(OutGameTests.RunUntil(() => server.Requests.Count(line => line.StartsWith("ajax/user/checkregist")) == 2 && Common.IsOpenDialog()));
			Assert.False(Object.FindObjectOfType<UI_Title>().transform.Find("Button (btn_start)").gameObject.activeSelf);
		}
	}
}
