/*
 * Runs one shadow-clone body that has a guarantee window and reacts to trigger contacts. Setup
 * starts a countdown that Update lowers by the 3D delta time, and while time remains
 * OnTriggerEnter ignores every contact. After that, stage geometry, non-friendly stage objects and
 * non-friendly attacks make the clone vanish with a death effect, though gimmicks can opt out. The
 * clone also destroys itself once its owner is dead. OnDestroy releases the attached effect and,
 * for the co-op original, broadcasts the loss with the clone's id.
 */
using UnityEngine;

public class ShadowClone : MonoBehaviour 
{
	public Transform shootTransform;
	public Character owner = null;
	public EffectController effectController;

	public int id;

	private float m_GuaranteeTimeRemain;
	private float m_GuaranteeTime;

	void Start()
	{
		shootTransform = transform.FindChild("ShootPos");
	}

	void Update()
	{
		UpdateGuaranteeTime();

		// Checked every frame, so the clone is removed soon after its owner dies.
		if(owner.IsDead()){

			Destroy(gameObject);

		}

	}
	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerEnter(Collider collider)
	{
		// 保証時間内だったらフィールドの障害物の影響を受けない
		if (IsInGuaranteeTime())
		{
			return;
		}
		// While a StageManager exists, contacts count only in its playing state.
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}
		// コープモードでPuppetはぶつかり判定しない
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && owner.IsPuppet)
		{
			return;
		}
		//ステージイベントのコライダは取得しない(@Autoのトリガーになるため)
		if(collider.gameObject.layer == LayerMask.NameToLayer("StageEvent")){
			return ;
		}
		// ステージだったら「攻撃を食らった」と判定する.
		if(collider.gameObject.layer == LayerMask.NameToLayer("Stage"))
		{
			Vanish();
			return;
		}

		//アタックに当たったら
		StageObject s = collider.GetComponent<StageObject>();
		// A placement object that disallows clone hits is ignored outright, and any other stage
		// object not friendly to the owner makes the clone vanish.
		if(s!=null)
		{
			PlacementObject po = s as PlacementObject;
			//ギミック側が分身破壊を許可していない場合
			if (null != po && null != po && !po.IsHitShadowClone)
			{
				return;
			}

			//自分達と関係ないステージオブジェクト（ギミック同士とか）なら分身フィールド消滅
			if (!owner.IsMatchedRerationShip(s, Relationship.Type.Friend))
			{
				Vanish();
				return;
			}
		}

		AttackCollision a = collider.GetComponent<AttackCollision>();
		if(a!=null)
		{
			//その攻撃がギミック攻撃の場合
			if(a.Attacker != null && a.Attacker is PlacementObject)
			{
				// A gimmick's attack is ignored unless that gimmick allows killing clones.
				PlacementObject atkPo = a.Attacker as PlacementObject;
				//ギミック側の攻撃が分身破壊を許可していない場合
				if (null != atkPo && !atkPo.DoesKillShadowClone)
				{ 
					return;
				}
			}

			//自分達と関係ないステージオブジェクト（ギミック同士とか）なら分身フィールド消滅
			if (!owner.IsMatchedRerationShip(a.Attacker, Relationship.Type.Friend))
			{
				Vanish();
				return;
			}
		}
	}
	/// <summary>
	/// Vanish this instance.
	/// </summary>
	void Vanish()
	{
		Singleton<EffectManager>.I.Create(EffectManager.Effect.Death, transform);
		Destroy(gameObject);
	}
	void OnDestroy()
	{
		if (effectController != null)
		{
			if (Singleton<EffectManager>.IsValid())
			{
				Singleton<EffectManager>.I.Destroy(effectController);
			} else
			{
				GameObject.Destroy(effectController.gameObject);
			}
			effectController = null;
		}

		// コープマルチ
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && owner.IsOriginal)
		{
			// This runs for any destruction, whether from Vanish or from owner death, so the crush
			// packet is sent in both cases.
			Coop_Model_ShadowCloneCrush data = new Coop_Model_ShadowCloneCrush();
			data.bodyId = id;

			data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneCrush>(data);
		}
	}

	public void Setup(float guaranteeTime)
	{
		m_GuaranteeTime = guaranteeTime;
		InitGuaranteeTime();
	}

	private void InitGuaranteeTime()
	{
		// Negative times clamp to zero, so the clone reacts to contacts at once.
		m_GuaranteeTimeRemain = Mathf.Max(0f, m_GuaranteeTime);
	}

	private void UpdateGuaranteeTime()
	{
		if (Singleton<TimeManager>.IsValid())
		{
			m_GuaranteeTimeRemain -= Singleton<TimeManager>.I.DeltaTime3D;
		} else
		{
			// Without a TimeManager the window ends immediately.
			m_GuaranteeTimeRemain = 0f;
		}

		if (m_GuaranteeTimeRemain < 0f)
		{
			m_GuaranteeTimeRemain = 0f;
		}
	}

	public bool IsInGuaranteeTime()
	{
		return (m_GuaranteeTimeRemain > 0f) ? true : false;
	}
}
