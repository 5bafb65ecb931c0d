/*
 * Adds player-side rules for damage penetration, state-gated pushing and turning, pulling
 * opponents toward the player, teleport collision layers and carrying stage objects. Passive
 * skills go through UpdatePassiveSkillPenetrate, which keeps the strongest mode in
 * m_penetrateType; IsPenetrate and IsPenetrateWeaponRegist read that mode for each hit. Attracted
 * stores pull settings, and UpdateAttracted applies them to every eligible opponent each time it
 * runs. Carrying lives as a Carrying status: pick-up adds it, RemoveCarrying broadcasts in co-op
 * and then RemoveCarryingImpl drops it, and the other carrying methods read or flag that same
 * status.
 */
using System;
using UnityEngine;

public partial class Player : Character
{
	/// <summary>
	/// 貫通タイプの更新
	/// </summary>
	/// <param name="ps"></param>
	private void UpdatePassiveSkillPenetrate(PassiveSkill ps)
	{
		// Keeps the stronger mode in the order NONE < ONCRITICAL < ONCRITICAL_IGNORE_REGIST <
		// ALWAYS < ALWAYS_IGNORE_REGIST. For example, current ONCRITICAL_IGNORE_REGIST stays when
		// a skill gives ONCRITICAL, but a skill giving ALWAYS replaces it.
		switch(m_penetrateType)
		{
		case PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST:	//すでに耐性無しなら更新する必要がない
			break;
		case PassiveSkill.PenetrateType.ALWAYS:
			if(ps.penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST)
			{
				m_penetrateType = ps.penetrateType;
			}
			break;
		case PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST:
			if(ps.penetrateType != PassiveSkill.PenetrateType.NONE && ps.penetrateType != PassiveSkill.PenetrateType.ONCRITICAL)
			{
				m_penetrateType = ps.penetrateType;
			}
			break;
		case PassiveSkill.PenetrateType.ONCRITICAL:
			if(ps.penetrateType != PassiveSkill.PenetrateType.NONE)
			{
				m_penetrateType = ps.penetrateType;
			}
			break;
		// Reached from NONE or any mode not listed above, so the skill's mode is taken as it is,
		// even NONE.
		default:
			m_penetrateType = ps.penetrateType;
			break;
		}
	}

	/// <summary>
	/// 設定されている条件で、ダメージ貫通しているか
	/// </summary>
	/// <param name="IsCritical"></param>
	/// <returns></returns>
	public override bool IsPenetrate(bool IsCritical)
	{
		// Both ALWAYS modes pierce on every hit, and both ONCRITICAL modes pierce only on critical
		// hits; for example, ONCRITICAL with IsCritical false returns false.
		if( m_penetrateType == PassiveSkill.PenetrateType.ALWAYS || m_penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST)
		{
			return true;
		}
		else if (m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL || m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST)
		{
			return IsCritical;
		}
		return false;
	}

	/// <summary>
	/// 設定されている条件で耐性無視しているか
	/// </summary>
	/// <param name="IsCritical"></param>
	/// <returns></returns>
	public override bool IsPenetrateWeaponRegist(bool IsCritical)
	{
		// Only the two IGNORE_REGIST modes skip resistance, so plain ALWAYS pierces but still
		// returns false here.
		if( m_penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST)
		{
			return true;
		}
		else if (m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST)
		{
			return IsCritical;
		}
		return false;
	}

	/// <summary>
	/// 敵に押し出し出来るかどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsEnablePush()
	{
		//ワープ中は押し出し無効。
		//キャラクター詳細画面では、StateContextは存在しない。
		if(StateContext == null || StateContext.CurrentState == null ){
			return false;
		}
		// Character.StateID is named in full because the nested StateID in this class hides it
		// with its own values, which start at 31.
		Character.StateID s = (Character.StateID)StateContext.CurrentState.GetID();
		// Waiting for or flying in a cannon warp, and being in a capsule, block pushing; every
		// other state allows it.
		switch (s) {
			case Character.StateID.StandbyCannonWarp:
			case Character.StateID.CannonWarp:
			case Character.StateID.InCapsule:
			return false;
		}


		return true;
	}

