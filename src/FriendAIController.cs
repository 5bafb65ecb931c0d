/*
 * Drives an AI runtime controller loaded by path. It picks targets by hate among enemies inside
 * the sensor area and falls back to the leader's target. Each think pass first writes the leader
 * to the runtime's Leader parameter, then runs the base pipeline and writes the result to Target.
 * Enabling or disabling the component toggles the runtime, and damage, idle and ground events
 * reach the runtime before the base handlers.
 */
using UnityEngine;

/// <summary>
/// フレンドエーアイコントローラー.
/// </summary>
public class FriendAIController : AIControllerBase
{
	private Character leader = null;

	protected override void Awake()
	{
		// 親処理を行う.
		base.Awake();
	}

	protected override void Start()
    {
		// 接近した敵をヘイトで選択する.
        targetMode = TargetMode.InsideHate;

        // 親処理を行う.
        base.Start();
    }

	protected override void OnEnable()
	{
		if (null != aiRuntimeController)
		{
			aiRuntimeController.enabled = true;
		}
	}

	protected override void OnDisable()
	{
		if (null != aiRuntimeController)
		{
			aiRuntimeController.enabled = false;
		}
	}

	/// <summary>
	/// 操作対象AIを作成.
	/// </summary>
	public void SetupAIController(Refer.WeaponType weaponType, int aiid = 0)
	{
        // The path ends with the weapon type as four digits and aiid as two, so weapon type 3 with
        // aiid 1 gives FriendAI_000301.
        SetupAIController("AISystem/Player/FriendAI_" + ((int)weaponType).ToString("0000") + aiid.ToString("00"));
	}

	/// <summary>
	/// エスコートヘルパーAIを作成.
	/// </summary>
	public void SetupEscortHelperAIController()
	{
		SetupAIController("AISystem/Player/EscortHelperAI");
	}

	// リーダーをセットする(AI).
	public override void SetLeaderCharacter(Character chara)
	{
		leader = chara;
	}

	// リーダーを取得する(AI).
	public override Character GetLeaderCharacter()
	{
		return leader;
	}

	/// とりあえず思考開始.
	/// 戻り値には思考終りが終わらなくてもよかったりとかで使われる.
	/// Trueは思考は未実施かつ他の処理は継続できる.
	public override bool Thinking()
	{
		if(aiRuntimeController == null)
		{
			return false;
		}

		// 思考できないときは、AIを止めておく.
		if (IsDisableThinking() == true) 
		{
			// The runtime AI is paused while thinking is blocked and enabled again after the next
			// full pass.
			aiRuntimeController.enabled = false;
			return false;
		}

		// リーダーも更新しておく.
		AISystem.GameObjectParameter leaderParam = aiRuntimeController.controller.GetParameter("Leader") as AISystem.GameObjectParameter;
		if (leader != null) 
		{
			leaderParam.Value = leader.gameObject;
		} 
		else 
		{
			leaderParam.Value = null;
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

        // Returns true after a full pass; the early exits above return false.
        return true;
	}

	/// ヘイト選択.
	protected override StageObject ChoiceTarget()
	{
		StageObject targetObject = base.ChoiceTarget();

		// リーダーが攻撃している場合はターゲットにする.
		if (targetObject == null && leader != null && leader.TargetObject != null) 
		{
			// Used only when the base pick is null. A leader target that is a Character not
			// mimicking the owner is adopted; non-character targets are not.
			Character chara = leader.TargetObject as Character;
			if ((chara != null) &&
				(chara.IsMimicry(owner) == false))
			{
				targetObject = leader.TargetObject;
			}
		}
		return targetObject;
	}

	/// 攻撃が可能な状態か.
	/// //武器リーチを考慮するかどうか.
	public override bool IsActionEable(bool is_attack, int nextSkillId)
	{
		if (base.IsActionEable(is_attack, nextSkillId) == true)
		{
			// 遠距離攻撃であれば、障害物もチェック.
			if (owner.EquipWeapon != null && owner.EquipWeapon.IsFar && owner.IsHitRaycastTarget() )
			{
				// Far weapons also need a clear line: IsHitRaycastTarget returning true makes the
				// action impossible even within range.
				return false;
			}
			return true;
		}
		return false;
	}
		
	void OnDrawGizmos()
	{
	}
		
	/// 死亡イベント.
	public override void Dead()
	{
		aiRuntimeController.enabled = false;
	}

	/// 近い敵を攻撃する.
	private void AttackCloseEnemy()
	{
		// Idle状態でない場合は処理を返す.
		if((Character.StateID)owner.StateContext.CurrentState.GetID() != Character.StateID.Idle)
		{
			return;
		}
		Character character = owner.GetNearestCharacterInsideSensorArea(Relationship.Type.Enemy);
		if (character != null)
		{
			owner.SetTargetObject(character);
			owner.MoveToTarget();
		}
		else
		{
			owner.LostTarget();
		}
	}

	public override int GetNextSkillId()
	{
		int command = 0;
		var player = owner as Player;
		if (player != null)
		{
			// Adds 1 to the normal attack skill id once the player's first attack is done; a
			// non-Player owner always gets the base id.
			if (player.IsFirstAttack == false)
			{
				command = 1;
			}
		}
		return GetAttackSkillID() + command;
	}

    public override void OnDamage(DamageData damage)
    {
		if (null != aiRuntimeController)
		{
			// ステートに被害を受けたかを通知する.
			aiRuntimeController.InvokeDamage(damage);
		}
        base.OnDamage(damage);
    }

	public override void OnForceCharacterToIdle()
	{
		if (null != aiRuntimeController)
		{
			aiRuntimeController.InvokeForceCharacterToIdle();
		}
		base.OnForceCharacterToIdle();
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

	protected override void OnDestroy()
	{
		if (null != aiRuntimeController)
		{
			Destroy(aiRuntimeController);
			aiRuntimeController = null;
		}
	}
}
