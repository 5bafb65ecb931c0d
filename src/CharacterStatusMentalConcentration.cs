/*
 * Grants sprUp and an action skill rate bonus until one counted action skill has run.
 * OnActionSkillStart sets isActivate and OnActionSkillRestart clears it. OnActionSkillFinish uses
 * up a charge only when the skill was flagged active, and ends the status once no charges remain.
 */
using UnityEngine;

public class CharacterStatusMentalConcentration : CharacterStatus
{
	private int			sprUp;
	private float		actionSkillUp;
	private	int			count	= 1;
	/// <summary>
	/// With one charge, the first counted skill finish ends the status.
	/// </summary>
	private static readonly int MAX_SKILL_COUNT = 1;

	// アクションスキル中に受けたかどうかだけ判断する.
	public	bool		isActivate
	{
		get;
		set;
	}
	
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		base.Setup( owner , hit , 3283 );
		
		statusId = StatusEffectID.MENTAL_CONCENTRATION;
		isActivate = false;
		sprUp = hit.num0;
		// num2 is a percentage: 25 becomes 0.25.
		actionSkillUp = (float)hit.num2 * 0.01f;
		count = MAX_SKILL_COUNT;
	}

	/// <summary>
	/// エフェクト再生処理.
	/// </summary>
	/// <param name="id">エフェクトID.</param>
	protected override void PlayEffect( int id )
	{
		PlayEffectGround( id );
	}
	/// <summary>
	/// アクションスキルのリスタート時の処理.
	/// ビジョンスキルが初撃から受けたか判断するために追加.
	/// </summary>
	public override void OnActionSkillRestart()
	{
		// A restart clears the flag, so a finish after a restart uses up no charge.
		isActivate = false;
	}
	/// <summary>
	/// アクションスキル開始時の処理.
	/// </summary>
	public override void OnActionSkillStart()
	{
		isActivate = true;
	}

	/// <summary>
	/// アクションスキル終了時の処理.
	/// </summary>
	public override void OnActionSkillFinish()
	{
		// Example: start, then finish drops the count from 1 to 0 and calls End.
		if( 0 < count && isActivate )
		{
			isActivate = false;
			count--;
			if( 0 >= count )
			{
				End();
			}
		}
	}
	
	public int	GetSprUp(){
		return sprUp;
	}
	
	public float GetActionSkillUpRate(){
		// The buff boost is added, not multiplied: 0.25 plus 0.1 gives 0.35.
		return actionSkillUp + owner.BuffBoostRate;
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
		
		return owner.GetBuffTime( time );
	}
}
