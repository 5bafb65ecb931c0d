using UnityEngine;


/// <summary>
///	回復UP.
/// </summary>
public class CharacterStatusHealUp : CharacterStatus
{
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner , AttackTable.HitData hit )
	{
		// 汎化.
		base.Setup( owner , hit , 1494 );
		
		statusId = StatusEffectID.HEAL_UP; // ステータスIDの設定.
	}

	/// <summary>
	/// 武器の効果用のステータスの値の割合取得処理.
	/// </summary>
	/// <returns>ステータスの値の割合</returns>
	public override float GetRate()
	{
		// Num0 is a percent: 50 gives 0.5. It is read from hit on each call, and the buff boost is
		// not applied.
		return hit.Num0 * 0.01f;
	}

	/// <summary>
	/// 状態異常系攻撃や効果かどうか.
	/// </summary>
	/// <returns><c>true</c> 状態異常系攻撃や効果です.. <c>false</c> 状態異常系攻撃や効果ではありません.</returns>
	public override bool IsBad()
	{
		return false;
	}

	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float	GetEffectTime()
	{
		float time	= base.GetEffectTime();

		// The base duration is scaled by the owner's buff time.
		return owner.GetBuffTime( time );
	}

}
