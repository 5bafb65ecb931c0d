/*
 * Drives a boss that grabs nearby local players, hurts the grabbed and nearby ones, changes mode
 * through an AI integer "ModeId", and pulses a glow on certain materials. Animation events call
 * StartCatch, EndCatch, ReleaseChara and CatchDamage; while a catch radius is set, Update grabs
 * any local player in range every frame. Start also makes an eye effect and starts a skill that
 * runs the whole fight. Death plays a last skill and fades the glow out, and the real death waits
 * for that skill to end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Monster_2031 : BossMonster
{
//------------------------------------------------------------------------------
// メンバ変数.
//------------------------------------------------------------------------------
	private int modeId = 0;
	/// <summary>
	/// Zero means no catch is open; UpdateCatchChara grabs nothing until StartCatch sets a radius.
	/// </summary>
	private float catcherRadius = 0.0f;
	private bool isLastSkill = false;
	private AIRuntimeController aiRuntimeController = null;
	private AISystem.IntParameter modeIdParameter = null;

	// 体表面光沢演出用
	private float growTime = 0;
	/// <summary>
	/// Seconds since the death skill began, used to fade the glow out.
	/// </summary>
	private float growTimeDead = 0;
	// 目が光る演出
	private EffectController zoneEyeEffect = null;

//------------------------------------------------------------------------------
// オーバーライド.
//------------------------------------------------------------------------------
	/// <summary>
	/// 開始.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// AI情報取得.
		EnemyAIController aiController = this.controller as EnemyAIController;
		if (aiController != null) {
			aiRuntimeController = aiController.aiRuntimeController;
			if (aiRuntimeController != null) {
				// モードID変更
				modeIdParameter = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("ModeId");
				if (modeIdParameter != null) {
					// Sends the current mode to the AI at once, so the AI starts in mode 0.
					modeIdParameter.Value = modeId;
				}
			}
		}

		// 目発光エフェクト生成.
		Transform parentBone = StageObject.FindTransformInChildren(this.myTransform, "EyeL_pos");
		// Created under the "EyeL_pos" bone and kept until OnDestroy.
		this.zoneEyeEffect = Singleton<EffectManager>.I.Create(3024, parentBone);
		this.zoneEyeEffect.Parent = parentBone;

		// ずっとやってるムーブ.
		Skill(GetEnemySkillId(2));
		initSpecialMaterial();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// Same late hookup as Start, but it also shows the body, restores hit mode, releases
		// anyone caught and goes idle.
		if (null == this.aiRuntimeController) {
			EnemyAIController aiController = this.controller as EnemyAIController;
			if (aiController != null) {
				aiRuntimeController = aiController.aiRuntimeController;
				if (aiRuntimeController != null) {
					// モードID変更
					modeIdParameter = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("ModeId");
					if (modeIdParameter != null) {
						modeIdParameter.Value = modeId;
					}

					// 描画状態.
					SetShowRender(true);
					
					// 当たり判定.
					SetHitMode(true);

					// 捕獲解除.
					ReleaseAllCatchCharacter(false);

					// 立ち処理.
					Idle(false);
				}
			}
		}

		// 捕獲中キャラ処理.
		UpdateCatchChara();

		// 特殊マテリアル更新.
		UpdateSpecialMaterial();
	}

	/// <summary>
	/// モーション再生：走り.
	/// 歩きに差し替える
	/// </summary>
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	/// <summary>
	/// シャドウ初期化.
	/// </summary>
	protected override void SetupShadow()
	{
		if (0 == shadows.Count) {
			// なぞり対象の骨名称
			var boneNames = new string[]{
				"Hair2_B",  
				"ForeArm_L",  
				"ForeArm_R",  
				"Wing3_L",  
				"Wing3_R",  
				"LowerLeg_L",  
				"LowerLeg_R",  
				"Spine1"
			};
			SearchShadows(boneNames, this.myTransform, ref this.shadows);
		}
		
		base.SetupShadow(0.9f);
	}

	/// <summary>
	/// ダメージ.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		var state = this.StateContext.CurrentState as CharacterStateAction;
		// While the boss is doing enemy skill 4, hits still reach the base class but carry no
		// normal or element damage.
		if (state != null && GetEnemySkillId(4) == state.SkillId) {
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}
		return base.Damage(damage);
	}

	/// <summary>
	/// 死亡.
	/// </summary>
	public override void Death()
	{
		if (isLastSkill) {
			return;
		}

		DropItems(items.ToArray());

		this.DeathEnemyRecode();

		SetHitMode(false);
		IsTargetable = false;

		// Only the owning or standalone copy stops its AI and plays the death skill (enemy skill
		// 9).
		if (IsOriginal || IsStandalone) {
			if ((this.controller as EnemyAIController) != null) {
				this.controller.isStopThinking = true;
			}

			// 立ち処理.
			Idle(false);

			// 死亡スキル
			Skill(GetEnemySkillId(9));
		}

		isLastSkill = true;
	}

//------------------------------------------------------------------------------
// 固有処理.
//------------------------------------------------------------------------------
	/// <summary>
	/// 捕獲しているキャラ更新.
	/// </summary>
	protected void UpdateCatchChara()
	{
		if (0.0f == catcherRadius || null == CatchTransform) {
			return;
		}

		Vector3 pos = CatchTransform.position;
		List<Character> friends = CharacterManager.I.SearchValidFriends();
		foreach (var friend in friends) {
			// Only players this client owns are checked here.
			if (!friend.IsOriginal && !friend.IsStandalone) {
				// メインキャラ以外はスルー.
				continue;
			}

			// 捕食状態はスルー
			if (friend.StateContext.CurrentState is CharacterStatePredation) {
				continue;
			}

			// Compares squared lengths: with radius 3, a player 2.9 from the bone is caught and
			// one 3.1 away is not.
			bool isCatch = ((friend.GetCenterPosition() - pos).sqrMagnitude < (catcherRadius * catcherRadius));
			if (isCatch) {
				// 範囲内なら捕獲.
				CatchCharacter(friend);
			}
		}
	}

	/// <summary>
	/// 捕獲開始
	/// 引数0 : 設定先ボーン名称.
	/// 引数1 : 半径.
	/// </summary>
	private void StartCatch(object[] args)
	{
		if (2 > args.Length) {
			return;
		}

		string transformName = (string)args[0];
		float radius = (float)args[1];
		// A new catch first lets go of anyone still held.
		ReleaseAllCatchCharacter(false);

		var target = SearchTransform(transformName);
		if (null == target) {
			return;
		}
		
		SetCatchTransform(target);
		
		float scale = 1.0f;
		if (null != stageEnemyData) {
			scale = stageEnemyData.param.scale;
		}
		// Radius grows with the boss's stage scale: radius 2 at scale 1.5 catches within 3.
		this.catcherRadius = scale * radius;
	}

	/// <summary>
	/// 捕獲終了
	/// </summary>
	private void EndCatch()
	{
		catcherRadius = 0.0f;
	}

	/// <summary>
	/// 捕獲解除
	/// </summary>
	private void ReleaseChara()
	{
		EndCatch();
		// Closes the catch and also releases everyone held, unlike EndCatch, which only stops new
		// catches.
		ReleaseAllCatchCharacter(true);
	}

	/// <summary>
	/// 捕獲対象ダメージ.
	/// </summary>
	public void CatchDamage(object[] args)
	{
		if (null == currentAttack) {
			return;
		}
		if (null == CatchTransform) {
			return;
		}

		if (2 > args.Length) {
			return;
		}

		int attackDamage = (int)args[0];
		float radius = (float)args[1];
		Vector3 myPos = CatchTransform.position;
		float diameter = (null != stageEnemyData ? stageEnemyData.param.scale : 1.0f) * radius;

		// Starts from everyone already caught, then adds local players within the scaled radius of
		// the catch bone, with no one added twice.
		var damageList = new List<Character>(GetCatchCharacters());

		List<Character> friends = CharacterManager.I.SearchValidFriends();
		foreach (var friend in friends) {
			if (!friend.IsOriginal && !friend.IsStandalone) {
				// メインキャラ以外はスルー.
				continue;
			}

			if (damageList.Contains(friend)) {
				// 捕獲済みの場合はスルー.
				continue;
			}

			bool isDamage = ((friend.GetCenterPosition() - myPos).sqrMagnitude < (diameter * diameter));
			if (isDamage) {
				// 範囲内なら捕獲.
				damageList.Add(friend);
			}
		}

		// One attack built from currentAttack and the given damage is shared by all targets, each
		// hit at its weak point.
		var attack = AttackCollision.CreateAttackBoxCollision(
			this,
			this.gameObject,
			currentAttack,
			attackDamage,
			Vector3.zero,
			Vector3.one,
			string.Empty,
			0.1f
			);
		foreach (var target in damageList) {
			target.BeHurt(target.GetWeakPointTransform(this).gameObject, attack);
		}
	}

	/// <summary>
	/// モード変更.
	/// </summary>
	public void ChangeMode(int mode)
	{
		int modeActId = 0;
		// Mode 1 plays enemy skill 3 and mode 2 plays enemy skill 8; any other mode changes with
		// act id 0.
		if (1 == mode) {	// モード1.
			modeActId = GetEnemySkillId(3);
		} else if (2 == mode) {
			modeActId = GetEnemySkillId(8);
		}
		var state = new MonsterStateModeChange(this);
		state.Setup(mode, modeActId, 0.0f);
		this.StateContext.SetState(state, true);
	}
	
	/// <summary>
	/// モード変更通知.
	/// </summary>
	public override void OnModeChange(int id)
	{
		// Keeps the field and the AI parameter the same when the mode-change state reports a new
		// mode.
		this.modeId = id;
		if (null != modeIdParameter) {
			modeIdParameter.Value = modeId;
		}
	}

	/// <summary>
	/// 警戒状態開始.
	/// </summary>
	private void SetStateCautionIdle()
	{
		var stateCaution = new MonsterStateCautionIdle(this, 7.0f, 10.0f, 2.0f, false);
		this.StateContext.SetState(stateCaution, true);
	}

	/// <summary>
	/// スキルアクション終了.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Real death waits until the death skill (enemy skill 9) has ended.
		if (isLastSkill && skill.skillId == GetEnemySkillId(9)) {
			base.Death();
		}
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	protected override void OnDestroy()
	{
		// 目発光エフェクトを破棄.
		if (null != zoneEyeEffect && Singleton<EffectManager>.IsValid()) {
			Singleton<EffectManager>.I.Destroy(this.zoneEyeEffect, true);
		}
		base.OnDestroy();
	}

	// 体表面光沢演出用の特殊マテリアル
	private void initSpecialMaterial(){
		growTime = 0;
		growTimeDead = 0;
	}

	private void UpdateSpecialMaterial(){
		float outline_size = 0;
		float grow_bias = 0;
		// In the dead state nothing changes, so both values are sent as 0 and the glow is off.
		if (this.StateContext.CurrentState is CharacterStateDead) {
			// 何もしない
		} else if(isLastSkill) {
			// 発光解除(死亡処理)
			growTimeDead += Singleton<TimeManager>.I.DeltaTime3D;
			const float out_start = 0.6f;
			const float out_end = 1.5f;
			float out_rate = 0f;
			// Caps the timer at 2.5 so it stops growing once the fade is long over.
			if(growTimeDead>out_end+1f) growTimeDead = out_end+1f;
			// Between 0.6 and 1.5 the rate rises evenly, e.g. 1.05 gives 0.5, halving the glow;
			// from 1.5 on the glow is fully off.
			if(out_start<growTimeDead && growTimeDead < out_end) out_rate = (growTimeDead-out_start)/(out_end-out_start);
			else if(out_end<=growTimeDead) out_rate = 1f;
			float rim_rate = Mathf.Lerp(1f, 0f, out_rate);
			float grow_rate = Mathf.Lerp(1f, 0f, out_rate);
			// 通常発光
			growTime += Singleton<TimeManager>.I.DeltaTime3D *Mathf.PI*2;
			float speed = 0.5f + 0.5f*Mathf.Sin(growTime);
			outline_size = Mathf.Lerp(0.001f, 0.005f, speed)*rim_rate;
			grow_bias = Mathf.Lerp(0.5f, 1f, speed)*grow_rate;

		} else {
			// 通常発光
			growTime += Singleton<TimeManager>.I.DeltaTime3D *Mathf.PI*2;
			float speed = 0.5f + 0.5f*Mathf.Sin(growTime);
			// Outline moves between 0.001 and 0.005 and rim rate between 0.5 and 1 as the pulse
			// goes round.
			outline_size = Mathf.Lerp(0.001f, 0.005f, speed);
			grow_bias = Mathf.Lerp(0.5f, 1f, speed);
		}
		// パラメーター適用
		SetSpecialShaderParams(outline_size, grow_bias);
	}

	/// <summary>
	/// 特殊マテリアル関連の更新を行う
	/// </summary>
	/// <param name="outline_size"></param>
	/// <param name="grow_bias"></param>
	private void SetSpecialShaderParams(float outline_size, float grow_bias){
		// 遅延考慮
		if(!Application.isPlaying){
			return;
		}
		if(!Singleton<CameraManager>.IsValid()){
			return;
		}
		// 適用パラメーター再設定
		float recalc_size = outline_size;
		Camera draw_camera = dispCamera;
		if(draw_camera==null){
			draw_camera = Singleton<CameraManager>.I.root3D;
		}
		if(draw_camera!=null){
			// Outline scales with the camera's field of view, so at 30 degrees it is half the
			// value given.
			recalc_size = recalc_size*draw_camera.fieldOfView/60f;
		}
		foreach(var c in GetComponentsInChildren<Renderer>()){
			foreach(var m in c.materials){	// 使用中の マテリアル(複製) が対象。c.sharedMaterial なら リソースファイルのマテリアルが対象。
				// Only materials whose name holds the fixed string get these values; the others
				// keep theirs.
				if(isSpecialMaterial(m)){
					m.SetFloat("_Outline", recalc_size);
					m.SetFloat("_RimRate", grow_bias);
				}
			}
		}
	}
	private bool isSpecialMaterial(Material material){
		if(material == null)
		{ return false;}
		if(material.name.Contains("mns_mat_20000310_chef"))
		{ return true;}
		return false;
	}
	
	/// <summary>
	/// 色設定(乗算)
	/// </summary>
	/// <param name="color">セットするカラー.</param>
	public override void SetMulColor(Color color)
	{
		base.SetMulColor(color);
		if(!Application.isPlaying){
			return;
		}
		// 上書き処理
		foreach(var c in GetComponentsInChildren<Renderer>()){
			foreach(var m in c.materials){	// 使用中の マテリアル(複製) が対象。c.sharedMaterial なら リソースファイルのマテリアルが対象。
				if(isSpecialMaterial(m)){
					// Base tinting runs first, then the same multiply color is also written to the
					// matching glow materials' "_Color".
					m.SetColor("_Color", color);
				}
			}
		}
	}
	
	/// <summary>
	/// 色設定(加算).
	/// </summary>
	/// <param name="color">セットするカラー.</param>
	public override void SetAddColor(Color color)
	{
		base.SetAddColor(color);
		if(!Application.isPlaying){
			return;
		}
		// 上書き処理
		foreach(var c in GetComponentsInChildren<Renderer>()){
			foreach(var m in c.materials){	// 使用中の マテリアル(複製) が対象。c.sharedMaterial なら リソースファイルのマテリアルが対象。
				if(isSpecialMaterial(m)){
					// Add color is written to "_AddColor" on the matching materials after the base
					// class has applied it.
					m.SetColor("_AddColor", color);
				}
			}
		}
	}

}
