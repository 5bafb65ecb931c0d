using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクター基底. The base of Player and Monster: parameters, hp and sp, states, statuses,
/// hate, targets, damage and heal, motions.
/// </summary>
public class Character : StageObject
{
	/// <summary>
	/// ステートID. The values of the shared states follow Refer.State.
	/// </summary>
	public enum StateID
	{
		Idle = Refer.State.Idle,
		IDLE = Refer.State.Idle,
		Move = Refer.State.Move,
		Attack = Refer.State.Attack,
		Damage = Refer.State.Damage,
		DamageBlast = Refer.State.DamageBlast,
		CannonWarp = Refer.State.CannonWarp,
		Working = Refer.State.Working,
		DamageUpper = 100,
		MoveToTarget,
		MoveToPos,
		Immobile,
		Down,
		Dead,
		Land,
		Cliff,
		Rolling,
		InCapsule,
		InHotSprings,
		Jump,
		Trampled,
		Predation = StateIndex.Predation,
		StandbyCannonWarp = StateIndex.ReadyCannonWarp,
	}

	/// <summary>
	/// 個別ステートのID.
	/// </summary>
	public enum StateIndex
	{
		MoveToTargetPaths = 200,
		Predation,
		Resurrection,
		Rotate,
		ReadyCannonWarp,
		MonsterAngryExpression,
		KingCrabAngry,
		KingCrabKnockDown,
		JaggerJump,
		JaggerStateIdleTired,
		DragonStartFlying,
		DragonStartLanding,
		DragonFlyTurning,
		DragonFlyingFire,
	}

	public enum MoveStateType
	{
		Stop,
		Walk,
		Run,
	}

	/// <summary>
	/// 実行中アクションの扱い.
	/// </summary>
	public enum ActingActionMode
	{
		None,
		Normal,
		IsCancelable,
	}

	/// <summary>
	/// ヘイトの対象と値.
	/// </summary>
	public class HateWrapper
	{
		public StageObject Key;
		public Hate Value;

		public HateWrapper(StageObject key, Hate value)
		{
			Key = key;
			Value = value;
		}
	}

	/// <summary>
	/// 追加の弱点.
	/// </summary>
	public class ExtWeakPointInfo
	{
		public Transform transform;
		public float radius;
	}

	public ControllerBase controller;
	public StateContext<Character> StateContext { get; set; }

	public InGameManager.Enemy stageEnemyData;
	public InGameManager.Data baseData;
	public Weapon EquipWeapon;

	public int Race;
	public int Race2;
	public int Race3;

	public int baseAttackValue;
	public int baseDefenseValue;
	public int baseHit;
	public int baseAgi;

	/// <summary>
	/// 状態異常の蓄積 that this character keeps; it starts from the defence's block.
	/// </summary>
	protected StatusAilments statusAilments;
	public float BuffTimeUpRate = 0f;
	public float BuffTimeUpValue = 0f;
	public float HealUpRate = 0f;
	public int HealUpValue = 0;
	public int Agi;

	public float Sp;
	public float MaxSp;

	public List<HateWrapper> HateMap = new List<HateWrapper>();
	public AngleArea SensorArea;


	protected Dictionary<int, int> _cachedSkillAttackValueDic = new Dictionary<int, int>();

	public ActingActionMode ActingAction = ActingActionMode.None;
	public MoveStateType MoveState = MoveStateType.Stop;
	public Vector3 MoveDirection = Vector3.zero;
	public float MoveSpeed = 0f;
	public Quaternion TargetRotate = Quaternion.identity;
	public float RotateSpeed = 1f;
	public bool IsMoveEnd = true;
	public CharacterController characterController;
	public string currentAnimationName = string.Empty;
	public List<GameObject> shadows = new List<GameObject>();

	protected override void Awake()
	{
		base.Awake();
		characterController = GetComponent<CharacterController>();
	}

	protected override void Start()
	{
		base.Start();
		SetupSensorArea();
		SetupShadow();
	}

	protected override void Update()
	{
		base.Update();
		UpdateHitFlash();
		if (controller != null)
		{
			controller.Thinking();
		}
		if (StateContext != null)
		{
			StateContext.Update();
		}
		UpdatePosition();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
	}

	protected override void OnDestroy()
	{
		if (StateContext != null)
		{
			StateContext.OnDestroy();
		}
		base.OnDestroy();
	}


	#region Common

	public Transform statusTransform;
	public float baseScale = 1f;
	public float MoveSpeedCoefficient = 1f;
	public float WalkSpeed = 2f;
	public float RunSpeed = 4f;
	public float AttackSpeedRate = 1f;
	public float DefaultAttackSpeedRate = 1f;
	public float BuffBoostRate = 0f;
	public float OrchestraBuffBoostRate = 0f;
	public float BadStatusAddUpRate = 0f;
	public float AddHatePlus = 0f;
	/// <summary>
	/// The hate that a point of damage this character deals gives; a passive skill's rate adds to it.
	/// </summary>
	public float AddHateRatio = 1f;
	public bool IsGravity = true;
	public bool IsNPC = false;
	public bool IsInvalidDirection = false;
	public bool IsChatchable = true;
	public bool IsNowUserTouching = false;
	public bool IsCanTouchAndLookTarget = false;
	public bool IsActiveStealthShader { get; private set; }
	public int TargetId = 0;
	public float NoDamageTimer = 0f;
	public bool IsNoDamage = false;
	public Vector3 InitialTransformScale = Vector3.one;
	public Color StatusColor = Color.white;
	public AttackTable.Data currentAttack;
	public List<Renderer> ToonRenderers = new List<Renderer>();
	public PacketReceiver PacketReceiver = new PacketReceiver();

	/// <summary>
	/// 状態ごとの色. The newest status colour is shown; with none the character is white.
	/// </summary>
	private List<KeyValuePair<CharacterStatus, Color>> statusColors = new List<KeyValuePair<CharacterStatus, Color>>();

	public List<Renderer> toonRenderers
	{
		get { return ToonRenderers; }
	}

	public void SetStatusColor(CharacterStatus status, Color color)
	{
		RemoveStatusColor(status);
		statusColors.Add(new KeyValuePair<CharacterStatus, Color>(status, color));
		StatusColor = color;
		SetMulColor(StatusColor);
	}

	public void RemoveStatusColor(CharacterStatus status)
	{
		statusColors.RemoveAll(pair => pair.Key == status);
		StatusColor = statusColors.Count > 0 ? statusColors[statusColors.Count - 1].Value : Color.white;
		SetMulColor(StatusColor);
	}

	/// <summary>
	/// 状態の継続時間. Buffs last longer by the buff time rate, then by the buff time value.
	/// </summary>
	public float GetBuffTime(float time)
	{
		return time * (1f + BuffTimeUpRate) + BuffTimeUpValue;
	}

	/// <summary>
	/// 状態を付けた後の登録. A status made elsewhere is added to this character's list.
	/// </summary>
	public void SetStatusList(CharacterStatus status)
	{
		if (status != null && statusList.Contains(status) == false)
		{
			AddStatus(status);
		}
	}

	public float GetStatusUpRate(Refer.Status status)
	{
		return GetStatusUpValue(100, status) / 100f;
	}

	public bool IsActionSkill(int skillId)
	{
		return ActionSkillTable.IsActionSkill(skillId);
	}

	/// <summary>
	/// 今の攻撃値. A hit of type 1 or 5 scales the attack value by its value in percent.
	/// </summary>
	public int GetAttackValue(AttackTable.HitData hit)
	{
		if (hit == null)
		{
			return AttackValue;
		}
		return SpDamageData.CalculateDamageValue(AttackValue, hit, 0f);
	}

	public int GetHealUpValue()
	{
		return HealUpValue;
	}

	public int GetDamageDataValue(DamageData damage)
	{
		return CalculateDamage(damage);
	}

	public bool IsRolling()
	{
		return StateContext != null && StateContext.CurrentState != null && StateContext.CurrentState.GetID() == (int)StateID.Rolling;
	}

	public bool IsRunning()
	{
		return MoveState == MoveStateType.Run;
	}

	public bool IsPredation()
	{
		return StateContext != null && StateContext.CurrentState is CharacterStatePredation;
	}

	public bool IsActingAction()
	{
		return ActingAction != ActingActionMode.None;
	}

	/// <summary>
	/// スキル実行中 (set while an action skill plays).
	/// </summary>
	public bool IsSkillPlaying { get; set; }

	public int GetCurrentSkillId()
	{
		CharacterStateAction action = (StateContext != null) ? StateContext.CurrentState as CharacterStateAction : null;
		return (action != null) ? action.SkillId : -1;
	}

	public bool IsDeadComplete()
	{
		return IsDead() && (StateContext == null || StateContext.CurrentState is CharacterStateDead == false || ((CharacterStateDead)StateContext.CurrentState).IsCompleted);
	}

