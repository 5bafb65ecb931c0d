/*
 * Drives a monster that is stunned for a fixed time after being tackled and can hold friendly
 * characters during a catch attack. Start, or Update when the AI controller was not ready at
 * Start, looks up the IsTackled and IsTackle boolean parameters of the AI controller. Update then
 * runs the tackle countdown and the catch scan every frame. StartCatch sets a joint and a radius,
 * which UpadteCatch uses to grab each qualifying friend in range until EndCatch zeroes the radius.
 * CatchDamage hurts every held character, and ReleaseChara or a reset frees them.
 */
using System.Collections.Generic;
using UnityEngine;

///<summary>
///ガルガ
///</summary>
public class Monster_1018 : MiddleMonster
{
	///<summary> タックル時間</summary>
	private const float TackleTime = 2.5f;

	/// <summary> AIコントローラ </summary>
	private EnemyAIController aiController;

	/// <summary> Controllerの「isTackled」パラメータ</summary>
	private AISystem.BoolParameter isTackledParameter = null;
	/// <summary> Controllerの「isTackle」パラメータ</summary>
	private AISystem.BoolParameter isTackleParameter = null;

	/// <summary> 拘束タイマー </summary>
	private float tackleTimer = 0f;

	/// <summary> 捕食半径 </summary>
	private float catcherRadius = 0f;

	/// <summary>
	/// ステートID
	/// </summary>
	public enum StateID
	{
		Guard = 31,		// ガード
		Max,
	}

	protected override void Start ()
	{
		base.Start();
		// The cast yields null when controller is not an EnemyAIController, so the parameters stay
		// null and UpdateTackle and the tackle branch of OnActionEnd do nothing.
		aiController = controller as EnemyAIController;
		if (null != aiController && null != aiController.aiRuntimeController)
		{
			isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
			isTackleParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackle");
		}
	}

	public override CharacterStateMoveTurning MoveTurning ()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);
		// Turns at speed 1 for a random time between 0.5 and 1 second.
		state.timer = Random.Range(0.5f, 1f);
		state.speed = 1f;
		StateContext.SetState(state, true);
		return state;
	}

	protected override void Update()
	{
		base.Update();
		// Retries the lookup on later frames. Once it succeeds, it resets the tackle timer and
		// flags, releases held characters with false rather than the true used by ReleaseChara,
		// and returns a living monster to idle.
		if (null == aiController)
		{
			aiController = controller as EnemyAIController;
			if (null != aiController && null != aiController.aiRuntimeController)
			{
				isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
				isTackleParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackle");
				// ステートを初期化
				tackleTimer = 0;
				isTackledParameter.Value = false;
				isTackleParameter.Value = false;
				ReleaseAllCatchCharacter(false);
				if(IsAlive())
				{
					Idle(false);
				}
			}
		}

		UpdateTackle();
		UpadteCatch();
	}

	/// <summary>
	/// タックルされてる間の更新
	/// </summary>
	protected void UpdateTackle()
	{
		if (null == isTackledParameter)
		{
			return;
		}
		if (! isTackledParameter.Value)
		{
			return;
		}
		// Counts up by the 3D delta time while IsTackled is set. At 60 frames a second about 150
		// frames pass before the 2.5-second limit, after which the timer returns to 0, the flag
		// clears and a living monster idles.
		if(tackleTimer < TackleTime)
		{
			tackleTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if( TackleTime <= tackleTimer)
			{
				tackleTimer = 0;
				isTackledParameter.Value = false;
				if( IsAlive())
				{
					Idle(false);
				}
			}
		}
	}

	protected void UpadteCatch()
	{
		// 捕食半径が0で無効な場合
		if (catcherRadius <= 0f || null == CatchTransform)
		{
			return;
		}
		
		// 範囲内の敵を捕食
		Vector3 catchPos = CatchTransform.position;
		List<Character> friends = CharacterManager.I.SearchValidFriends();
		foreach (Character currentChara in friends)
		{
			// Only original or standalone characters are caught, and characters already in
			// CharacterStatePredation are skipped.
			if(! currentChara.IsOriginal && !currentChara.IsStandalone)
			{
				continue;
			}
			if( currentChara.StateContext.CurrentState is CharacterStatePredation )
			{
				continue;
			}
			// Squared distances avoid a square root. With radius 2, a character 1.5 away gives
			// 2.25 < 4 and is caught.
			if ((currentChara.GetCenterPosition() - catchPos).sqrMagnitude < catcherRadius * catcherRadius)
			{
				CatchCharacter(currentChara);
			}
		}
	}
	
	public override void OnActionEnd (ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);

		// タックル解除
		if (null != isTackleParameter
			&& isTackleParameter.Value
			&& tackleTimer != 0
			&& tackleTimer < TackleTime)
		{
			// When an action ends while the tackle countdown is running, IsTackle, the timer and
			// IsTackled are all cleared, ending the stun early.
			isTackleParameter.Value = false;
			tackleTimer = 0;
			if (null != isTackledParameter)
			{
				isTackledParameter.Value = false;
			}
		}
	}

	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// 捕食中のアクションが終了した時は、
		// 捕食を解除しない。bug#6288
		if (!IsActingAction() && GetEnemySkillId(EnemySkillTable.EnemySkillType.CATCH) == skill.skillId)
		{
			// 捕食開始時に予約されるため、ここでは解除しない
			return;
		}
		base.OnActionEndRelease(skill);
	}

	/// <summary>
	/// 捕食開起動作
	/// </summary>
	/// <param name="args">Joint name, radius.</param>
	private void StartCatch(object[] args)
	{
		// args must hold a string joint name and then a float radius, or these casts throw.
		string jointName = (string)args[0];
		float radius = (float)args[1];
		// キャッチ対象を登録
		Transform attachPoint = SearchTransform(jointName);
		// If the joint is not found, the previous catch transform and radius stay unchanged.
		if( null == attachPoint)
		{
			return;
		}
		SetCatchTransform(attachPoint);

		// 捕食半径を設定
		float enemyScale = 1f;
		if(stageEnemyData != null)
		{
			enemyScale = stageEnemyData.param.scale;
		}
		
		// The radius scales with the stage enemy scale. Radius 1.5 at scale 2 catches within 3
		// units; without stage data the scale is 1.
		this.catcherRadius = (enemyScale * radius);
	}
	
	/// <summary>
	/// 捕食終了動作
	/// </summary>
	private void EndCatch()
	{
		// A zero radius makes UpadteCatch return at once, so no one new is caught, while
		// characters already held stay held.
		this.catcherRadius = 0f;
	}

	/// <summary>
	/// 捕食解除動作
	/// </summary>
	private void ReleaseChara()
	{
		ReleaseAllCatchCharacter(true);
	}

	/// <summary>
	/// 捕食中の攻撃判定を指定した攻撃IDで生成
	/// </summary>
	/// <param name="attackId"></param>
	public void CatchDamage( int attackId )
	{
		// Without a current attack no collision can be built, so nothing is damaged.
		if( null == currentAttack)
		{
			return;
		}
		// 攻撃判定を作成
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision (this,
			gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty,0.1f);
		// 指定した食べてるキャラに攻撃判定を適用
		Character[] catchs = GetCatchCharacters();
		if( null == catchs)
		{
			return;
		}
		foreach (Character target in catchs)
		{
			// The same collision is applied at each held character's weak point transform.
			target.BeHurt(target.GetWeakPointTransform(this).gameObject, attackCollision);
		}
	}
}
