/*
 * Response model for ajax/present/list with a present count, a page maximum and a present list
 * that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PresentListModel : BaseModel {

	public class Param {
		/// <summary>
		/// プレゼント数
		/// </summary>
		public int userPresentNum;
		/// <summary>
		/// 最大ページ
		/// </summary>
		public int pageNumMax;
		/// <summary>
		/// プレゼント一覧
		/// </summary>
		public List<PresentModel.Param> userPresents = new List<PresentModel.Param>();

		/// <summary>
		/// Read-only alias returning the same list instance as userPresents.
		/// </summary>
		public List<PresentModel.Param> presents {
			get{ return userPresents; }
		}
	}

	public static string URL = "ajax/present/list";

	public Param result = new Param();

}
