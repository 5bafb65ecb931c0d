/*
 * A floor that acts when a qualifying local player's pusher collider leaves its trigger. It either
 * hits the player with the attack named by the placement's atkId, or removes rules. SetupQuestData
 * picks the mode: missing generate data, or an atkId absent from AttackTable, makes it a
 * rule-removal floor. Otherwise the attack's first hit effect code picks an effect ID and sound.
 * Start and Update keep the "base" child's texture tiled along the floor's Z scale. HP is set to
 * int.MaxValue and Death is empty, so the floor stays in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RuleFloorObject : PlacementObject
{
	private Player[] alreadyInsidePlayers = new Player[]
	{
		null, null, null, null, null, null, null, null
	};
	
	private int effectId = -1;
	[SerializeField]
	private int atkId;
	private AttackTable.Data attackData;
	private bool attackedFlag;
	private AngleArea angleArea;
	private SoundManager.SE se;
	/// <summary>
	/// Rule解除用のフロアかどうか。
	/// </summary>
	private bool removeFlag;

	private GameObject baseObj;

	private Vector3 baseScale = Vector3.one;

	/// <summary>
	/// Seconds that each exit-created attack box lives, and the wait used before attackedFlag is
	/// cleared.
	/// </summary>
	private const float collisionLifeTime = 1.0f;

	//-----------------------

	public RuleFloorObject()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		DoesKillShadowClone = false;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		this.MaxHp = this.Hp = int.MaxValue;
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;

		//デフォルト値設定
		if (placementObject.generateData == null)
		{
			removeFlag = true;
			return;
		}

		atkId = placementObject.generateData.atkId;
		if ( !AttackTable.Datas.ContainsKey( atkId ) == true )
		{
			removeFlag = true;	//消すのは消しますけど。
			return;
		}
		attackData = AttackTable.Datas[atkId];

		//エフェクト付与
		SetEffectId();

		//SE付与
		SetSe();
	}

	protected override void Start()
	{
		base.Start();

		Transform obj = transform.FindChild("base");
		if (obj != null)
		{
			baseObj = obj.gameObject;
			baseScale = Vector3.one;
			StretchTexture();
		}
	}

	private void NewUpdate()
	{
	}

	protected override void Update()
	{
		base.Update();
		
		// Re-tiles only when the scale has changed since the last stretch. Scaling Z from 1 to 3
		// sets the texture scale to (3, 1) once; baseScale then matches and later frames skip the
		// work.
		if (baseScale != transform.localScale && baseObj != null)
		{
			StretchTexture();
		}
	}
	
	private void StretchTexture()
	{
		baseObj.renderer.material.SetTextureScale("_MainTex", new Vector2(transform.localScale.z, 1));
		baseScale = transform.localScale;
	}

	private int SetEffectId()
	{
		// Any positive ID is cached and returned at once. Effect codes outside the two listed
		// cases leave it at -1.
		if ( effectId > 0 )
		{
			return effectId;
		}
		
		if ( this.attackData == null )
		{
			//未設定
			this.effectId = -1;
			return effectId;
		}
		
		//エフェクト付与
		switch (attackData.hitDatas[0].effect)
		{
			case 0x04://移動速度上昇
				effectId = 1497;
				break;
			case 0x2c://移動速度ダウン
				effectId = 1498;
				break;
		}

		return effectId;
	}
	
	private void SetSe()
	{
		if ( attackData == null )
		{
			return;
		}

		//SE付与
		switch (attackData.hitDatas[0].effect)
		{
			case 0x04://移動速度上昇
				se = SoundManager.SE.enchant_speedUp;
				break;
			case 0x2c://移動速度ダウン
				se = SoundManager.SE.enchant_speedDown;
				break;
		}
	}

	//----------------------

	/// <summary>
	/// 1秒後に判定を復活させる
	/// </summary>
	/// <returns></returns>
	private IEnumerator ResetAttackedFlag()
	{
		yield return new WaitForSeconds(collisionLifeTime);
		attackedFlag = false;
	}

	public override void Death()
	{
		// Do nothing

		//# disableされては沸かないため、このクラスで管理する。(3/18 クエスト調整会メモ)
	}
	
	protected override void OnTriggerEnter( Collider collider )
	{
	}
	
	/// <summary>
	/// The rule is applied as the collider leaves the trigger; entering does nothing because
	/// OnTriggerEnter is overridden empty.
	/// </summary>
	private void OnTriggerExit( Collider collider )
	{
		this.AddCharaFromCollider( collider );
	}
	
	/// <summary>
	/// Only CharacterPusher-layer colliders count, and the character comes from their
	/// CharacterPushListener. Non-players, enemies, the dead, helper characters, the buddy's slot
	/// in 2-player co-op, and players appearing or returning are all skipped.
	/// </summary>
	private void AddCharaFromCollider( Collider collider )
	{
		UnityEngine.GameObject obj = collider.gameObject;
		int layer = obj.layer;
		
		if ( layer == LayerMask.NameToLayer( "CharacterPusher" ) )
		{
			CharacterPushListener cpl = obj.GetComponent<CharacterPushListener>();
			Character chara = cpl.parentChara;
			Player player = chara as Player;
			if ( player == null )
			{
				return;
			}
			if ( player.IsEnemy() == true )
			{
				return;
			}
			if ( player.IsDead() == true )
			{
				return;
			}
			if ( Singleton<CharacterManager>.I.IsHelper( chara ) == true )
			{
				return;
			} 
			if ( Singleton<CoopManager>.I.IsCoop2p == true )
			{
				Player buddyPlayer = Singleton<InGameManager>.I.players[ Singleton<CoopManager>.I.buddyPlayerSlotNo ];
				if ( chara == buddyPlayer )
				{
					return;
				}
			}
			
			if ( player.IsReturning == true || player.IsAppearing == true )
			{
				return;
			}
			
			if ( this.removeFlag == true )
			{
				// In four-player co-op only the leaving player's rules are removed; in every other
				// mode all players' rules are removed.
				if ( Singleton<CoopManager>.I.IsCoop4 == true )
				{
					Singleton<InGameManager>.I.RemoveRuleOnePlayer( chara );
				}
				else
				{
					Singleton<InGameManager>.I.RemoveRuleAllPlayer();
				}
			}
			else
			{
				if ( attackData == null )
				{
					return;
				}

				// A fresh attack box carrying the floor's attack data, living collisionLifeTime
				// seconds, is handed straight to the player's BeHurt.
				AttackCollision ac = AttackCollision.CreateAttackBoxCollision(
					this,
					this.gameObject,
					attackData,
					0,
					Vector3.zero,
					Vector3.zero,
					string.Empty,
					collisionLifeTime
					);

				player.BeHurt(this.gameObject, ac);
			}
		}
	}
}