	protected override bool IsEnableRotate()
	{
		// Only waiting for a cannon warp blocks turning; unlike IsEnablePush, CannonWarp and
		// InCapsule still allow it.
		if (StateContext.CurrentState == null)
		{
			return false;
		}

		switch ((Character.StateID)StateContext.CurrentState.GetID())
		{
		case Character.StateID.StandbyCannonWarp:
			return false;
		}
		return true;
	}
	/// <summary>
	/// Unpacks the argument array as [0] bool on/off, [1] float radius, [2] float speed and an
	/// optional [3] Vector3 offset. Each unboxing cast throws if the boxed type differs, such as an
	/// int passed where a float is expected.
	/// </summary>
	protected void Attracted(object[] args)
	{
		//isAttracted, attractRadius, attractSpeed, offset
		bool isAttracted = (bool)args[0];

		float attractRadius = (float)args[1];
		float attractSpeed = (float)args[2];

		Vector3 attractOffset;
		if(args.Length > 3)
		{
			Vector3 offset = (Vector3)args[3];
			
			// The offset is given in the character's local frame and is turned into world space
			// once, here, so it does not follow later turns.
			offset = myTransform.rotation * offset;//回転
			attractOffset =offset;
		}
		else
		{
			attractOffset = Vector3.zero;
		}
		Attracted(isAttracted, attractRadius, attractSpeed, attractOffset);
	}

	/// <summary>
	/// Switches the pull on or off only, keeping the last radius, speed and offset.
	/// </summary>
	protected void Attracted(bool isAttracted)
	{
		this.isAttracted = isAttracted;
	}

	protected void Attracted(bool isAttracted, float attractRadius, float attractSpeed, Vector3 attractOffset)
	{
		this.isAttracted = isAttracted;
		this.attractRadius = attractRadius;
		this.attractSpeed = attractSpeed;
		this.attractOffset = attractOffset;
	}

	protected void UpdateAttracted()
	{
		if(!isAttracted) return;

		//引き付け対象
		var targets = TeamID == InGameManager.GetUserTeamId() ? Singleton<CharacterManager>.I.GetEnemies() : Singleton<CharacterManager>.I.GetUserPlayers();
		// A null opponent list skips the whole update.
		if(targets == null) return;

		//引き付け範囲
		if(0 < attractRadius)
		{
			// With a radius of zero or less no filter runs, so every opponent is pulled. FindAll
			// builds a new list, which leaves the manager's list unchanged.
			targets = targets.FindAll( o => IsInsideRadius(o, attractOffset, attractRadius, 360f));
		}

		//引き付け開始
		foreach(Character target in targets)
		{
			// Skips opponents that are gone, inactive or dead, that have their controller off,
			// that opt out of attraction or that cannot be hit. Player opponents that are warping
			// or in a capsule are skipped too.
			if(target == null) continue;
			if(!target.gameObject.activeInHierarchy) continue;
			if(target.IsDead()) continue;
			if(!target.characterController.enabled) continue;
			if(!target.IsAttractEnabled) continue;
			if(!target.IsHitMode()) continue;		// メガネ見ている.
			if(target is Player && !target.IsEnablePush() ) continue;		// ワープ中は通れないプレイヤー.

			// The pull point is the character's position plus the offset. Height is dropped, so
			// targets are dragged only horizontally.
			var diff = (myTransform.position + attractOffset) - target.myTransform.position;
			diff.y = 0;
			// Caps the vector at attractSpeed. A target 5 units away with speed 2 gets length 2,
			// while one 1.5 units away gets the full 1.5, so the pull eases near the point.
			var move = attractSpeed < diff.magnitude ? diff.normalized * attractSpeed : diff;

			// SimpleMove treats the vector as a per-second velocity and adds gravity, so the
			// distance covered depends on how often UpdateAttracted runs.
			target.characterController.SimpleMove(move);
		}
	}




	/// <summary>
	/// 登場演出に入ったタイミングで呼ばれる
	/// </summary>
	public void OnAppear()
	{
		CharacterStatusOrchestraBuff.CheckBGM(this);
	}

