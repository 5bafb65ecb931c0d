/*
 * Response model for the ajax/user/getlanguagelist path, holding a language count and a list of
 * strings that starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageListModel : BaseModel {

	[System.Serializable]
	public class Param {
		public int num;					/// <summary>言語数</summary>
		public List<string> languages = new List<string>();	/// <summary>言語の設定済みフラグ0：未設定 1：設定済み</summary>
	}


	public static string URL = "ajax/user/getlanguagelist";

	public Param result = new Param();
}
