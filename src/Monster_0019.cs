/*
 * Drives an enemy that has a mimicry idle pose and a fire breath that deals damage over time. When
 * MonsterAi is Fixed, PlayMotionIdle shows the mimicry idle until the IsMimicryDone AI parameter
 * becomes true. CreateFireBreath builds a red angle area and starts FireDamage. FireDamage hits
 * everything inside the area once per interval and starts itself again for as long as the area
 * exists, so erasing the area ends the damage. RotateSpeed is set to 5, 1 or 0 by the rotate
 * methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//! アレキサンドライト：サーベリアン
public class Monster_0019 : LowMonster
{
	//! AI コントローラ
	private EnemyAIController aiController = null;

	//! なりきり成功かどうか
	private AISystem.BoolParameter isMimicryDone = null;

	//! 炎攻撃範囲
	private AngleArea fireBreathArea = null;

	//! 炎ダメージ処理
	private Coroutine fireDamageCoroutine = null;

	//! 最初の待機モーション再生かどうか
	private bool isInitialIdle = false;

	//! Awake
	protected override void Awake()
	{
		base.Awake ();

		// Rotation starts at 5; SetTargetRotateOn lowers it to 1, and SetTargetRotateOff sets it
		// to 0.
		RotateSpeed = 5f;

		isInitialIdle = true;
	}

	//! Start
	protected override void Start()
	{
		base.Start();

		// Unlike the other monsters, this lookup is not retried. isMimicryDone stays null if it
		// fails here.
		aiController = this.controller as EnemyAIController;
		if (null != aiController
		 && null != aiController.aiRuntimeController)
		{
			// なりきり成功かどうか
			isMimicryDone = aiController.aiRuntimeController.controller.GetParameter("IsMimicryDone") as AISystem.BoolParameter;
		}
	}

	//! 待機モーションを再生する
	public override void PlayMotionIdle()
	{
		string idleMotionName = string.Empty;

		if (MonsterAi == Monster.Ai.Fixed)
		{
			// なりきりが成功していたら
			if (isMimicryDone == null)
			{
				idleMotionName = "anm_10019005_l";
			}
			else if (isMimicryDone.Value == true)
			{
				// 待機モーション
				idleMotionName = GetMotionName((int)Monster.MotionIndex.Idle);
			}
			// なりきりが成功していなかったら
			else
			{
				// なりきり待機モーション
				idleMotionName = "anm_10019005_l";
			}

			// クリップを持っていたら
			if (null != animation.GetClip(idleMotionName))
			{
				// 待機モーション再生
				currentAnimationName = idleMotionName;
				Motion.CrossFade(animation, currentAnimationName, -1f);
			}
		}
		else
		{
			// 待機モーション
			idleMotionName = GetMotionName((int)Monster.MotionIndex.Idle);

			// クリップを持っていたら
			if (null != animation.GetClip(idleMotionName))
			{
				// 待機モーション再生
				currentAnimationName = idleMotionName;
				// Only the first idle after Awake plays without blending.
				if (isInitialIdle)
				{
					// ヘルパーに捕まっている状態から脱した直後のちらつきを抑えるために、初回はブレンドなしで再生
					Motion.Play(animation, currentAnimationName);
					isInitialIdle = false;
				}
				else
				{
					Motion.CrossFade(animation, currentAnimationName, -1f);
				}
			}
		}
	}

	//! なりきり終了アクションを送る
	void SendMimicryDoneAction()
	{
		PlayActionPath("act_10019005_e", Character.ActingActionMode.Normal, false);
	}

	//! 炎攻撃範囲を消す
	public void ErasefireBreathArea(float time)
	{
		if (null != fireBreathArea)
		{
			// The area is dropped right away. The time argument goes to EraseAngleArea.
			EraseAngleArea(fireBreathArea, time);
			fireBreathArea = null;
		}
	}

	//! 炎攻撃範囲生成
	void CreateFireBreath(object[] args)
	{
		// With args[0] true, args[1] to args[3] are floats for the area, args[4] is the int attack
		// id and args[5] is the float interval. With false, only args[3] is read, as the erase
		// time. Boxed types must match exactly.
		bool isCreate = (bool)args[0];
		if (true == isCreate)
		{
			ErasefireBreathArea(0f);
			if (null != fireDamageCoroutine)
			{
				StopCoroutine(fireDamageCoroutine);
				fireDamageCoroutine = null;
			}
			fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
			fireDamageCoroutine = StartCoroutine(FireDamage((int)args[4], (float)args[5]));
			return;
		}
		if (null != fireBreathArea)
		{
			EraseAngleArea(fireBreathArea, (float)args[3]);
			fireBreathArea = null;
		}
	}
	//! 炎ダメージ与え処理
	IEnumerator FireDamage(int attackID, float spaceTime)
	{
		// Each tick waits half the interval before the hit and half after it. With spaceTime 1,
		// hits land at about 0.5, 1.5 and 2.5 s.
		yield return new WaitForSeconds (spaceTime * 0.5f);

		// The check comes after the wait, so erasing the area during the wait stops the cycle with
		// no further hit.
		if (null != fireBreathArea)
		{
			//! 自分以外のチームキャラ
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			//! 他チームのオブジェクト
			List<StageObject> objs = fireBreathArea.GetStageObjectsInside(fireBreathArea.FilterOtherTeamId);

			// 当たり判定を取得
			AttackCollision attackCollision = fireBreathArea.gameObject.AddComponent<AttackCollision>();
			// A new AttackCollision component is added to the area on every tick.
			attackCollision.SetupAttacker(this);
			attackCollision.attack.IsFlying = true;
			attackCollision.SetCollisionData(1f, AttackValue, Hit);
			if (null != currentAttack)
			{
				// If currentAttack is null, the collision keeps the hit data from
				// SetCollisionData.
				attackCollision.hit = currentAttack.hitDatas[attackID];
			}

			foreach (Character chara in charas)
			{
				// Characters are hurt through BeHurt, while stage objects get damage data built
				// against each object's defence.
				chara.BeHurt(chara.gameObject, attackCollision);
			}

			foreach (StageObject stageObject in objs)
			{
				DamageData damageData = attackCollision.CreateDamageData(stageObject.defence);
				stageObject.Damage(damageData);
			}

			yield return new WaitForSeconds (spaceTime * 0.5f);

			// The next tick runs as a new coroutine, started only while the area still existed at
			// the time of this hit.
			fireDamageCoroutine = StartCoroutine(FireDamage(attackID, spaceTime));
		}
	}

	//! 死亡した時
	public override void OnCompleteDead()
	{
		// 死亡共通処理を呼び出し
		base.OnCompleteDead();

		// 炎の攻撃範囲がある場合
		if (null != fireBreathArea)
		{
			// On death, the area is erased over 0.25, and the null reference then stops the
			// FireDamage cycle.
			this.EraseAngleArea(this.fireBreathArea, 0.25f);
			this.fireBreathArea = null;
		}
	}

	//! ロックオン開始モーション中
	void SetTargetRotateOn()
	{
		RotateSpeed = 1f;
	}

	//! ターゲットへの回転を止める
	void SetTargetRotateOff()
	{
		RotateSpeed = 0f;
	}

	//! ロックオン解除アクションを再生する
	void SetLookupTargetAction()
	{
		PlayActionPath("act_10019006", Character.ActingActionMode.Normal, false);
	}
}
