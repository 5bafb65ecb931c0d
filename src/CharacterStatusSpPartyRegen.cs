/*
 * Stamina regen status reusing SpHealData, run in one of two modes. Setup marks the "all" mode
 * and, for a party cast, registers the regen with the game manager and copies the status to
 * eligible allies. SimpleSetup is a self-only mode that heals the owner every interval. Its own
 * Update is empty, so all ticking happens through UpdatePartyRegen. That method runs the simple
 * heal, then the space timer and the base timer only while the stage is playing.
 */
using UnityEngine;
// スタミナ自動回復のみを扱うため、SpHealDataの構造を使いまわしています。

/// <summary>
/// SpPartyRegenアクションゲーム動作クラス
/// </summary>
public class CharacterStatusSpPartyRegen : CharacterStatusSpaceTimeEffectBase
{
	private SpHealData spHealData;
	/// <summary>
	/// Separate interval timer from the base class's, since the base Update is overridden to do
	/// nothing.
	/// </summary>
	private float spaceTimer;
	[SerializeField]
	private bool allFlag;
	[SerializeField]
	private float intervalTime;
	[SerializeField]
	private float restTime;

	public bool IsAll {
		get { return allFlag; }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="spHealData">スタミナ回復情報</param>
	/// <param name="hit">HIT情報</param>
	public void Setup(Character owner, SpHealData spHealData, AttackTable.HitData hit, bool partyFlag = false)
	{
		DefaultSetup(owner, spHealData, hit);
		allFlag = true;

		// Only the casting instance passes partyFlag, registering the regen and spreading it to
		// others.
		if (partyFlag) {
			float effectTime = GetEffectTime();
			float spaceTime = GetSpaceTime();

			Singleton<InGameManager>.I.SetupPartySpRegenHeal(spHealData, effectTime, spaceTime);
			SetPartyPlayer();
		}
	}

	/// <summary>
	/// 簡易初期化
	/// </summary>
	public void SimpleSetup(Character owner, SpHealData spHealData, AttackTable.HitData hit) {
		// The self-only mode retargets the heal data at the owner and starts the countdown at one
		// full interval.
		spHealData.TargetType = Refer.AttackTarget.Myself;
		spHealData.Attacker = owner;
		DefaultSetup(owner, spHealData, hit);
		allFlag = false;
		intervalTime = GetSpaceTime();
		restTime = intervalTime;
	}

	private void DefaultSetup(Character owner, SpHealData spHealData, AttackTable.HitData hit) {
		base.Setup(owner, hit, 511);
		statusId = 59;
		this.spHealData = spHealData;
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void Update() {
	}

	public void UpdatePartyRegen() {
		// Runs before the stage check, so self-only healing continues even when the stage is not
		// playing.
		SimpleUpdate();

		//ステージが再生中でないなら、時間を進めない
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
			return;
		}
		spaceTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if (spaceTimer >= GetSpaceTime()) {
			OnOverSpaceTime();
		}

		//ステージが再生中でないなら、進めない
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
			return;
		}
		OnAlwaysEffect();

		UpdateTimer();
	}

	public void SimpleUpdate() {
		if (IsAll) {
			return;
		}

		restTime -= Singleton<TimeManager>.I.DeltaTime3D;
		// Catches up missed intervals: interval 2, rest 0.5, delta 3 gives two heals and leaves
		// 1.5.
		while (restTime <= 0f) {
			owner.SpHeal(spHealData);
			restTime += intervalTime;
		}
	}

