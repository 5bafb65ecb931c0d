/*
 * Runs a breakable placement object that spawns enemies of one group while the stage is in its
 * playing state. Quest data supplies the spawn id, group id, population cap and wait time. Each
 * update advances a shared timer and dispatches on CurrentStateID. In Wating, the object switches
 * to Spawn once the group is below its cap and the timer exceeds perTime. Spawn switches straight
 * back, spawns one enemy, resets the timer, and plays an effect and a sound. Coop peers apply the
 * same states from packets in HandleCoopEvent.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class BreakableSpawnObjectBase : BreakableObjectBase
{

	/// <summary>
	/// Values start at 3, so WATING is 4 and SPAWN is 5. The state classes' GetID returns these
	/// values, and HandleCoopEvent casts the ID back, so the two must match.
	/// </summary>
	public enum StateID 
	{
		MONITORING = 3,
		WATING,
		SPAWN,
		Max,
	}
	
	/// <summary>
	/// Start enters this state without sync. After that, it follows every state set through
	/// ChangeState or HandleCoopEvent.
	/// </summary>
	private StateID CurrentStateID = StateID.WATING;
	
	/// 待機時間.
	[SerializeField]
	private float perTime = 5.0f;
	
	/// 再生するエフェクトのID.
	private int EffectId = 1;
	
	
	// 生成する敵キャラのID.
	[SerializeField]
	private int spawnId;
	
	// 仲間との同期する時に使うID、spawnIdと同じ値と思う.
	[SerializeField]
	private int groupId;
	/// <summary>
	/// Keeps growing in Wating even while the group is at its cap. So once the count drops below
	/// maxSpawnNum with more than perTime elapsed, the switch to Spawn happens at once.
	/// </summary>
	[SerializeField]
	private float _timer;
	[SerializeField]
	private int maxSpawnNum;
	
	protected Animator Animator;
	
	
	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		
		// ステートのコンテキストは構築する.
		StateContext = new BreakableSpawnObjectStateContext();
		
		Animator = GetComponent<Animator>();
	}

	public override void SetupQuestData(InGameManager.PlacementObject data) 
	{
		base.SetupQuestData(data);
		
		var placement = baseData as InGameManager.PlacementObject;
		if (placement == null) { return; }
		if (placement.generateData == null) { return; }
		
		// spawnIdを入れておく.
		this.spawnId = placement.generateData.atk;
		
		// groupIdを入れておく.
		this.groupId = placement.generateData.atk;
		
		// 出現数上限を設定.
		this.maxSpawnNum = placement.generateData.def;
		
		// 待ち時間を設定.
		this.perTime = placement.generateData.lv;
		
		// 特定のPrefabに再生エフェクトを割り当てる.
		var n = this.name;
		// A null name, or any name other than the three cases below, leaves EffectId at its
		// default of 1.
		if (n == null)
		{
			return;
		}
		
		switch (n)
		{
			case "obj_00130028":
				EffectId = 1657;
				break;
			case "obj_00130029":
				EffectId = 1658;
				break;
			case "obj_00130030":
				EffectId = 1659;
				break;
		}
	}
	
	/// ステート変更.
	void ChangeState(StateID stateID, bool isRequiredSync = true)
	{
		// Only SPAWN and WATING build a state. MONITORING and Max change nothing. isRequiredSync
		// goes to SetState and defaults to true.
		switch (stateID)
		{
			case StateID.SPAWN :
			{
				var s = new BreakableSpawnObjectSpawn(this);
				StateContext.SetState(s, isRequiredSync);
				CurrentStateID = stateID;
				break;
			}
			case StateID.WATING :
			{
				var s = new BreakableSpawnObjectWating(this);
				StateContext.SetState(s, isRequiredSync);
				CurrentStateID = stateID;
				break;
			}
		}
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		// 最初のステートに変更してね☆.
		ChangeState(CurrentStateID, false);
		
	}
	
	// Update is called once per frame
	protected override void Update()
	{

		// ゲーム開始したり終わったり、ポーズしたらやめるよ.
		var s = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
		// Returning here also skips base.Update and the timer, so waiting time builds up only
		// during play.
		if (s == null) {
			return;
		}
		
		
		base.Update();

		
		// カウンタを進めるよ.
		_timer += Singleton<TimeManager>.I.DeltaTime3D;
		
		switch (CurrentStateID)
		{
			case StateID.SPAWN :
			{
				UpdateSpawn();
				break;
			}
			case StateID.WATING :
			{
				UpdateWating();
				break;
			}
		}
		
	}


	/// 更新：通常ステート.
	protected void UpdateSpawn()
	{
		// Switching back before spawning means SPAWN lasts a single update. With perTime 5, the
		// timer passes 5, the next update enters SPAWN, and the update after that spawns and
		// zeroes the timer.
		ChangeState(StateID.WATING);

		// 生成;
		SpawnEnemy();
		
		_timer = 0;
		if (0 < EffectId)
		{
			// エフェクトを出す.
			Singleton<EffectManager>.I.Create(EffectId, myTransform);
		}
		// サウンドを出す.
		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.wall_close.ToString());
	}


	/// 更新：待機状態ステート.
	protected void UpdateWating()
	{
		// With maxSpawnNum 3, three live group members keep the object waiting. With two members
		// and the timer above perTime, it moves to SPAWN.
		var enemyCount =  Singleton<CharacterManager>.I.GetEnemiesFromGroup(groupId).Count();
		// 上限を超えてたら、待機を続けてくれよ.
		if (maxSpawnNum <= enemyCount)
		{
			return;
		}

		if (_timer > perTime)
		{
			ChangeState(StateID.SPAWN);
		}
	}

	
	
	
	/// 生成処理をするよー.
	private void SpawnEnemy()
	{
		// In coop, only the room owner spawns. Outside coop, the local client spawns.
		bool isCoop = Singleton<CoopManager>.IsValid()&& Singleton<CoopManager>.I.IsCoop;
		bool isOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		
		if (isCoop &&!isOwner)
		{
			return ;
		}

		// Candidates are the stage enemies with this spawnId whose appear value is 8. If there are
		// none, nothing spawns.
		var q = Singleton<StageManager>.I.CurrentStage.enemies.Where( p => this.spawnId == p.data.spawnId && p.data.appear == 8).ToArray();
		
		if(q.Any() == false)
		{
			return ;
		}


		// ランダムにしたいんよ.
		
		var enemyLen = q.Length;
		

		int index = 0;
		if (enemyLen > 1)
		{
			// The int overload excludes its maximum, so index runs from 0 to enemyLen - 1.
			index = Random.Range(0, enemyLen);
		}
		
		var enemies = new Dictionary<int, List<InGameManager.Enemy>>();
		// The chosen entry is copied into a new Enemy at full HP with isItemDroped set. It is
		// wrapped in a one-entry dictionary, so SpawnEnemies is called exactly once.
		var data = new InGameManager.Enemy(q[index].param,q[index].data);
		data.questData.hp= data.questData.maxHp;
		data.isItemDroped = true;
		enemies.Add(data.data.spawnId, new List<InGameManager.Enemy>());
		enemies[data.data.spawnId].Add(data);
		foreach (var pair in enemies)
		{
			Singleton<StageManager>.I.SpawnEnemies(pair);
		}
	}

	
	
	//
	// Coop関係の処理.
	//

	/// 受信したリクエストを処理.
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		
		switch(model.packet_type)
		{
			case PACKET_TYPE.BREAKABLE_SPAWN:
			{
				var m = model as Coop_Model_BreakableSpawnObjectSpawn;
				var state = m.ToState();
				// States taken from packets are applied with sync off. Their GetID is cast back
				// through StateID to update CurrentStateID.
				StateContext.SetState(state, false);
				CurrentStateID = (StateID)state.GetID();
				break;
			}
			case PACKET_TYPE.BREAKABLE_WAITING:
			{
				var m = model as Coop_Model_BrekableSpawnObjectWaiting ;
				var state = m.ToState();
				StateContext.SetState(state, false);
				CurrentStateID = (StateID)state.GetID();
				break;
			}
			default :
			{
				// 自分で処理できないなら親に回す.
				return base.HandleCoopEvent(model);
			}
		}

		// Returns true for the two handled packet types. Any other type returns whatever the base
		// handler returns.
		return true;
	}
	
	/// <summary>
	/// Both hooks are empty, so breaking this object plays no effect or sound through them.
	/// </summary>
	public override void PlayBreakEffect()
	{
	}
	public override void PlayBreakSE()
	{
	}
	
	
	/// 通常状態.
	public class BreakableSpawnObjectWating : PlacementObjectStateIdle
	{

		/// <summary>
		/// Both state classes only defer to PlacementObjectStateIdle. What sets them apart is the
		/// ID they report.
		/// </summary>
		public BreakableSpawnObjectWating(BreakableSpawnObjectBase s) : base(s) {}
		
		/// ID登録.
		public override int GetID() { 
			return (int)StateID.WATING; 
		}
		
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			var obj = owner as BreakableSpawnObjectBase;


		}


		public override IState Update()
		{
			var nextState = base.Update();

			return nextState;
		}
	}

	/// 生成状態.
	public class BreakableSpawnObjectSpawn : PlacementObjectStateIdle
	{
		
		public BreakableSpawnObjectSpawn(BreakableSpawnObjectBase s) : base(s) {}
		
		/// ID登録.
		public override int GetID() { 
			return (int)StateID.SPAWN; 
		}
		
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			var obj = owner as BreakableSpawnObjectBase;
		}
		
		public override IState Update()
		{
			var nextState = base.Update();

			return nextState;
		}
	}
}
