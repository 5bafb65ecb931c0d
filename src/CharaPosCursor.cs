/*
 * Minimap marker for ParentCharacter. It is drawn only while the character is active, wants the
 * minimap and isHide is off, and it is placed through UpdatePosture. The user's character is drawn
 * at full scale and others at 0.75.
 */
using UnityEngine;

public class CharaPosCursor : MiniMapCursorBase
{
	private Character parentCharacter;

	public Character ParentCharacter
	{
		set { this.parentCharacter = value; }
		get { return this.parentCharacter; }
	}

	void Update()
	{
		// 対象キャラがとれなかったら抜ける
		if (null == parentCharacter) return;

		// 表示状態の更新
		spr.enabled = parentCharacter.gameObject.activeInHierarchy && parentCharacter.IsDisplayMinimap() && !isHide;
		if (!parentCharacter.gameObject.activeInHierarchy || isHide) return;
		
		UpdatePosture( parentCharacter.gameObject );

		// ユーザーの情報なら大きく表示
		if (parentCharacter.controller != null && parentCharacter.controller.IsUser())	spr.scale = Vector2.one;
		else	spr.scale = Vector2.one * 0.75f;
	}
}
