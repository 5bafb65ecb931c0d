/*
 * Runs a timed guard with a counter phase. GuardMode starts the guard timer and flags, then calls
 * Guard. PlayMotionGuard plays either the start motion or the loop motion. Update turns the
 * counter phase on once the start motion has finished, counts guardTime down, and then ends the
 * guard. While isGuard and isGuardCounter are both true and no listed ailment is active, hits from
 * any weapon other than axe or glove are zeroed, and axe or glove ailments get a fixed flinch
 * gain. ActionCount counts finished actions since the last guard began.
 */

//! ラムバレー：フランクキーパー
public class Monster_0018 : LowMonster
{
	//! ガードパラメータ
	private AISystem.BoolParameter isGuardParam = null;

	//! カウンター中パラメータ
	private AISystem.BoolParameter isGuardCounterParam = null;

	//! アクションしたカウンタ
	private AISystem.IntParameter actionCountParam = null;

	//! 最初だけ対処が違う用のフラグ
	private bool firstGuard = false;

	//! ガードのアニメーションをちゃんと再生し終わっているかフラグ
	private bool firstGuardAnimation = false;

	//! ガード時間
	private float guardTime = 0f;

	//! ガード中かどうかのフラグ
	private bool isGuard = false;

	//! カウンター中かどうかのフラグ
	private bool isGuardCounter = false;

	//! Awake
	protected override void Awake()
	{
		base.Awake();
	}

