/*
 * Extends FriendInfo with hunter, guild member, dummy user and cooperation fields. IsCoop is true
 * for any positive coopType.
 */
using System;

[Serializable]
public class HelperInfo : FriendInfo
{
	public bool adventureFlag;		// ハンターフラグ
	public bool guildMemberFlag;	// ギルド参加フラグ

	public bool dummyUserFlag	= false;	// ダミーユーザーかどうか
	public int coopType			= 0;			// 協力可能な大型の種類	0(非協力)、1(ポイント募集)、2(参加型)

	public bool IsCoop
	{
		get
		{
			return (0 < this.coopType);
		}
	}
}
