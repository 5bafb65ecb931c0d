using UnityEngine;
/// <summary>
/// 命中UP
/// </summary>
public class CharacterStatusHitUp : CharacterStatus
{
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner , AttackTable.HitData hit )
	{
		// 汎化.
		base.Setup( owner , hit , 504 );
		
		statusId = StatusEffectID.HIT_UP;
	}
	
	/// <summary>
	/// 武器の効果用のステータスの値の割合取得処理.
	/// </summary>
	/// <returns>ステータスの値の割合</returns>
	public override float GetRate()
	{
		// Num0 is a percent: 25 gives 0.25. The duration stays unscaled by buff time.
		return ( float )hit.Num0 * 0.01f;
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
