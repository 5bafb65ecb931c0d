/*
 * Runs a single shadow clone stand attached to the owner for a set time. The first Setup adds the
 * stand component and defers its skill animation to the next Update. A later Setup reuses the
 * stand and plays the animation at once. Attacks, co-op packets and skill-finish events are passed
 * to the stand. When the timer runs out, the stand plays its finish effect and the status destroys
 * itself, which also removes the stand.
 */
using UnityEngine;
/// <summary>
/// ShadowCloneStandゲーム動作クラス
/// </summary>
public class CharacterStatusShadowCloneStand : CharacterStatus
{
	/// <summary>ファンネルエフェクトId</summary>
	private int funnelEffectId;
	/// <summary>破砕エフェクトId</summary>
	private int finishEffectId;
	/// <summary>分身存在時間</summary>
	private float effectTime;
	/// <summary>ShadowCloneStand</summary>
	private ShadowCloneStand stand;
	/// <summary>
	/// True only between creating a new stand and the next Update, which then plays its first
	/// action-skill animation.
	/// </summary>
	private bool initFlag;

	/// <summary>
	/// シャドウが発動したスキルIdを取得
	/// </summary>
	/// <returns>スキルId</returns>
	public int GetActionSkillId() {
		if (stand != null) {
			return stand.GetActionSkillId();
		}
		// -1 means no stand exists.
		return -1;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="hit">攻撃テーブル</param>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		funnelEffectId = hit.num0;
		finishEffectId = funnelEffectId + 1;
		effectTime = hit.Num1;
		base.Setup(owner, hit, 0);
		statusId = 91;

		// Reapplying while a stand exists keeps the same component and only replays the skill
		// animation.
		if (stand == null) {
			stand = owner.gameObject.AddComponent<ShadowCloneStand>();
			stand.Setup(0, owner, funnelEffectId, finishEffectId, hit);
			initFlag = true;
		} else {
			stand.PlayActionSkillAnimation(hit);
			initFlag = false;
		}
	}

	/// <summary>
	/// ワープエフェクト完了時
	/// </summary>
	public override void OnCompleteWarpEffect() {
		base.OnCompleteWarpEffect();
		if (stand != null) {
			stand.OnCompleteWarpEffect();
		}
	}
	
	/// <summary>
	/// デフォルト持続時間
	/// </summary>
	/// <returns>持続時間[s]</returns>
	protected override float GetDefaultTime()
	{
		return effectTime;
	}

	/// <summary>
	/// 持続時間を取得
	/// </summary>
	/// <returns>持続時間[s]</returns>
	protected override float GetEffectTime()
	{
		float time = GetDefaultTime();
		return owner.GetBuffTime(time);
	}

	public bool IsStandAttack(int attackId, int orderId) {
		return stand != null && stand.IsStandAttack(attackId, orderId);
	}

	/// <summary>
	/// アクションスキル発動終了時
	/// </summary>
	public override void OnActionSkillFinish() {
		if (stand != null) {
			stand.PlayIdleAnimation();
		}
	}

	protected override void Update() {
		if (initFlag) {
			stand.PlayActionSkillAnimation(hit);
			initFlag = false;
		}
		base.Update();
	}

	protected override void UpdateTimer() {
		// Replaces the base countdown so the finish effect plays before Destroy; OnDestroy then
		// removes the stand.
		timer -= Singleton<TimeManager>.I.DeltaTime3D;

		//タイマーが0になれば
		if (timer <= 0.0f) {
			//分身を消す
			if (stand != null) {
				stand.PlayFinishEffect();
			}
			Destroy(this);
		}
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		DestroyShadowClone(0);
	}

	public override bool IsBad() {
		return false;
	}
	#region BattleCoop

	public void ReservePacket(Coop_Model_ShadowCloneStandCrush model) {
		// DestroyAll passes the packet's bodyId, so a negative id leaves the stand in place;
		// Attack forwards the combo count.
		if (model.type == Coop_Model_ShadowCloneStandCrush.Type.DestroyAll) {
			DestroyShadowClone(model.bodyId);
		} else if (model.type == Coop_Model_ShadowCloneStandCrush.Type.Attack) {
			if (stand != null) {
				stand.PlayForceAttack(model.comboNum);
			}
		}
	}

	#endregion

	private void DestroyShadowClone(int id) {
		// Only negative ids are rejected; any other id removes the one stand.
		if (id < 0) {
			return;
		}

		Destroy(stand);
		stand = null;
	}

	public void Attack(CharacterStateAction.SKILL_TYPE skillType) {
		if (stand != null) {
			stand.PlayAttack(skillType);
		}
	}
}
