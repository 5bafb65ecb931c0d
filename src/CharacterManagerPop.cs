/*
 * Spawns characters for quests, town, menus and enemy waves, and keeps pools of pre-built enemies.
 * Player-type spawns go through CreatePlayer or PopOutGameCharacter, receive unit parameters, then
 * a motion type and the scene's clips, in that order. Enemies are built by SetupMonster or
 * SetupHumanMonster, which parent them to EnemyRoot and put them on team 1. PreCreateMonster and
 * PreCreateHumanMonster store an inactive, set-up object under an instance id written into the
 * enemy record, for the Pop prefab routines to reuse. Summoned monsters come from registered
 * template records and are switched to team 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public partial class CharacterManager : Singleton<CharacterManager> {

	/// <summary>
	/// クエスト用
	/// </summary>
	public Character PopUserPlayer<T>(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation) where T : UnityEngine.Component
	{
		// Spawns the user's quest character and adds a component of type T. A null unit returns
		// null. FriendRoot must exist, so Init runs first. The team comes from InGameManager when
		// one exists, otherwise 0.
		if(unit == null) {
			return null;
		}
		Player player = null;

			player = CreatePlayer(unit.Card.modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
			player.myTransform.parent = FriendRoot.transform;
			player.gameObject.name = "Player";
			player.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Player");
			// Playerのデータを吸うので、Playerを生成後に行う
			player.SetupParameterFromUnitModel(unit);
			if (Singleton<InGameManager>.IsValid())
			{
				player.TeamID = Singleton<InGameManager>.I.UserTeamId;
			}
			else
			{
				player.TeamID = 0;
			}
			player.SetupHpBar();
			player.gameObject.AddComponent<T>();
			if (unit != null && unit.Card != null) {
				// motionType must be set before the in-game clips are attached, since their names
				// are built from it.
				player.motionType = (int)unit.Card.motionType;
			}
			AttachPlayerAnimationInGame(player, player.ComboNum);
			
			// Coop adds the emotion clips, which AttachPlayerAnimationInGame leaves out.
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
				AttachPlayerEmotionAnime(player);
			}
			// Idle playback and the motion speed set from AttackSpeedRate need the clips
			// registered above.
			player.PlayMotionIdle();
			player.SetupMotionSpeed(player.AttackSpeedRate);

		return player;
	}
	
	// AIプレイヤー
	public Character PopAIPlayer(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation)
	{
		// Same sequence as PopUserPlayer but on the Friend layer and without an extra component.
		// It needs a non-null unit and a running InGameManager, both read directly.
		Player player = CreatePlayer(unit.Card.modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
		player.myTransform.parent = FriendRoot.transform;
		player.gameObject.name = "Player";
		player.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Friend");
		// Playerのデータを吸うので、Playerを生成後に行う
		player.SetupParameterFromUnitModel(unit);
		player.TeamID = Singleton<InGameManager>.I.UserTeamId;
		player.SetupHpBar();
		if (unit != null && unit.Card != null) {
			player.motionType = (int)unit.Card.motionType;
		}
		AttachPlayerAnimationInGame(player, player.ComboNum);
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			AttachPlayerEmotionAnime(player);
		}
		player.PlayMotionIdle();
		player.SetupMotionSpeed(player.AttackSpeedRate);
		
		return player;
	}
	
	// ガチャプレビュー用
	public Player PopGachaPreviewPlayer(int cardId, int motionType)
	{
		// Builds a preview from a card id alone. The card id is used as the model id, the default
		// weapon for the card's weapon type is equipped, gravity and shadow are off, and empty
		// quest data with 100 HP is attached. Returns null when the model cannot be loaded.
		Refer.WeaponType weaponType = CardModel.Param.cIdToWeaponType(cardId);
		Player p = CreatePlayer(cardId, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, CardModel.Param.JobStyleScene.Gacha);
		if (p != null)
		{
			p.gameObject.name = "Player";
			p.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Player");
			p.SetupWeapon(WeaponModel.GetDefaultWeapon(weaponType));
			p.motionType = motionType;
			AttachPlayerAnimationGachaPreview(p);
			p.PlayMotionIdle();
			p.IsGravity = false;
			p.SetShadowVisible(false);
			
			p.baseData = new InGameManager.Data();
			p.baseData.questData = new StageObject.QuestData();
			p.MaxHp = p.Hp = HumanMonsterCommonAiThreshold;
			p.TeamID = 0;
		}
		return p;
	}

	/// <summary>
	/// 装備のキャラ
	/// </summary>
	public Player PopWeaponEquipPlayer(CardModel.Param card, WeaponModel.Param weapon)
	{
		// Equipment view character with the given weapon and the card's motion type. Gravity is
		// off while the shadow stays visible, with 100 HP and team 0.
		Player p = CreatePlayer(card.cardId, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, CardModel.Param.JobStyleScene.Equip);
		if(p != null)
		{
			p.gameObject.name = "Player";
			p.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Player");
			p.SetupWeapon(weapon);
			p.motionType = (int)card.motionType;
			
			AttachPlayerAnimationEquipWeapon(p);
			p.PlayMotionIdle();
			
			p.IsGravity = false;
			
			p.baseData = new InGameManager.Data();
			p.baseData.questData = new StageObject.QuestData();
			p.MaxHp = p.Hp = HumanMonsterCommonAiThreshold;
			p.TeamID = 0;
		}
		return p;
	}
	
	public Player PopWeaponEquipPlayerCrusade(int cardId, int motionType, WeaponModel.Param weapon = null)
	{
		Player p = CreatePlayer(cardId, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, CardModel.Param.JobStyleScene.Equip);
		if(p != null)
		{
			// Without a weapon, the default for the card id's weapon type digit is used: 31234567
			// / 100000 = 312, and 312 % 10 = 2. No quest data, name or layer is set here.
			if (weapon == null)
			{
				p.SetupWeapon(WeaponModel.GetDefaultWeapon((Refer.WeaponType)((cardId/ 100000) % 10)));
			}
			else
			{
				p.SetupWeapon(weapon);
			}
			p.motionType = motionType;
			
			AttachPlayerAnimationEquipWeapon(p);
			p.PlayMotionIdle();
			
			p.IsGravity = false;
			p.SetShadowVisible(false);
		}
		return p;
	}

	/// <summary> 小拠点大工 </summary>
	public Character PopTownCarpenter(UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation)
	{
		// Spawns monster 80 as a friendly town character with its own setup instead of
		// SetupMonster, so it has no AI, stage data or coop role. It gets 100 HP and is parented
		// under FriendRoot at MonsterBaseScale on the Friend layer. Returns null when no Monster
		// component can be added.
		int monsterId = 80;
		string path = AssetModel.Monster.GetAssetPath(monsterId);
		UnityEngine.GameObject sourceObject = Singleton<ResourceManager>.I.Load(path) as UnityEngine.GameObject;
		UnityEngine.GameObject newObject = UnityEngine.GameObject.Instantiate(sourceObject, popPosition, popRotation) as UnityEngine.GameObject;
		
		// Monsterを追加
		Monster monster = AddMonsterComponent(newObject, monsterId);
		if (null == monster){
			return null;
		}
		
		// モンスターのモーション設定
		SetupMonsterMotion(newObject, monsterId);
		monster.IsTargetable = true;
		monster.MonsterId = monsterId;
		monster.MonsterType = (monsterId / 10) % 1000;
		monster.baseScale = MonsterBaseScale;
		monster.TargetRotate = popRotation;
		
		// HP初期設定
		monster.Hp = monster.MaxHp = HumanMonsterCommonAiThreshold;
		
		SetupShaderToChara(monster);
		
		characters.Add(monster);
		monster.DepopCharacter = DePopCharacter;
		
		monster.myTransform.parent = FriendRoot.transform;
		// スケール補正
		monster.myTransform.localScale = UnityEngine.Vector3.one * MonsterBaseScale;
		newObject.layer = UnityEngine.LayerMask.NameToLayer("Friend");
		
		return monster;
	}
	
	public TownCharacter PopTownCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation)
	{
		// Builds the town character directly instead of through CreatePlayer, so no mesh combine
		// or renderer layer pass happens. jobStyleScene is set to Town before the animation
		// attach, which builds clip names from it.
		UnityEngine.Object obj = LoadPlayerPrefab(unit.Card.modelId, CardModel.Param.JobStyleScene.Town);
		if(obj == null) return null;
		
		UnityEngine.GameObject newObject = UnityEngine.GameObject.Instantiate(obj, popPosition, popRotation) as UnityEngine.GameObject;
		
		// NavMeshAgentを除いたコンポーネントを生成
		SetupPlayerCharacterController(newObject);
		
		TownCharacter player = newObject.AddComponent<TownCharacter>();
		
		SetupShaderToChara(player);
		player.IsTargetable = true;
		player.baseData = new InGameManager.Data();
		player.baseData.questData = new StageObject.QuestData();
		player.MaxHp = player.Hp = HumanMonsterCommonAiThreshold;
		player.TeamID = 0;
		player.jobStyleScene = CardModel.Param.JobStyleScene.Town;
		
		player.myTransform.parent = FriendRoot.transform;
		newObject.transform.localScale = UnityEngine.Vector3.one;
		newObject.layer = UnityEngine.LayerMask.NameToLayer("Friend");
		
		characters.Add(player);
		player.DepopCharacter = DePopCharacter;
		player.SetupParameterFromUnitModel( unit );
		if (unit != null && unit.Card != null) {
			player.motionType = (int)unit.Card.motionType;
		}
		AttachPlayerAnimationTown(player);
		player.PlayMotionIdle();
		return player;
	}

	// 個別エリア用
	public Player PopAreaCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer)
	{
		// Each wrapper picks the scene and the clip setup for PopOutGameCharacter; the gacha
		// wrapper passes none.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationArea, CardModel.Param.JobStyleScene.Area);
	}
	
	// 冒険温泉
	public Player PopInnCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationInn, CardModel.Param.JobStyleScene.Inn);
	}
	
	// チーム編成画面用
	public Player PopTeamEditCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationTeamEdit, CardModel.Param.JobStyleScene.TeamEdit);
	}
	
	// 錬成
	public Player PopSoulBoardPlayer(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer) 
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, delegate(Player p) { AttachPlayerAnimationSoulBoard(p); }, CardModel.Param.JobStyleScene.SoulBoard);
	}
	
	// ガチャ
	public Player PopGachaCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, null, CardModel.Param.JobStyleScene.Gacha);
	}

	// ガチャ結果
	public Player PopGachaResultCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationGachaResult, CardModel.Param.JobStyleScene.Gacha);
	}
	
	// マルチロビー
	public Player PopPotalLobbyCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationPortalLobby, CardModel.Param.JobStyleScene.Portal);
	}
	
	// 加入進化
	public Player PopJoinCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationForJoin, CardModel.Param.JobStyleScene.Portal);
	}
	
	// アウトゲーム用生成 関数ポインタ対応
	private Player PopOutGameCharacter(UnitModel.Param unit, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation, int layer, System.Action<Player> setupAnime, CardModel.Param.JobStyleScene scene)
	{
		// Menu-scene spawn. The whole hierarchy goes onto the given layer, and the object is
		// parented to the manager itself rather than a root. The prefab must contain a
		// HitForOtherChara child, which is found and disabled directly. With a null setupAnime no
		// clips are attached and no idle plays. The character is registered, so GetCharas returns
		// these menu characters too.
		UnityEngine.Object obj = LoadPlayerPrefab(unit.Card.modelId, scene);
		UnityEngine.GameObject newObject = UnityEngine.GameObject.Instantiate(obj, popPosition, popRotation) as UnityEngine.GameObject;
		
		// layerを設定
		Util.SetLayerInChildren(newObject.transform, UnityEngine.LayerMask.LayerToName(layer));
		newObject.transform.parent = transform;
		
		newObject.transform.localScale = UnityEngine.Vector3.one;
		Player player = newObject.AddComponent<Player>();
		
		SetupShaderToChara(player);
		
		// ユニットをセットアップ
		player.SetupParameterFromUnitModel(unit);
		
		// 影を出さない
		player.SetupShadow(0f);
		player.ShadowRoot.SetActive(false);
		player.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
		
		player.jobStyleScene = scene;
		if (unit != null && unit.Card != null) {
			player.motionType = (int)unit.Card.motionType;
		}
		
		if (setupAnime != null) {
			setupAnime(player);
			player.PlayMotionIdle();
		}
		
		// キャラクターコントローラー無効化
		player.characterController.enabled = false;
		
		characters.Add(player);
		return player;
	}
	
	private UnityEngine.GameObject PopHumanPrefab(InGameManager.Enemy enemy, int modelId, UnityEngine.Vector3 pos, UnityEngine.Quaternion rot, CardModel.Param.JobStyleScene scene)
	{
		// When the enemy's instance id has a non-empty pool, a pooled object is moved, rotated and
		// reactivated. Otherwise a fresh model is instantiated for the scene.
		if (cachedHumanEnemies.ContainsKey(enemy.instanceId) && cachedHumanEnemies[enemy.instanceId].Count > 0)
		{
			var obj = cachedHumanEnemies[enemy.instanceId].Dequeue();
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
			return obj;
		}
		
		string path = CardModel.Param.GetModelPath(modelId, scene);
		
		UnityEngine.GameObject prefab = Singleton<ResourceManager>.I.Load(path) as UnityEngine.GameObject;
		var newObj = UnityEngine.GameObject.Instantiate(prefab, pos, rot) as UnityEngine.GameObject;
		newObj.name = Util.GetWithoutClone(newObj.name);
		return newObj;
	}
	
	// 人型敵Pop
	public Character PopEnemyHumanCharacter(InGameManager.Enemy enemy, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation)
	{
		// Unknown monster ids return null. SetupHumanMonster returns the existing Player for a
		// pooled object, so only registration, rotation and idle are redone for it.
		if(!MonsterTable.Datas.ContainsKey((int)enemy.param.monsterId)) {
			return null;
		}
		MonsterTable.Data monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];
		int modelId = monsterData.modelId;
		
		UnityEngine.GameObject newObject = PopHumanPrefab(enemy, modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
		
		// Playerをセットアップ
		Player player = SetupHumanMonster(enemy, newObject);
		player.TargetRotate = popRotation;
		characters.Add(player);
		player.PlayMotionIdle();
		
		return player;
	}
	
	public void PreCreateMonster(InGameManager.Enemy enemy, bool isSetup = true)
	{
		// Returns early when the monster needs no model or its asset does not load. With isSetup
		// false it stops after that load. Otherwise it instantiates the asset, sets it up without
		// an HP bar, deactivates it and queues it.
		int monsterId = (int)enemy.param.monsterId;
		if (!Monster.IsCreateModel(monsterId)) return;
		
		int modelId = MonsterTable.Datas[monsterId].modelId;
		string path = AssetModel.Monster.GetAssetPath(modelId);
		UnityEngine.Object sourceObject = Singleton<ResourceManager>.I.Load (path);
		if (sourceObject == null)
		{
			return;
		}
		if (!isSetup)
		{
			return;
		}
		
		var newObject = UnityEngine.GameObject.Instantiate(sourceObject)  as UnityEngine.GameObject;
		newObject.name = Util.GetWithoutClone(newObject.name);
		
		SetupMonster(enemy, newObject, false);
		
		// The object's own instance id becomes the key PopMonsterPrefab looks up for this enemy
		// record, so each key holds the one object created for that record.
		enemy.instanceId = newObject.GetInstanceID();
		if (!cachedEnemies.ContainsKey(enemy.instanceId)) cachedEnemies.Add(enemy.instanceId, new Queue<UnityEngine.GameObject>());
		newObject.SetActive(false);
		
		cachedEnemies[enemy.instanceId].Enqueue(newObject);
	}
	
	public void PreCreateHumanMonster(InGameManager.Enemy enemy)
	{
		// Same pooling as PreCreateMonster for human enemies, without the model check or a
		// load-only mode. The monster id must be in MonsterTable.
		int monsterId = (int)enemy.param.monsterId;
		
		int modelId = MonsterTable.Datas[monsterId].modelId;
		string path = CardModel.Param.GetModelPath(modelId, CardModel.Param.JobStyleScene.InGame);
		UnityEngine.Object sourceObject = Singleton<ResourceManager>.I.Load (path);
		if(sourceObject == null) return;
		var newObject = UnityEngine.GameObject.Instantiate(sourceObject)  as UnityEngine.GameObject;
		newObject.name = Util.GetWithoutClone(newObject.name);
		
		SetupHumanMonster(enemy, newObject);
		
		enemy.instanceId = newObject.GetInstanceID();
		if (!cachedHumanEnemies.ContainsKey(enemy.instanceId)) cachedHumanEnemies.Add(enemy.instanceId, new Queue<UnityEngine.GameObject>());
		newObject.SetActive(false);
		
		cachedHumanEnemies[enemy.instanceId].Enqueue(newObject);
	}
	
	// 召喚モンスター
	public System.Collections.Generic.List<InGameManager.Enemy> SummonsMonsterList
	{
		get{ return summonsMonsterList; }
	}
	
	// 召喚モンスター情報を保存
	public void SetSummonsMonsterData(InGameManager.Enemy enemy)
	{
		// Duplicate templates are kept, and lookups return the first match.
		summonsMonsterList.Add(enemy);
	}
	
	// 召喚モンスターを事前に生成
	public void PreCreateAllSummonsMonster()
	{
		// Loads each template's model asset without instantiating it, since isSetup is false.
		foreach(var enemy in summonsMonsterList)
		{
			PreCreateMonster(enemy, false);
		}
	}
	
	// 召喚モンスターのデータを検索してコピーして返す
	public InGameManager.Enemy GetSummonsMonsterDataCopy(int monsterId)
	{
		// Builds a new enemy record from the first template with this monster id, or returns null
		// when none matches.
		var baseData = summonsMonsterList.Find(o => (int)o.param.monsterId == monsterId);
		if (baseData == null) return null;
		
		InGameManager.Enemy enemy = new InGameManager.Enemy(baseData.param, baseData.data);
		return enemy;
	}
	
	public InGameManager.Enemy CreateSummonsMonsterEnemyData(CharacterStatusSummonsMonster.Param param)
	{
		// Fills the record with the summon's values: not a boss, group -1, the owner and lifetime,
		// scale, level and stats. Max HP goes into param, current HP into questData, and the team
		// is 0.
		InGameManager.Enemy enemy = Singleton<CharacterManager>.I.GetSummonsMonsterDataCopy(param.monsterId);
		if (enemy == null) return null;
		enemy.data.boss = 0;
		enemy.data.group = -1;
		enemy.data.usingType = 1; // 召喚出現
		enemy.data.ownerStageObjectId = param.ownerStageObjectId;
		enemy.data.lifeTime = param.lifeTime;
		enemy.param.scale  = param.scale;
		enemy.param.level  = param.level;
		enemy.param.hp     = param.maxHp;
		enemy.param.atk    = param.atk;
		enemy.param.def    = param.def;
		enemy.param.hit    = param.hit;
		enemy.param.agi    = param.agi;
		enemy.questData.hp	   = param.hp;
		enemy.questData.maxHp  = param.maxHp;
		enemy.questData.teamID = 0;
		
		return enemy;
	}

	// 召喚モンスター生成
	public Monster PopSummonsMonster(InGameManager.Enemy enemyData)
	{
		// Spawns through PopEnemyMonsterCharacter, which sets team 1, so the team, layer, group
		// and NPC overrides must come after it. The monster is shown on the minimap as a friend
		// and starts with abnormal statuses cleared.
		if (enemyData == null) return null;
		Monster monster = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemyData, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as Monster;
		if (monster == null) return null;
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.AddChara(monster, MiniMap.CursorType.Friend);
		}
		monster.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Friend"); // レイヤーは味方に設定しておく
		monster.stageEnemyData = enemyData;
		monster.GroupID = -1;
		monster.TeamID  = 0;
		monster.IsNPC = true;
		monster.SetupSensorArea();
		monster.SetupHpBar();
		monster.RecoverAllAbnormalStatus();
		return monster;
	}
	
	// 生成済みのモンスターを全て破棄
	public void DestroyAllReserveMonsters()
	{
		// Destroys every queued pooled object that still exists, then empties both pools. Objects
		// already dequeued into play are not touched.
		foreach (var cachedMonsters in cachedEnemies.Values)
		{
			while (cachedMonsters.Count > 0)
			{
				var enemyObj = cachedMonsters.Dequeue();
				if (enemyObj != null)
				{
					UnityEngine.Object.Destroy(enemyObj);
				}
			}
		}
		
		foreach (var cachedMonsters in cachedHumanEnemies.Values)
		{
			while (cachedMonsters.Count > 0)
			{
				var enemyObj = cachedMonsters.Dequeue();
				if (enemyObj != null)
				{
					UnityEngine.Object.Destroy(enemyObj);
				}
			}
		}
		
		cachedEnemies.Clear();
		cachedHumanEnemies.Clear();
	}
	
	private UnityEngine.GameObject PopMonsterPrefab(InGameManager.Enemy enemy, UnityEngine.Vector3 pos, UnityEngine.Quaternion rot)
	{
		// Same pool-or-instantiate rule as PopHumanPrefab, using the monster table's model id for
		// a fresh object, so the monster id must be in MonsterTable.
		int monsterId = (int)enemy.param.monsterId;
		
		if (cachedEnemies.ContainsKey(enemy.instanceId) && cachedEnemies[enemy.instanceId].Count > 0)
		{
			var obj = cachedEnemies[enemy.instanceId].Dequeue();
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
			return obj;
		}
		
		string path = AssetModel.Monster.GetAssetPath(MonsterTable.Datas[monsterId].modelId);
		UnityEngine.GameObject prefab = Singleton<ResourceManager>.I.Load(path) as UnityEngine.GameObject;
		var newObj = UnityEngine.GameObject.Instantiate(prefab, pos, rot) as UnityEngine.GameObject;
		newObj.name = Util.GetWithoutClone(newObj.name);
		return newObj;
	}
	
	
	private void SetupCharacterCoopAI(Character character)
	{
		if (!Singleton<CoopManager>.IsValid()) return;
		Singleton<CoopManager>.I.SetCharacterAIControllerOnDemand(character);
	}
	
	private Monster SetupMonster(InGameManager.Enemy enemy, UnityEngine.GameObject obj, bool setupHpBar)
	{
		// A pooled object already has its Monster, so only the coop AI hookup and the optional HP
		// bar are redone. A new object gets its component, motions, ids, AI number, summon fields,
		// shader and parameters, and is parented to EnemyRoot. Bosses and summoned monsters in
		// coop get a role from SetupBossCoopParameters, and an AI controller is attached only on
		// the original side with an AI number of 0 or above. Returns null when no Monster can be
		// added.
		Monster monster = obj.GetComponent<Monster>();
		if (monster != null)
		{
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
			{
				SetupCharacterCoopAI(monster);
			}

			if (setupHpBar)
			{
				setupBossHpBar(enemy, monster);
			}
			
			return monster;
		}
		
		// モンスター毎のコンポーネントを追加
		monster = AddMonsterComponent(obj, (int)enemy.param.monsterId);
		if (null == monster){
			return null;
		}
		
		// モンスターのモーション設定
		SetupMonsterMotion(obj, (int)enemy.param.monsterId);

		monster.IsTargetable = true;
		monster.MonsterId = (int)enemy.param.monsterId;
		// Same three-digit rule as AddMonsterComponent, so 20001230 gives 123.
		monster.MonsterType = ((int)enemy.param.monsterId / 10) % 1000;
		monster.MonsterAi = (int)enemy.param.ai;
		monster.IsUsing = enemy.data.IsUsing();
		// IsChatchable is the inverse of IsUsing, so summoned monsters cannot be caught.
		monster.IsChatchable = !enemy.data.IsUsing();
		monster.SummonsOwnerId = enemy.data.ownerStageObjectId;
		monster.LifeTime = enemy.data.lifeTime;

		SetupShaderToChara(monster);

		monster.SetupParameterFromEnemyData(enemy);
		monster.DepopCharacter = DePopCharacter;
		monster.myTransform.parent = EnemyRoot.transform;
		
		bool bOriginal = true;
		if (enemy.data.IsBoss() || enemy.data.IsUsing())
		{
			// CoopManager must exist here, since IsCoop is read without a validity check.
			if (Singleton<CoopManager>.I.IsCoop)
			{
				bOriginal = SetupBossCoopParameters(monster);
			}
		}
		
		if (bOriginal && (int)enemy.param.ai >= 0)
		{
			// エネミーAIコントローラー設定
			EnemyAIController aiController =  monster.GetComponent<EnemyAIController>();
			if (aiController == null) {
				aiController = monster.gameObject.AddComponent<EnemyAIController>();
			}
			aiController.SetupAIController(monster.GetAIPath());
		}
		
		monster.SetupScale(enemy.param.scale);
		monster.baseData = enemy;
		// Team 1 is the team GetEnemies collects.
		monster.TeamID = 1;
		
		if (setupHpBar)
		{
			setupBossHpBar(enemy, monster);
		}
		
		return monster;
	}
	
	private void setupBossHpBar(InGameManager.Enemy enemy, Monster monster)
	{
		// Shows a boss bar when the UI allows it and either the enemy is flagged as boss or the
		// map is a boss map whose current stage lists exactly one enemy.
		bool isBoss = enemy.data.IsBoss();
		bool isBossStage = Singleton<StageManager>.I.Map.IsBoss && Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].enemies.Count == 1;
		if (Singleton<InGameManager>.I.InGameUI.CanShowBossHpBar)
		{
			if (isBoss || isBossStage)
			{
				monster.SetupBossHpBar(Singleton<InGameManager>.I.InGameUI.rightTopAnchor.gameObject, enemy.param.hpBarNum,
					Singleton<InGameManager>.I.InGameUI.CurrentBossHpBarOffset,
					Singleton<InGameManager>.I.InGameUI.CurrentBossHpIndex );
			}
		}
	}

	// モンスターを生成
	public Character PopEnemyMonsterCharacter(InGameManager.Enemy enemy, UnityEngine.Vector3 popPosition, UnityEngine.Quaternion popRotation)
	{
		// Unknown monster ids return null before any object is made. When setup fails, the fresh
		// or pooled object is destroyed so it does not linger in the scene.
		if(!MonsterTable.Datas.ContainsKey((int)enemy.param.monsterId))
		{
			return null;
		}
		
		UnityEngine.GameObject newObject = null;
	
		// モンスターをCloneもしくは新規生成
		newObject = PopMonsterPrefab(enemy, popPosition, popRotation);
		
		// モンスターをセットアップ
		Monster monster = SetupMonster(enemy, newObject, true);
		if (monster == null)
		{
			UnityEngine.Object.Destroy(newObject);
			return null;
		}
		
		monster.TargetRotate = popRotation;
		
		characters.Add(monster);
		
		monster.PlayMotionIdle();

		return monster;
	}

	// 人型モンスターをセットアップ
	private Player SetupHumanMonster(InGameManager.Enemy enemy, UnityEngine.GameObject obj)
	{
		// A pooled object already has its Player and is returned unchanged. Otherwise the
		// hierarchy moves to the Monster layer, the controller is set up, and a unit and card are
		// built from the monster table. The card id is the model id, the level comes from the
		// enemy, the motion type is the ten-million digit, SP is 100, and the first four skills
		// fill the four skill slots.
		Player p = obj.GetComponent<Player>();
		if (p != null)
		{
			return p;
		}
	
		Util.SetLayerInChildren(obj.transform, "Monster");
		
		// 必要なコンポーネントを再生成
		SetupPlayerCharacterController(obj);
		
		p = obj.AddComponent<Player>();
		
		SetupShaderToChara(p);
	
		p.IsTargetable = true;
		p.jobStyleScene = CardModel.Param.JobStyleScene.InGame;
		
		// アニメーション設定
		MonsterTable.Data monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];
		int modelId = monsterData.modelId;
		p.unit		= new UnitModel.Param();
		p.unit.Card = new CardModel.Param();
		p.unit.Card.cardId = modelId;
		p.unit.Card.level = (int)enemy.param.level;
		p.unit.Card.motionType = (XorInt)((p.unit.Card.cardId / 10000000) % 10);
		p.Sp = p.MaxSp = HumanMonsterCommonAiThreshold;
		p.motionType = (int)p.unit.Card.motionType;

		if (monsterData.skills.Count > 0) p.unit.Card.asId1 = monsterData.skills[0];
		if (monsterData.skills.Count > 1) p.unit.Card.asId2 = monsterData.skills[1];
		if (monsterData.skills.Count >	2) p.unit.Card.asExtId1 = monsterData.skills[2];
		if (monsterData.skills.Count >	3) p.unit.Card.asExtId2 = monsterData.skills[3];
		
		p.SetupParameterFromEnemyData(enemy);
		// One combo clip is attached, or none for one particular model id.
		int comboNum = 1;
		
		if (modelId == 20600000)
			comboNum = 0;
		
		AttachPlayerAnimationInGame(p, comboNum);

		p.DepopCharacter = DePopCharacter;
		p.myTransform.parent = EnemyRoot.transform;

		// A human enemy with an AI number of 0 or above gets a new EnemyAIController whose script
		// path comes from GetAIPath.
		if ((int)enemy.param.ai >= 0)
		{
			// エネミーAIコントローラー設定
			EnemyAIController ctrl = p.gameObject.AddComponent<EnemyAIController>();
			string aiFile = GetAIPath(p, (int)enemy.param.ai);
			ctrl.SetupAIController(aiFile);
		}

		p.baseData = enemy;
		p.TeamID = 1;
		
		// Same boss bar rule as setupBossHpBar, applied to the Player.
		bool isBoss = enemy.data.IsBoss();
		bool isBossStage = Singleton<StageManager>.I.Map.IsBoss && Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].enemies.Count == 1;
		if (Singleton<InGameManager>.I.InGameUI.CanShowBossHpBar)
		{
			if (isBoss || isBossStage)
			{
				p.SetupBossHpBar(Singleton<InGameManager>.I.InGameUI.rightTopAnchor.gameObject, enemy.param.hpBarNum,
					Singleton<InGameManager>.I.InGameUI.CurrentBossHpBarOffset,
					Singleton<InGameManager>.I.InGameUI.CurrentBossHpIndex );
			}
		}

		return p;
	}

	// 共通AI判定
	public static bool IsCommonAI(int ai)
	{
		// AI numbers of 100 and above select a common script.
		return HumanMonsterCommonAiThreshold <= ai;
	}

	public static string GetAIPath(Player chara, int ai)
	{
		// Common AI uses the remainder after 100 as a two-digit suffix, so 103 gives
		// AISystem/Player/EnemyAI_Common03, and so does 203. Other numbers join a four-digit
		// weapon type and a two-digit AI number, so weapon type 2 with AI 5 gives
		// AISystem/Player/EnemyAI_000205. That case needs an equipped weapon.
		string aiFile = string.Empty;
		if(IsCommonAI(ai))
		{
			int commonOffset = ai % HumanMonsterCommonAiThreshold;
			aiFile = "AISystem/Player/EnemyAI_Common" + commonOffset.ToString("00");
		}
		else
		{
			aiFile = "AISystem/Player/EnemyAI_" + ((int)chara.EquipWeapon.type).ToString("0000") + ai.ToString("00");
		}

		return aiFile;
	}
}
