using UnityEngine;


/// <summary>
/// Each kind has three prefabs, one per rarityId 0 to 2, matching RARITY_NUMBER; the picking
/// methods read these constants.
/// </summary>
[System.Serializable]
public class LocationGachaModel : BaseModel
{
	/// <summary>
	/// 1601 *****************************************
	/// ガチャのレアリティ毎の0種のキャラクター(さんかくg)
	/// </summary>
	public const string CHARA_GACHA_ASSET_PATH = "OutGame/Area/Map_Gacha_C.prefab";

	/// <summary>
	/// ガチャのレアリティ毎の1種のキャラクター(しかくg)
	/// </summary>
	public const string CHARA_GACHA_ASSET_PATH_2 = "OutGame/Area/Map_Gacha_C2.prefab";

	/// <summary>
	/// ガチャのレアリティ毎の2種のキャラクター(まるg)
	/// </summary>
	public const string CHARA_GACHA_ASSET_PATH_3 = "OutGame/Area/Map_Gacha_C3.prefab";

	/// <summary>
	/// ガチャのレアリティ毎の0種の武器(さんかくg)
	/// </summary>
	public const string WEAPON_GACHA_ASSET_PATH = "OutGame/Area/Map_Gacha_W.prefab";

	/// <summary>
	/// ガチャのレアリティ毎の1種の武器(しかくg)
	/// </summary>
	public const string WEAPON_GACHA_ASSET_PATH_2 = "OutGame/Area/Map_Gacha_W2.prefab";
	/// <summary>
	/// ガチャのレアリティ毎の2種の武器(まるg)
	/// </summary>
	public const string WEAPON_GACHA_ASSET_PATH_3 = "OutGame/Area/Map_Gacha_W3.prefab";

	/// <summary>
	/// ガチャのレアリティ毎の0種のエフェクト(さんかくg)
	/// </summary>
	public const string EFFECT_GACHA_ASSET_PATH = "OutGame/Area/Map_Gacha_effect.prefab";

	/// <summary>
	/// ガチャのレアリティ毎の1種のエフェクト(さんかくg)
	/// </summary>
	public const string EFFECT_GACHA_ASSET_PATH_2 = "OutGame/Area/Map_Gacha_2effect.prefab";

	/// <summary>
	/// ガチャのレアリティ毎の2種のエフェクト(さんかくg)
	/// </summary>
	public const string EFFECT_GACHA_ASSET_PATH_3 = "OutGame/Area/Map_Gacha_3effect.prefab";

	/// <summary>
	/// 種類の数(仮:マスタ未実装)
	/// </summary>
	public const int RARITY_NUMBER = 3;

	[System.Serializable]
	public class Param {
		/// <summary>
		/// ロケーション単位のガチャのID
		/// </summary>
		public int id;
		/// <summary>
		/// ロケーションID
		/// </summary>
		public int locationId;
		/// <summary>
		/// ガチャの種類(0:ユニットリミテッドガチャ 1:武器リミテッドガチャ)
		/// </summary>
		public int gachaType;
		/// <summary>
		/// レアリティ(0:★3 1:★4 2:★5)
		/// </summary>
		public int rarityId;
		/// <summary>
		/// X座標
		/// </summary>
		public float posX;
		/// <summary>
		/// Y座標
		/// </summary>
		public float posY;
		/// <summary>
		/// スケール
		/// </summary>
		public float scale;
		/// <summary>
		/// 場所名
		/// </summary>
		public string locationName;


		/// <summary>
		/// 1601 *****************************************
		///   仮実装
		///  キャラクターのガチャかどうかを取得する
		/// </summary>
		/// <returns>bool.</returns>
		public bool isCharacter()
		{
			// True only for gachaType 0.
			return gachaType == 0;
		}

		/// <summary>
		/// 1601 *****************************************
		///  仮実装
		///  武器のガチャかどうかを取得する
		/// </summary>
		/// <returns>bool.</returns>
		public bool isWeapon()
		{
			// Only gachaType 1 counts, so other non-zero values make both isCharacter and isWeapon
			// false.
			return gachaType == 1;
		}

		/// <summary>
		/// 1601 *****************************************
		///  仮実装
		///  表示するプレファブへのアクセスを取得する
		/// </summary>
		/// <returns>string.</returns>
		public string getPrefabString()
		{
			// Any gachaType other than 0, not just 1, falls through to the weapon prefabs below.
			if(isCharacter()){
				// rarityId 1 and 2 pick the _2 and _3 prefabs; 0 and any out-of-range id use the
				// base one.
				switch (rarityId) {
				case 1:
					return CHARA_GACHA_ASSET_PATH_2;
				case 2:
					return CHARA_GACHA_ASSET_PATH_3;
				default:
					return CHARA_GACHA_ASSET_PATH;
				}
			}else{
				switch (rarityId) {
				case 1:
					return WEAPON_GACHA_ASSET_PATH_2;
				case 2:
					return WEAPON_GACHA_ASSET_PATH_3;
				default:
					return WEAPON_GACHA_ASSET_PATH;
				}


			}
		}

		/// <summary>
		/// 1601 *****************************************
		///  プレファブへのアクセスを取得する(エフェクト専用)
		/// </summary>
		/// <returns>string.</returns>
		public string getEffectPrefabString()
		{
			// The effect prefab depends on rarityId alone, with the same fallback; gachaType does
			// not affect it.
			switch (rarityId) {
			case 1:
				return EFFECT_GACHA_ASSET_PATH_2;
			case 2:
				return EFFECT_GACHA_ASSET_PATH_3;
			default:
				return EFFECT_GACHA_ASSET_PATH;
			}
		}
	}
}
