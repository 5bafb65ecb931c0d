/*
 * Shield-level buff that plays a level-up sound, shows a ground effect and holds several stat
 * bonuses. The bonuses are read from the attack's next hit row. The buff ends on its timer, or
 * when the action skill finishes after having played. A negative Num1 makes it last with no time
 * limit.
 */
using UnityEngine;

public class CharacterStatusShieldLevelBuff : CharacterStatus
{
	protected bool isPlaying;
	protected bool isStartSkill;

	private int level;
	private int addSpr;
	private float damageCutRatio;
	private float actionSkillUpRatio;
	private float moveUpRatio;
	private float atkSpeedUpRatio;

	private bool alreadySetupParam;

	/// <summary>
	/// Ratios are stored as percents; a stored 30 is returned as 0.3.
	/// </summary>
	public float GetDamageCutRatio() {
		return damageCutRatio * 0.01f;
	}
	public float GetActionSkillUpRatio() {
		return actionSkillUpRatio * 0.01f;
	}
	public float GetMoveUpRatio() {
		return moveUpRatio * 0.01f;
	}
	public float GetAtkSpeedUpRatio() {
		return atkSpeedUpRatio * 0.01f;
	}

	public override bool IsBad() {
		return false;
	}

	protected override void UpdateTimer()
	{
		//負数指定なら無期限
		if (hit.Num1 < 0.0f) {
			return;
		}

		//タイマー更新
		timer -= Singleton<TimeManager>.I.DeltaTime3D;

		//タイマーが０以下になれば
		if (timer <= 0.0f) {
			Destroy(this);
		}
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// レベルＵＰ音
		Singleton<SoundManager>.I.Play(SoundManager.SE.shield_lv_up, false, 0.0f);

		statusId = 99;
		const int MakEffectId = 4180;
		// Any old effect is destroyed before base.Setup so that reapplying does not stack effects.
		DestoryEffect();
		base.Setup(owner, hit, MakEffectId);

		addSpr = hit.num0;

		//ステータス上昇などは効果以下のHITデータとして登録されているはずなのでそれを参照する
		int ShieldStatusId = hit.orderId + 1;
		AttackTable.HitData shieldStatusHit = AttackTable.Datas[hit.attackId].hitDatas[ShieldStatusId];
		damageCutRatio = shieldStatusHit.value;
		actionSkillUpRatio = shieldStatusHit.num0;
		moveUpRatio = shieldStatusHit.num1;
		atkSpeedUpRatio = shieldStatusHit.num2;
	}

	protected override void PlayEffect(int id)
	{
		if (!gameObject.activeInHierarchy) {
			return;
		}

		if (0 < bot) {
			PlayEffectGroundNonScale(bot);
		}
	}


	#region リミットフラグ管理
	public override void OnActionSkillRestart() {
		isPlaying = false;
	}

	public override void OnActionSkillStart() {
		isPlaying = true;
		isStartSkill = true;
	}

	/// <summary>
	/// アクションスキル発動終了時
	/// </summary>
	public override void OnActionSkillFinish() {
		// For puppets the buff stays only if a start was seen but it is not playing now; for other
		// owners it stays whenever it is not playing.
		if (owner.IsPuppet) {
			if (!isPlaying && isStartSkill) {
				return;
			}
		} else if (!isPlaying) {
			return;
		}

		if (owner != null) {
			owner.RemoveStatus(Refer.Status.ShieldLevelBuff);
		}

		End();
	}
	#endregion
	public int GetSprByShieldLevelBuff() {
		return addSpr;
	}
}
