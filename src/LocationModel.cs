/*
 * Describes one map location: identity, background image, position, icon settings, prerequisites,
 * an optional epic and a next-available timestamp. The time properties chain: nat becomes a
 * DateTime, RemainingTime subtracts the global current time from it, and IsAvailable tests whether
 * that span is negative. Path helpers build asset paths from bgImg.
 */
using System;
using UnityEngine;

public class LocationModel : BaseModel {
	public Param result = new Param ();

	[System.Serializable]
	public class Param
	{
		public const string LOCATION_PREFAB_DIR = "Location/Prefabv2/";

		///<summary>[NotNull] ロケーションID</summary>
		public int locationId;

		///<summary>[NotNull] ロケーション名</summary>
		public string name = string.Empty;

		///<summary>[NotNull] ロケーション画像</summary>
		public string bgImg = string.Empty;

		///<summary>[NotNull] X座標</summary>
		public float posX;

		///<summary>[NotNull] Y座標</summary>
		public float posY;

		///<summary>[NotNull] icon名</summary>
		public string iconName = string.Empty;

		///<summary>[NotNull] icon形状調整値</summary>
		public float iconScale = 1;

		///<summary>[NotNull] ニュースURL</summary>
    	public string newsUrl = string.Empty;

        ///<summary>[NotNull] 前提 ロケーションID</summary>
        public int prevLocationId;

		///<summary>[NotNull] 秘密拠点フラグ 0:解放 1:未解放</summary>
        public int secretFlag;

		///<summary>[NotNull] アイコンの重なり順</summary>
		public int iconDepth = -1;

		///<summary>[NotNull] ブレイブポイントレベル</summary>
		public int lockBpLv;

		///<summary>[NotNull] ブレイブポイント名</summary>
		public string lockBpName;

		///<summary>[AllowNull] ロケーションエピック</summary>
		public LocationEpicModel epic;

		/// <summary>
		/// 次回利用可能時刻(UNIX EPOCH時間)
		/// </summary>
		public int nat;

		public DateTime NextAvailableTime
		{
			get
			{
				// Treats nat as seconds after GlobalDataManager.UnixEpoch, so nat 60 gives one
				// minute past that epoch.
				return GlobalDataManager.UnixEpoch.AddSeconds( nat );
			}
		}

		public TimeSpan RemainingTime
		{
			get
			{
				var diff = (NextAvailableTime - Singleton<GlobalDataManager>.I.m_CurrentTime);
				return diff;
			}
		}

		public bool IsAvailable
		{
			// Strictly negative: at the exact next available moment the location still counts as
			// unavailable.
			get{ return RemainingTime.TotalSeconds < 0; }
		}

		public Vector2 Pos
		{
			get
			{
				return new Vector2(posX, posY);
			}
			// The int cast truncates toward zero, so x 3.7 stores 3 and x -2.5 stores -2, while
			// posX itself stays a float.
			set
			{
				/// 変換させるので少数を切り捨てる
				posX = (int)value.x;
				posY = (int)value.y;
			}
		}

		public string GetImageAssetPath(){
            return string.Format("Location/{0}.png", bgImg);
        }

		public string GetPrefabAssetPath(){
			return string.Format("{0}{1}.prefab", LOCATION_PREFAB_DIR, this.bgImg);
		}

		public bool IsSecret()
		{
			return this.secretFlag != 0;
		}
		public bool IsEpic()
		{
			return epic != null;
		}

		public bool IsEventBgImage()
		{
			// Matches the substring anywhere in bgImg; the default empty bgImg never matches.
			return bgImg.Contains("a_bg_eq");
		}

		///<summary> 0:個人探索 1:マルチプレイ可 </summary>
		public int hasCoopFlag;
		public bool IsHasCoopFlag()
		{
			// Only the value 1 counts; any other number, including 2, returns false.
			if(hasCoopFlag == 1)return true;
			return false;
		}
	}
}