	/// <summary>
	/// 状態異常で考えられない. Stun, sleep, freeze and devil freeze stop thinking.
	/// </summary>
	public bool IsDisableThinkingByBadStatus()
	{
		return GetStatus(Refer.Status.Stun) != null
			|| GetStatus(Refer.Status.Sleep) != null
			|| GetStatus(Refer.Status.Freeze) != null
			|| GetStatus(Refer.Status.DevilFreeze) != null;
	}

	public Quaternion GetTargetObjectLookQuaternion()
	{
		if (TargetObject == null)
		{
			return myTransform.rotation;
		}
		Vector3 forward = TargetObject.myTransform.position - myTransform.position;
		forward.y = 0f;
		return Util.LookRotation(forward);
	}

	/// <summary>
	/// 目標が射線上に見えるか. A ray from the centre to the target's weak point meets nothing of the stage.
	/// </summary>
	public bool IsHitRaycastTarget()
	{
		if (TargetObject == null)
		{
			return false;
		}
		Vector3 from = GetCenterPosition();
		Vector3 to = TargetObject.GetWeakPointTransform().position;
		return Physics.Raycast(from, to - from, (to - from).magnitude, 1 << LayerMask.NameToLayer("Stage")) == false;
	}

	public bool ContainsHateMap(StageObject target)
	{
		return HateMap.Exists(pair => pair.Key == target);
	}

	public void RemoveFromHateMap(StageObject target)
	{
		HateMap.RemoveAll(pair => pair.Key == target);
	}

	/// <summary>
	/// 揮発するヘイトが一秒に失う割合.
	/// </summary>
	private const float HateVolatileRate = 0.1f;

