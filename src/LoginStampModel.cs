/*
 * Models the login stamp response from ajax/user/loginstampget. Each LoginStampInfo packs its
 * payload into a comma-separated val string, and its typed getters choose a field by BonusType,
 * returning -1 when the type does not match or the field is missing or not numeric.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class LoginStampModel : BaseModel
{
	public static string URL = "ajax/user/loginstampget";

	[System.Serializable]
	public class Param {
		/// <summary>実績達成数</summary>
		public int totalStampCount;
		/// <summary>スタンプ全て集めた時に表示するメッセージ</summary>
		public string description;
		/// <summary>累計ログイン回数</summary>
		public int totalLoginCount;
		/// <summary>現在のログイン特別表示回数表示フラグに従う</summary>
		public bool isShowTotalLoginCount;
		/// <summary>スタンプ情報リスト</summary>
		public List<LoginStampInfo> loginStampList = new List<LoginStampInfo>();
		/// <summary>ログイン特別イベント情報</summary>
		public DailyBonusModel.GetBonus getLoginBonus = new DailyBonusModel.GetBonus();
	}

	public class LoginStampInfo
	{
		/// <summary>
		/// Values start at 1, so Gold is 2 and Soul is 9; type 0 matches no member.
		/// </summary>
		public enum TypeIndex {
			Card = 1,
			Gold,
			Eather,
			Mate,
			Crystal,
			Weapon,
			Building,
			Item,
			Soul,
		}
		/// <summary>スタンプ番号</summary>
		public int number;
		/// <summary>配布タイプ (*1プレゼントボックスに入るアイテム/*2string.Format(CARD_GACHA_URL, param.val)で遷移するURL)</summary>
		public int type;
		/// <summary>追加値・・・配布タイプによって値を追加する (アイテム=int型(*1・・・アイテムマスター「i_m」), キャラ=int'param.val'型(*2遷移URL) '1':通常カードガチャ, '2':限定カードガチャ、 武器=int型(*1・・・武器マスター「w_m」))</summary>
		public string val;

		public TypeIndex BonusType {
			get{ return (TypeIndex)type; }
			set{ type = (int)value; }
		}

		public int Num {
			get{ 
				// Item takes the second val field, Card, Weapon and Building always give 1, and
				// other types parse all of val; Item with val 1001,3 gives 3, while Gold with val
				// 500,2 fails to parse and gives 1.
				switch( BonusType ){
				case TypeIndex.Item:
					return this.getVal1();
				case TypeIndex.Card:
				case TypeIndex.Weapon:
				case TypeIndex.Building:
					return 1;
				default:
					return this.getVal();
				}
			}
		}

		/// <summary>
		/// ID getters read the first val field and rarity getters the second, each only for its own
		/// type; Card with val 12,4 gives cId 12, cRarity 4 and wId -1.
		/// </summary>
		public int cId {
			get{ 
				switch( BonusType ){
				case TypeIndex.Card:
					return this.getVal0();
				}
				return -1;
			}
		}
		public int cRarity {
			get{ 
				switch( BonusType ){
				case TypeIndex.Card:
					return this.getVal1();
				}
				return -1;
			}
		}
		public int wId {
			get{ 
				switch( BonusType ){
				case TypeIndex.Weapon:
					return this.getVal0();
				}
				return -1;
			}
		}
		public int wRarity {
			get{ 
				switch( BonusType ){
					case TypeIndex.Weapon:
						return this.getVal1();
				}
				return -1;
			}
		}
		public int iId {
			get{ 
				switch( BonusType ){
					case TypeIndex.Item:
					return this.getVal0();
				}
				return -1;
			}
		}
		public string buildingModelId {
			get{ 
				switch( BonusType ){
				case TypeIndex.Building:
					// Returns the second field as raw text; an empty val or one without a comma
					// gives an empty string.
					if(string.IsNullOrEmpty(this.val))break;
					var strings = this.val.Split( new char[]{','} );
					if(strings.Length>1)return strings[1];
					break;
				}
				return string.Empty;
			}
		}
		private int getVal(int defaultValue=1) {
			if(string.IsNullOrEmpty(this.val))return defaultValue;
			int parsedValue = defaultValue;
			if (Int32.TryParse(this.val, out parsedValue))
            {
				return parsedValue;
			}
			return defaultValue;
        }
		private int getVal0() {
			if(string.IsNullOrEmpty(this.val))return -1;
			var strings = this.val.Split( new char[]{','} );
			int parsedValue = 0;
			if (Int32.TryParse(strings[0], out parsedValue))
			{
				return parsedValue;
			}
			return -1;
		}
		private int getVal1() {
			if(string.IsNullOrEmpty(this.val))return -1;
			var strings = this.val.Split( new char[]{','} );
			int parsedValue = 0;
            // The length check keeps a val without a comma from indexing past the array, so it
            // returns -1 instead.
            if ((strings.Length > 1) && Int32.TryParse(strings[1], out parsedValue))
            {
				return parsedValue;
			}
			return -1;
		}
	}

	/// <summary>パラメーター</summary>
	public Param result = new Param();

}
