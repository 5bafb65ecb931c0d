/*
 * Describes a Facebook share request and its reply. The model names the kind of result being
 * shared (a new character, a new weapon or a defeated strong enemy) and that result's id, and it
 * receives the share data returned from URL.
 */
using System;

public class FacebookUserShareModel : BaseModel
{
	public enum ShareType
	{
		NEW_CHARACTER = 1,		// 新キャラ
		NEW_WEAPON = 2,			// 新装備
		DEFEAT_EPIC = 3,		// 強敵撃破
	}
	public ShareType shareType;
	public int shareResultId;
	public FacebookUserShareModel.Param result = new FacebookUserShareModel.Param();
	public static string URL = "ajax/user/facebookshare";


	[Serializable]
	public class Param
	{
		public string link;
		public string title;
		public string caption;
		public string description;
		public string picture;
		public string redirect;


		/// <summary>
		/// Joins the six fields with commas in a fixed order. A null field becomes an empty entry,
		/// so the output always has five commas.
		/// </summary>
		public string SerializedParams()
		{
			string[] values = {link, title, caption, description, picture, redirect,};
			return string.Join(",", values);
		}
	}
}
