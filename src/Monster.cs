/*
 * Extends Character with monster behaviour: per-frame stat recalculation, damage corrections
 * including a race-killer bonus, a provocation timer, pushing nearby friends away, catching and
 * releasing characters, and a slow-motion camera when a boss map is cleared. Update calls
 * base.Update, then UpdateAngry, UpdateForceMoveWithPlayer and UpdateParameter, in that order,
 * each frame. Motion, action, animation and AI resource names are built from the size, MonsterType
 * and MonsterId digits. Two static tables, keyed by the script number from GetScriptNo, let
 * GetEffectIds collect every effect ID a generated quest's monsters may use. Caught characters are
 * held as children of catcherTransform, which ReleaseAllCatchCharacter empties on death, destroy,
 * action end and before a new catch point is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// MonsterDebugMenu で一部のパラメータを委譲しているので、対象メンバの変更の際には合わせて確認を.
/// </summary>
public class Monster : Character, ICatchable
{
	// AI_Common50.cs に新しく条件判別を作用させる場合 or AI_Commonの番号付け替える際にはこの値も修正を.
	const int	CommonAINumber	= 100;

	/// <summary>
	/// Monster種別
	/// Clientから見えているSizeで遠慮なく参照している. Serverではtableのレコードがあるのみ.
	/// </summary>
	public enum SizeType : int
	{
		/// <summary>
		/// SizeType is multiplied into motion and action names and written as a digit into AI
		/// paths, and GetScriptNo reads it back from the leading digit of a MonsterId. Reordering
		/// these values changes every resource name built from them.
		/// </summary>
		Small,
		Middle,
		Large,
		Max
	}

	/// <summary>
	/// Shared prefix for both the per-monster AI paths and the common AI paths built in GetAIPath
	/// and GetCommonAIPath.
	/// </summary>
	private const string AIDirectoryPath = "AISystem/Monster/";

	/// <summary>
	/// Effect values are passed as ints by the PlayEffect and StopEffect wrappers near the end of
	/// the class. The same numbers appear in monsterEffects, so GetEffectIds reports them for any
	/// quest containing a matching monster.
	/// </summary>
	public enum Effect : int
	{
		Barrier					= 1395,	// ライドチェイサーが放つ範囲結界
		InvalidDamage			= 461,	// 特定条件ダメージ無効
		CoilCharge				= 1351,	// とぐろ、後転
		MonsterAbsorbBuffSkill1 = 2065, // 汎用特殊攻撃1
		MonsterAbsorbBuffSkill2 = 2833, // 汎用特殊攻撃2
		StomachDamage			= 143,	// 胃の位置
		PreKnockDown			= 144,	// ダウンに入る前触れ(胃の前)
		QueenBeeCaution			= 711,	// 警告範囲
		QueenBeeBarrier			= 712,	// ハチの結界エフェクト
		QueenBeeBarrierDamage	= 715,	// ハチの結界の当たり判定
		CastlemanSummonsEffect	= 2650,	// 召喚
		CastlemanBroken1		= 2658,	// 召喚終了1
		CastlemanBroken2		= 2661,	// 召喚終了2
		CastlemanBroken3		= 2662,	// 召喚終了3
		ElementFire				= 2137,	// 攻撃に付加する炎
		ElementIce				= 2136,	// 攻撃に付加する氷
		ElementThunder			= 2138,	// 攻撃に付加する雷
		DagurasuZoonEye			= 3024, // ダグラスズーンの目位置
		GreenGuard				= 1950, // 緑みぎから(青に変更)
		YellowGuard				= 1951, // 黄色みぎから
		RedGuard				= 1952, // 赤みぎから(黄色に変更)
		DarkTeacherWarpStart	= 1866, //ダークティーチャー転移開始時間拡大エフェクト
		FlameSkinBarrier		= 2598, //アスラ種　炎のガード
		AsuramanWeaponEffectSword = 3460, //アスラマンの武器エフェクト
		AsuramanWeaponEffectFist = 3461,  //アスラマンの武器エフェクト
		AsuramanWeaponEffectVajra = 3462, //アスラマンの武器エフェクト
		AsuramanVajraCounterBarrier = 2940, //アスラマンの金剛杵広範囲吸収エフェクト
		AsuramanVajraCounterBarrierAttack = 3535, //アスラマンの金剛杵広範囲吸収攻撃当たり判定
		AsuramanFookShotHit      = 3336, //フーク

		MacaroonBarrier			= 4176, //マカロンのバリア
		ReturnBlackDog				= 4337, //黒犬の帰還
	}

	// モンスターIDにエフェクトIDを登録.
	private static readonly Dictionary<int, int[]>	monsterEffects	= new Dictionary<int, int[]>();
	// モンスターIDとの紐付けは、スクリプトNoが担うので、一度変換を挟む
	private static readonly Dictionary<int, string[]> monsterActions = new Dictionary<int, string[]>();
	// モンスターでだけ大きさを集計.
	public SizeType sizeType;

	/// <summary>
	/// Set in Initialize during Awake to the position the monster has when the component wakes.
	/// </summary>
	protected Vector3 popPosition;
	/// <summary>
	/// Seconds of provocation left. Angry sets it, UpdateAngry subtracts the 3D delta time each
	/// frame, and a value of zero or less means no countdown is running.
	/// </summary>
	float angryTime = 0f;
	/// <summary>
	/// Provocation effect under statusTransform. It is kept so a repeated Angry call or the
	/// cool-down can destroy it before a new one is made, which stops the effects from piling up.
	/// </summary>
	EffectController angryEffect = null;

	/// <summary>
	/// Created by CreatePoisonAngleArea, used by AttackPoison, and erased and cleared in
	/// OnActionEnd.
	/// </summary>
	AngleArea poisonArea = null;

	/// <summary>
	/// Holds the controller's target mode while darkness is active. It is saved in AddStatus and
	/// restored in RemoveStatus, and holds one value only.
	/// </summary>
	ControllerBase.TargetMode originalTargetMode;

	/// <summary>
	/// Parent transform for caught characters. GetCatchCharacters lists the Character components
	/// under it, and null means the monster holds nobody.
	/// </summary>
	Transform catcherTransform = null;

	/// <summary>
	/// When true, Damage wakes the AI of enemies in the same group and spawn and makes them hate
	/// the attacker as well.
	/// </summary>
	public bool isDiffuseHate					= true;

	/// <summary>
	/// Provocation flag. Angry sets it, OnCoolDownAngry clears it, and IsAngly reads it.
	/// </summary>
	private bool isAngly						= false;
	/// <summary>
	/// The next three fields are the force-push state. StartForceMoveWithPlayer fills them,
	/// StopForceMoveWithPlayer clears them (this also happens on every action end), and
	/// UpdateForceMoveWithPlayer reads them each frame.
	/// </summary>
	private bool isForceMovePlayer				= false;
	private float forceMoveSpeed				= 0f;
	/// <summary>
	/// A radius of 0 turns off the distance filter, so every friend is pushed.
	/// </summary>
	private float forceMoveAreaRadius			= 0f;

	/// <summary>
	/// Full table ID. Its last digit is MonsterDiff, and GetScriptNo, GetAnimePath and
	/// IsBreakablePart each read other digit groups from it.
	/// </summary>
	public int MonsterId { get; set; }

	/// <summary>
	/// Type number written as the thousands part of motion and action names and as three digits in
	/// the per-monster AI path.
	/// </summary>
	public int MonsterType { get; set; }

	/// <summary>
	/// AI number. A value of CommonAINumber (100) or more selects a common AI, as described in
	/// IsCommonAI.
	/// </summary>
	public int MonsterAi { get; set; }

	/// <summary>
	/// Last decimal digit of MonsterId. For example, 12001015 gives 5.
	/// </summary>
	public int MonsterDiff { get { return (MonsterId % 10); } }

	/// <summary>
	/// Read-only access to catcherTransform. It is null whenever no catch point is set or after
	/// everything held has been released.
	/// </summary>
	public Transform CatchTransform
	{
		get
		{
			return catcherTransform;
		}
	}

	/// <summary>
	/// Runs once before the class is first used and fills both lookup tables. Their keys are script
	/// numbers in the GetScriptNo form (size * 1000 + type), not raw MonsterIds, so new entries
	/// must use that form.
	/// </summary>
	static Monster()
	{
		// 逆引き.

		monsterEffects[ 14]	= new int[]{ 1395 };		// エビ結界
		monsterEffects[ 15]	= new int[]{  461 };		// エビ体当たり

		monsterEffects[ 29]	= new int[]{ 1351 };		// ネムリコア
		monsterEffects[ 30]	= new int[]{ 1351 };		// ネムリコア
		monsterEffects[ 31]	= new int[]{ 1351 };		// ネムリコア
		monsterEffects[1014] = new int[] { 2598 };		// フラムロット
		monsterEffects[1022] = new int[] { 2065, 2833 };// フラムタロス
		// Several script numbers share the same effect list. GetEffectIds simply appends each
		// list, so shared IDs show up more than once in its result.
		monsterEffects[2001] = new int[] { 143, 144 };  // ねころび
		monsterEffects[2007] = new int[] { 3460, 3461, 3462, 2940, 3535, 3336 };  // アスラマン
		monsterEffects[2009] = new int[] { 711, 715, 712 };  // クイーンビー
		monsterEffects[2013] = new int[] { 2650 };  // キャッスルマン Normal
		monsterEffects[2016] = new int[] { 143, 144 };  // マッドブル
		monsterEffects[2018] = new int[] { 2658, 2661, 2662 };  // キャッスルマン Big
		monsterEffects[2019] = new int[] { 2658, 2661, 2662 };  // キャッスルマン Dark
		monsterEffects[2022] = new int[] { 1950, 1951, 1952, 1866 };  // ダークティーチャー Light
		monsterEffects[2026] = new int[] { 2137 };	// ムロガルンaction1~3
		monsterEffects[2027] = new int[] { 2136 };	// ムロガルンaction1~3
		monsterEffects[2028] = new int[] { 2138 };	// ムロガルンaction1~3
		monsterEffects[2031] = new int[] { 3024 };	// ダグラスズーン
		monsterEffects[1002] = new int[] { 4176 };  // マカロン
		monsterEffects[1027] = new int[] { 4337 };	// 黒犬

		// 保持が必要な特定条件エフェクト
		// 初期生成で保持.
		monsterActions[  3]	= new string[]{ "act_10003010", "act_10003011"};			// エビ結界
		// Action names listed here are loaded through CharacterManager.LoadAction in GetEffectIds,
		// and the effect IDs of each action table found are added to the quest's list.
		monsterActions[  5]	= new string[]{ "act_10005101","act_10005005"};			// モモンガ
		monsterActions[  6]	= new string[]{ "act_10006010"};			// ネムリコア

		monsterActions[ 13]	= new string[]{ "act_10013010"};			// 月影ジンジャ
		monsterActions[ 14]	= new string[]{ "act_10014103"};			// サボテンはりせんぼん
		monsterActions[ 19]	= new string[]{ "act_10019005_e","act_10019006"};			// バクオン
		monsterActions[ 21]	= new string[]{ "act_10021035"};			// ネムリコア
		monsterActions[ 22]	= new string[]{ "act_10021035"};			// ネムリコア
		monsterActions[ 25]	= new string[]{ "act_10021035"};			// ネムリコア
		monsterActions[ 29]	= new string[]{ "act_10029102", "act_10029104", "act_10029105", "act_10029006" };			// ネムリコア

		monsterActions[ 36]	= new string[]{ "act_10036006"};			// ゾンファング

		monsterActions[ 39] = new string[] { "act_10039010" };          // 月影ジンジャ(月)

		monsterActions[1007] = new string[] { "act_11007203", "act_11007005"	 };// エル・ファング.
		monsterActions[1008] = new string[] { "act_11008005", "act_11008203","act_11008005"  };// バクオン
		monsterActions[1011] = new string[] { "act_11011005", "act_11011004"	 };// バカエン兵士
		monsterActions[1012] = new string[] { "act_11012005", "act_11012004"	 };// バカエン弓兵
		monsterActions[1013] = new string[] { "act_11013005", "act_11013007", "act_11013006" };// ムロガルン

		monsterActions[2001] = new string[] { "act_12001011" };          // ねころび
		monsterActions[2004] = new string[] { "act_12004011" };          // エメリュー
		monsterActions[2008] = new string[] { "act_12008035", "act_12008005" };          // ジンジャ
		monsterActions[2009] = new string[] { "act_12009204", "act_12009205" };          // クイーンビー
		monsterActions[2013] = new string[] { "act_12013004" };          // キャッスルマン Normal
		monsterActions[2016] = new string[] { "act_12016011" };          // マッドブル
		monsterActions[2022] = new string[] { "act_12022008" };          // ダークティーチャー
	}

	/// <summary>
	/// 指定されたモンスター固有ID(MonsterId)が部位(子モンスター)を表すかを返す.
	/// </summary>
	/// <param name="monsterId"></param>
	/// <returns></returns>
	public static bool IsBreakablePart(int monsterId)
	{
		// 子モンスターの時のみブロックを起こし、判定が起きる
		return (((monsterId / 1000) % 10) == 9);
	}

	/// <summary>
	/// Rebuilds attack, defence and hit from their base values every frame. Each up and down term
	/// is computed from the base value and then added, so the up and down statuses never compound
	/// on each other.
	/// </summary>
	protected override void UpdateParameter()
	{
		AttackValue = (int)baseAttackValue + GetStatusUpValue ((int)baseAttackValue, Refer.Status.AtkUp) + GetStatusUpValue ((int)baseAttackValue, Refer.Status.AtkDown);
		defence.DefenseValue = (int)baseDefenseValue + GetStatusUpValue ((int)baseDefenseValue, Refer.Status.DefUp) + GetStatusUpValue ((int)baseDefenseValue, Refer.Status.DefDown);
		// Hit has only an up term, and Agi ignores statuses altogether.
		Hit = (int)baseHit + GetStatusUpValue ((int)baseHit, Refer.Status.HitUp);
		Agi = (int)baseAgi;
	}


	/// <summary>
	/// ダメージ計算、及び具体的にどれほどのダメージを与えるかを算出する
	/// </summary>
	/// <param name="damage">DamageData</param>
	/// <returns></returns>
	protected override int CalculateDamage(DamageData damage)
	{
		// The base result is corrected twice in sequence, first for bow distance and then for
		// sword hit count. Each CalculateCorrectionDamage call takes the previous result as its
		// input.
		int result = base.CalculateDamage(damage);

		float bowCorrection = GetBowDistanceCorrection(damage);
		result = CalculateCorrectionDamage(damage, result, bowCorrection);

		float swordCorrection = GetSwordHitNumCorrection(damage);
		result = CalculateCorrectionDamage(damage, result, swordCorrection);

		// The rate is multiplied straight into the result and truncated toward zero. For example,
		// a result of 200 with a rate of 0.25 adds 50, giving 250.
		float raceKillerRate = CalculateRaceKillerDamageAddRate(damage);
		int raceKillerAdd = (int)(result * raceKillerRate);
		// A negative rate can take away at most result - 1, so damage stays at 1 or more. For
		// example, 200 with a rate of -1.5 gives -300, which is clamped to -199, leaving 1.
		if (raceKillerRate < 0 && raceKillerAdd < (-result + 1))
		{
			raceKillerAdd = -result + 1;
		}
		result = result + raceKillerAdd;

		return result;
	}

	/// <summary>
	/// 種族キラーの具体的なダメージを算出する
	/// </summary>
	/// <param name="damage">攻撃者、防御者情報</param>
	/// <returns>float, 100を等倍としたダメージ増加割合</returns>
	float CalculateRaceKillerDamageAddRate(DamageData damage) 
	{
		// Reads the three race values of this object's defender and sums the attacking player's
		// race-killer rates against them. Any missing data gives 0.
		StageObject attacker = damage.Attacker;
		float result = 0.0f;
		// Stays empty when the defender is null or not a Character, and the check below then
		// returns 0.
		List<int> race = new List<int>(); // こちらは防御側の種族リスト
		if (defence.defencer != null)
		{
			Character defencer = defence.defencer as Character;
			if (defencer != null)
			{
				race.Add(defencer.Race);
				race.Add(defencer.Race2);
				race.Add(defencer.Race3);
			}
		}
		// 種族キラースキルが適用されていない場合はスルー
		bool isHit = false;
		// At least one race must be positive. A defender whose races are all 0 or negative never
		// receives a bonus.
		foreach (int race_id in race)
		{
			if (0 < race_id)
			{
				isHit = true;
				break;
			}
		}
		if (!isHit)
			return 0.0f;

		Character attackCharacter = attacker as Character;
		if (attackCharacter != null)
		{
			if (attackCharacter.EquipWeapon !=  null)
			{
				// Only a Player with an equipped weapon can add a rate. Any other attacker leaves
				// the result at 0.
				Player p = attacker as Player; // プレイヤー側の計算.
				if (p != null)
				{
					AttackTable.HitData hitData = null;
					// A missing skill, a missing first attack, or a HitId beyond hitDatas returns
					// 0 instead of throwing. Only skill.attackIds[0] is checked.
					if (!ActionSkillTable.Datas.ContainsKey (damage.SkillId))
					{
						return 0.0f;
					}
					ActionSkillTable.Data skill = ActionSkillTable.Datas [damage.SkillId];
					if (!AttackTable.Datas.ContainsKey (skill.attackIds [0])) {
						return 0.0f;
					}
					AttackTable.Data attack = AttackTable.Datas[skill.attackIds[0]];
					if (damage.HitId < attack.hitDatas.Count)
					{
						hitData = attack.hitDatas [damage.HitId];
					}
					if (hitData == null)
						return 0.0f;

					// Three sources are added together: the passive rate always, the active-skill
					// rate only when IsAddRaceKillerAS accepts the hit, and the additive rate
					// chosen by the damage's RaceKillerGroupId.
					result += p.GetRaceKillerRatePS (race);
					if (IsAddRaceKillerAS(attacker, hitData, defence)) {
						result += p.GetRaceKillerRateAS (race, hitData);
					} 
					result += p.GetRaceKillerRateAdd (race, damage.RaceKillerGroupId);
				}
			}
		}
		return result;
		
	}

	/// <summary>
	/// 種族キラー、攻撃時に種族キラー効果を付加する効果
	/// </summary>
	/// <param name="attacker">攻撃者</param>
	/// <param name="hitData">ダメージデータ</param>
	/// <param name="defence">被攻撃者</param>
	/// <returns>bool, 付加するかのフラグ</returns>
	bool IsAddRaceKillerAS(StageObject attacker, AttackTable.HitData hitData, StageObject.Defence defence)
	{
		// 攻撃者確認
		Character aApplier = attacker as Character ;
		// Returns true only when the attacker is a non-enemy Character, the defender is an enemy
		// Character, hitData is present, and the hit's effect value, cast to Refer.Status, equals
		// RaceKiller.
		if (aApplier == null)
		{
			return false;
		}
		if (aApplier.IsEnemy())
		{
			return false;
		}

		// 防御者確認
		if (defence.defencer == null)
		{
			return false;
		}
		Character dApplier = defence.defencer as Character;
		if (dApplier == null)
		{
			return false;
		}
		if (!dApplier.IsEnemy())
		{
			return false;
		}


		// ダメージ計算を行っている処理かの確認
		if (hitData == null)
		{
			return false;
		}

		// エフェクトに含まれているかを確認
		Refer.Status status = (Refer.Status)hitData.effect;
		if (status == Refer.Status.RaceKiller)
		{
			// キラースキルの発動判定に用いる
			return true;
		}

		return false;
	}

	/// <summary>
	/// Coopイベントを処理する
	/// </summary>
	/// <param name="model"></param>
	/// <returns></returns>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		// On CHARACTER_DEAD the monster dies locally only when it is standalone. Otherwise the
		// method returns false to report the packet as unhandled. All other packet types go to the
		// base class.
		PACKET_TYPE pType = model.packet_type;
		switch(pType){
		case PACKET_TYPE.CHARACTER_DEAD:
			if (!IsStandalone) {
				return false;
			}

			Death ();
			return true;
		default:
			return base.HandleCoopEvent(model);
		}
	}
	/// <summary>
	/// 攻撃判定を 有効/無効 に切り替える
	/// </summary>
	/// <param name="bHit">true=ヒットする, false=ヒットしない</param>
	public override void SetHitMode(bool bHit)
	{
		// Switches the layer between Monster and CharacterIgnore and toggles the child named
		// HitForOtherChara. That child must exist, or FindChild returns null and the SetActive
		// call throws.
		if (bHit) {
			base.gameObject.layer = LayerMask.NameToLayer ("Monster");
			base.transform.FindChild ("HitForOtherChara").gameObject.SetActive (true);
		} else {
			base.gameObject.layer = LayerMask.NameToLayer ("CharacterIgnore");
			base.transform.FindChild ("HitForOtherChara").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// 攻撃判定の取得
	/// </summary>
	/// <returns>true=ヒットする, false=ヒットしない</returns>
	public override bool IsHitMode()
	{
		// Reports only the layer; the state of the HitForOtherChara child is not checked.
		return base.gameObject.layer == LayerMask.NameToLayer("Monster");
	}

	protected void StartForceMoveWithPlayer(object[] args)
	{
		// Both args must be boxed floats. A boxed int or double here throws InvalidCastException.
		float moveSpeed = (float)args[0];
		float areaRadius = (float)args[1];
		StartForceMoveWithPlayer(moveSpeed, areaRadius);
	}

	/// <summary>
	/// Stores the push settings; nothing moves until UpdateForceMoveWithPlayer runs next frame.
	/// </summary>
	protected virtual void StartForceMoveWithPlayer(float moveSpeed, float areaRadius = 0)
	{
		isForceMovePlayer = true;
		forceMoveSpeed = moveSpeed;
		forceMoveAreaRadius = areaRadius;
	}

	protected virtual void StopForceMoveWithPlayer()
	{
		isForceMovePlayer = false;
		forceMoveSpeed = 0;
		forceMoveAreaRadius = 0;
	}

	protected virtual void UpdateForceMoveWithPlayer()
	{
		// Returns when pushing is off or the speed is zero.
		if (false == IsForceMovePlayer || forceMoveSpeed == 0)
		{
			return;
		}

		// When the radius is positive, the friend list is narrowed with IsInsideRadius. Otherwise
		// every friend is a candidate.
		List<Character> players = Singleton<CharacterManager>.I.GetFriends();
		if (0 < forceMoveAreaRadius) {
			players = players.FindAll (o => IsInsideRadius(o, forceMoveAreaRadius));
		}

		// Skips friends that are inactive, dead, have a disabled CharacterController, or report
		// that they cannot be pushed.
		foreach (Character player in players)
		{
			if (!player.gameObject.activeInHierarchy)
				continue;
			if (player.IsDead())
				continue;

			if (!player.characterController.enabled)
				continue;

			if (!player.IsEnablePush())
				continue;

			// Direction from the monster to the player, flattened and normalised, so the push is
			// horizontal and points outward. A player standing exactly on the monster's position
			// gets a zero vector and is not moved.
			Vector3 dir = player.myTransform.position - myTransform.position;
			dir.y = 0;
			dir.Normalize();

			// SimpleMove takes a velocity in units per second, so forceMoveSpeed is a speed, not a
			// distance per frame.
			player.characterController.SimpleMove(dir * forceMoveSpeed);
		}
	}

	public bool IsForceMovePlayer
	{
		get
		{
			return isForceMovePlayer;
		}
	}

	public bool IsAngly()
	{
		return isAngly;
	}

	/// <summary>
	/// Restarts the timer at the given value, replaces any existing provocation effect, and sets
	/// the isAngry bool on the AI animator when the controller is an EnemyAIController. UpdateAngry
	/// later ends the state through OnCoolDownAngry.
	/// </summary>
	protected virtual void Angry(float time)
	{
		isAngly = true;
		angryTime = time;
		if (angryEffect != null) {
			Singleton<EffectManager>.I.Destroy (angryEffect, true);
			angryEffect = null;
		}
		angryEffect = Singleton<EffectManager>.I.Create (EffectManager.Effect.Provocation, statusTransform);
		// Notice: Followレンダラーをオリジナルに戻すとパライズのエフェクトがおかしくなる.
		if (angryEffect != null) {
			angryEffect.Parent = statusTransform;
		}

		EnemyAIController enemyAIController = controller as EnemyAIController;
		if (null != enemyAIController)
		{
			enemyAIController.aiRuntimeController.SetBool("isAngry", true);
		}
	}

	/// <summary>
	/// Undoes everything Angry did. It is also called from Death so that a dead monster keeps no
	/// provocation effect.
	/// </summary>
	protected virtual void OnCoolDownAngry()
	{
		isAngly = false;
		angryTime = 0;
		if (angryEffect != null) {
			Singleton<EffectManager>.I.Destroy (angryEffect, true);
			angryEffect = null;
		}

		EnemyAIController enemyAIController = controller as EnemyAIController;
		if (null != enemyAIController)
		{
			enemyAIController.aiRuntimeController.SetBool("isAngry", false);
		}
	}

	public override string GetAnimePath()
	{
		// Drops the last digit of MonsterId. For example, 12001015 becomes 12001010, giving
		// "Character/Models/Monster/12001010/Animations", with the number padded to eight digits.
		int monType = (MonsterId / 10) * 10;
		return "Character/Models/Monster/" + monType.ToString("00000000") + "/Animations";
	}

	protected override void Awake()
	{
		// statusTransform is resolved before Initialize and SetInitialState, and falls back to the
		// monster's own transform when Status_pos is missing, so Angry always has a parent for its
		// effect.
		base.Awake();

		// この座標が重要、見つからない場合は危険。
		statusTransform = SearchTransform ("Status_pos");
		if (statusTransform == null) {
			statusTransform = myTransform;
		}

		Initialize();

		SetInitialState ();
	}

	protected virtual void SetInitialState()
	{
		// A state context is only created in play mode. Outside play mode this method assigns
		// nothing.
		if (Application.isPlaying) {
			StateContext = new MonsterStateContext ();
			StateContext.SetState (new CharacterStateIdle (this), true);
		}
	}

	private void Initialize()
	{
		// Puts the monster on team 1 with no group by default. Start may move a partner monster to
		// team 0.
		GroupID = -1;
		TeamID = 1;

		popPosition = myTransform.position;
	}

	/// <summary>
	///	モンスターの基礎スケールを1.25倍.
	///	scaleを渡された場合はその倍率が掛かる.
	///	SpawnPoint.csで呼ばれているtransform.localScaleへのモンスター基礎スケール処理を一つにまとめました.
	/// </summary>
	/// <param name="scale"></param>
	public void SetupScale(float scale)
	{
		// The base scale is 1.25, and a positive argument multiplies it: 2 gives 2.5, while 0 or a
		// negative value leaves 1.25. The result is stored as InitialTransformScale as well.
		baseScale		= 1.25f;
		if (0 < scale)
		{
			baseScale *= scale;
		}
		myTransform.localScale			= Vector3.one * baseScale;
		InitialTransformScale			= myTransform.localScale;
	}

	public override void SetupSensorArea()
	{
		// 240 is used only when monsterData is null. Otherwise the table's sensorAngle replaces
		// it.
		float angle = 240f; // 120.0f * 2;
		float radius = GetSensorRadius();

		if(monsterData!=null)
			angle = (float)monsterData.sensorAngle;

		SetupSensorArea(Color.red, angle, radius);
	}

	public override void SetupHpBar()
	{
		base.SetupHpBar();
		if (hpBar != null)
		{
			// Both level displays read stageEnemyData, so it must be set before this is called.
			// The boss bar also looks up the monster name by param.monsterId in MonsterTable.
			hpBar.SetupLevel(true, (int)stageEnemyData.param.level);
			if (hpBossBar != null) 
			{
				hpBossBar.SetupBossStatus(true, (int)stageEnemyData.param.level, MonsterTable.Datas[(int)stageEnemyData.param.monsterId].monsterName);
			}
		} // if (hpBar != null)
	}

	/// <summary>
	/// ダメージを受けた際に相手にダメージ用の攻撃判定オブジェクトを付与する処理
	/// </summary>
	/// <param name="damageTransform"></param>
	/// <param name="radius"></param>
	/// <param name="center"></param>
	public virtual void AddDamageSphere(Transform damageTransform, float radius, Vector3 center){
		// Adds a collider and a HitListener that reports back to this monster. Each call adds new
		// components, so calling it twice on one transform stacks two colliders.
		SphereCollider collide = damageTransform.gameObject.AddComponent<SphereCollider>();
		collide.radius = radius;
		collide.center = center;
		HitListener listener = damageTransform.gameObject.AddComponent<HitListener>();
		listener.SetSendCharacter(this);
	}

	public virtual void AddDamageCapsule(Transform damageTransform, float radius, Vector3 center, float height){
		// Same as AddDamageSphere, with a capsule that also takes a height.
		CapsuleCollider collide = damageTransform.gameObject.AddComponent<CapsuleCollider>();
		collide.radius = radius;
		collide.center = center;
		collide.height = height;
		HitListener listener = damageTransform.gameObject.AddComponent<HitListener>();
		listener.SetSendCharacter(this);
	}

	protected override void Start()
	{
		// A stageParam of 2 starts the monster Immobile until OnDamageReaction returns it to Idle.
		// A stageParam of 5 turns it into an NPC partner on team 0, which requires hpBar to exist.
		base.Start();

		// Wave 2 Immobile
		if (stageEnemyData != null && stageEnemyData.data.stageParam == 2)
			StateContext.SetState(new CharacterStateImmobile(this), true);

		// コエパートナーの場合
		if (stageEnemyData != null && stageEnemyData.data.stageParam == 5)
		{
			TeamID = 0;
			TargetId = 1;
			IsNPC = true;
			hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		}

	}

	protected override void Update()
	{
		// UpdateParameter runs last, so the stats reflect any status changes made earlier in the
		// same frame.
		base.Update();
		UpdateAngry();
		UpdateForceMoveWithPlayer();
		UpdateParameter();
	}

	protected virtual void UpdateAngry()
	{
		if (0 >= angryTime) {
			return;
		}

		// For example, Angry(3) at a steady 60 frames per second cools down after about 180
		// frames.
		angryTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if (angryTime <= 0) {
			OnCoolDownAngry ();
		}
	}

	public override float GetSensorRadius()
	{
		// Priority order is a positive stage range first, then the table's sensorRadius, then the
		// base class. A stage range of 0 or less falls through to the next source.
		if (stageEnemyData != null && stageEnemyData.param != null && stageEnemyData.param.range > 0) {
			return stageEnemyData.param.range;
		}
		if(monsterData!=null)
			return (float)monsterData.sensorRadius;

		return base.GetSensorRadius();
	}

	/// <summary>
	/// 武器属性ごとのガード値を返します.
	/// </summary>
	/// <param name="weaponAttribute"></param>
	protected override int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
	{
		// Unlisted attributes return 0, which GetDamageEfficary classes as Normal.
		switch(weaponAttribute)
		{
		case Refer.WeaponAttribute.Slash:
			return defence.WeaponAttributeBlock.SlashBlock;
		case Refer.WeaponAttribute.Beat:
			return defence.WeaponAttributeBlock.BeatBlock;
		case Refer.WeaponAttribute.Stab:
			return defence.WeaponAttributeBlock.StabBlock;
		case Refer.WeaponAttribute.Magic:
			return defence.WeaponAttributeBlock.MagicBlock;
		default:
			return 0;
		}
	}

	//================================================================

	public override void Move()
	{
		// Move and Down force their new state by passing true to SetState.
		StateContext.SetState(new MonsterStateMove(this), true);
	}

	public virtual void Down(float time)
	{
		StateContext.SetState(new MonsterStateDown(this, time), true);
	}

	public override void PlayMotionDie()
	{
		// Motion suffixes used by this class: 0 idle, 1 walk, 2 damage, 3 stun, 4 die, 8 run, 9
		// guard.
		currentAnimationName = GetMotionName(4);
		Motion.CrossFade(animation, currentAnimationName);
	}

	// 死亡処理
	public override void Death(int skillId, StageObject attacker)
	{
		// 死んでるフラグ操作する場所が 死んでる skillId = -1 の時と無い時と 二箇所にあり、
		// 両方でやれば抜けなくなるので、こゆの返しを入れときます
		// 死んでるフラグを早目に立てておく必要あり。
		if (StateContext.CurrentState is CharacterStateDead)
		{
			// Returns at once if the monster is already dead, so the death effect, sound and
			// slow-motion check run once per death.
			return;
		}

		base.Death(skillId, attacker);

		EffectController effect;
		// The death effect appears only when the IsRenderingAll setting is on. The death sound
		// always plays.
		if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll) {
			effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Death, myTransform);
			if (effect != null)
			{
				effect.Parent = myTransform;
			}
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.enm_death, false, 0);

		if (IsAngly ()) {
			angryTime = 0;
			OnCoolDownAngry ();
		}

		// Time attacks, and tower attacks with a time limit, both count as time attacks here.
		// Either one, like co-op, stops the slow motion.
		bool isTimeAttack = false;
		if (Singleton<InGameManager>.IsValid ()) {

			if (Singleton<InGameManager>.I.IsTimeAttack) {
				isTimeAttack = true;
			}

			if (Singleton<InGameManager>.I.IsTowerAttack && Singleton<InGameManager>.I.HasTowerAttackTimeLimit) {
				isTimeAttack = true;
			}
		}

		// コープモードはダメなので.
		bool isCoop = false;
		if (Singleton<CoopManager>.IsValid ()) {
			isCoop = Singleton<CoopManager>.I.IsCoop;
		}

		// この処理はモンスターしか起こり得ない
		if (Singleton<StageManager>.I.Map.IsBoss){
			// ボスマップのボスを倒した時にスローにする処理を追加する

			bool bEnable = true;

			// bEnable stays true only if every living stage enemy has appear value 6 and every
			// enemy character in CharacterManager is dead or has Hp of 0 or less.
			foreach (var enemy in Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].enemies) {

				if (!enemy.IsAlive)
					continue;

				if (enemy.data.appear == 6) {

					// エリア移動の中ボスならまだ倒さなくていいので.
					continue;
				}

				bEnable = false;
				break;
			}

			if (Singleton<CharacterManager>.IsValid()){
				foreach (var character in Singleton<CharacterManager>.I.characters) {

					// Stops scanning once a living enemy has been found.
					if (!bEnable)
						break;

					// なければ次へ.
					if (character == null)
						continue;

					// 敵ではない場合、次へ.
					if (!character.IsEnemy ()) {
						continue;
					}

					// とっくに倒されているなら次へ.
					if (character.IsDead ()) {
						continue;
					}

					// 死亡している.
					if (0 >= character.Hp) {
						continue;
					}

					// まだ生きている＝処理が流れないので.
					bEnable = false;
				}
			}

			// 生きた存在がいない＝倒していたら動作させるため.
			if (bEnable) {

				// コープではないこと.
				if (isCoop) {
					return;
				}
				// タイムアタックではないこと.
				if (isTimeAttack) {
					return;
				}

				// Reached only on a boss map with no enemies left, outside co-op and time attack.
				CallCameraSlowMoton (attacker);
			}

		}

	}

	public override void Death()
	{
		// 死んでるフラグ操作する場所が 死んでる skillId = -1 の時と無い時と 二箇所にあり、
		// 両方でやれば抜けなくなるので、こゆの返しを入れときます
		// 死んでるフラグを早目に立てておく必要あり。
		if (StateContext.CurrentState is CharacterStateDead)
		{
			// Same guard as the other Death overload. Caught characters are released before
			// base.Death runs.
			return;
		}

		// notice: 死亡時に咥えてたキャラクター解放.
		ReleaseAllCatchCharacter ();

		// notice: 基底呼び出ししないと一部処理がおかしくなる.
		base.Death();
	}

	/// <summary>
	/// 次のポイントまでスローにして待機.
	/// モンスター側のイベント呼び出し.
	/// モンスター倒しきった時のスロー.
	/// </summary>
	void CallCameraSlowMoton(StageObject attacker)
	{
		// Slow motion runs only for a Player attacker whose controller belongs to the local user,
		// and only while the field camera is not already forced.
		if (attacker == null)
		{
			return;
		}

		Player p = attacker as Player;
		if (p == null)
		{
			return;
		}

		if (p.controller == null)
		{
			return;
		}

		if (!p.controller.IsUser())
		{
			return;
		}

		// 寄り道コンテンツでの抑制フラグチェック
		FieldCamera fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera> ();

		if (fieldCamera.IsForced) {
			return;
		}

		// Ignores camera shake, drops the time scale to 0.2, and forces the camera to a polar of
		// (3, 70, angle + 90) aimed at this monster, with a 0.5 transition.
		fieldCamera.isIgnoreShake = true;

		// TimeScaleセット.
		Singleton<TimeManager>.I.SetTimeScale (0.2f);

		// ポーラーを設定.
		Vector3 dir = myTransform.position - p.myTransform.position;
		// 57.29578 converts radians to degrees. For example, with dir = (0, 0, 1), Atan2(1, 0) is
		// 90°, which is negated to -90 and then raised by 90 to 0 in the polar.
		float angleForward = 57.29578f * -Mathf.Atan2 (dir.z, -dir.x);
		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera> ();
		fc.ForcedPolar (new Polar (3f, 70, angleForward + 90), 0.5f);
		fc.lookMode = FieldCamera.LookMode.LookTarget;
		fc.ForcedLookTarget = this;

		// The coroutine runs on CameraManager, so it still finishes and restores the camera after
		// this monster is destroyed.
		Singleton<CameraManager>.I.StartCoroutine (EndSlowmotion ());
	}

	IEnumerator EndSlowmotion()
	{
		yield return new WaitForSeconds(0.5f);

		// TimeScaleを戻しとく
		Singleton<TimeManager>.I.SetTimeScale (1.0f);
		// Undoes each change CallCameraSlowMoton made: time scale, forced polar, look mode, look
		// target and shake suppression.
		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera> ();
		fc.ReturnPolarFromForced (0.5f);
		fc.lookMode = FieldCamera.LookMode.PolarCenter;
		fc.ForcedLookTarget = null;
		fc.isIgnoreShake = false;
	}

	/// <summary>
	/// 攻撃照合が成功してダメージを実際に受けた時に、呼ばれる.
	/// </summary>
	/// <param name="damage"></param>
	protected override void OnDamageReaction(DamageData damage)
	{
		// Being hit returns an Immobile monster to Idle and turns its AI on.
		base.OnDamageReaction(damage);

		// 棒立ち状態なら, モンスターもまた稼働し始める.
		if (StateContext.CurrentState is CharacterStateImmobile)
		{
			StateContext.SetState(new CharacterStateIdle(this), true);
		}

		// 被ダメージで行動再開.
		EnemyAIController aiBase = controller as EnemyAIController;
		if (aiBase != null)
			aiBase.IsActive = true;
	}

	protected override void OnDestroy()
	{
		// notice: 死亡時に咥えてたキャラクター解放.
		ReleaseAllCatchCharacter ();

		base.OnDestroy();
	}

	public override void PlayMotionIdle()
	{
		base.PlayMotionIdle();
		currentAnimationName = GetMotionName(0);
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override void PlayMotionIdleCharge()
	{
		// Charge idle reuses the normal idle motion.
		PlayMotionIdle();
	}

	public override void PlayMotionIdleStun()
	{
		base.PlayMotionIdleStun();
		currentAnimationName = GetMotionName(3);
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override void PlayMotionWalk()
	{
		base.PlayMotionWalk();

		string clip_name = GetMotionName (1);
		// The walk motion plays only if the clip exists. Otherwise the current motion keeps
		// playing.
		if (animation.GetClip (clip_name) != null) {
			currentAnimationName = clip_name;
			Motion.CrossFade (animation, currentAnimationName);
		}
	}

	public override void PlayMotionRun()
	{
		base.PlayMotionRun();
		currentAnimationName = GetMotionName(8);
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override void PlayMotionDamage()
	{
		base.PlayMotionDamage();
		currentAnimationName = GetMotionName(2);
		animation.CrossFade(currentAnimationName);
	}

	public override void PlayMotionGuard()
	{
		base.PlayMotionDamage();
		currentAnimationName = GetMotionName(9);
		// Guard uses Play, so the motion starts at once without a cross-fade.
		animation.Play(currentAnimationName);
	}

	protected override string GetMotionName(int id)
	{
		// For example, Large (2), type 5, id 4 gives 10000000 + 2000000 + 5000 + 4 = 12005004, so
		// the name is "anm_12005004". A type of 1000 or more overflows into the size digit.
		return "anm_" + (10000000+1000000*(int)sizeType+MonsterType*1000+id).ToString("00000000");
	}

	protected string GetActionName(int id)
	{
		// Same number as GetMotionName with an "act_" prefix, which matches the form of the names
		// in monsterActions.
		return "act_" + (10000000+1000000*(int)sizeType+MonsterType*1000+id).ToString("00000000");
	}

	public override float GetWalkSpeed()
	{
		// Walk and run both use monsterData.speed scaled by MoveSpeedCoefficient.
		if(monsterData!=null)
			return monsterData.speed*MoveSpeedCoefficient;

		return base.GetWalkSpeed ();
	}

	public override float GetRunSpeed()
	{
		if(monsterData!=null)
			return monsterData.speed*MoveSpeedCoefficient;

		return base.GetRunSpeed ();
	}

	/// <summary>
	/// モンスター防御属性に対して、どのような効果を与えられるか.
	/// 戦闘力ではなく、防御属性ごとの弱点と強さ。
	/// 補正値
	/// </summary>
	/// <param name="weaponAttribute"></param>
	/// <returns></returns>
	public override DamageData.Efficacy GetDamageEfficary(Refer.WeaponAttribute weaponAttribute)
	{
		// Guard value thresholds: -50 or less is Excellent, -49 to -10 is Great, -9 to 20 is
		// Normal, and above 20 is Bad. For example, -30 gives Great and 25 gives Bad.
		if(monsterData==null)
			return base.GetDamageEfficary (weaponAttribute);

		int guardval = GetGuardValue(weaponAttribute);

		if( guardval <= -50 )
		{
			return DamageData.Efficacy.Excellent;
		}
		else if( guardval <= -10 )
		{
			return DamageData.Efficacy.Great;
		}
		else if( guardval <= 20 )
		{
			return DamageData.Efficacy.Normal;
		}
		else
		{
			return DamageData.Efficacy.Bad;
		}
	}

	/// <summary>
	/// 毒エリアを作る
	/// </summary>
	/// <param name="args">0:single radius, 1:single angle, 2:single width</param>
	public void CreatePoisonAngleArea(object[] args)
	{

		// All three args must be boxed floats, or the casts throw.
		Single radius = (Single)args[0];
		Single angle = (Single)args[1];
		Single width = (Single)args[2];

		// Stores the new area for AttackPoison and OnActionEnd.
		poisonArea = CreateAngleArea (radius, angle, width, Color.red);

	}

	/// <summary>
	/// 毒エリアに向けて攻撃する.
	/// </summary>
	/// <param name="attackId"></param>
	public void AttackPoison(int attackId)
	{
		// エリア内の攻撃対象を取得
		if (poisonArea != null) {
			// Collects the characters inside the area that pass the area's owner filter.
			var characters = poisonArea.GetCharactersInside (poisonArea.FilterOwner);

			// 攻撃可能と判定されたキャラクター全員への攻撃判定を行う
			AttackCollision atkCol = poisonArea.gameObject.AddComponent<AttackCollision>();
			atkCol.SetupAttacker(this);
			atkCol.attack.IsFlying = true;
			atkCol.SetCollisionData(1f, AttackValue, Hit);

			// アタックID分、ヒットリスト拡張させてしまっているので、ヒットデータの代入も行う
			if (currentAttack != null)
				atkCol.hit = currentAttack.hitDatas [attackId];

			// ターゲット全てに検査して、ターゲットのWeakPointのBeHurtを呼びだす.
			foreach (var target in characters) {
				// Each target is hurt at the weak point it reports for this monster.
				target.BeHurt (target.GetWeakPointTransform (this).gameObject, atkCol);
			}
			EraseAngleArea (poisonArea, 0.5f);
		}
	}

	/// <summary>
	/// カメラからのエフェクト表示の範囲を作る
	/// </summary>
	/// <param name="args">0:single radius, 1:single angle, 2:single width, 3:vector3 エリア表示色</param>
	public AngleArea CreateAttackArea(object[] args)
	{

		// args[3] is an RGB colour in a Vector3, and alpha is fixed at 1.
		Single radius = (System.Single)args[0];
		Single angle = (System.Single)args[1];
		Single width = (System.Single)args[2];
		Vector3 color = (Vector3)args[3];

		// Destroys any previous effect area so only one is shown at a time.
		if(null!=this.effectArea)
		{
			// notice: 新しくエリアを作る前に削除しています.
			GameObject.Destroy(this.effectArea.gameObject);
		}

		return this.effectArea = CreateAngleArea (radius, angle, width, new Color(color.x, color.y, color.z, 1f));
	}

	public override int Damage(DamageData damage)
	{
		// Damage from any source turns the AI on. Hate spreading and the camera zoom run only when
		// the attacker is a Character.
		int result = base.Damage(damage);

		EnemyAIController enemy_controller = controller as EnemyAIController;
		if (enemy_controller != null)
			enemy_controller.IsActive = true;

		if (damage.Attacker == null) { return result; }

		Character chara = damage.Attacker as Character;
		if (chara == null) { return result; }

		// 同じグループのモンスターにもヘイトを拡散する.
		if (isDiffuseHate)
		{
			// An enemy is updated only when its group matches and its spawnPointId equals this
			// monster's data.spawnId. The loop can include this monster itself, and every enemy it
			// visits must have stageEnemyData set.
			foreach (Character c in Singleton<CharacterManager>.I.GetEnemies())
			{
				if (stageEnemyData.data.group != c.stageEnemyData.data.group)
					continue;

				if (stageEnemyData.data.spawnId != c.stageEnemyData.spawnPointId)
					continue;

				EnemyAIController ecc = c.controller as EnemyAIController;
				if (ecc == null)
					continue;

				ecc.IsActive = true;
				c.AddHate(chara, 0f, 1f);
			}
		}

		Player p = chara as Player;
		if (p == null) { return result; }

		// Skill Active
		if (p.controller == null)
			return result;
		if (!p.controller.IsUser())
			return result;
		if (p.EquipWeapon == null)
			return result;
		// The bitwise | evaluates both comparisons but gives the same result as ||. Bow and rod
		// attacks get no zoom.
		if ((p.EquipWeapon.type == Refer.WeaponType.Bow) | (p.EquipWeapon.type == Refer.WeaponType.Rod))
			return result;

		// SkillId must be below 10000000, and its hundreds digit must be 1. For example, 1150
		// gives 11 % 10 = 1, which passes, while 1250 fails.
		if (damage.SkillId / 10000000 != 0)
			return result;
		if (((damage.SkillId / CommonAINumber) % 10) != 1)
			return result;

		// カメラズーム.
		if (Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn && Singleton<GlobalDataManager>.I.m_Config.cameraZoom) {
			FieldCamera fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera> ();
			if (!fieldCamera.IsCameraFixStage ()) {
				// Each qualifying hit adds 3 to the attraction distance. Both config flags must be
				// on and the camera must not be fixed for the stage.
				fieldCamera.hitAttractionDistance += 3f;
			}
		}

		return result;
	}

	protected bool IsBack(StageObject attacker)
	{
		if (null == attacker)
			return false;

		// Returns true when the attacker is more than 120 degrees from the monster's forward.
		// Directly behind is 180 (true); straight to the side is 90 (false).
		Vector3 forward = myTransform.forward;
		Vector3 direction = attacker.myTransform.position - myTransform.position;
		float angle = Vector3.Angle(forward, direction);

		return 120f < Mathf.Abs(angle);
	}

	protected bool BackAttack(Player p)
	{
		// Shows the back-attack text only while the monster has no target object and the attacker
		// is behind it. The 3D world position is projected to the screen and then into 2D camera
		// space, with z set to 0.
		if (TargetObject == null && IsBack(p))
		{
			GameObject g = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/BackAttackFont"));
			g.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			Vector3 _pos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(
				Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(GetCenterPosition() + Vector3.up * Height)
			);
			_pos.z = 0f;
			g.transform.position = _pos;

			return true;
		}
		return false;
	}

	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		if (ac != null)
		{
			Player ap = ac.Attacker as Player;
			if (ap != null)
			{
				// OR-ing keeps a back attack that the caller has already detected.
				isBackAttack |= BackAttack(ap);



			}
		}

		return base.CreateDamageData(hitObj, ac, isBackAttack);
	}

	static public string GetAIPath(Monster.SizeType size, int monsterType, int ai)
	{
		// An ai of 100 or more goes to the common path. Otherwise the path is the size digit, a
		// three-digit type and a two-digit ai. For example, Middle, type 7, ai 3 gives
		// "AISystem/Monster/AI100703".
		string path = string.Empty;

		if (IsCommonAI(ai) == true)
		{
			path = GetCommonAIPath(ai);
		}
		else
		{
			path = AIDirectoryPath + "AI" + ((int)size).ToString("0") + monsterType.ToString("000") + ai.ToString("00");
		}

		return path;
	}

	public string GetAIPath()
	{
		return GetAIPath(sizeType, MonsterType, MonsterAi);
	}

	/// <summary>
	/// Common AI.
	/// </summary>
	/// <param name="ai"></param>
	/// <returns></returns>
	protected static string GetCommonAIPath(int ai)
	{
		// Only the last two digits are used. For example, 150 and 250 both give "AI_Common50".
		int code = ai % CommonAINumber;
		return AIDirectoryPath + "AI_Common" + code.ToString("00");
	}

	/// <summary>
	/// 100以上の場合は、Commonを参照する.
	/// </summary>
	/// <param name="ai"></param>
	/// <returns></returns>
	public static bool IsCommonAI(int ai)
	{
		// Any value below 100, negatives included, is treated as a per-monster AI.
		if (ai < CommonAINumber)
		{
			return false;
		}
		return true;
	}

	public bool IsCommonAI()
	{
		return IsCommonAI(MonsterAi);
	}

	#region End_ActionSkill
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// Every action end releases catches through the overridable hook, stops the push, and
		// erases any poison area still present.
		base.OnActionEnd(skill);
		OnActionEndRelease (skill);

		StopForceMoveWithPlayer ();

		if (poisonArea != null) {
			EraseAngleArea (poisonArea);
			poisonArea = null;
		}
	}

	/// <summary>
	/// アクションスキル終了後に行う行動となるように.
	/// </summary>
	/// <param name="skill"></param>
	protected virtual void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// By default all caught characters are released. A subclass can override this to keep hold
		// of them across actions.
		ReleaseAllCatchCharacter ();
	}

	#endregion End_ActionSkill

	#region Telepo.
	/// <summary>
	/// Empty hooks for subclasses that react to mode changes and warp animations.
	/// </summary>
	public virtual void OnPreModeChange(int id)
	{
	}

	public virtual void OnModeChange(int id)
	{
	}

	public virtual void OnWarpStartAnimationBegin()
	{
	}

	public virtual void OnWarpStartAnimationFinish()
	{
	}

	public virtual void OnWarpEndAnimationBegin()
	{

	}

	public virtual void OnWarpEndAnimationFinish()
	{
	}
	#endregion Telepo.

	#region Debuuuuuuug.
	/// <summary>
	/// モンスターデバッグ用の簡易的な表示切り替え.
	/// </summary>
	/// <param name="isEnable"></param>
	public void SetShowRender(bool isEnable)
	{
		// Renderers under an AngleArea or an EffectController are skipped, so areas and effects
		// keep their own visibility.
		foreach (Renderer em in myTransform.GetComponentsInChildren<Renderer>())
		{
			if (null != em.transform.GetComponentInParent<AngleArea>())
				continue;

			if (null != em.transform.GetComponentInParent<EffectController>())
				continue;

			em.enabled = isEnable;
		}
	}
	#endregion Debuuuuuuug.

	/// <summary>
	/// センサー範囲内で有効な相手を取得します.
	/// </summary>
	/// <returns></returns>
	public override List<Character> GetCharactersInsideSensorArea()
	{
		if (SensorArea == null)
		{
			return new List<Character>();
		}
		// Returns an empty list when there is no sensor, and leaves out the monster's own object.
		return SensorArea.GetCharactersInside((owner, chara) => owner.gameObject != chara.gameObject);
	}

	/// <summary>
	/// 生成されたクエストのモンスターデータから
	/// 特定の技id を取得.
	/// </summary>
	/// <param name="no"></param>
	/// <returns></returns>
	public int GetEnemySkillId(int no)
	{
		// Finds the quest monster whose id equals MonsterId. Indexes 0 to 11 map to skillId1
		// through skillId12. An unknown index or a missing monster returns 0.
		var monster = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.monsters.Find(o => o.id == MonsterId);
		if (monster == null)
		{
			return 0;
		}

		switch (no)
		{
		case 0:	return monster.skillId1;
		case 1:	return monster.skillId2;
		case 2:	return monster.skillId3;
		case 3:	return monster.skillId4;
		case 4:	return monster.skillId5;
		case 5:	return monster.skillId6;
		case 6:	return monster.skillId7;
		case 7:	return monster.skillId8;
		case 8:	return monster.skillId9;
		case 9:	return monster.skillId10;
		case 10:	return monster.skillId11;
		case 11:	return monster.skillId12;
		default:
			break;
		}
		return 0;
	}

	public override bool IsDisplayMinimap()
	{
		// A null state context or the warp state hides the monster from the minimap.
		if (StateContext == null)
		{
			return false;
		}

		// 出現時に移動動作ですべて半消しなので, ミニマップに無理やりこれを入れる感じに.
		if (StateContext.CurrentState is MonsterStateWarp)
			return false;

		return base.IsDisplayMinimap();
	}

	public override void Status(StatusData status)
	{
		// While IsDebuffEnabled is false, debuff statuses are dropped before they reach the base
		// class. The default is true.
		if (!IsDebuffEnabled && IsDebuff(status))
		{
			return;
		}

		base.Status(status);
	}

	public virtual bool IsDebuffEnabled
	{
		get
		{
			return true;
		}
	}

	public override CharacterStatus AddStatus(CharacterStatus status)
	{
		// Darkness saves the target mode, switches to InsideHate, drops the current target and
		// shrinks the sensor radius to 2. RemoveStatus restores the saved mode and the computed
		// radius. SensorArea must exist for both.
		if (status is CharacterStatusDarkness)
		{
			originalTargetMode = controller.targetMode;
			controller.targetMode = ControllerBase.TargetMode.InsideHate;
			LostTarget();
			SensorArea.radius = 2;
		}
		return base.AddStatus(status);
	}

	public override void RemoveStatus(CharacterStatus status)
	{
		if (status is CharacterStatusDarkness)
		{
			controller.targetMode = originalTargetMode;
			SensorArea.radius = GetSensorRadius();
		}
		base.RemoveStatus(status);
	}

	protected virtual void SetCatchTransform(Transform transform)
	{
		// A null transform is ignored. Otherwise everything currently held is released before the
		// new catch point is stored.
		if(null==transform)
		{
			return;
		}

		ReleaseAllCatchCharacter();
		catcherTransform = transform;
	}

	protected virtual bool IsValidCatchCharacter(Character target)
	{
		// A target is rejected if it is null, not catchable, already caught, in a cannon-warp or
		// capsule state, shielded as an improved lancer (this also plays the guard feedback), or
		// blocked by an obstacle.
		if(null==target)
		{
			return false;
		}

		if(!target.IsChatchable)
		{
			return false;
		}

		IState state=target.StateContext.CurrentState;
		if(state is CharacterStatePredation)
		{
			return false;
		}

		if(state is CharacterStateCannonWarp)
		{
			return false;
		}
		if(state is CharacterStateStandbyCannonWarp)
		{
			return false;
		}

		if(state is CharacterStateInCapsule)
		{
			return false;
		}

		Player p = target as Player;
		if (p != null && p.LancerImproveEnable) {
			
			if (p.IsShieldActive ()) {
				Singleton<SoundManager>.I.Play (SoundManager.SE.shield);
				p.CreateChatchGuardEffect ();

				return false;
			}
		}

		// 間に障害物があれば捕まえられない.
		{
			// Any hit on the listed stage layers along the straight line from the monster to the
			// target blocks the catch.
			int layerMask=0;
			layerMask|=(1<<LayerMask.NameToLayer("Stage"));
			layerMask|=(1<<LayerMask.NameToLayer("StageAction"));
			layerMask|=(1<<LayerMask.NameToLayer("StageObject"));
			layerMask|=(1<<LayerMask.NameToLayer("BreakableStageObject"));
			layerMask|=(1<<LayerMask.NameToLayer("StageCharaHit"));
			layerMask|=(1<<LayerMask.NameToLayer("HitStageOnly"));//CharaHitと違うので注意
			
			Vector3 vec=target.myTransform.position-myTransform.position;
			Ray ray=new Ray(myTransform.position,vec);
			
			RaycastHit hit=new RaycastHit();
			if(Physics.Raycast(ray,out hit,vec.magnitude,layerMask))
			{
				return false;
			}
		}

		return true;
	}

	protected virtual bool CatchCharacter(Character target)
	{
		if (!IsValidCatchCharacter(target))
		{
			return false;
		}

		// Puts the target into the predation state with this monster as its captor. Parenting
		// under catcherTransform happens in OnCatchTarget, not here.
		CharacterStatePredation state=new CharacterStatePredation(target);
		state.PreyingObject=this;
		target.StateContext.SetState(state,true);

		return true;
	}

	/// <summary>
	/// 捕らえているキャラクターを解放する.
	/// </summary>
	/// <param name="target"></param>
	/// <param name="isLast"></param>
	protected virtual void ReleaseCatchCharacter(Character target,  bool isLast)
	{
		// Acts only on targets for which IsOriginal or IsStandalone is true. A target that has
		// left the predation state is only reparented. Otherwise it is set to Idle unless isLast
		// is true, then blasted horizontally away with a force of 4.
		if(null==target)
		{
			return;
		}

		if(!target.IsOriginal&&!target.IsStandalone)
		{
			return;
		}

		if(!(target.StateContext.CurrentState is CharacterStatePredation))
		{
			// notice: 捕まったままスルー処理.
			this.OnReleaseCatchCharacter (target);

			return;
		}

		if(!isLast)
		{
			target.Idle(false);
		}

		Vector3 dir=target.myTransform.position-myTransform.position;
		dir.y=0f;
		dir.Normalize();
		target.DamageBlast(dir*4f);
	}

	protected virtual void ReleaseAllCatchCharacter(bool isLast=false)
	{
		// Releases each character found under the catch point, then clears catcherTransform.
		Character[] chars = GetCatchCharacters ();
		if (chars != null) {
			foreach (Character character in chars) {
				ReleaseCatchCharacter (character, isLast);
			}
		}

		catcherTransform = null;
	}

	/// <summary>
	/// 捕らえているキャラクターを取得、処理上いつ外れるか分からないので、requireComponent的な処理が難しい.
	/// </summary>
	/// <returns></returns>
	protected virtual Character[] GetCatchCharacters()
	{
		if(null==catcherTransform)
		{
			return null;
		}

		// Walks the whole hierarchy under the catch point, so characters nested at any depth are
		// returned.
		return catcherTransform.GetComponentsInChildren<Character>();
	}

	/// <summary>
	/// 捉えたキャラクターと、その態勢について.
	/// </summary>
	/// <param name="target"></param>
	protected virtual void OnCatchCharacter(Character target)
	{
		// Snaps the target onto the catch point with the stun motion and disables its
		// CharacterController so it cannot move on its own.
		target.PlayMotionIdleStun();

		target.myTransform.localRotation=Quaternion.identity;
		target.myTransform.localPosition=Vector3.zero;

		if(null!=target.characterController)
		{
			target.characterController.enabled=false;
		}
	}

	/// <summary>
	/// 捉えているキャラクターの解放に.
	/// </summary>
	/// <param name="target"></param>
	protected virtual void OnReleaseCatchCharacter(Character target)
	{
		// The local position is zeroed first and the target is then reparented, keeping its world
		// position, so it is left where the catch point was. Its scale, rotation and controller
		// are then restored.
		target.myTransform.localPosition=Vector3.zero;

		target.myTransform.parent=Singleton<CharacterManager>.I.FriendRoot.transform;
		target.myTransform.localScale = target.InitialTransformScale;
		target.myTransform.localRotation = Quaternion.identity;

		if(null!=target.characterController)
		{
			target.characterController.enabled = true;
		}
	}

	public void OnCatchTarget(Character target)
	{
		// With no catch point set, the target simply returns to Idle.
		if(null==catcherTransform)
		{
			target.Idle(false);
			return;
		}

		// Parenting first lets OnCatchCharacter zero the local position relative to the catch
		// point.
		target.myTransform.parent = catcherTransform;

		OnCatchCharacter(target);

		return;
	}

	public void OnReleaseTarget(Character target)
	{
		OnReleaseCatchCharacter(target);
	}

	public Vector3 GetCatcherPosition()
	{
		return myTransform.position;
	}

	public bool IsCatchTarget()
	{
		// True when at least one Character is under the catch point.
		Character[] chars = GetCatchCharacters ();
		if (chars == null) {
			return false;
		}
		return 0 < chars.Length;
	}

	protected override bool CanKnockBack()
	{
		// Knockback is refused while a mode change is in progress.
		if (StateContext.CurrentState is MonsterStateModeChange)
			return false;

		return base.CanKnockBack();
	}

	/// <summary>
	/// EffectManagerを使ってエフェクトを出して、出したエフェクトを管理下においておく.
	/// </summary>
	/// <param name="effect">Effect.</param>
	/// <param name="parent_node_name">Parent node name.</param>
	/// <param name="offset">Offset position.</param>
	public EffectController PlayEffect(Monster.Effect effect, string parent_node_name, Vector3 offset)
	{
		// Thin wrappers that pass the enum value as an int to the base effect methods.
		return PlayEffect((int)effect, parent_node_name, offset);
	}

	public void StopEffect(Monster.Effect effect){

		base.StopEffect((int)effect);
	}

	protected void CreateTelepoCollision()
	{
		// Adds a child named TelepoCollider with a solid capsule that copies the controller's size
		// on the Telepo layer. Without a controller, the child is created with no collider.
		GameObject teleCollider = new GameObject ("TelepoCollider");
		teleCollider.transform.parent = myTransform;
		teleCollider.transform.localPosition = Vector3.zero;
		teleCollider.transform.localScale = Vector3.one;
		if (null != characterController)
		{
			CapsuleCollider capsule = teleCollider.AddComponent<CapsuleCollider> ();
			capsule.isTrigger = false;
			capsule.height = characterController.height;
			capsule.radius = characterController.radius;
			capsule.center = characterController.center;
			teleCollider.gameObject.layer = LayerMask.NameToLayer("Telepo");
		}
	}

	/// <summary>
	/// モンスターデータベースの maonsterId は「サイズ + big」で増えている。それを簡素化する計算式で抽出.
	/// </summary>
	/// <param name="monsterId"></param>
	/// <returns></returns>
	public static int GetScriptNo(int monsterId)
	{
		// Size comes from the leading digit and type from the digits between the tens and the
		// thousands. For example, 20000010 gives size 2 and type 1, so the script number is 2001,
		// and 10000140 gives 1014.
		Monster.SizeType size = (Monster.SizeType)(monsterId / 10000000);
		int type = ((monsterId/10) % 1000);
		int scriptNo = (int)size * 1000 + type;
		return scriptNo;
	}

	/// <summary>
	/// クエストを検索して、モンスターのエフェクトを取得します.
	/// </summary>
	/// <param name="quest"></param>
	/// <returns></returns>
	public static List<int> GetEffectIds(QuestGenerateModel.Param quest)
	{
		// Returns an empty list while CharacterManager is invalid. Otherwise it gathers the table
		// effects and the effect IDs of each loadable action for every quest monster, without
		// removing duplicates.
		List<int> effectIds = new List<int>();
		if (!Singleton<CharacterManager>.IsValid())
		{
			return effectIds;
		}

		foreach (QuestGenerateModel.Monster m in quest.monsters)
		{
			int scriptNo = GetScriptNo(m.id);
			if (monsterEffects.ContainsKey(scriptNo))
			{
				effectIds.AddRange(monsterEffects[scriptNo]);
			}

			if (monsterActions.ContainsKey(scriptNo))
			{
				foreach (string actionId in monsterActions[scriptNo])
				{
					ActionObjectTable actionTable = Singleton<CharacterManager>.I.LoadAction(actionId) as ActionObjectTable;
					if (actionTable != null)
					{
						effectIds.AddRange(actionTable.GetEffectIds());
					}
				}
			}
		}

		return effectIds;
	}

	public static bool IsCreateModel(int monsterId) 
	{
		// Uses the same thousands-digit test as IsBreakablePart but returns the opposite. For
		// example, 12009010 gives 12009 % 10 = 9, so it returns false.
		if (((monsterId / 1000) % 10) == 9)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
}
