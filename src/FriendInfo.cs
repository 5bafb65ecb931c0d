/*
 * Holds one friend's data as sent by the server: follow flags, unread cheer counts, user info and
 * status, and an equipped unit alongside standalone card, weapon and accessory values. The Unit
 * getter fills any unset equipment slot from those standalone values before returning the unit,
 * and small properties expose the int flags as booleans.
 */
using System;

[Serializable]
public class FriendInfo
{
	public bool following;		// フォローしてるか
	public bool follower;		// フォローされてるか
	public int fls;				// 強制リーダースキル
	public int noReadNum;		// 未読の応援通知数
	public int nobodyState;		// 未入力を判定ためのフラグ（0:存在、1:未入力）

	public UserInfoModel.Param userInfo = new UserInfoModel.Param();
	public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	public UnitModel.Param equipment = new UnitModel.Param();
	public CardModel.Param card = new CardModel.Param();
	public WeaponModel.Param weapon = new WeaponModel.Param();
	public AccessoryModel.Param accessory = new AccessoryModel.Param();


	/* フレンド情報がブロック済みかどうか */
	public bool isPermitted = true;
	/* フレンドブロック済み時に表示する文章 */
	public string prohibitMessage = string.Empty;

	/// <summary>
	/// The forced leader skill is on only when fls is exactly 1.
	/// </summary>
	public bool ForceLeaderSkill { get { return this.fls == 1; } }

	public UnitModel.Param Unit
	{
		get
		{
			// 一度もカードなどを装備したことが無い場合、default値を取得する
			if (this.equipment.Card == null || this.equipment.Card.UcId <= 0ul)
			{
				// The getter writes these fallbacks into equipment itself, so later reads see them
				// too. A slot counts as unset when it is null or its id is zero or below.
				this.equipment.Card = card;
			}
			if (this.equipment.Weapon == null || this.equipment.Weapon.UwId <= 0ul)
			{
				this.equipment.Weapon = weapon;
			}
			if (this.equipment.Accessory == null || this.equipment.Accessory.UaId <= 0ul)
			{
				this.equipment.Accessory = accessory;
			}
			return this.equipment;
		}
		set
		{
			this.equipment = value;
		}
	}

	/* フレンド情報がブロック済みかどうか */
	public bool IsPermitted
	{
		get { return this.isPermitted; }
	}

	public bool IsFollowMutual
	{
		get { return this.following && this.follower; }
	}

	public bool IsNobody
	{
		// Any nonzero nobodyState counts as nobody, not just 1.
		get { return (this.nobodyState == 0) ? false : true; }
	}
}
