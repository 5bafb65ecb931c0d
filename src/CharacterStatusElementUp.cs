using UnityEngine;

public class CharacterStatusElementUp : CharacterStatus
{
	[SerializeField]
	private Refer.ElementType	element;	// 属性
	[SerializeField]
	private int					elementAttack;		// 属性攻撃力
	[SerializeField]
	private int					effectId;

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// 効果音の多重化を防ぐためELEM_UPの場合、以前の効果音を止める
		DestoryEffect();

		element					= (Refer.ElementType)hit.elem;														// 属性の設定.
		elementAttack			= hit.elemAtk;																		// 属性攻撃力の設定.
		// Fire, Water, Thunder, Dark and Light have their own effect; any other element gets 0.
		effectId				= GetEffectId( element );															// 属性ごとのエフェクトID

		// 汎化.
		base.Setup( owner , hit, effectId );

		statusId = StatusEffectID.ELEMENT_UP; // ステータスIDの設定.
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
	/// 属性取得処理.
	/// </summary>
	/// <returns>属性.</returns>
	public Refer.ElementType GetElement()
	{
		return element;
	}

	/// <summary>
	/// 属性攻撃力取得処理.
	/// </summary>
	/// <returns>属性攻撃力.</returns>
	public int GetElementAttack()
	{
		// Computed on each call: elemAtk 100 with BuffBoostRate 0.2 gives 120. Boost changes apply
		// right away.
		return Util.Ftoi( elementAttack * ( 1f + owner.BuffBoostRate ) );
	}

	/// <summary>
	/// エフェクトID取得処理.
	/// </summary>
	/// <returns>エフェクトID.</returns>
	/// <param name="element">属性.</param>
	private static int GetEffectId( Refer.ElementType element )
	{
		switch( element )
		{
			case Refer.ElementType.Fire:
			{
				return 815;
			}
			case Refer.ElementType.Water:
			{
				return 814;
			}
			case Refer.ElementType.Thunder:
			{
				return 816;
			}
			case Refer.ElementType.Dark:
			{
				return 1128;
			}
			case Refer.ElementType.Light:
			{
				return 1127;
			}
			default:
			{
				return 0;
			}
		}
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
