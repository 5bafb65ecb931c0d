/*
 * Runs the base targeting pipeline for enemies on alternating frames and feeds the chosen target
 * to an attached AI runtime controller through its Target parameter. The runtime controller is
 * switched off whenever thinking is disabled and on again after each full pass. Damage, forced
 * idle and ground events reach the runtime before the base handlers. Enemies may pick targets even
 * under Darkness.
 */
using UnityEngine;

/// <summary>
/// エネミーエーアイコントローラー.
/// </summary>
public class EnemyAIController : AIControllerBase
{
	static uint EnemyAICounter = 0;
	uint selfCounter = 0;

	protected override void Start()
	{
		// 指定距離内の敵を攻撃する.
		targetMode = TargetMode.MaxHate;
		base.Start();
		// Each instance takes the next counter value, so consecutively started enemies land on
		// opposite frame parities.
		selfCounter = EnemyAICounter++;
		if (null != aiRuntimeController)
		{
			// The runtime AI starts enabled only if thinking is allowed at Start.
			aiRuntimeController.enabled = (IsDisableThinking() == false);
		}
	}

	/// <summary>
	/// とりあえず思考開始.
	/// </summary>
	/// 戻り値には思考終りが終わらなくてもよかったりとかで使われる.
	/// Trueは思考は未実施かつ他の処理は継続できる.
	public override bool Thinking()
	{
		// Skips frames whose parity matches the counter: instance 0 thinks on odd frames and
		// instance 1 on even frames.
		if ((selfCounter % 2) == (Time.frameCount % 2)) 
		{
			return true;
		}

		if (IsDisableThinking() == true) 
		{
			if (null != aiRuntimeController)
			{
				aiRuntimeController.enabled = false;
			}
			return true;
		}

		// 範囲情報の更新.
		UpdateSensorInside();
		// ヘイト更新.
		UpdateHate();
		// ターゲット選択.
		StageObject targetObject = ChoiceTarget();
		// ターゲット更新.
		UpdateTarget(targetObject);

		if (null != aiRuntimeController)
		{
			// AI更新.
			aiRuntimeController.enabled = true;
			if (null != aiRuntimeController.controller)
			{
				// The Target parameter mirrors owner.TargetObject on each pass and is null when
				// there is no target.
				AISystem.GameObjectParameter targetParam = aiRuntimeController.controller.GetParameter("Target") as AISystem.GameObjectParameter;
				if (owner.TargetObject)
				{
					targetParam.Value = owner.TargetObject.gameObject;
				}
				else
				{
					targetParam.Value = null;
				}
			}
		}

		return false;
	}

    public override void OnDamage(DamageData damage)
    {
		if (null != aiRuntimeController)
		{
			// ステートに被害を受けたかを通知する.
			aiRuntimeController.InvokeDamage(damage);
		}
        base.OnDamage(damage);

        // ダメージ後にノックバックもせず、抜ける場合があるため.
        if ((Character.StateID)owner.StateContext.CurrentState.GetID() == Character.StateID.MoveToTarget)
        {
            // A character still moving to its target after the hit is forced idle.
            owner.Idle();
        }
    }

	public override void OnForceCharacterToIdle()
	{
		if (null != aiRuntimeController)
		{
			aiRuntimeController.InvokeForceCharacterToIdle();
		}
		base.OnForceCharacterToIdle();
	}

	/// 壁側へ移動されたとき.
	public override void OnSetIntoGround()
	{
		if (null != aiRuntimeController)
		{
			// ステートを再起動させる.
			aiRuntimeController.InvokeSetIntoGround();
		}
		base.OnSetIntoGround();
	}

	/// 壁から戻されたとき.
	public override void OnSetOnGround()
	{
		if (null != aiRuntimeController)
		{
			// ステートを再起動させる.
			aiRuntimeController.InvokeSetOnGround();
		}
		base.OnSetOnGround();
	}

	protected override void OnDestroy()
	{
		if (null != aiRuntimeController)
		{
			Destroy(aiRuntimeController);
			aiRuntimeController = null;
		}
	}

	protected override bool IsValidChoiceTarget()
	{
		return true;
	}
}