	/// <summary>
	/// ヘイトの減衰. The volatile hate loses a tenth a second; dead or lost objects drop out.
	/// </summary>
	public void UpdateHate()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		HateMap.RemoveAll(pair => pair.Key == null || pair.Key.IsDead());
		foreach (HateWrapper pair in HateMap)
		{
			pair.Value.Volatilization = Mathf.Max(0f, pair.Value.Volatilization * (1f - HateVolatileRate * deltaTime));
		}
	}

	public Animation GetAnimation()
	{
		return animation;
	}

	public void PlayAnime(string animationName)
	{
		currentAnimationName = animationName;
		Motion.CrossFade(animation, animationName);
	}

	public void PlayMotionDirect(int id)
	{
		PlayMotion(id);
	}

	public bool IsPlaying()
	{
		return Motion.IsPlaying(animation, currentAnimationName);
	}

	public EffectController PlayEffect(int effectId, string parentNodeName, Vector3 offset)
	{
		Transform parent = string.IsNullOrEmpty(parentNodeName) ? myTransform : SearchTransform(parentNodeName);
		EffectController effect = Singleton<EffectManager>.I.Create(effectId, parent != null ? parent : myTransform);
		if (effect != null)
		{
			effect.myTransform.localPosition = offset;
			playingEffects.Add(new KeyValuePair<int, EffectController>(effectId, effect));
		}
		return effect;
	}

	public EffectController PlayEffect(EffectManager.Effect effect, string parentNodeName, Vector3 offset)
	{
		return PlayEffect((int)effect, parentNodeName, offset);
	}

	public void StopEffect(int effectId)
	{
		foreach (KeyValuePair<int, EffectController> pair in playingEffects.FindAll(p => p.Key == effectId))
		{
			if (pair.Value != null)
			{
				Destroy(pair.Value.gameObject);
			}
		}
		playingEffects.RemoveAll(p => p.Key == effectId);
	}

	private List<KeyValuePair<int, EffectController>> playingEffects = new List<KeyValuePair<int, EffectController>>();

	/// <summary>
	/// 扇形の範囲を作る. The area is a child of this character facing its front.
	/// </summary>
	public AngleArea CreateAngleArea(float radius, float degree, float width, Color color)
	{
		GameObject obj = new GameObject("AngleArea");
		obj.transform.parent = myTransform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		AngleArea area = obj.AddComponent<AngleArea>();
		area.owner = this;
		area.radius = radius;
		area.degree = degree;
		area.color = color;
		return area;
	}

	public void EraseAngleArea(AngleArea area, float time = 0f)
	{
		if (area != null)
		{
			Destroy(area.gameObject, time);
		}
	}

	public void SetupStealthShader()
	{
		IsActiveStealthShader = true;
	}

	public void ResetStealthShader()
	{
		IsActiveStealthShader = false;
		SetupDefaultShader();
	}

	/// <summary>
	/// An action begins: the sensor stays, for the controllers choose their targets with it after the action
	/// (ChoiceTarget, the darkness's radius); nothing of it is drawn to clear.
	/// </summary>
	public void CleanupSensorArea()
	{
	}

	/// <summary>
	/// 感知範囲を作る. The sensor is a full circle of the sensor radius, drawn in color.
	/// </summary>
	public void SetupSensorArea(Color color, float degree, float radius)
	{
		EraseAngleArea(SensorArea);
		SensorArea = CreateAngleArea(radius, degree, 0f, color);
		SensorArea.name = "SensorArea";
	}

	#endregion Common


	#region Members of the kinds

	/// <summary>
	/// モーション番号 of the monsters' clips (see GetMotionName).
	/// </summary>
	public enum MotionIndex
	{
		Idle = 0,
		Walk = 1,
		Damage = 2,
		IdleStun = 3,
		Run = 8,
		Guard = 9,
		Down = 10,
	}

	/// <summary>
	/// AIの番号 with a meaning of its own.
	/// </summary>
	public static class Ai
	{
		public const int Fixed = 0;
	}

	public delegate void DepopDelegate(Character character, bool isDestroyObject);

	public DepopDelegate DepopCharacter;
	public UI_BossLife hpBossBar;
	public GameObject hpBarParentPanel;
	public GameObject ShadowRoot;
	public List<GameObject> rootShadows = new List<GameObject>();
	public List<string> animationNames = new List<string>();
	public float LifeTime = 0f;
	public bool IsUsing = false;
	public int SummonsOwnerId = -1;
	public Vector3 PushVelocity = Vector3.zero;
	public bool isSlipping = false;
	protected bool m_IsInOrderMove = false;
	protected bool m_IsManualDirection = false;
	private bool isLookTargetForAction = false;

	public void AddAnimationClip(AnimationClip clip)
	{
		if (clip == null || animation == null)
		{
			return;
		}
		animation.AddClip(clip, clip.name);
		if (animationNames.Contains(clip.name) == false)
		{
			animationNames.Add(clip.name);
		}
	}

	/// <summary>
	/// アクションファイルの再生. The action of that path plays as a state of its own.
	/// </summary>
	public CharacterStateAction PlayActionPath(string path, ActingActionMode actingActionMode, bool isRequiredSync = true)
	{
		Object asset = Singleton<CharacterManager>.I.LoadAction(path);
		ActionObjectTable table = asset as ActionObjectTable;
		if (table == null)
		{
			return null;
		}
		CharacterStateAction state = new CharacterStateAction(this);
		state.SetupActionObjectTable((ActionObjectTable)Instantiate(table));
		ActingAction = actingActionMode;
		StateContext.SetState(state, isRequiredSync);
		return state;
	}

	public void PlayCurrentMotion()
	{
		Motion.CrossFade(animation, currentAnimationName);
	}

	public void SetActiveUIName(bool isActive)
	{
		if (nameOverhead != null)
		{
			nameOverhead.gameObject.SetActive(isActive);
		}
	}

	public void SetShadowRootVisible(bool isVisible)
	{
		if (ShadowRoot != null)
		{
			ShadowRoot.SetActive(isVisible);
		}
	}

	public void HideHpBar()
	{
		if (hpBar != null)
		{
			hpBar.DispOff();
		}
		if (hpBossBar != null)
		{
			hpBossBar.DispOff();
		}
	}

	/// <summary>
	/// ボスのHPゲージ. Made under parent; offset and index place it among the other boss bars.
	/// </summary>
	public void SetupBossHpBar(GameObject parent, int gaugeNum, float offset, int index)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_BossLife")) as GameObject;
		if (obj == null)
		{
			return;
		}
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.down * offset;
		hpBossBar = obj.GetComponent<UI_BossLife>();
		if (hpBossBar != null)
		{
			hpBossBar.parent = this;
			hpBossBar.UsingGaugeNum = gaugeNum;
			hpBossBar.init();
			if (Singleton<InGameManager>.IsValid())
			{
				Singleton<InGameManager>.I.InGameUI.OnBossHpBarInstantiated(hpBossBar, index);
			}
		}
	}

	public void BossHpBarStart()
	{
		if (hpBossBar != null)
		{
			hpBossBar.StartAnimetion(Hp, MaxHp);
		}
	}

	public void SetupMotionSpeed(float speed)
	{
		if (animation == null)
		{
			return;
		}
		foreach (AnimationState state in animation)
		{
			state.speed = speed;
		}
	}

	public void SetLookTargetForAction(bool isLook)
	{
		isLookTargetForAction = isLook;
	}

	/// <summary>
	/// 装備. An enemy human takes the weapon its parameters name.
	/// </summary>
	public void SetupItems(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy data)
	{
		if (param != null && (int)param.weaponId > 0)
		{
			SetupWeapon((int)param.weaponId);
		}
	}

	public void RegenHeal(HealData heal, bool isDrawFont)
	{
		Heal(new HealData(heal.HealValue, isDrawFont, heal.TargetType));
	}

	public void SpRegenHeal(SpHealData heal, bool isDrawFont)
	{
		SpHeal(new SpHealData(heal.HealValue, isDrawFont, heal.TargetType, heal.Attacker));
	}

	public CharacterStatusRuleNoRolling SetupRuleNoRolling(AttackTable.HitData hit, int breakEffectId, bool hostFlag)
	{
		CharacterStatusRuleNoRolling status = gameObject.AddComponent<CharacterStatusRuleNoRolling>();
		status.Setup(this, hit, breakEffectId, hostFlag);
		return status;
	}

	public CharacterStatusRuleNoSkill SetupRuleNoSkill(AttackTable.HitData hit, int breakEffectId, bool hostFlag)
	{
		CharacterStatusRuleNoSkill status = gameObject.AddComponent<CharacterStatusRuleNoSkill>();
		status.Setup(this, hit, breakEffectId, hostFlag);
		return status;
	}

	public CharacterStatusRuleNoChange SetupRuleNoChange(AttackTable.HitData hit, int breakEffectId, bool hostFlag)
	{
		CharacterStatusRuleNoChange status = gameObject.AddComponent<CharacterStatusRuleNoChange>();
		status.Setup(this, hit, breakEffectId, hostFlag);
		return status;
	}

	public CharacterStatusRuleNoRun SetupRuleNoRun(AttackTable.HitData hit, int breakEffectId, bool hostFlag)
	{
		CharacterStatusRuleNoRun status = gameObject.AddComponent<CharacterStatusRuleNoRun>();
		status.Setup(this, hit, breakEffectId, hostFlag);
		return status;
	}

	/// <summary>
	/// ルールの解除. Every rule status on the character ends.
	/// </summary>
	public void RemoveRuleStatus()
	{
		Refer.Status[] rules = { Refer.Status.RuleNoChange, Refer.Status.RuleNoRolling, Refer.Status.RuleNoRun, Refer.Status.RuleNoSkill };
		foreach (Refer.Status rule in rules)
		{
			CharacterStatus status = GetStatus(rule);
			if (status != null)
			{
				RemoveStatus(status);
				Destroy(status);
			}
		}
	}

	public CharacterStatusPartyRegen SetupPartyRegen(HealData heal, AttackTable.HitData hit, bool partyFlag)
	{
		CharacterStatusPartyRegen status = gameObject.AddComponent<CharacterStatusPartyRegen>();
		status.Setup(this, heal, hit, partyFlag);
		return status;
	}

	public CharacterStatusSpPartyRegen SetupPartySpRegen(SpHealData heal, AttackTable.HitData hit, bool partyFlag)
	{
		CharacterStatusSpPartyRegen status = gameObject.AddComponent<CharacterStatusSpPartyRegen>();
		status.Setup(this, heal, hit, partyFlag);
		return status;
	}

	public CharacterStatusOrchestraBuff SetupOrchestraBuff(AttackTable.HitData hit, bool partyFlag)
	{
		CharacterStatusOrchestraBuff status = gameObject.AddComponent<CharacterStatusOrchestraBuff>();
		status.Setup(this, hit, partyFlag);
		return status;
	}

	public CharacterStatusStatusBarrier SetupStatusBarrier(AttackTable.HitData hit, bool partyFlag)
	{
		CharacterStatusStatusBarrier status = gameObject.AddComponent<CharacterStatusStatusBarrier>();
		status.Setup(this, hit, partyFlag);
		return status;
	}

	public CharacterStatusMentalUpsage SetupMentalUpsage(AttackTable.HitData hit)
	{
		CharacterStatusMentalUpsage status = gameObject.AddComponent<CharacterStatusMentalUpsage>();
		status.Setup(this, hit);
		return status;
	}

	public CharacterStatusShieldLevelBuff SetupShieldLevelBuff(AttackTable.HitData hit)
	{
		CharacterStatusShieldLevelBuff status = gameObject.AddComponent<CharacterStatusShieldLevelBuff>();
		status.Setup(this, hit);
		return status;
	}

	/// <summary>
	/// 攻撃の光. The attack category's colour flashes on the character while the action starts.
	/// </summary>
	public void SetupAttackFlash(Refer.ActionSkillCategory category)
	{
		SetAddColor(category == Refer.ActionSkillCategory.Heal ? Color.green : Color.white * 0.3f);
	}

	#endregion Members of the kinds


	#region Monster kinds

	public MonsterTable.Data monsterData;
	public AngleArea effectArea;
	public UI_Name nameOverhead;
	public bool IsNonTarget = false;
	protected bool isLookDamage = true;
	public float AddSpeedRate = 0f;

	protected string GetMotionName(Refer.EnemyAnimationType type)
	{
		return GetMotionName((int)type);
	}

	public EffectController PlayEffect(int effectId)
	{
		return PlayEffect(effectId, name, Vector3.zero);
	}

	public EffectController PlayEffect(int effectId, string parentNodeName)
	{
		return PlayEffect(effectId, parentNodeName, Vector3.zero);
	}

	public EffectController PlayEffect(Monster.Effect effect)
	{
		return PlayEffect((int)effect, name, Vector3.zero);
	}

	public EffectController PlayEffect(Monster.Effect effect, string parentNodeName)
	{
		return PlayEffect((int)effect, parentNodeName, Vector3.zero);
	}

	public void StopEffect(EffectManager.Effect effect)
	{
		StopEffect((int)effect);
	}

	public void StopEffect(EffectController effect)
	{
		if (effect == null)
		{
			return;
		}
		playingEffects.RemoveAll(pair => pair.Value == effect);
		Destroy(effect.gameObject);
	}

	/// <summary>
	/// 補正後のダメージ. correction is the rate of the damage that is taken off (0.2 leaves 80%).
	/// </summary>
	protected int CalculateCorrectionDamage(DamageData damage, int damageValue, float correction)
	{
		if (correction <= 0f)
		{
			return damageValue;
		}
		return Mathf.Max(1, (int)(damageValue * (1f - Mathf.Min(correction, 1f))));
	}

	/// <summary>
	/// 弓の距離補正. A bow shot loses a tenth of its damage for every 5 units past 10, at most
	/// half.
	/// </summary>
	protected float GetBowDistanceCorrection(DamageData damage)
	{
		if (!damage.IsBow || damage.Distance <= 10f)
		{
			return 0f;
		}
		return Mathf.Min(0.5f, (damage.Distance - 10f) / 5f * 0.1f);
	}

	/// <summary>
	/// 剣の連撃補正. From the fourth hit of a combo on, each hit loses 5% more, at most 30%.
	/// </summary>
	protected float GetSwordHitNumCorrection(DamageData damage)
	{
		if (damage.HitNum <= 3)
		{
			return 0f;
		}
		return Mathf.Min(0.3f, (damage.HitNum - 3) * 0.05f);
	}

	public bool IsInsideRadius(StageObject target, float radius)
	{
		return IsInsideRadius(target, Vector3.zero, radius, 360f);
	}

	/// <summary>
	/// offset is in this character's space; angle is the width of the sector in front.
	/// </summary>
	public bool IsInsideRadius(StageObject target, Vector3 offset, float radius, float angle)
	{
		Vector3 center = myTransform.position + myTransform.rotation * offset;
		Vector3 toTarget = target.myTransform.position - center;
		toTarget.y = 0f;
		if (toTarget.magnitude > radius + target.GetRadius())
		{
			return false;
		}
		return angle >= 360f || Vector3.Angle(myTransform.forward, toTarget) <= angle * 0.5f;
	}

	public bool IsValidSkill(int skillId)
	{
		return ActionSkillTable.Datas.ContainsKey(skillId);
	}

	public bool IsSkillBanned()
	{
		return GetStatus(Refer.Status.SkillBan) != null;
	}

	/// <summary>
	/// 武器種の耐性を無視するスキル: action skills hit whatever weapon guard the target has.
	/// </summary>
	protected bool IsIgnoreWeoponTypeSkill(int skillId)
	{
		return IsActionSkill(skillId);
	}

	public bool HaveBadStatus()
	{
		foreach (Refer.Status abnormal in AbnormalStatuses)
		{
			if (GetStatus(abnormal) != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// のけぞり・吹き飛び. BendBackward plays the damage motion; KnockBack and Blast throw the
	/// character along direction.
	/// </summary>
	public void KnockBack(StatusAilments.KnockBackType type, Vector3 direction)
	{
		if (CanKnockBack() == false)
		{
			return;
		}
		switch (type)
		{
		case StatusAilments.KnockBackType.BendBackward:
			StateContext.SetState(new CharacterStateDamage(this), true);
			break;
		default:
			DamageBlast(direction);
			break;
		}
	}

	public void SetVisible(bool isVisible)
	{
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			renderer.enabled = isVisible;
		}
	}

	/// <summary>
	/// 敵の落とし物: an enemy drops its gold, souls and the drops of its data once (not one whose
	/// data is marked dropped, as summons and copies are); in a crusade it adds its points (scoreVal1)
	/// to the crusade's gauge.
	/// </summary>
	private void DropEnemyItems()
	{
		if (stageEnemyData == null || stageEnemyData.isItemDroped)
		{
			return;
		}
		stageEnemyData.isItemDroped = true;
		items.Clear();
		AddItem(Refer.ItemType.Gold, 0, stageEnemyData.param.gold);
		AddItem(Refer.ItemType.Soul, 0, stageEnemyData.param.aether);
		QuestGenerateModel.Stage.Enemy data = stageEnemyData.data;
		AddItem(Refer.ItemType.Card, data.cardId, 1);
		AddItem(Refer.ItemType.Weapon, data.weaponId, 1);
		AddItem(Refer.ItemType.Item, data.itemId, 1);
		AddItem(Refer.ItemType.TownDecoration, data.ornamentId, 1);
		DropItems(items.ToArray());
		items.Clear();
		if (Singleton<InGameManager>.I.IsCrusade && (int)stageEnemyData.param.scoreVal1 > 0)
		{
			Singleton<InGameManager>.I.InGameUI.PlayAddCrusadePoint((int)stageEnemyData.param.scoreVal1, GetCenterPosition());
		}
	}

	/// <summary>
	/// 撃破の記録. The stage's record of this enemy is emptied, so it does not come again.
	/// </summary>
	protected void DeathEnemyRecode()
	{
		if (stageEnemyData != null)
		{
			stageEnemyData.questData.hp = 0;
		}
	}

	/// <summary>
	/// 大砲ワープ: the statuses (shadow clones, ...) follow the character into the cannon and out.
	/// </summary>
	public virtual void OnStartCannonWarp()
	{
		ForEachStatus(status => status.OnStartCannonWarp());
	}

	public virtual void OnCompleteCannonWarp()
	{
		ForEachStatus(status => status.OnCompleteCannonWarp());
	}

	/// <summary>
	/// 今の攻撃で撃つ: hit hitIndex of the current attack, with its attack value.
	/// </summary>
	public BulletController Shoot(int hitIndex, int bulletId, float speed, float scale, string poolKey, Vector3 offset, bool isPuppet)
	{
		if (currentAttack == null || hitIndex < 0 || hitIndex >= currentAttack.hitDatas.Count)
		{
			return null;
		}
		AttackTable.HitData hit = currentAttack.hitDatas[hitIndex];
		return Shoot(hit, bulletId, speed, scale, poolKey, offset, GetAttackValue(hit), Hit, isPuppet);
	}

	/// <summary>
	/// 弾を撃つ (an ordering action): args are the hit index, the bullet id, the speed, the scale,
	/// the pool key and the offset.
	/// </summary>
	public BulletController Shoot(object[] args)
	{
		return Shoot((int)args[0], (int)args[1], (float)args[2], (float)args[3], (string)args[4], (Vector3)args[5], false);
	}

	#endregion Monster kinds


	#region Player kinds

	public Dictionary<int, float> BadStatusKiller = new Dictionary<int, float>();
	public bool HasBadStatusKiller = false;
	public Color defaultOutlineColor = Color.black;
	public float outLineSize = 0.002f;
	public float justTouchAttackLimit = 0.2f;
	public float JustDodgeColliderSizeUpRate = 0f;
	public float AddHpEnoughSpeedRate = 0f;
	public float sensorUpValueForAction = 0f;
	public Vector3 TargetPosition = Vector3.zero;
	public Camera dispCamera;
	protected bool isDamage = false;

	protected void InitBadStatusKiller()
	{
		BadStatusKiller.Clear();
		HasBadStatusKiller = false;
	}

	public void ForEachStatus(System.Action<CharacterStatus> action)
	{
		foreach (CharacterStatus status in statusList.ToArray())
		{
			if (status != null)
			{
				action(status);
			}
		}
	}

	/// <summary>
	/// 色を戻す: no status colour and no added colour.
	/// </summary>
	public void ResetColor()
	{
		statusColors.Clear();
		StatusColor = Color.white;
		SetMulColor(StatusColor);
		SetAddColor(Color.black);
	}

	private const float HitFlashTime = 0.1f;
	private float hitFlashTimer = 0f;

	/// <summary>
	/// 被弾の光: the character lights up for a moment (Update takes it back).
	/// </summary>
	public void SetHitFlash()
	{
		SetAddColor(Color.white * 0.5f);
		hitFlashTimer = HitFlashTime;
	}

	private void UpdateHitFlash()
	{
		if (hitFlashTimer <= 0f)
		{
			return;
		}
		hitFlashTimer -= Time.deltaTime;
		if (hitFlashTimer <= 0f)
		{
			SetAddColor(Color.black);
		}
	}

	protected bool IsHealAttackCollision(int effect)
	{
		return effect == (int)AttackTable.EffectType.Heal;
	}

	protected bool IsSpHealAttackCollision(int effect)
	{
		return effect == (int)AttackTable.EffectType.SpHeal;
	}

	protected bool IsStatusRecoveryAttackCollision(int effect)
	{
		return effect == (int)AttackTable.EffectType.StatusRecovery;
	}

	/// <summary>
	/// 強化: a hit that gives a raising status (AtkUp, DefUp, ...) with a positive value.
	/// </summary>
	protected bool IsReinforcementAttackCollision(int effect, int value)
	{
		switch ((Refer.Status)effect)
		{
		case Refer.Status.AtkUp:
		case Refer.Status.DefUp:
		case Refer.Status.HitUp:
		case Refer.Status.SpeedUp:
		case Refer.Status.AttackSpeedUp:
		case Refer.Status.HealUp:
		case Refer.Status.DamageCut:
		case Refer.Status.ElementUp:
		case Refer.Status.ElementDamageUp:
			return value > 0;
		default:
			return false;
		}
	}

	public void EndStealth()
	{
		CharacterStatus stealth = statusList.Find(s => s is CharacterStatusStealth);
		if (stealth != null)
		{
			RemoveStatus(stealth);
			Destroy(stealth);
		}
	}

	public void UpdateStealthShader()
	{
		if (IsActiveStealthShader)
		{
			SetupStealthShader();
		}
	}

	/// <summary>
	/// HPゲージの更新.
	/// </summary>
	public void SetHpSlider()
	{
		if (hpBar != null)
		{
			hpBar.DispOn(3f);
		}
		if (hpBossBar != null)
		{
			hpBossBar.HpDecrease(MaxHp, Hp);
		}
	}

	protected void DrawHealText(int value)
	{
		DrawText(value, DamageFont.ColorType.Heal);
	}

	protected void DrawSpHealText(int value)
	{
		DrawText(value, DamageFont.ColorType.Heal);
	}

	protected void DrawSpDamageText(int value, Vector3 attackerPosition)
	{
		DrawText(value, DamageFont.ColorType.ToUser);
	}

	protected void DrawSpDistributeText(int value)
	{
		DrawText(value, DamageFont.ColorType.Heal);
	}

	private void DrawText(int value, DamageFont.ColorType colorType)
	{
		DamageFont.Create(value, colorType, GetHealFontPosition());
	}

	/// <summary>
	/// 控えのSP: in 2-player coop the reserve members share the heal and the damage.
	/// </summary>
	protected void SpHealReserves(SpHealData heal)
	{
		foreach (Character reserve in GetReserves())
		{
			reserve.SpHeal(heal, false);
		}
	}

	protected void SpDamageReserves(SpDamageData damage)
	{
		foreach (Character reserve in GetReserves())
		{
			reserve.SpDamage(damage);
		}
	}

	private List<Character> GetReserves()
	{
		return Singleton<CharacterManager>.I.GetCharas(chara => chara != this && chara.TeamID == TeamID && chara.gameObject.activeInHierarchy == false);
	}

	/// <summary>
	/// 味方への攻撃で自分が受けるダメージの見積もり.
	/// </summary>
	public int TryCalcSelfDamageValue(AttackTable.HitData hit)
	{
		AttackCollision.Attack attack = new AttackCollision.Attack();
		attack.AttackValue = GetAttackValue(hit);
		DamageData damage = new DamageData();
		damage.Setup(attack, hit, -1, defence, this, false, false, false, DamageFont.ColorType.ToUser, true);
		return CalculateDamage(damage);
	}

	/// <summary>
	/// 範囲内の敵へ攻撃: hit hitIndex of the current attack reaches every enemy inside the
	/// sensor (friends too with isAll).
	/// </summary>
	protected void AttackInsideArea_Impl(int hitIndex, bool isAll)
	{
		if (SensorArea == null || currentAttack == null || hitIndex < 0 || hitIndex >= currentAttack.hitDatas.Count)
		{
			return;
		}
		AttackCollision collision = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, hitIndex, Vector3.zero, Vector3.zero, string.Empty, 0.1f);
		foreach (Character target in SensorArea.GetCharactersInside(isAll ? (AngleArea.Filter)SensorArea.FilterOwner : SensorArea.FilterOtherTeamId))
		{
			target.BeHurt(target.GetWeakPointTransform(this).gameObject, collision);
		}
	}

	public CharacterStatusCarrying SetupCarrying(AttackTable.HitData hit)
	{
		CharacterStatusCarrying status = gameObject.AddComponent<CharacterStatusCarrying>();
		status.Setup(this, hit);
		return status;
	}

	/// <summary>
	/// スキルのやり直し: the skill state ends so that the skill can start again.
	/// </summary>
	public void ActionSkillReStart()
	{
		IsSkillPlaying = false;
		ActingAction = ActingActionMode.None;
	}

	public bool IsDuringActionSkill()
	{
		CharacterStateAction action = (StateContext != null) ? StateContext.CurrentState as CharacterStateAction : null;
		return action != null && action.Skill != null && action.Skill.IsActionSkill();
	}

	/// <summary>
	/// 弱体か: a hit that gives an ailment or lowers a value.
	/// </summary>
	protected bool IsDebuff(StatusData status)
	{
		return status.PoisonGain > 0 || status.FlameGain > 0 || status.SlowGain > 0 || status.ShockGain > 0
			|| status.DarkGain > 0 || status.FreezeGain > 0 || status.SleepGain > 0 || status.ConfusionGain > 0
			|| status.FaintGain > 0;
	}

	protected void SetMoveToTargetTimeAction(float time)
	{
		CharacterStateAction action = (StateContext != null) ? StateContext.CurrentState as CharacterStateAction : null;
		if (action != null)
		{
			action.StartMoveToTargetTime(time);
		}
	}

	/// <summary>
	/// ターゲットの方を向く.
	/// </summary>
	public void LookupTarget()
	{
		if (TargetObject != null)
		{
			TargetRotate = GetTargetObjectLookQuaternion();
			myTransform.rotation = TargetRotate;
		}
	}

	/// <summary>
	/// 転送中か (between a warp's disappearance and its appearance).
	/// </summary>
	public bool IsTelepo()
	{
		return StateContext != null && StateContext.CurrentState != null && StateContext.CurrentState.GetID() == (int)eStateID.Warp;
	}

	/// <summary>
	/// スキル攻撃の強化率 of a skill-attack-up status while an action skill runs; a hit that
	/// heals or helps gets none.
	/// </summary>
	public float GetSkillAtkUpTimesRate(AttackTable.HitData hit)
	{
		CharacterStatus status = GetStatus(Refer.Status.SkillAtkUpTimes);
		if (status == null || hit == null || hit.target != (int)Refer.AttackTarget.Enemy)
		{
			return 0f;
		}
		return status.GetRate();
	}

	#endregion Player kinds

	#region Parameter

	/// <summary>
	/// 毎フレームのパラメータ更新. The base takes the base values as they are.
	/// </summary>
	protected virtual void UpdateParameter()
	{
		AttackValue = baseAttackValue;
		defence.DefenseValue = baseDefenseValue;
		Hit = baseHit;
		Agi = baseAgi;
	}

	public virtual void SetupParameterFromEnemyData(InGameManager.Enemy enemy)
	{
		stageEnemyData = enemy;
		baseData = enemy;
		MaxHp = enemy.questData.maxHp;
		Hp = enemy.questData.hp;
		baseAttackValue = enemy.param.atk;
		baseDefenseValue = enemy.param.def;
		baseHit = enemy.param.hit;
		baseAgi = enemy.param.agi;
		MonsterTable.Data monsterData;
		if (MonsterTable.Datas.TryGetValue((int)enemy.param.monsterId, out monsterData))
		{
			defence.WeaponAttributeBlock.SlashBlock = monsterData.slashBlock;
			defence.WeaponAttributeBlock.BeatBlock = monsterData.beatBlock;
			defence.WeaponAttributeBlock.StabBlock = monsterData.stabBlock;
			defence.WeaponAttributeBlock.MagicBlock = monsterData.magicBlock;
			defence.AttributeBlock.FireBlock = monsterData.fireBlock;
			defence.AttributeBlock.WaterBlock = monsterData.waterBlock;
			defence.AttributeBlock.ThunderBlock = monsterData.thunderBlock;
			defence.AttributeBlock.DarkBlock = monsterData.darkBlock;
			defence.AttributeBlock.LightBlock = monsterData.lightBlock;
			StatusAilments block = defence.StatusAilmentsBlock;
			block.faint = monsterData.faint;
			block.flame = monsterData.flame;
			block.slow = monsterData.slow;
			block.shock = monsterData.shock;
			block.poison = monsterData.poison;
			block.dark = monsterData.dark;
			block.freeze = monsterData.freeze;
			block.sleep = monsterData.sleep;
		}
	}

	public virtual void SetupWeapon(int id)
	{
	}

	public virtual float GetWalkSpeed()
	{
		return 2f;
	}

	public virtual float GetRunSpeed()
	{
		return 4f;
	}

	public virtual float GetHealUpRate()
	{
		return HealUpRate;
	}

	public virtual bool EnableSpreadReinforcement
	{
		get { return true; }
		protected set { }
	}

	#endregion Parameter

	#region Status

	/// <summary>
	/// 同じ種類の状態は新しいものに置き換わる.
	/// </summary>
	public virtual CharacterStatus AddStatus(CharacterStatus status)
	{
		CharacterStatus old = statusList.Find(s => s != null && s.statusId == status.statusId && s != status);
		if (old != null)
		{
			RemoveStatus(old);
			Destroy(old);
		}
		statusList.Add(status);
		return status;
	}

	public virtual void RemoveStatus(CharacterStatus status)
	{
		statusList.Remove(status);
	}

	/// <summary>
	/// その種類の状態を終える.
	/// </summary>
	public void RemoveStatus(Refer.Status status)
	{
		CharacterStatus characterStatus = GetStatus(status);
		if (characterStatus != null)
		{
			RemoveStatus(characterStatus);
			Destroy(characterStatus);
		}
	}

	/// <summary>
	/// 状態の強さを基本値の割合で返す. The values of every status of that kind are added in percent.
	/// </summary>
	public int GetStatusUpValue(int baseValue, Refer.Status status)
	{
		float rate = 0f;
		foreach (CharacterStatus s in statusList)
		{
			if (s != null && s.statusId == (int)status && s.hit != null)
			{
				rate += s.hit.statVal1;
			}
		}
		return (int)(baseValue * rate / 100f);
	}

	/// <summary>
	/// 状態異常の付与. Each ailment the hit carries takes hold with its gain as the chance in
	/// percent, scaled by the block of this defence (its rate in percent: 100 as the gain is, 0
	/// never, as a passive skill's invalidity sets it); a forced hit always takes hold.
	/// </summary>
	public virtual void Status(StatusData status)
	{
		if (defence.IsPreventStatusAilments || IsDead())
		{
			return;
		}
		if (statusAilments == null)
		{
			statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
		}
		StatusAilments block = statusAilments;
		AttackTable.HitData hit = status.IsAttackEnchant() ? FindHit(status.EnchantAttackId, status.EnchantHitId) : FindHit(status.AttackId, status.HitId);
		TryAddAilment<CharacterStatusPoison>(Refer.Status.Poison, status.PoisonGain, block.poison, status.IsPoisonForceHit, hit);
		TryAddAilment<CharacterStatusBurning>(Refer.Status.Burning, status.FlameGain, block.flame, status.IsFlameForceHit, hit);
		TryAddAilment<CharacterStatusSpeedDown>(Refer.Status.SpeedDown, status.SlowGain, block.slow, status.IsSlowForceHit, hit);
		TryAddAilment<CharacterStatusShock>(Refer.Status.Shock, status.ShockGain, block.shock, status.IsShockForceHit, hit);
		TryAddAilment<CharacterStatusDarkness>(Refer.Status.Darkness, status.DarkGain, block.dark, status.IsDarkForceHit, hit);
		TryAddAilment<CharacterStatusFreeze>(Refer.Status.Freeze, status.FreezeGain, block.freeze, status.IsFreezeForceHit, hit);
		TryAddAilment<CharacterStatusSleep>(Refer.Status.Sleep, status.SleepGain, block.sleep, status.IsSleepForceHit, hit);
		TryAddAilment<CharacterStatusConfusion>(null, status.ConfusionGain, block.confusion, status.IsConfusionForceHit, hit);
		if (CanFaint() && status.FaintGain > 0 && Random.Range(0, 100) < status.FaintGain - block.faint - block.GetHarding(Refer.Status.Stun))
		{
			block.AddHarding(Refer.Status.Stun, HardingStep);
			if (IsMyChara())
			{
				++Singleton<InGameManager>.I.result.TotalBadStatusNum;
			}
			Stun(null);
		}
	}

	private const int HardingStep = 10;

	/// <summary>
	/// gain is the chance in percent; the block and the hardening of the kind (none for a kind
	/// Refer.Status has no name for) take from it.
	/// </summary>
	private T TryAddAilment<T>(Refer.Status? kind, int gain, int block, bool isForceHit, AttackTable.HitData hit) where T : CharacterStatus
	{
		int harding = kind.HasValue ? statusAilments.GetHarding(kind.Value) : 0;
		if (isForceHit == false && (gain <= 0 || Random.Range(0, 100) >= gain * block / 100 - harding))
		{
			return null;
		}
		if (kind.HasValue)
		{
			statusAilments.AddHarding(kind.Value, HardingStep);
		}
		if (IsMyChara())
		{
			++Singleton<InGameManager>.I.result.TotalBadStatusNum;
		}
		return AddStatusComponent<T>(hit);
	}

	/// <summary>
	/// The hit that carried the ailment, which gives the status its values and time.
	/// </summary>
	private static AttackTable.HitData FindHit(int attackId, int hitId)
	{
		AttackTable.Data data;
		return AttackTable.Datas.TryGetValue(attackId, out data) ? data.hitDatas.Find(h => h.orderId == hitId) : null;
	}

	/// <summary>
	/// 状態をコンポーネントとして付ける. The status registers itself through AddStatus.
	/// </summary>
	public T AddStatusComponent<T>(AttackTable.HitData hit) where T : CharacterStatus
	{
		T status = gameObject.AddComponent<T>();
		status.Setup(this, hit);
		AddStatus(status);
		return status;
	}

	public virtual CharacterStatusStun Stun(AttackTable.HitData hit)
	{
		return AddStatusComponent<CharacterStatusStun>(hit);
	}

	protected virtual bool CanFaint()
	{
		return true;
	}

	/// <summary>
	/// 状態異常. The statuses that a recovery removes.
	/// </summary>
	public static readonly Refer.Status[] AbnormalStatuses =
	{
		Refer.Status.Poison,
		Refer.Status.Burning,
		Refer.Status.Shock,
		Refer.Status.Stun,
		Refer.Status.Sleep,
		Refer.Status.Freeze,
		Refer.Status.DevilFreeze,
		Refer.Status.Darkness,
		Refer.Status.ChocolateCovered,
		Refer.Status.Conversion,
		Refer.Status.SkillBan,
		Refer.Status.Stickiness,
		Refer.Status.SpeedDown,
	};

	public virtual void RecoverAllAbnormalStatus()
	{
		foreach (Refer.Status abnormal in AbnormalStatuses)
		{
			CharacterStatus s = GetStatus(abnormal);
			if (s != null)
			{
				RemoveStatus(s);
				Destroy(s);
			}
		}
	}

	#endregion Status

	#region Damage

	/// <summary>
	/// 攻撃判定が当たった. hitObj is the part that was hit (a weak point or the body).
	/// </summary>
	public void BeHurt(GameObject hitObj, AttackCollision ac)
	{
		if (ac == null || ac.Attacker == this)
		{
			return;
		}
		if (IsDamageableState(hitObj, ac) == false || IsDamageHit(ac) == false)
		{
			return;
		}
		bool isBackAttack = false;
		DamageData damage = CreateDamageData(hitObj, ac, isBackAttack);
		if (damage == null)
		{
			return;
		}
		StatusData status = null;
		if (ac.hit != null)
		{
			status = new StatusData();
			status.Attacker = ac.Attacker;
			status.AttackerPosition = (ac.Attacker != null) ? ac.Attacker.transform.position : Vector3.zero;
			status.SkillId = ac.skillId;
			status.Setup(ac.attack, ac.hit);
		}
		DamageProcess(hitObj, ac.Attacker, ac.hit, status, damage);
	}

	/// <summary>
	/// 当たった攻撃を反映する: the damage, then the ailments of the hit.
	/// </summary>
	protected virtual void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
		Damage(damage);
		if (status != null && IsDead() == false)
		{
			Status(status);
		}
		Character attackChara = attacker as Character;
		if (attackChara != null)
		{
			attackChara.OnHitAttack(this);
		}
	}

	protected virtual bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		return IsDead() == false;
	}

	protected virtual bool IsDamageHit(AttackCollision ac)
	{
		return true;
	}

	protected virtual bool IsAttackPuppet(AttackCollision ac)
	{
		return false;
	}

	protected virtual DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		DamageData damage = ac.CreateDamageData(defence, isBackAttack);
		damage.HitObjName = hitObj != null ? hitObj.name : string.Empty;
		return damage;
	}

	/// <summary>
	/// 攻撃を受けた結果で攻撃者のSPを増やす: a player's hit on a character gives that player SP.
	/// </summary>
	protected override void UpdatePlayerSp(DamageData damage, int damageValue)
	{
		Player player = damage.Attacker as Player;
		if (player != null)
		{
			player.AddSpByHitDamage(damage, damageValue);
		}
	}

	public override int Damage(DamageData damage)
	{
		if (IsDead())
		{
			return 0;
		}
		int damageValue = EvaluateDamageData(damage);
		Vector3 attackerPosition = damage.Attacker != null ? damage.Attacker.transform.position : damage.AttackerPosition;
		PlayDamageEffect(this, damage, damage.DamageValue, damage.ElementDamageValue, attackerPosition);
		if (damageValue > 0)
		{
			if (IsMyChara())
			{
				++Singleton<InGameManager>.I.result.TotalDamageNum;
				Singleton<InGameManager>.I.result.TotalDamageAmount += damageValue;
			}
			UpdatePlayerSp(damage, damageValue);
			OnDamageReaction(damage);
			if (controller != null)
			{
				controller.OnDamage(damage);
			}
		}
		UpdateDie(damage);
		return damageValue;
	}

	/// <summary>
	/// ダメージ値を決めてHPから引く. DamageValue and ElementDamageValue of the data are set to the
	/// parts that were dealt.
	/// </summary>
	protected virtual int EvaluateDamageData(DamageData damage)
	{
		if (damage.IsIgnoreDamage)
		{
			return 0;
		}
		int damageValue = CalculateDamage(damage);
		damageValue = AdjustDamageValue(damageValue);
		if (damageValue < 0)
		{
			damageValue = 0;
		}
		Hp -= damageValue;
		return damageValue;
	}

	/// <summary>
	/// ダメージ計算. The physical and element parts were worked out against this defence when the
	/// damage data was set up; a hit always does at least 1 unless it is ignored or a barrier.
	/// </summary>
	protected virtual int CalculateDamage(DamageData damage)
	{
		int damageValue = damage.DamageValue + damage.ElementDamageValue;
		if (!damage.IsBarrier && !damage.IsIgnoreDamage && damageValue <= 0)
		{
			damageValue = 1;
		}
		return damageValue;
	}

	protected virtual int AdjustDamageValue(int damageValue)
	{
		return damageValue;
	}

	protected virtual int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
	{
		return 0;
	}

	/// <summary>
	/// 武器属性の耐性 (percent) as the damage data reads it.
	/// </summary>
	public int GetWeaponAttributeGuard(Refer.WeaponAttribute weaponAttribute)
	{
		return GetGuardValue(weaponAttribute);
	}

	public virtual DamageData.Efficacy GetDamageEfficary(Refer.WeaponAttribute weaponAttribute)
	{
		return DamageData.Efficacy.Normal;
	}

	protected virtual DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		return null;
	}

	/// <summary>
	/// 被弾の反応 after a hit that did damage; the hate goes through the controller.
	/// </summary>
	protected virtual void OnDamageReaction(DamageData damage)
	{
		SetHitFlash();
		SetHpSlider();
	}

	/// <summary>
	/// HPが尽きたら死亡する. Returns whether the character died.
	/// </summary>
	protected virtual bool UpdateDie(DamageData damage)
	{
		if (Hp > 0 || CurrentStateCanDie() == false)
		{
			return false;
		}
		Death(damage.SkillId, damage.Attacker);
		return true;
	}

	protected virtual bool CurrentStateCanDie()
	{
		return true;
	}

	public virtual void Death(int skillId, StageObject attacker)
	{
		Death();
	}

	public virtual void Death()
	{
		Hp = 0;
		if (IsMyChara())
		{
			++Singleton<InGameManager>.I.result.TotalDeadNum;
		}
		else if (Singleton<CharacterManager>.I.IsHelper(this))
		{
			++Singleton<InGameManager>.I.result.TotalHelperDeadNum;
		}
		DropEnemyItems();
		DeathEnemyRecode();
		if (controller != null)
		{
			controller.Dead();
		}
		if (StateContext != null)
		{
			StateContext.SetState(new CharacterStateDead(this), true);
		}
	}

	/// <summary>
	/// 自キャラか: the quest's result counts the hits, ailments and deaths of the user's own character.
	/// </summary>
	private bool IsMyChara()
	{
		return Singleton<CharacterManager>.I.myChara == this;
	}

	/// <summary>
	/// 死亡の完了: the character leaves the field and the manager's lists.
	/// </summary>
	public virtual void OnCompleteDead()
	{
		if (DepopCharacter != null)
		{
			DepopCharacter(this, true);
		}
	}

	public override bool IsDead()
	{
		return Hp <= 0;
	}

	public override bool IsAlive()
	{
		return IsDead() == false;
	}

	public virtual void OnHitAttack(StageObject other)
	{
	}

	public virtual bool IsPenetrate(bool IsCritical)
	{
		return false;
	}

	public virtual bool IsPenetrateWeaponRegist(bool IsCritical)
	{
		return false;
	}

	protected virtual bool IsDuringSuperArmorAction()
	{
		return false;
	}

	protected virtual bool IsEnableReflectedResultValue()
	{
		return true;
	}

	protected virtual bool CanKnockBack()
	{
		return IsDuringSuperArmorAction() == false;
	}

	public virtual CharacterState DamageBlast(Vector3 velocity)
	{
		CharacterStateDamageBlast state = new CharacterStateDamageBlast(this);
		StateContext.SetState(state, true);
		return state;
	}

	public virtual CharacterState DamageUpper()
	{
		CharacterStateDamageUpper state = new CharacterStateDamageUpper(this);
		StateContext.SetState(state, true);
		return state;
	}

	#endregion Damage

	#region Heal

	public virtual HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont)
	{
		return new HealData(AttackValue, hit, upRate, isDrawFont);
	}

	public virtual SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		return new SpDamageData(AttackValue, hit, upRate, isDrawFont, attackerPosition);
	}

	public virtual SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker)
	{
		return new SpHealData(AttackValue, hit, upRate, isDrawFont, attacker);
	}

	/// <summary>
	/// 回復. isDrawEffect false keeps the number from showing; isSync is the coop owner's heal
	/// that the others copy.
	/// </summary>
	public void Heal(HealData heal, bool isSync = true, bool isDrawEffect = true)
	{
		if (IsDead())
		{
			return;
		}
		EvaluateHeal(heal.HealValue, heal.IsDrawFont && isDrawEffect);
	}

	protected virtual void EvaluateHeal(int healValue, bool isDrawFont)
	{
		Hp += healValue;
	}

	public void SpDamage(SpDamageData damage)
	{
		EvaluateSpDamage(damage.DamageValue, damage.IsDrawFont, damage.AttackerPosition);
	}

	protected virtual void EvaluateSpDamage(int spDamageValue, bool isDrawFont, Vector3 attackerPosition)
	{
		Sp = Mathf.Max(0f, Sp - spDamageValue);
	}

	/// <summary>
	/// isReserve keeps the heal for the reserve members as well.
	/// </summary>
	public void SpHeal(SpHealData heal, bool isSync = true, bool isDrawEffect = true, bool isReserve = false)
	{
		EvaluateSpHeal(heal.HealValue, heal.IsDrawFont && isDrawEffect);
	}

	protected virtual void EvaluateSpHeal(int spHealValue, bool isDrawFont)
	{
		Sp = Mathf.Min(MaxSp, Sp + spHealValue);
	}

	/// <summary>
	/// 受けたダメージに応じてSPを配る.
	/// </summary>
	/// <summary>
	/// 受けたSPダメージを配る: the damage taken from slotNo's SP is given to this character.
	/// </summary>
	public void SpDistribute(SpDamageData damage, int slotNo)
	{
		EvaluateSpDistribute(damage.DamageValue, damage.IsDrawFont);
	}

	protected virtual void EvaluateSpDistribute(int spDamageValue, bool isDrawFont)
	{
		Sp = Mathf.Clamp(Sp + spDamageValue, 0f, MaxSp);
	}

	protected virtual Vector3 GetHealFontPosition()
	{
		return myTransform.position + Vector3.up * Height;
	}

	#endregion Heal

	#region Hate and target

	/// <summary>
	/// ヘイトを加える: accumulation is kept, volatilization fades (see UpdateHate).
	/// </summary>
	public void AddHate(StageObject target, float accumulation, float volatilization)
	{
		HateWrapper pair = HateMap.Find(h => h.Key == target);
		if (pair == null)
		{
			HateMap.Add(new HateWrapper(target, new Hate() { Accumulation = accumulation, Volatilization = volatilization }));
			return;
		}
		pair.Value.Accumulation += accumulation;
		pair.Value.Volatilization += volatilization;
	}

	public void SetTargetObject(StageObject target)
	{
		TargetObject = target;
	}

	public virtual void LostTarget()
	{
		TargetObject = null;
	}

	public virtual void ResetNonTargetingTimer()
	{
	}

	public Vector3 GetTargetPosition()
	{
		return TargetObject != null ? TargetObject.transform.position : myTransform.position;
	}

	public virtual void SetupSensorArea()
	{
	}

	public virtual float GetSensorRadius()
	{
		return 10f;
	}

	public virtual List<Character> GetCharactersInsideSensorArea()
	{
		if (SensorArea == null)
		{
			return new List<Character>();
		}
		return SensorArea.GetCharactersInside(SensorArea.FilterOwner);
	}

	public virtual Character GetNearestCharacterInsideSensorArea(Relationship.Type targetRelation)
	{
		Character nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (Character chara in GetCharactersInsideSensorArea())
		{
			float distance = (chara.myTransform.position - myTransform.position).sqrMagnitude;
			if (distance < nearestDistance)
			{
				nearest = chara;
				nearestDistance = distance;
			}
		}
		return nearest;
	}

	public virtual bool IsDisplayMinimap()
	{
		return IsAlive();
	}

	public virtual bool IsFlying()
	{
		return false;
	}

	public virtual bool IsEnablePush()
	{
		return true;
	}

	public virtual bool IsHitMode()
	{
		return true;
	}

	public virtual void SetHitMode(bool bHit)
	{
	}

	#endregion Hate and target

	#region Action

	/// <summary>
	/// 通常攻撃スキルID: weapon type * 10000 + 100 + index; a character without a weapon has type 0.
	/// </summary>
	public virtual int GetNormalAttackSkillId(int index)
	{
		return 100 + index;
	}

	public virtual int GetSpecialAttackSkillId(int index = 0)
	{
		return 190 + index;
	}

	public virtual int GetCachedSkillAttackValueForAI(ActionSkillTable.Data asData)
	{
		int value;
		if (_cachedSkillAttackValueDic.TryGetValue(asData.skillId, out value) == false)
		{
			value = ActionSkillTable.CalculateAttackValueForAI(AttackValue, 0f, asData, GetHealUpRate(), GetHealUpValue());
			_cachedSkillAttackValueDic[asData.skillId] = value;
		}
		return value;
	}

	public void ClearCachedSkillAttackValueForAI()
	{
		_cachedSkillAttackValueDic.Clear();
	}

	public virtual CharacterStateAction Skill(int skillId)
	{
		if (ActionSkillTable.Datas.ContainsKey(skillId) == false)
		{
			return null;
		}
		CharacterStateAction state = new CharacterStateAction(this);
		state.Setup(skillId);
		StateContext.SetState(state, true);
		return state;
	}

	/// <summary>
	/// The action's end is the end of the skill that PlaySkill started: the next skill may start.
	/// </summary>
	public virtual void OnActionEnd(ActionSkillTable.Data skill)
	{
		IsSkillPlaying = false;
	}

	public virtual void OnActionEndAfter(IState state)
	{
	}

	public virtual void Idle(bool isSkillWaitingMode)
	{
		CharacterStateIdle idle = new CharacterStateIdle(this);
		idle.Setup(isSkillWaitingMode);
		StateContext.SetState(idle, true);
	}

	public void Idle()
	{
		Idle(false);
	}

	/// <summary>
	/// アクションから待機へ. The idle keeps the skill and its time, so that a copy of this character
	/// can catch up with it.
	/// </summary>
	public virtual void IdleFromAction(int skillId, float actionTimer)
	{
		CharacterStateIdle idle = new CharacterStateIdle(this);
		idle.PrevSkillId = skillId;
		idle.PrevActionTime = actionTimer;
		StateContext.SetState(idle, true);
	}

	public virtual void Move()
	{
	}

	public virtual void StepIn(Vector3 dir)
	{
	}

	public virtual CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun)
	{
		CharacterStateMoveToTarget state = new CharacterStateMoveToTarget(this, use_path_find, forcedRun);
		StateContext.SetState(state, true);
		return state;
	}

	public virtual CharacterStateMoveToTarget MoveToTarget()
	{
		return MoveToTarget(false, false);
	}

	/// <summary>
	/// stopDistance is how near the target the move ends.
	/// </summary>
	public CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun, float stopDistance)
	{
		CharacterStateMoveToTarget state = MoveToTarget(use_path_find, forcedRun);
		if (state != null)
		{
			state.StopDistance = stopDistance;
		}
		return state;
	}

	public virtual CharacterStateMoveToPos MovePos(Vector3 targetPosition, bool use_path_find, bool forcedRun = false)
	{
		CharacterStateMoveToPos state = new CharacterStateMoveToPos(this, targetPosition, use_path_find, forcedRun);
		StateContext.SetState(state, true);
		return state;
	}

	public CharacterStateMoveBack MoveBack()
	{
		CharacterStateMoveBack state = new CharacterStateMoveBack(this);
		StateContext.SetState(state, true);
		return state;
	}

	public virtual CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);
		StateContext.SetState(state, true);
		return state;
	}

	/// <summary>
	/// 移動の反映. Moves along MoveDirection at MoveSpeed and turns toward TargetRotate.
	/// </summary>
	public virtual void UpdatePosition()
	{
		if (MoveState != MoveStateType.Stop && MoveSpeed > 0f)
		{
			Vector3 delta = MoveDirection * MoveSpeed * Singleton<TimeManager>.I.DeltaTime3D;
			if (characterController != null && characterController.enabled)
			{
				characterController.Move(delta);
			}
			else
			{
				myTransform.position += delta;
			}
		}
		if (IsEnableRotate())
		{
			UpdateRotation();
		}
	}

	protected virtual void UpdateRotation()
	{
		myTransform.rotation = Quaternion.Slerp(myTransform.rotation, TargetRotate, Mathf.Clamp01(RotateSpeed * 10f * Singleton<TimeManager>.I.DeltaTime3D));
	}

	/// <summary>
	/// 目的地へ向かう一歩. Returns true once within stopDistance (or within this frame's step).
	/// </summary>
	public bool MoveTowards(Vector3 goal, bool isRun, float stopDistance)
	{
		Vector3 toGoal = goal - myTransform.position;
		toGoal.y = 0f;
		float speed = isRun ? GetRunSpeed() : GetWalkSpeed();
		float step = speed * Singleton<TimeManager>.I.DeltaTime3D;
		if (toGoal.magnitude <= Mathf.Max(stopDistance, step))
		{
			MoveState = MoveStateType.Stop;
			MoveSpeed = 0f;
			return true;
		}
		if (isRun)
		{
			MoveState = MoveStateType.Run;
			PlayMotionRun();
		}
		else
		{
			MoveState = MoveStateType.Walk;
			PlayMotionWalk();
		}
		TargetRotate = Util.LookRotation(toGoal);
		MoveDirection = toGoal.normalized;
		MoveSpeed = speed;
		return false;
	}

	public void MoveToTargetForced(CharacterStateMoveToTarget state)
	{
		CharacterStateMoveToTarget restart = new CharacterStateMoveToTarget(this, state.IsUsePathFinding, state.IsForcedRun);
		restart.IsDizzy = state.IsDizzy;
		StateContext.SetState(restart, true);
	}

	protected virtual bool IsEnableRotate()
	{
		return true;
	}

	protected virtual void OnFallDown()
	{
	}

	public virtual void ResetAttackSpeedRate()
	{
	}

	#endregion Action

	#region Carrying

	public virtual bool IsValidCarrying()
	{
		return false;
	}

	public virtual bool isCarrying()
	{
		return false;
	}

	public virtual void PickUpCarryableObject(CarryableObjectBase co)
	{
	}

	public virtual void LoseCarryableObject(int carryableObjectId, bool foceIdleMotion, bool foceDamage)
	{
	}

	public virtual void RemoveCarrying()
	{
	}

	public virtual void RemoveCarryingImpl(Vector3 carryableObjectTransformPos)
	{
	}

	public virtual void setCarryingLoseFoceDamage(bool foceDamage)
	{
	}

	public virtual void setCarryingLoseFoceIdele(bool foceIdle)
	{
	}

	#endregion Carrying

	#region Motion

	public virtual string GetAnimePath()
	{
		return string.Empty;
	}

	protected virtual string GetMotionName(int id)
	{
		return "anm_" + id.ToString("00000000");
	}

	protected void PlayMotion(int id)
	{
		currentAnimationName = GetMotionName(id);
		if (animation != null && animation.GetClip(currentAnimationName) != null)
		{
			animation.CrossFade(currentAnimationName);
		}
	}

	public virtual void PlayMotionIdle()
	{
	}

	public virtual void PlayMotionIdleCharge()
	{
	}

	public virtual void PlayMotionIdleStun()
	{
	}

	public virtual void PlayMotionWalk()
	{
	}

	public virtual void PlayMotionRun()
	{
	}

	public virtual void PlayChargeWalk()
	{
	}

	public virtual void PlayMotionDamage()
	{
	}

	public virtual void PlayMotionGuard()
	{
	}

	public virtual void PlayMotionDie()
	{
	}

	public virtual void PlayMotionStandUp()
	{
	}

	public virtual void PlayMotionStepIn()
	{
	}

	public virtual void PlayMotionWin()
	{
	}

	public virtual void PlayMotionSkillWaiting()
	{
	}

	public virtual void PlayMotionEmergencyDetour()
	{
	}

	public virtual void PlayVoice(SoundManager.VoiceType type)
	{
	}

	public virtual void PlayVoice(int cardId, SoundManager.VoiceType type)
	{
	}

	public virtual void SetAddColor(Color color)
	{
	}

	public virtual void SetMulColor(Color color)
	{
	}

	public virtual void SetupHpBar()
	{
		// The bar follows the character under the UI's HP bar layer; what shows with it (the name) goes under it.
		hpBarParentPanel = CreateHpBar().gameObject;
	}

	protected virtual void SetupShadow()
	{
	}

	/// <summary>
	/// 影. The blob shadow of radius under the character, from the common shadow prefab; made once and kept as
	/// ShadowRoot, a later call sizes it again.
	/// </summary>
	public virtual GameObject SetupShadow(float radius)
	{
		if (ShadowRoot == null)
		{
			ShadowRoot = Instantiate(Resources.Load("Common/Prefabs/Shadow")) as GameObject;
			ShadowRoot.transform.parent = myTransform;
			ShadowRoot.transform.localPosition = Vector3.zero;
		}
		ShadowRoot.transform.localScale = Vector3.one * radius;
		return ShadowRoot;
	}

	/// <summary>
	/// 名前の一致するボーンを探して影の付く位置に加える.
	/// </summary>
	public void SearchShadows(string[] boneNames, Transform root, ref List<GameObject> result)
	{
		foreach (string boneName in boneNames)
		{
			if (root.name == boneName)
			{
				result.Add(root.gameObject);
			}
		}
		for (int i = 0; i < root.childCount; ++i)
		{
			SearchShadows(boneNames, root.GetChild(i), ref result);
		}
	}

	public virtual void PlayMotionDieLoop()
	{
	}

	public virtual void PlayMotionDown()
	{
	}

	public virtual void PlayMotionDownStart()
	{
	}

	public virtual void PlayMotionDownEnd()
	{
	}

	public virtual void PlayMotionGuardEnd()
	{
	}

	public virtual void PlayMotionStartFlying()
	{
	}

	public virtual void PlayMotionStartLanding()
	{
	}

	public virtual void PlayWalkStealthily(bool isRight)
	{
	}

	public virtual void ShowExplamationMark()
	{
	}

	public virtual Shader GetDefaultShader()
	{
		return null;
	}

	public override void SetupDefaultShader()
	{
	}

	#endregion Motion

	#region Weak point

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		return myTransform;
	}

	public virtual Vector3 GetWeakPointPosition(StageObject attacker)
	{
		return GetWeakPointTransform(attacker).position;
	}

	public virtual List<ExtWeakPointInfo> GetExtWeakPointsTransform(StageObject attacker)
	{
		return null;
	}

	public virtual Transform GetTargetCursorTransform()
	{
		return myTransform;
	}

	public virtual StageObject GetHandlingTargetObject()
	{
		return TargetObject;
	}

	public virtual float GetMoveToActionRotationSpeed()
	{
		return 1f;
	}

	/// <summary>
	/// The name shows in the boss's appear log; the monsters that are a part of another say no.
	/// </summary>
	public virtual bool IsShowNameBossAppear()
	{
		return true;
	}

	public virtual bool IsAttractEnabled
	{
		get { return true; }
	}

	protected virtual bool IsKnockBackMove()
	{
		return CanKnockBack();
	}

	public virtual void Guard()
	{
		StateContext.SetState(new CharacterStateGuard(this), true);
	}

	public virtual void OnGuardEnd()
	{
		PlayMotionGuardEnd();
	}

	public virtual void OnHitFookShot()
	{
	}

	/// <summary>
	/// フックショットの狙い: the hook shot target the character has targeted, or null.
	/// </summary>
	public FookShotTarget FookTarget
	{
		get { return TargetObject as FookShotTarget; }
	}

	public virtual bool IsUseDirectRotatePathfinding()
	{
		return false;
	}

	protected virtual CharacterController SetupCharacterController()
	{
		return GetComponent<CharacterController>();
	}

	#endregion Weak point
}