	/// <summary>
	/// テレポ中モードに切り換え
	/// </summary>
	/// <param name="bHit"></param>
	private void SetTelepoMode( bool bHit )
	{
		// Leaving teleport (bHit true) restores the normal layer only while the object is still on
		// Telepo, so a repeat call does nothing. Entering teleport always sets Telepo.
		if (bHit)
		{
			//テレポートレイヤーならcharacterになおす
			if (gameObject.layer == LayerMask.NameToLayer("Telepo") )
			{
				gameObject.layer = LayerMask.NameToLayer( IsEnemy() ? "Monster" : "Player" );

				//キャラ接触判定も戻す
				transform.FindChild("HitForOtherChara").gameObject.SetActive(true);
			}
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("Telepo");

			//敵ならキャラ接触判定をオフに
			if( IsEnemy() )
			{
				// Only enemies lose their character-contact collider here, although leaving
				// teleport re-enables that collider for players as well.
				transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
			}
		}

	}

	/// <summary>
	/// 立ち分身（分身大技レーザー）での攻撃状態かどうか
	/// </summary>
	/// <param name="status"></param>
	/// <returns></returns>
	public bool IsStandAttackStatus(StatusData status)
	{
		// Returns false when no ShadowCloneStand status is active.
		CharacterStatusShadowCloneStand ss = GetStatus(Refer.Status.ShadowCloneStand) as CharacterStatusShadowCloneStand;
		return ss != null && ss.IsStandAttack(status.AttackId, status.HitId);
	}
	public bool IsStandAttackStatus(int attackId, int hitId)
	{
		CharacterStatusShadowCloneStand ss = GetStatus(Refer.Status.ShadowCloneStand) as CharacterStatusShadowCloneStand;
		return ss != null && ss.IsStandAttack(attackId , hitId);
	}

	/// <summary>
	/// オブジェクトの持ち上げ
	/// </summary>
	/// <param name="co"></param>
	public override void PickUpCarryableObject(CarryableObjectBase co)
	{
		// Clears any pending charge on a user-driven player before the switch to carrying.
		UserController uc = controller as UserController;
		if (uc != null)
		{
			uc.ResetCharge();
		}
		// The carrying status is built from the object's first hit entry, so the object needs at
		// least one. The status is given the object's id before it is added.
		CharacterStatusCarrying carryingStatus =  SetupCarrying(co.AttackData.hitDatas[0]);
		carryingStatus.setCarryableObject(co.objectId);
		AddStatus(carryingStatus); 
		// The object is told it was picked up only after the status is in place, and the idle
		// motion then replaces the current action.
		co.OnPickedUpObject();
		PlayMotionIdle();
	}
	
	/// <summary>
	/// オブジェクトの投げ
	/// </summary>
	/// <param name="carryableObjectId"></param>
	/// <param name="foceIdleMotion"></param>
	public override void LoseCarryableObject(int carryableObjectId, bool foceIdleMotion, bool foceDamage)
	{
		// An unknown id skips the object handling, but the idle motion may still play.
		CarryableObjectBase co = Singleton<StageManager>.I.GetCarryableObject(carryableObjectId);

		if(co!=null)
		{
			co.ForceDamage = foceDamage;
			co.OnLoseObject();
		}	
		// A dead player keeps the death motion.
		if(foceIdleMotion && !IsDead())
		{
			PlayMotionIdle();
		}
	}