	private void OnOverSpaceTime() {
		// Resets before the co-op checks, so non-owner clients still restart the interval but do
		// nothing.
		spaceTimer = 0f;

		//ルームオーナー以外の時は効果発動しない
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			if (owner.IsStandalone && !Singleton<CoopManager>.I.IsRoomOwner()) {
				return;
			}
			if (owner.IsPuppet || owner.IsMirror) {
				return;
			}
		}
		OnSlipAction();
	}

	/// <summary>
	/// スペースタイムを取得
	/// </summary>
	/// <returns>スペースタイム[s]</returns>
	protected override float GetSpaceTime()
	{
		if (hit != null) {
			// Num0 is the interval; without a hit the base 2 s is used.
			return hit.Num0;
		}
		return base.GetSpaceTime();
	}

	/// <summary>
	/// エフェクト発動
	/// </summary>
	/// <param name="id">ID</param>
	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	/// <summary>
	/// 経過発動時アクション
	/// </summary>
	protected override void OnSlipAction()
	{
		//ダメージではinitializeで自動的に加算されるのでここでは何もしなくてよい
	}

	#region StateCheckFuncs

	/// <summary>
	/// ダメージ状態ならtrue
	/// </summary>
	/// <returns>ダメージ状態ならtrue</returns>
	protected override bool IsDamagedState()
	{
		return true;
	}

	/// <summary>
	/// 悪性ならtrue
	/// </summary>
	/// <returns>悪性ならtrue</returns>
	public override bool IsBad()
	{
		return false;
	}
	#endregion

	/// <summary>
	/// Solo play spreads to every living non-enemy except the caster and the helper. In 2P co-op
	/// the party list or the buddy list is used, depending on which list holds the caster. The
	/// buddy path does not skip dead characters and excludes the local player instead of the
	/// helper. In other co-op modes neither flag is set and nothing spreads.
	/// </summary>
	private void SetPartyPlayer() {
		bool isSetList = false;
		bool isSetBuddyList = false;
		Player player = owner as Player;
		if (!Singleton<CoopManager>.I.IsCoop) {
			isSetList = true;
		} else if (Singleton<CoopManager>.I.IsCoop2p) {
			//CO2broadの時Player1Pが発動させたスキルで味方が範囲内ならStatusSpPartyRegenは味方にもかける
			foreach (var member in Singleton<InGameManager>.I.partyMembers) {
				if (player == member) {
					isSetList = true;
					break;
				}
			}

			foreach (var member in Singleton<InGameManager>.I.buddyMembers) {
				if (player == member) {
					isSetBuddyList = true;
					break;
				}
			}
		}

		if (isSetList) {
			foreach (var chara in Singleton<CharacterManager>.I.characters) {
				if (chara == null) {
					continue;
				}
				if (chara.IsEnemy()) {
					continue;
				}
				if (chara.IsDead()) {
					continue;
				}

				Player targetPlayer = chara as Player;
				if (player == targetPlayer) {
					continue;
				}

				//2Pplayはスキルの効果の範囲外に配置されているかもしれないので
				//味方に配置されているかでチェック
				if (Singleton<CoopManager>.I.IsCoop2p
					&& !Singleton<InGameManager>.I.partyMembers.Exists(n => n == targetPlayer)) {
					continue;
				}

				if (chara == Singleton<CharacterManager>.I.helper) { //helper除外
					continue;
				}

				var buff = chara.SetupPartySpRegen(spHealData, hit, false);
				chara.SetStatusList(buff);
			}
		} else if (isSetBuddyList) {
			foreach (var chara in Singleton<CharacterManager>.I.characters) {
				if (chara == null) {
					continue;
				}

				if (chara.IsEnemy()) {
					continue;
				}

				Player targetPlayer = chara as Player;
				if (player == targetPlayer) {
					continue;
				}

				//2Pplayはスキルの効果の範囲外に配置されているかもしれないので
				//味方に配置されているかでチェック
				if (Singleton<CoopManager>.I.IsCoop2p
					&& !Singleton<InGameManager>.I.buddyMembers.Exists(n => n == targetPlayer)) {
					continue;
				}

				if (chara == Singleton<CharacterManager>.I.myChara) { //playerは除外
					continue;
				}

				var buff = chara.SetupPartySpRegen(spHealData, hit, false);
				chara.SetStatusList(buff);
			}
		}
	}
}