	//! Start
	protected override void Start()
	{
		base.Start();

		// If the AI runtime is missing here, Update retries the lookup.
		EnemyAIController controller = this.controller as EnemyAIController;
		if (null != controller
		 && null != controller.aiRuntimeController)
		{
			isGuardParam = controller.aiRuntimeController.controller.GetParameter("isGuard") as AISystem.BoolParameter;
			if (null != isGuardParam)
			{
				isGuardParam.Value = false;
			}

			isGuardCounterParam = controller.aiRuntimeController.controller.GetParameter("isGuardCounter") as AISystem.BoolParameter;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = false;
			}

			actionCountParam = controller.aiRuntimeController.controller.GetParameter("ActionCount") as AISystem.IntParameter;
			if (null != actionCountParam)
			{
				actionCountParam.Value = 0;
			}
		}
	}

	//! Update
	protected override void Update()
	{
		base.Update();

		// isGuardParam being null marks an unfinished lookup, so this block repeats every frame
		// until isGuard is found.
		EnemyAIController controller = this.controller as EnemyAIController;
		if (null != controller
		 && null != controller.aiRuntimeController
		 && null == isGuardParam)
		{
			isGuardParam = controller.aiRuntimeController.controller.GetParameter("isGuard") as AISystem.BoolParameter;
			if (null != isGuardParam)
			{
				isGuardParam.Value = false;
			}

			isGuardCounterParam = controller.aiRuntimeController.controller.GetParameter("isGuardCounter") as AISystem.BoolParameter;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = false;
			}

			actionCountParam = controller.aiRuntimeController.controller.GetParameter("ActionCount") as AISystem.IntParameter;
			if (null != actionCountParam)
			{
				actionCountParam.Value = 0;
			}

			// The local guard state is cleared together with the AI flags, so the two cannot
			// disagree after a late lookup.
			guardTime = 0f;
			isGuard = false;
			isGuardCounter = false;

			Idle(false);
		}

		if (isGuard)
		{
			// ガードモーション名
			string motionName = GetMotionName((int)Monster.MotionIndex.Guard);

			// 非カウンタ中で、ガード開始モーションの再生が終わっていたら
			if (firstGuardAnimation
			 && !Motion.IsPlaying(animation, motionName + "_s"))
			{
				// ガード持続を再生する
				animation.Play(motionName + "_l");
				firstGuardAnimation = false;

				// カウンター中に変更する
				isGuardCounter = true;
				if (null != isGuardCounterParam)
				{
					isGuardCounterParam.Value = true;
				}
			}

			// ガード時間が残っていたら
			if (0f < guardTime)
			{
				// The guard lasts the time given to GuardMode, counted in 3D delta time.
				guardTime -= Singleton<TimeManager>.I.DeltaTime3D;
			}
			// ガード時間がもう残っていなかったら
			else
			{
				// When the timer expires, both flags drop in this object and in the AI parameters.
				guardTime = 0f;
				isGuard = false;
				isGuardCounter = false;
				if (null != isGuardParam)
				{
					isGuardParam.Value = false;
				}
				if (null != isGuardCounterParam)
				{
					isGuardCounterParam.Value = false;
				}

				// ガードステートだったら
				CharacterStateGuard state = this.StateContext.CurrentState as CharacterStateGuard;
				if (state != null)
				{
					// ガード時間をゼロにしてガード終了モーションを再生させる
					state.time = 0f;
				}
				// でなかったら
				else
				{
					// 待機モーション再生で勝手に終わらせる
					Idle(false);
				}
			}
		}
	}

	//! ダメージ
	public override int Damage(DamageData damage)
	{
		// 状態異常にかかっていない場合
		if (null == GetStatus(Refer.Status.Freeze)
		 && null == GetStatus(Refer.Status.DevilFreeze)
		 && null == GetStatus(Refer.Status.Shock)
		 && null == GetStatus(Refer.Status.Sleep)
		 && null == GetStatus(Refer.Status.Stun)
		 && isGuard
		 && isGuardCounter
		)
		{
			// アクスやグローブ以外のものを
			Character chara = damage.Attacker as Character;
			// Attackers that are not Characters, or that have no weapon, are never guarded
			// against.
			if (null != chara
			 && chara.EquipWeapon != null
			 && chara.EquipWeapon.type != Refer.WeaponType.Axe
			 && chara.EquipWeapon.type != Refer.WeaponType.Glove
			 )
			{
				// クリティカルの場合
				if (damage.IsCritical == true
				 && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification == true)
				{
					// ガード無効
				}
				else
				{
					// ガードする
					damage.IsGuard = true;
					// Zeroed hits still go through base.Damage with IsGuard set.
					damage.DamageValue = 0;
					damage.ElementDamageValue = 0;
				}
			}
		}

		// 基本処理呼び出し
		return base.Damage (damage);
	}

	//! 状態異常被弾
	public override void Status(StatusData status)
	{
		// 状態異常にかかっていない場合
		if (null == GetStatus(Refer.Status.Freeze)
		 && null == GetStatus(Refer.Status.DevilFreeze)
		 && null == GetStatus(Refer.Status.Shock)
		 && null == GetStatus(Refer.Status.Sleep)
		 && null == GetStatus(Refer.Status.Stun)
		 && isGuard
		 && isGuardCounter
		)
		{
			// This fires only during the counter phase and with no listed ailment. Other weapons
			// leave FaintGain unchanged.
			Character chara = status.Attacker as Character;
			// しかも、キャラからの攻撃だったら
			if (null != chara
			 && chara.EquipWeapon != null
			 )
			{
				// アクスだったら
				if (chara.EquipWeapon.type == Refer.WeaponType.Axe)
				{
					// ガード割合分ひるみしない
					status.FaintGain = defence.StatusAilmentsBlock.faint;
				}
				// グローブだったら
				else if (chara.EquipWeapon.type == Refer.WeaponType.Glove)
				{
					// ガード割合分の四分の一ひるみで受ける
					status.FaintGain = defence.StatusAilmentsBlock.faint / 4;
				}
			}
		}

		// 状態異常呼び出し
		base.Status(status);
	}

	//! ガードモードにする
	public void GuardMode(float time)
	{
		// Starting a guard resets ActionCount to zero.
		if (null != actionCountParam)
		{
			actionCountParam.Value = 0;
		}

		// firstGuard tells PlayMotionGuard to play the start motion before the loop motion.
		firstGuard = true;
		guardTime = time;
		isGuard = true;
		isGuardCounter = false;
		if (null != isGuardParam)
		{
			isGuardParam.Value = true;
		}
		// The full guard time is passed to Guard.
		Guard(guardTime);
	}
	//! ガードを継続する
	public void ContinueGuard()
	{
		// This reuses whatever guardTime remains, and firstGuard is false, so the loop motion
		// plays at once and the counter phase is on immediately.
		if (null != actionCountParam)
		{
			actionCountParam.Value = 0;
		}

		firstGuard = false;
		Guard(guardTime);
	}

	//! モーション再生 ガード中
	public override void PlayMotionGuard()
	{
		// 基本的なモーション再生
		this.PlayMotionDamage();
		// ガードメインのモーション指定
		string motionName = GetMotionName((int)Monster.MotionIndex.Guard);
		// currentAnimationName points at the loop motion even while the start motion plays.
		currentAnimationName = motionName + "_l";

		// 一番最初の時は
		if (firstGuard)
		{
			// ガードスタートモーションはちゃんと再生してほしい
			firstGuardAnimation = true;
			// Update switches to the loop motion once this motion stops.
			animation.Play(motionName + "_s");

			// カウンター中ではないのでフラグを下げる
			isGuardCounter = false;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = false;
			}
		}
		// でなかったら
		else
		{
			// ガードスタートモーションはちゃんと再生されなくていい
			firstGuardAnimation = false;

			// ガードを再生する
			animation.Play(motionName + "_l");

			// カウンター中なので、フラグを上げる
			isGuardCounter = true;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = true;
			}
		}
	}

	//! モーション再生 ガード終了
	public override void PlayMotionGuardEnd()
	{
		// If isGuard is already false, the base end motion is replaced by this class's own end
		// motion.
		base.PlayMotionGuardEnd();

		// もし、このステートが抜けて勝手にガード終了モーションを再生したら
		if (! isGuard)
		{
			// カウンター中ではないのでフラグを下げる
			isGuardCounter = false;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = false;
			}

			//! ガード終了モーションを再生する
			currentAnimationName = GetMotionName((int)Monster.MotionIndex.Guard) + "_e";
			// The end motion name is the guard motion name with "_e" added.
			animation.Play(currentAnimationName);
		}
	}

	//! モーション再生 ひるみループ
	public override void PlayMotionIdleStun()
	{
		// A stun clears the guard and its timer, so the enemy cannot guard while stunned.
		isGuard = false;
		isGuardCounter = false;
		guardTime = 0.0f;
		if (null != isGuardParam)
		{
			isGuardParam.Value = false;
		}
		if (null != isGuardCounterParam)
		{
			isGuardCounterParam.Value = false;
		}

		base.PlayMotionIdleStun();
	}

	//! アクションスキル終了アニメ再生処理
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// Each finished action skill makes the enemy hittable again and adds one to ActionCount.
		base.OnActionEnd(skill);

		SetHitMode(true);

		if (null != actionCountParam)
		{
			actionCountParam.Value += 1;
		}
	}
}
