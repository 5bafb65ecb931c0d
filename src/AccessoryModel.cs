/*
 * One accessory: its ids, rarity, sale price, the parameters it adds to the card that wears it,
 * up to three automatic skills, and the paths of its images, which are built from the accessory
 * id as the weapon's are.
 */
using System;

public class AccessoryModel : BaseModel
{
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Kept as a decimal string like the weapon's uwId; UaId reads it as a number.
		/// </summary>
		public string uaId = 0.ToString();		// ユーザーアクセサリーID
		public int aId;							// アクセサリーID
		public int nameId;
		public string name = string.Empty;
		public int rar;							// レアリティ
		public int sMoney;						// 売却額
		public bool favorite;

		// 装備したカードに加わるパラメーター
		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int hit;

		public int sId1;
		public int sType1;
		public int sDType1;
		public string sName1 = string.Empty;
		public string sDesc1 = string.Empty;

		public int sId2;
		public int sType2;
		public int sDType2;
		public string sName2 = string.Empty;
		public string sDesc2 = string.Empty;

		public int sId3;
		public int sType3;
		public int sDType3;
		public string sName3 = string.Empty;
		public string sDesc3 = string.Empty;

		public UInt64 UaId
		{
			// UInt64.Parse throws on an empty, negative or non-numeric uaId.
			get { return UInt64.Parse(this.uaId); }
			set { this.uaId = value.ToString(); }
		}

		public int rarity
		{
			get { return this.rar; }
			set { this.rar = value; }
		}

		public string GetImagePath()
		{
			return AccessoryModel.GetImagePath(this.aId);
		}

		public string GetThumbnailImagePath()
		{
			return AccessoryModel.GetThumbnailImagePath(this.aId);
		}

		public string GetRarityStarSpriteName()
		{
			return string.Format("icn_raritystar_{0:00}", this.rarity);
		}
	}

	public Param result = new Param();

	public static string GetImagePath(int accessoryId)
	{
		return string.Format("Accessory/Textures/acc_{0:D8}.png", accessoryId);
	}

	public static string GetThumbnailImagePath(int accessoryId)
	{
		return string.Format("Accessory/ThumbnailTextures/acc_{0:D8}.png", accessoryId);
	}
}
