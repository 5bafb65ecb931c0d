/*
 * Glove buff whose action skill rate and duration come from a per-weapon-type table in the player
 * data. Setup stops the previous effect, reads the table, plays a sound, and plays its effect
 * through the bot id. The action skill callbacks track whether a skill is running.
 * OnActionSkillFinish removes the status through the owner, resets the player's hit counter, and
 * ends it.
 */
using UnityEngine;

/// <summary>
/// グローブ装備時メンタルのアクションスキルゲージ増加.
/// </summary>
public class CharacterStatusMentalUpsage : CharacterStatus
{
	protected bool isPlaying;
	protected bool isStartSkill;
	public float action_skill_up;
	public float buff_time;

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
		// Uses the table value, not the base duration, before the buff time adjustment.
		float time	= buff_time;
		
		return owner.GetBuffTime( time );
	}
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// 効果音の多重化を防ぐため再設定の際には再生しているエフェクトを止める
		DestoryEffect();
		// 武器ごとに上昇率と、持続時間が違うので取得する
		if( owner != null )
		{
			Player player = owner as Player;
			if( player != null )
			{
				// 現在装備中の武器IDから上昇率、持続時間を特定
				int index = (int)player.unit.Card.WeaponType - 1;
				if( Singleton<GlobalDataManager>.I.m_Player.info.mentalUpsage.Count > index )
				{
					action_skill_up = Singleton<GlobalDataManager>.I.m_Player.info.mentalUpsage[index].act;
					buff_time = Singleton<GlobalDataManager>.I.m_Player.info.mentalUpsage[index].tm;
				}
			}
		}
		statusId = StatusEffectID.MENTAL_UPSAGE; // ステータスIDの設定.
		// Set before base.Setup; PlayEffect plays bot whatever id it is passed.
		bot	= 3664;
		// 汎化.
		base.Setup( owner , hit, bot );
		Singleton<SoundManager>.I.Play( SoundManager.SE.glove_mental_upsage, false, 0f );
	}
	/// <summary>
	/// エフェクト再生処理.
	/// </summary>
	/// <param name="id">エフェクトID.</param>
	protected override void PlayEffect( int id )
	{
		// An inactive object plays no effect.
		if( !base.gameObject.activeInHierarchy )
		{
			return;
		}
		if( 0 < bot )
		{
			// 回転に同期しないエフェクトの中心に再生.
			PlayEffectGroundNonScale( bot );
		}
	}
	/// <summary>
	/// アクションスキルのリスタート時の処理.
	/// ビジョンスキルが初撃から受けたか判断するために追加.
	/// </summary>
	public override void OnActionSkillRestart()
	{
		isPlaying = false;
	}

	/// <summary>
	/// アクションスキル開始時の処理.
	/// </summary>
	public override void OnActionSkillStart()
	{
		isPlaying = true;
		// アクションスキルの開始しているか
		isStartSkill = true;
	}

	/// <summary>
	/// アクションスキル終了時の処理.
	/// </summary>
	public override void OnActionSkillFinish()
	{
		// A puppet returns only when a skill began earlier but was restarted; a puppet that never
		// saw a start still ends. A non-puppet owner needs isPlaying.
		if ( owner.IsPuppet )
		{
			// アクションスキル開始から始まっているなら
			if( !isPlaying && isStartSkill )
			{
				return;
			}
		}
		else
		{
			if( !isPlaying )
			{
				return;
			}
		}
		if( owner != null ){
			// Removes the status through the owner and resets the counter before End.
			owner.RemoveStatus( Refer.Status.MentalUpsage );
			Player player = owner as Player;
			if( player != null )
			{
				// カウンター値のリセット
				player.ResetMentalUpsageAtkHitCount();
			}
		}
		End();
	}
	public float GetMentalUpsageActionSkillUpRate(){
		return action_skill_up;
	}
}
