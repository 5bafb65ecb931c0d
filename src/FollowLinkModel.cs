/*
 * Holds the follow-link reply from URL: link texts, an image name, follow counts and campaign
 * follower numbers. Param turns the server's <BR> markers into newlines for display and builds the
 * texture path for the image.
 */
using System;

public class FollowLinkModel : BaseModel
{
	public FollowLinkModel.Param result = new FollowLinkModel.Param();
	public static string URL = "ajax/friend/followlink";


	public class Param
	{
		public string link = string.Empty;	// link
		public string linkUrl = string.Empty;
		public string imgUrl = string.Empty;
		public int followMaxCnt;
		public int followCnt;
		public string notice = string.Empty;
		public string message = string.Empty;		// メッセージ
		public int openTwitter;		// 公式アカウント

		public CampaignInfo campaignInfo = new FollowLinkModel.CampaignInfo();


		/** @brief 改行を展開した説明文を取得します */
		public string GetDetailText()
		{
			// For example, "A<BR>B" becomes "A", a newline, then "B".
			return this.notice.Replace("<BR>", "\n");
		}
		/** @brief 改行を展開した説明文を取得します */
		public string GetMessage()
		{
			return this.message.Replace("<BR>", "\n");
		}

		/** @brief imgUrlをもとにフィルター絵のパスを作成し返します */
		public string GetImagePath()
		{
			// With an imgUrl of "foo", this returns "TexturesDL/Info/foo.png".
			return string.Format("TexturesDL/Info/{0}.png", this.imgUrl);
		}
	}

	public class CampaignInfo
	{
		public int current;	// 現在のフォロワー数
		public int max;		// 許可されたフォロワー数
	}
}
