/*
 * Static helpers that turn guild data into display values: the flag sprite and colour, localised
 * text for accept type, role and country, a member count string, and length checks for guild name,
 * description and search words. Localised text comes from MessageManager; country names come from
 * the static m_CountryInfoList, which must be assigned elsewhere before GetCountryString can
 * return any name. Values outside the known cases fall back to an empty string or opaque white.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------
//	ギルド情報から見た目系を算出するヘルパー.
//--------------------------------------
public class GuildInfoHelper
{
	/*-------------------------------------------------------------------*/
	/* ENUMS */

	/// <summary>
	/// ギルドのイベント状態
	/// </summary>
	public enum GuildEventStatus
	{
		NotOpen = 0,			///< なし
		Open,					///< 受付中
		Counting,				///< エントリー受付完了、設置数カウント中
		Finished				///< エントリー受付完了＋設置数カウント終了
	}

	/*-------------------------------------------------------------------*/
	/* CONSTANTS */

	/// <summary>
	/// フラグの色の数
	/// </summary>
	public const int GUILD_FLAG_COLOR_NUM = 9;

	/// <summary>
	/// フラグのデザインの数
	/// </summary>
	public const int GUILD_FLAG_DESIGN_NUM = 17;

	/// <summary>
	/// フラグのアクセサリの数
	/// </summary>
	public const int GUILD_FLAG_ACCESSORY_NUM = 7;

	/// <summary>
	/// Inclusive limit in CheckGuildName: 15 characters pass, 16 fail.
	/// </summary>
	private const int GUILD_NAME_MAX_LENGTH = 15;
	private const int GUILD_DESCRIPTION_MAX_LENGTH = 100;
	
	/// <summary>
	/// Inclusive minimum in CheckGuildSearch: 2 characters pass, 1 fails, and an empty string
	/// fails.
	/// </summary>
	private const int GUILD_SEARCH_MIN_LENGTH = 2;

	/// <summary>
	/// Stays null until assigned; while null, GetCountryString returns an empty string for every
	/// id.
	/// </summary>
	public	static List<CountryInfoModel> m_CountryInfoList = null;				//	国IDリスト.
	public	static int	m_CountryDefaultValue	= 1;			//	日本.

	/// <summary>
	/// フラグの画像名を取得する
	/// </summary>
	public static string GetFlagSpriteName( int flagType )
	{
		// flagType is not read, so every flag type gets the same sprite.
		return "icn_flag_guild";
	}

	/// <summary>
	/// フラグの色のカラーコードを取得する
	/// </summary>
	public static Color GetFlagColor( int colorType )
	{
		// Types 1 through 9 match GUILD_FLAG_COLOR_NUM; 0, negatives or anything above 9 give
		// opaque white.
		switch( colorType ) {
		case 1: return new Color( 0.906f, 0.302f, 0.302f, 1.0f );
		case 2: return new Color( 1.0f, 0.816f, 0.212f, 1.0f );
		case 3: return new Color( 0.208f, 0.463f, 0.953f, 1.0f );
		case 4: return new Color( 0.522f, 0.263f, 0.749f, 1.0f );
		case 5: return new Color( 0.153f, 0.616f, 0.882f, 1.0f );
		case 6: return new Color( 0.122f, 0.639f, 0.184f, 1.0f );
		case 7: return new Color( 0.910f, 0.439f, 0.098f, 1.0f );
		case 8: return new Color( 0.161f, 0.227f, 0.380f, 1.0f );
		case 9: return new Color( 0.157f, 0.157f, 0.157f, 1.0f );
		}

		return new Color( 1, 1, 1, 1 );
	}

	/// 加入設定名称を取得する
	public static string GetAcceptTypeString( GuildInfoModel.GuildAcceptType acceptType )
	{
		// Every case assigns cm and the default returns early, so cm is always set when GetMessage
		// is called.
		Message.Common_msg cm;
		switch( acceptType ) {
		case GuildInfoModel.GuildAcceptType.Public:		cm = Message.Common_msg.GUILD_ACCEPTTYPE_PUBLIC; break;
		case GuildInfoModel.GuildAcceptType.Approve:	cm = Message.Common_msg.GUILD_ACCEPTTYPE_APPROVE; break;
		case GuildInfoModel.GuildAcceptType.Private:	cm = Message.Common_msg.GUILD_ACCEPTTYPE_PRIVATE; break;
		default:
			return string.Empty;
		}

		return Singleton<MessageManager>.I.GetMessage(cm);
	}

	// 活動地域名を取得する.
	public static string GetCountryString( int country )
	{
		// Linear scan in list order; if ids repeat, the first match wins.
		if( m_CountryInfoList != null ) {
			foreach( CountryInfoModel info in m_CountryInfoList ) {
				if( info.id == country ) {
					return info.name;
				}
			}
		}

		return string.Empty;
	}

	/// ギルド所属役職名を取得する
	public static string GetUserGuildRoleString( UserGuildInfoModel.UserGuildRole userGuildRole, bool isAce )
	{
		// Member and any other role leave this empty, so only the ace part can appear.
		string roleName = string.Empty;

		switch( userGuildRole ) {
		case UserGuildInfoModel.UserGuildRole.Master:		roleName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_MASTER); break;
		case UserGuildInfoModel.UserGuildRole.SubMaster:	roleName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_SUBMASTER); break;
		}

		// The slash only joins two parts: Master with ace gives master text, "/", then ace text;
		// Member with ace gives ace text alone.
		if( isAce && !string.IsNullOrEmpty( roleName ) ) {
			roleName += "/";
		}

		if( isAce ) {
			roleName += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_ACE);
		}

		return roleName;
	}

	/// ギルド役職の表示名を取得する.
	public static string GetUserGuildRoleTitleString( UserGuildInfoModel.UserGuildRole userGuildRole, bool isAce )
	{
		// Unlike GetUserGuildRoleString, ace only matters for Member, where it replaces the member
		// title; Master and SubMaster ignore it.
		switch( userGuildRole ) {
		case UserGuildInfoModel.UserGuildRole.Member:
			if( isAce ) {
				return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_ACE);
			}
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_MEMBER);

		case UserGuildInfoModel.UserGuildRole.Master:		return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_MASTER);
		case UserGuildInfoModel.UserGuildRole.SubMaster:	return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_SUBMASTER);
		}

		return string.Empty;
	}

	/// メンバー数/最大メンバー数の文字列を取得する
	public static string GetMemberCount( int memberCount, int maxMemberCount )
	{
		// Plain concatenation with no clamping: 12 and 30 give "12/30", and 31 and 30 give
		// "31/30".
		return memberCount + "/" + maxMemberCount;
	}

	/// ギルド名エラーチェック
	public static bool CheckGuildName( string input )
	{
		// Length counts UTF-16 code units, and input must be non-null.
		if( input.Length > GUILD_NAME_MAX_LENGTH ) {
			return false;
		}
		return true;
	}

	/// ギルドの説明エラーチェック
	public static bool CheckGuildDescription( string input )
	{
		if( input.Length > GUILD_DESCRIPTION_MAX_LENGTH ) {
			return false;
		}
		return true;
	}
	
	/// ギルド検索ワード
	public static bool CheckGuildSearch( string input )
	{
		if( input.Length < GUILD_SEARCH_MIN_LENGTH )
		{
			return false;
		}
		return true;
	}
}