	/// <summary>
	/// キャラクターが持ち上げられた状態にあるかどうか
	/// </summary>
	/// <returns></returns>
	public override bool isCarrying(){
		CharacterStatusCarrying carryingStatus = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;


		// A Carrying status that exists but is not enabled counts as not carrying.
		if(carryingStatus != null && carryingStatus.EnableCarrying){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// 持たれた状態から離された際のアイドルモーションを発生させるかどうかのフラグを設定する
	/// </summary>
	/// <param name="foceIdle"></param>
	public override void setCarryingLoseFoceIdele(bool foceIdle) {
		CharacterStatusCarrying carryingStatus = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;

		if(carryingStatus!=null){
			carryingStatus.FoceIdleMotion = foceIdle;
		}
	}

	public override void setCarryingLoseFoceDamage(bool foceDamage)
	{
		CharacterStatusCarrying carryingStatus = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
		
		if(carryingStatus!=null){
			carryingStatus.FoceDamage = foceDamage;
		}
	}

	/// <summary>
	/// 持つアクションが正常に入力可能かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsValidCarrying(){
		// Every check runs, and any one that fails makes the result false, so the order of the
		// checks does not change the outcome.
		bool valid = true;
		
		// アクションスキルや持上げ行動はずらせない
		if(IsDuringActionSkill()){
			valid = false;
		}
		
		// 帰還、登場時はだめ
		if(IsReturning || IsAppearing){
			valid = false;
		}
		
		// すでに持ち上げていたらだめ
		if(isCarrying()){
			valid = false;
		}

		// 死んでいる、もしくはHPが0とかならだめ（SWITCHが壊れている対応用）
		if (IsDead() || Hp == 0)
		{
			valid = false;
		}
		
		return valid;
	}

	/// <summary>
	/// オブジェクトが上から削除される際の処理。
	/// 削除だけで持った状態は外れません。
	/// </summary>
	public override void RemoveCarrying()
	{
		CharacterStatusCarrying carryingStatus = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;

		// A status flagged to keep carrying turns this call into a no-op, with no broadcast.
		if(carryingStatus!=null && carryingStatus.IsKeepCarry)
		{
			return;
		}

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// In co-op only the original side broadcasts, sending its current position with the object
		// id; the local removal below runs either way.
		if (isCoop && CoopMode == CoopModeType.ORIGINAL)
		{
			Coop_Model_RemoveCarrying data = new Coop_Model_RemoveCarrying();
			data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			data.CarryableObjectPos = myTransform.position;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_RemoveCarrying>(data);
		}
		RemoveCarryingImpl(myTransform.position);
	}

	/// <summary>
	/// 実際に状態異常からオブジェクトを除外
	/// </summary>
	/// <param name="carryableObjectTransformPos"></param>
	public override void RemoveCarryingImpl(Vector3 carryableObjectTransformPos)
	{
		// Moves the object to the given position when both the status and the object are found.
		// The status is removed even if the object is gone.
		CharacterStatusCarrying carryingStatus = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
		
		if(carryingStatus!=null)
		{
			CarryableObjectBase co = Singleton<StageManager>.I.GetCarryableObject(carryingStatus.ObjectId);

			if(co!=null)
			{
				co.MoveTransformPosition = carryableObjectTransformPos;
			}
		}

		RemoveStatus(Refer.Status.Carrying);
	}

	/// <summary>
	/// 召喚モンスターの出現トリガー
	/// </summary>
	/// <param name="args">距離, 出現角度, 向き</param>
	public void SummonsMonsterPopTrigger(object[] args)
	{
		CharacterStatusSummonsMonster summonsStatus = GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
		if(summonsStatus == null)
		{
			return;
		}

		// Distance is in units; popAngle and lookAngle are in degrees around Y, relative to the
		// character's facing.
		float distance = (float)args[0];
		float popAngle = (float)args[1];
		float lookAngle = (float)args[2];

		// For example, distance 3 and popAngle 90 place the monster 3 units to the character's
		// right.
		Vector3 popPos = myTransform.position + myTransform.rotation * Quaternion.Euler(0f, popAngle, 0f) * (Vector3.forward * distance);
		// lookAngle 0 faces the same way as the character, and 180 faces the opposite way.
		Quaternion popRot = myTransform.rotation * Quaternion.Euler(0f, lookAngle, 0f);
		summonsStatus.Summons(popPos, popRot, true, true);
	}

	private class PassiveSkillCondition
	{
		public int invokeHp = 0;
		public float invokeHpRate; //!<条件HP
		public float boostRate; //!<倍率
	}

	private class PassiveSkillMultiCondition
	{
		public int invokeHp = 0;
		public float invokeHpRate; //!<条件HP
		public float boostRate; //!<倍率
		public float atkBoostRate; //!<攻撃倍率
		public float defBoostRate; //!<防御倍率
		public float hitBoostRate; //!<命中倍率
		public float atkSpeedBoostRate; //!<攻撃速度倍率
		public float moveSpeedBoostRate; //!<移動速度倍率
		public float spBoostRate; //!<SP獲得量倍率(累積値)
	}

	private class PassiveSkillMultiSpCondition
	{
		public int invokeSp = 0;
		public float invokeSpRate; //!<条件SP
		public float attackBoostRate; //!<通常攻撃倍率
		public float actionBoostRate; //!<アクション攻撃倍率
	}

	private class PassiveSkillKillGain
	{
		public int intervalKillGainCount = 0;	//< 発動間隔
		public int gainEffectId = 0;	//< エフェクトID
		public float hpKillGainValue;	//< HP獲得値
		public float hpKillGainRate;	//< HP獲得率
		public float spKillGainValue;	//< SP獲得値
		public float spKillGainRate;	//< SP獲得率

		/// <summary>
		/// Sets every field to zero, the same as the field defaults.
		/// </summary>
		public PassiveSkillKillGain()
		{
			intervalKillGainCount = 0;
			gainEffectId = 0;

			hpKillGainRate = 0;
			hpKillGainValue = 0;

			spKillGainRate = 0f;
			spKillGainValue = 0;
		}
	}

	private class StatusAilmentCondition
	{
		public Refer.Status targetStatus;

		public int atkUpValue;
		public int defUpValue;
		public int hitUpValue;

		public float atkUpRate;
		public float defUpRate;
		public float hitUpRate;
		public float atkSpdRate;
		public float moveSpdRate;

		public float actionSkillUpRate;

		public StatusAilmentCondition(PassiveSkill ps)
		{
            targetStatus = (Refer.Status)ps.StatusAilmentUpTarget;
			// Value copies the numbers as flat amounts, and Rate divides them by 100, so 25
			// becomes 0.25. The speed rates are read only for Rate, and any other type leaves
			// every field at zero.
			switch (ps.ValueType)
			{
				case (int)Refer.ValueType.Value:
					atkUpValue = ps.StatusAilmentUpAttack;
					defUpValue = ps.StatusAilmentUpDef;
					hitUpValue = ps.StatusAilmentUpHit;
					break;
				case (int)Refer.ValueType.Rate:
					atkUpRate = ps.StatusAilmentUpAttack / 100f;
					defUpRate = ps.StatusAilmentUpDef / 100f;
					hitUpRate = ps.StatusAilmentUpHit / 100f;
					atkSpdRate = ps.StatusAilmentUpAtkSpeed / 100f;
					moveSpdRate = ps.StatusAilmentUpMoveSpeed / 100f;
					break;
			}
		}

	/// <summary>
	/// Sets only the target status and actionSkillUpRate, which is stored as given, without
	/// dividing by 100.
	/// </summary>
	public StatusAilmentCondition(int StatusAilmentUpTarget, float actionSkillUp)
		{
			targetStatus = (Refer.Status)StatusAilmentUpTarget;
			actionSkillUpRate = actionSkillUp;
		}
	}

	private class StatusAilmentConditionDown
	{
		public Refer.Status targetStatus;

		public int atkDownValue;
		public int defDownValue;
		public int hitDownValue;

		public float atkDownRate;
		public float defDownRate;
		public float hitDownRate;

		public StatusAilmentConditionDown(PassiveSkill ps)
		{
            targetStatus = (Refer.Status)ps.StatusAilmentDownTarget;
			// Same split as the up variant, flat values or percentages divided by 100, but with no
			// speed fields; other types leave zeros.
			switch (ps.ValueType)
			{
				case (int)Refer.ValueType.Value:
					atkDownValue = ps.StatusAilmentDownAttack;
					defDownValue = ps.StatusAilmentDownDef;
					hitDownValue = ps.StatusAilmentDownHit;
					break;
				case (int)Refer.ValueType.Rate:
					atkDownRate = ps.StatusAilmentDownAttack / 100f;
					defDownRate = ps.StatusAilmentDownDef / 100f;
					hitDownRate = ps.StatusAilmentDownHit / 100f;
					break;
			}
		}
	}

	public class RaceKillerSkillData
	{
		public int groupId;
	}

	private enum TapSkillVersion
	{
		eTapSkillVer_1 = 1,		// FROモデル		// POPオーバーレイ無
		eTapSkillVer_2			// POPオーバーレイ有
	}

	/// <summary>
	/// Hides Character.StateID inside Player. The values start at 31, so Attack is 31, AttackEnd
	/// 32, Skill 33 and Max 34.
	/// </summary>
	public new enum StateID
	{
		Attack            		= 31,		///<　攻撃
		AttackEnd         		,		///<　攻撃終了
		Skill			  		,		///<　使用技＿
		Max               		,
	}
}
