using UnityEngine;

/// <summary>
/// 無敵.
/// </summary>
public class CharacterStatusInvincible : CharacterStatus
{
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void	Setup( Character owner, AttackTable.HitData hit )
	{
		base.Setup( owner , hit , 293 );
		
		// The duration stays unscaled by buff time, unlike the barriers.
		statusId = StatusEffectID.INVINCIBLE; // ステータスの設定.
	}

	/// <summary>
	/// 状態異常系攻撃や効果かどうか.
	/// </summary>
	/// <returns><c>true</c> 状態異常系攻撃や効果です.. <c>false</c> 状態異常系攻撃や効果ではありません.</returns>
	public override bool IsBad()
	{
		return false;
	}
}
