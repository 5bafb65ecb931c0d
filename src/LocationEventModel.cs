/*
 * Models an event location by extending LocationModel.Param with an area ID, expiry text, banner
 * and advertise images and an enable flag. Each instance image getter hands its own field to a
 * static overload, which resolves the asset path through AreaModel.GetEventImageAssetPath, so all
 * event images share one path rule.
 */
using System;
using UnityEngine;

public class LocationEventModel {
	public Param result = new Param ();

	[System.Serializable]
	public class Param : LocationModel.Param
	{
		///<summary>[NotNull] エリアID</summary>
		public int areaId;

		///<summary>[NotNull] 期限切れ表示文</summary>
		public string limitTimeInfo = string.Empty;

		///<summary>[NotNull] 広告用イメージURL</summary>
		public string advertiseImg = string.Empty;

		///<summary>[NotNull] bannerImg</summary>
		public string bannerImg = string.Empty;
		///<summary>[NotNull] 0:イベントロック 1:イベント開放中</summary>
		public int enable = 1;

		/// <summary>
		/// バナー画像取得
		/// </summary>
		public string GetBannerImgPath()
		{
			return GetBannerImgPath( bannerImg );
		}
		/// <summary>
		/// バナー画像取得
		/// </summary>
		public static string GetBannerImgPath(string bannerImg)
		{
			return AreaModel.GetEventImageAssetPath( bannerImg );
		}
		/// <summary>
		/// お知らせ画像取得
		/// </summary>
		public string GetAdvertiseImgPath()
		{
			return GetAdvertiseImgPath( advertiseImg );
		}
		/// <summary>
		/// お知らせ画像取得
		/// </summary>
		public static string GetAdvertiseImgPath(string advertiseImg)
		{
			return AreaModel.GetEventImageAssetPath( advertiseImg );
		}
		public static string GetAdvertiseNotFoundImgPath(){
			// Resolves a fixed asset name through the same advertise image lookup as the other
			// getters.
			return GetAdvertiseImgPath( "a_eqbanner_noevent" );
		}

		public bool IsLockedEvent {
			// Locked only when enable is exactly 0; the field starts at 1, so a value never set
			// counts as open.
			get{ return this.enable == 0; }
		}

		public bool IsAreaChange {
			// Any positive areaId counts as a change; 0 or a negative ID does not.
			get{ return this.areaId > 0; }
		}

		public int GetAreaId {
			get { return this.areaId; }
		}
	}
}
