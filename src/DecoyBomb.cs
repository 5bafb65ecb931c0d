/*
 * Turns a bomb into a decoy. Setup adds a targetable StageObject on the shooter's team, gives
 * enemies an infinite hate entry toward it and sets Hp from the weapon's hit count. Start numbers
 * the decoy and removes the first listed one when the limit is exceeded. Each enemy hit costs one
 * Hp, and the collision reports a burst at zero, which in co-op the original shooter broadcasts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DecoyBomb : PumpkinBomb
{
	protected int			id;
	protected StageObject	m_DecoyCore;
	protected int			HpMax;
	protected int			Hp;
	protected int			placementMax = 4;
	
	public DecoyBomb()
	{
	}
	
	protected void InitHp(int _hp)
	{
		HpMax = Hp = _hp;
	}
	
	protected void AddDamage(int damage)
	{
		// Each call lowers Hp by one; the damage argument does not change the amount.
		Hp--;

		var trans = transform;
		Singleton<SoundManager>.I.PlaySE("damage");
		Singleton<EffectManager>.I.Create(EffectManager.Effect.DecoyDamage, trans);
	}

	private void SetupDecoyCore()
	{
		m_DecoyCore = gameObject.AddComponent<StageObject>();
		if(m_DecoyCore != null)
		{
			m_DecoyCore.IsTargetable = true;
			m_DecoyCore.TeamID = Shooter.TeamID;
		}

		placementMax = Singleton<GlobalDataManager>.I.m_Player.info.decoyPlacementMax;
	}
	
	private void SetupHateMap()
	{
		if(m_DecoyCore != null)
		{
			StageObject _stageObject = m_DecoyCore;
			foreach(Character character in Singleton<CharacterManager>.I.GetEnemies())
			{
				if(character.targetObject != null && !character.ContainsHateMap(_stageObject))
				{
					// Infinite accumulation with zero volatilization keeps the decoy at the top of
					// this enemy's hate, and the ContainsHateMap check keeps entries from
					// repeating.
					character.HateMap.Add(new Character.HateWrapper(_stageObject, new Hate { Accumulation = float.PositiveInfinity, Volatilization = 0.0f }));
				}
			}
		}
	}

	public override void Setup (GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup (weaponData, startTransform);

		SetupDecoyCore();
		SetupHateMap();
		InitHp(weaponData.hitCount);
	}
	
	protected override void Update ()
	{
		base.Update ();
		// This repeats every frame, so enemies that gain a target later also get the entry.
		SetupHateMap();

	}
	
	private void Start ()
	{
		int count = 0;
		DecoyBomb _viewpower = null;
		foreach(var _gameObject in shooter.bullets)
		{
			if (_gameObject == null) continue;
			DecoyBomb _decoybomb = _gameObject.GetComponent<DecoyBomb>();
			if (_decoybomb != null)
			{
				if (_viewpower == null)
				{
					_viewpower = _decoybomb;
				}
				++count;
			}
		}
		// placementMax comes from player data once Setup has run, and is 4 before that. With a
		// limit of 4 and 5 decoys found, the first listed one is destroyed and its id reused; with
		// 3 found, the id is 2.
		if (count > placementMax)
		{
			id = _viewpower.id;
			shooter.bullets.Remove(_viewpower.gameObject);
			Destroy(_viewpower.gameObject);
			
		} else {
			id = count-1;
		}
		
		animator = GetComponentInChildren<Animator>();
		collider.enabled = false;
	}
	
	protected override bool IsValidCollision (Collider collider)
	{
		AttackCollision _collision = collider.gameObject.GetComponent<AttackCollision>();
		if(_collision == null) return false;
		
		if(((Character)this.shooter).IsMatchedRerationShip(_collision.Attacker, Relationship.Type.Enemy)){
			this.AddDamage(1);
			// For example, a hitCount of 3 makes the third enemy hit the one that returns true.
			bool _IsBurstEventOccurred = (Hp >= 1 ? false : true);
			return _IsBurstEventOccurred;
		}
		return false;
	}
	
	protected override void OnBursted ()
	{
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop
			&& this.shooter.IsOriginal){
			
			Coop_Model_PumpkinBomCrush req = new Coop_Model_PumpkinBomCrush();
			req.bodyId = this.id;
			req.dest_object_id = 1001;
			req.shooterId = Singleton<StageManager>.I.GetStageObjectId(this.shooter);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_PumpkinBomCrush>(req);
		}
	}
}
