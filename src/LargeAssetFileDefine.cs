/*
 * Keeps a fixed list of asset paths marked as large. IsLargeFile walks the list and returns true
 * only on an exact, case-sensitive string match, so a path that differs in case, prefix or
 * separator returns false.
 */
using UnityEngine;

public class LargeAssetFileDefine {
	public static string[] Files = {
		// マイルーム
		"OutGame/MyRoom/myroom.prefab",
		// サウンド般
		"Sound/SE",
		// エフェクト
		"Effect",

		// オープニング
		"OutGame/Opening/Opening.prefab",
		
		// ワールドマップ内背景
		"Area/001/map.png",
		// 武器召喚画面
		"OutGame/WeaponGacha/Prefabs/bukigacha.prefab",
		// キャラクター召喚画面
		"OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01.prefab",
		// スキ魔導カットイン
		"CutScene/Prefabs/CutScene_0001.prefab",
		// 空
		"Town/Prefabs/mdl_obj_9000_sky.prefab",

	};

	public static bool IsLargeFile (string path)
	{
		foreach (string f in Files) {
			if(f.Equals(path))return true;
		}

		return false;
	}

}
