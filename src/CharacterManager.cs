/*
 * Keeps the registry of live characters for a scene and provides the shared setup that spawning
 * relies on: the character controller, shaders and monster components. Spawn routines add
 * characters to the characters list, and many give them DePopCharacter as their removal callback.
 * Quest and enemy objects are parented under FriendRoot or EnemyRoot, so CleanupEnemy and
 * CleanupAllCharacter can destroy them in bulk. Update clears the validCharas, enemies and
 * userPlayers caches each frame, and the getters rebuild them from the registry on first use. Init
 * creates both roots, so it must run before any spawn that parents to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CharacterManager : Singleton<CharacterManager>
{
	public const float MonsterBaseScale = 1.25f;
	/// <summary>
	/// Shared constant of 100. It is the first AI number that selects a common AI script, the base
	/// number for normal combo clips, and the HP or SP given to menu, town and human-enemy
	/// characters.
	/// </summary>
	private const int HumanMonsterCommonAiThreshold = 100;
	/// <summary>
	/// Master list that every GetCharas query filters. Spawn routines add to it, DePopCharacter
	/// removes single entries and CleanupAllCharacter empties it.
	/// </summary>
	public List<Character> characters = new List<Character>();		// 着床する可能性のあるキャラクター
	public Character myChara;				// ユーザーキャラクター
	public Character helper;				// フレンド（ヘルパー）
	public Shader   outlineShader;
	public Shader   stealthShader;
	public Shader   metalicShader;
	public Shader   stageObjectCutShader;
	/// <summary>
	/// Per-frame caches emptied at the start of Update. validCharas is refilled in place, while
	/// enemies and userPlayers are replaced by new lists, so a caller holding an old reference
	/// keeps a stale snapshot.
	/// </summary>
	List<Character> validCharas = new List<Character>(30);			// 有効なキャラリスト
	List<Character> enemies = new List<Character>(30);				// 敵リスト
	List<Character> userPlayers = new List<Character>();			// ユーザーキャラリスト
	/// <summary>
	/// Pools of inactive, already set-up enemy objects. Each key is the instance id that
	/// PreCreateMonster or PreCreateHumanMonster writes into the enemy record, and PopMonsterPrefab
	/// and PopHumanPrefab dequeue from the matching pool.
	/// </summary>
	Dictionary<int, Queue<GameObject>> cachedEnemies = new Dictionary<int, Queue<GameObject>>();
	Dictionary<int, Queue<GameObject>> cachedHumanEnemies = new Dictionary<int, Queue<GameObject>>();
	/// <summary>
	/// Enemy records registered through SetSummonsMonsterData and used as templates for summoned
	/// monsters.
	/// </summary>
	List<InGameManager.Enemy> summonsMonsterList = new List<InGameManager.Enemy>();
	
	public GameObject FriendRoot { get; private set; }
	public GameObject EnemyRoot { get; private set; }
	
	/// <summary>
	/// Returns null when the prefab for modelId and scene cannot be loaded. Otherwise it
	/// instantiates the prefab, configures the controller, adds a Player with empty quest data,
	/// applies shaders, registers the player and merges its skinned meshes. The controller must be
	/// configured before the renderer loop, which reads its center and height. With height 3.0 and
	/// center 1.5001, every bound is a 3 by 3 by 3 box centered 1.5001 above the pivot.
	/// </summary>
	public Player CreatePlayer(int modelId, Vector3 popPosition, Quaternion popRotation, CardModel.Param.JobStyleScene scene)
	{
		
		UnityEngine.Object pobj = LoadPlayerPrefab(modelId, scene);
		if(pobj == null) return null;

		
		GameObject obj = GameObject.Instantiate(pobj, popPosition, popRotation) as GameObject;
		

		// NavMeshAgentを除いたコンポーネントを生成
		SetupPlayerCharacterController(obj);
		
		Player player = obj.AddComponent<Player>();
		player.baseData = new InGameManager.Data();
		player.baseData.questData = new StageObject.QuestData();
		player.jobStyleScene = scene;
		
		SetupShaderToChara(player);
		
		characters.Add(player);
		player.DepopCharacter = DePopCharacter;
		player.TargetRotate = popRotation;
		
		SkinnedMeshCombiner combiner = obj.AddComponent<SkinnedMeshCombiner>();
		combiner.Combine();
		
		// Playerレイヤーを設定
		int layer = LayerMask.NameToLayer("Player");
		CharacterController cc = obj.GetComponent<CharacterController>();
		for(int i = 0; i < combiner.CombinedRenderers.Length; ++i)
		{
			combiner.CombinedRenderers[i].gameObject.layer = layer;
			// Each combined renderer gets the same bounds, sized from the character controller so
			// they cover the whole model, replacing whatever bounds the combine produced.
			combiner.CombinedRenderers[i].localBounds = new Bounds(cc.center, Vector3.one * cc.height);
		}
		
		return player;
	}
	
	
	// 必要なコンポーネントを再生成
	public void SetupPlayerCharacterController(GameObject obj)
	{
		// CharacterControllerを調整
		CharacterController cc = obj.GetComponent<CharacterController>();
		// Reuses an existing CharacterController or adds one, then overwrites its shape, so every
		// caller gets the same capsule whatever the prefab carried.
		if(cc == null){
			cc = obj.AddComponent<CharacterController>();
		}
		cc.slopeLimit = 45.0f;
		cc.stepOffset = 0.1f;
		cc.radius = 0.32f;
		// The center below works out to 3.0 * 0.5 + 0.0001 = 1.5001, which puts the bottom of the
		// capsule 0.0001 above the object's origin.
		cc.height = 3.0f;
		// 3.0.0.0で0->1mへ高さ変更に伴いモデルに合わせて調整
		cc.center = Vector3.up * ( cc.height * 0.5f + 0.0001f );
	}
	
	/// <summary>
	/// Gives every shared material of the character's toon renderers the character's default
	/// shader, or the metallic shader for monster ids 13 and 14, and sets an outline color of 64,
	/// 34, 17 out of 255. Particle system renderers and materials named Shadow or AreaCircle keep
	/// their own shaders. Because sharedMaterials are edited, the change reaches every renderer
	/// that uses those material assets.
	/// </summary>
	private void SetupShaderToChara(Character target_chara)
	{
		Shader defaultShader = target_chara.GetDefaultShader();
		
		Monster monster = target_chara as Monster;

		// 特定のモンスターはmetalicを指定
		if (monster != null)
		{
			if (monster.MonsterId == 13 || monster.MonsterId == 14)
			{
				defaultShader = metalicShader;
			}
		}

		foreach (Renderer toonRenderer in target_chara.ToonRenderers) {
			if (toonRenderer.GetType() == typeof(ParticleSystemRenderer))
			{
				continue;
			}
			foreach (Material toonMaterial in toonRenderer.sharedMaterials) {
				if (toonMaterial.name == "Shadow") continue;
				if (toonMaterial.name == "AreaCircle") continue;
				toonMaterial.shader = defaultShader;
				toonMaterial.SetColor("_OutlineColor", new Color(64f/255f, 34f/255f, 17f/255f));
			}
		}
	}

	/// <summary>
	/// Adds a component class by a name derived from the monster id. The size type is the id
	/// divided by ten million, and the monster type is the three digits above the last one. For
	/// 20001230 that gives size 2 and type 2000123 % 1000 = 123, so the name is Monster_2123. When
	/// the named add yields no Monster, a generic class chosen by size is added instead, with Small
	/// and any unlisted size going to LowMonster.
	/// </summary>
	public Monster AddMonsterComponent(GameObject obj, int monsterId)
	{
		Monster.SizeType sizeType = (Monster.SizeType)(monsterId / 10000000);
		int monsterType = (monsterId / 10 % 1000);
		int monsterNameId = (int)sizeType * 1000 + monsterType;
		string componentName = String.Format("Monster_{0:D4}", monsterNameId);
		Monster monster = obj.AddComponent(componentName) as Monster;
		
		if (null == monster)
		{
			switch (sizeType)
			{
			case Monster.SizeType.Large:
				monster = obj.AddComponent("BossMonster") as Monster;
				break;
			case Monster.SizeType.Middle:
				monster = obj.AddComponent("MiddleMonster") as Monster;
				break;
			case Monster.SizeType.Small:
			default:
				monster = obj.AddComponent("LowMonster") as Monster;
				break;
			}
		}
		
		return monster;
	}

	/// <summary>
	/// Loads each motion listed for the monster id in the global motion table and registers it on
	/// the object's legacy Animation under the clip's own name. Ids with no entry get no clips. The
	/// object must already carry an Animation component.
	/// </summary>
	public void SetupMonsterMotion(GameObject obj, int monsterId)
	{
		if (Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey(monsterId))
		{
			foreach (string name in Singleton<GlobalDataManager>.I.monsterMotions[monsterId])
			{
				string path = AssetModel.Monster.GetMotionAssetPath(monsterId, "anm_" + name);
				var ac = Singleton<ResourceManager>.I.Load(path) as AnimationClip;
				obj.animation.AddClip(ac, ac.name);
			}
		}
	}
	
	/// <summary>
	/// Removal callback stored by spawns. Passing false only drops the character from the registry
	/// and leaves its GameObject alive.
	/// </summary>
	public void DePopCharacter(Character character, bool isDestroyObject = true)
	{
		// キャラクターのリストから削除
		characters.Remove(character);
		
		if (isDestroyObject) {
			// オブジェクトを破壊
			GameObject.Destroy (character.gameObject);
		}
	}

	/// <summary>
	/// True when any enemy in this frame's enemy snapshot has stage enemy data with the given group
	/// and is alive. Enemies without stage data are ignored.
	/// </summary>
	public bool IsAliveEnemyGroup(int groupId)
	{
		foreach(Character chara in GetEnemies()) {
			if(chara.stageEnemyData == null) continue;
			if(chara.stageEnemyData.data.group == groupId){
				if(chara.IsAlive()){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Destroys the previous enemy root before creating a fresh one, so enemies from an earlier
	/// session do not carry over. An existing friend root is kept. Both roots are children of the
	/// manager, so destroying the manager also destroys them.
	/// </summary>
	public void Init()
	{
		// 必要に応じて作成
		CleanupEnemy();
		if (FriendRoot == null) {
			FriendRoot = new GameObject("Friends");
			FriendRoot.transform.parent = transform;
		}
		if (EnemyRoot == null) {
			EnemyRoot = new GameObject("Enemys");
			EnemyRoot.transform.parent = transform;
		}
	}
	
	/// <summary>
	/// Empties the registry and destroys both roots with their children. Outside play mode Unity
	/// allows only immediate destruction, hence DestroyImmediate there. Objects parented straight
	/// to the manager, such as the out-game characters from PopOutGameCharacter, survive this but
	/// are no longer in the registry.
	/// </summary>
	public void CleanupAllCharacter()
	{
		// リストをクリア
		characters.Clear();
		
		if (FriendRoot != null)
		{
			if (!Application.isPlaying)
			{
				GameObject.DestroyImmediate (FriendRoot);
			}
			else
			{
				GameObject.Destroy (FriendRoot);
			}
			FriendRoot = null;
		}
		
		if (EnemyRoot != null)
		{
			if (!Application.isPlaying)
			{
				GameObject.DestroyImmediate (EnemyRoot);
			}
			else
			{
				GameObject.Destroy (EnemyRoot);
			}
			EnemyRoot = null;
		}
	}

	/// <summary>
	/// Same destruction rule as CleanupAllCharacter, applied to the enemy root only. The registry
	/// itself is left unchanged.
	/// </summary>
	public void CleanupEnemy()
	{
		// 敵をクリア
		if (EnemyRoot != null)
		{
			if (!Application.isPlaying)
			{
				GameObject.DestroyImmediate (EnemyRoot);
			}
			else
			{
				GameObject.Destroy (EnemyRoot);
			}
			EnemyRoot = null;
		}
	}
	
	/// <summary>
	/// Destroys each character object found under the enemy root but keeps the root, so later
	/// enemies can still be parented to it.
	/// </summary>
	public void DestroyAllEnemy()
	{
		
		if (EnemyRoot != null)
		{
			Character[] characters = EnemyRoot.GetComponentsInChildren<Character>();
			foreach(Character c in characters) {
				GameObject.Destroy(c.gameObject);
			}
		}
	}
	
	// 敵キャラ取得
	public List<Character> GetEnemies()
	{
		// A non-empty cache is returned as is. After Update clears it, the first call rebuilds it
		// from the registry, with TeamID 1 treated as the enemy team. An empty result stays empty,
		// so every call in a frame with no enemies scans the registry again.
		if (enemies.Count != 0)
		{
			return enemies;
		}
		
		if (!Singleton<InGameManager>.IsValid()) return enemies;
		
		enemies = GetCharas(
			delegate(Character chara) {
				return (chara != null) ? chara.TeamID == 1 : false;
			}
		);
		
		return enemies;
	}
	
	// ボス敵キャラ取得(敵リストからPopしているボス以外を除外)
	public List<Character> GetBossEnemies()
	{
		// Builds a new list on each call: characters that myChara sees as enemies and whose stage
		// enemy data is flagged as boss. Without an InGameManager or myChara the list is empty.
		List<Character> result = new List<Character>();
		if (!Singleton<InGameManager>.IsValid()) return result;
		if (myChara == null) return result;
		
		return GetCharas(
			delegate(Character chara) {
				return (chara != null) ?
				myChara.IsMatchedRerationShip(chara, Relationship.Type.Enemy) ?
				chara.stageEnemyData != null ?
				chara.stageEnemyData.data.IsBoss() : false : false : false;
			}
		);
	}
	
	/// <summary> グループからGroupの一致するMonsterの取得 </summary>
	public List<Character> GetEnemiesFromGroup(int groupId = -1)
	{
		// Walks the enemy root's hierarchy instead of the registry, keeping team 1 characters that
		// are not completely dead. A groupId of -1 skips the group test; any other value also
		// drops characters without stage data. EnemyRoot must exist, so Init has to have run.
		List<Character> resultCharaList = new List<Character>();
		Character[] allMonster = EnemyRoot.transform.GetComponentsInChildren<Character>();
		for (int i = 0; i < allMonster.Length; ++i)
		{
			Character currentChara = allMonster[i] as Character;
			if (currentChara.TeamID != 1) continue;
			
			if (groupId != -1)
			{
				if (currentChara.stageEnemyData == null) continue;
				if (currentChara.stageEnemyData.data.group != groupId) continue;
			}
			if (currentChara.IsDeadComplete()) continue;
			resultCharaList.Add(currentChara);
		}
		
		return resultCharaList;
	}
	
	// 存在するキャラクター群を属性指定して取得
	// ※削除されないキャラクターも存在するので、使用する際には注意が必要です
	public List<Character> GetCharas()
	{
		// Returns the live registry itself, so any change the caller makes alters it.
		return characters;
	}

	// 存在するキャラクター群を属性指定して取得
	// ※削除されないキャラクターも存在するので、使用する際には注意が必要です
	public List<Character> GetCharas(Func<Character, bool> validater)
	{
		// The filter runs on every registered entry, nulls included, so filters must handle null.
		List<Character> resultList = new List<Character>();
		foreach(Character chara in characters){
			if(validater(chara)){
				resultList.Add(chara);
			}
		}
		return resultList;
	}
	
	// 存在するキャラクター群を属性指定して取得
	// ※削除されないキャラクターも存在するので、使用する際には注意が必要です
	public void GetCharas(Func<Character, bool> validater, ref List<Character> list)
	{
		// Appends matches without clearing the caller's list first. GetValidCharas relies on this
		// to refill its cache in place.
		foreach(Character chara in characters){
			if(validater(chara)) {
				list.Add(chara);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// 有効キャラとユーザーキャラ群、敵キャラ群、ヘルパーを取得
		validCharas.Clear();
		enemies.Clear();
		userPlayers.Clear();
		// Each getter rebuilds only when its cache is empty, so the clears above make them
		// recompute once per frame.
		GetValidCharas();
		GetEnemies();
		GetUserPlayers();
	}

	// 有効なキャラクター群を取得
	public List<Character> GetValidCharas()
	{
		// A character counts as valid when it is non-null, not dead, has a GameObject and is
		// active in the hierarchy.
		if (validCharas.Count == 0)
		{
			GetCharas(
				delegate(Character chara) {
					if(chara == null){
						return false;
					}
					if(chara.IsDead()) {
						return false;
					}
					if(chara.gameObject == null){
						return false;
					}
					if(!chara.gameObject.activeInHierarchy){
						return false;
					}
					return true;
				}, ref validCharas
			);
		}
		return validCharas;
	}

	// プレイヤー取得
	public List<Character> GetPlayers()
	{
		// New list of registered Player components of any team. It is empty without an
		// InGameManager.
		List<Character> result = new List<Character>();
		if (!Singleton<InGameManager>.IsValid()) return result;
		return GetCharas(
			delegate(Character chara) {
				return (chara != null) ? chara is Player : false;
			}
		);
	}

	// ユーザープレイヤー取得
	public List<Character> GetUserPlayers()
	{
		// Characters friendly to the user's team id from InGameManager, cached until Update clears
		// them. Without an InGameManager the current cache is returned untouched.
		if (!Singleton<InGameManager>.IsValid()) return userPlayers;
		if (userPlayers.Count == 0)
		{
			userPlayers = GetCharas(
				delegate(Character chara) {
					return (chara != null) ? StageObject.IsMatchedRerationShip(chara, Relationship.Type.Friend, InGameManager.GetUserTeamId()) : false;
				}
			);
		}
		return userPlayers;
	}

	// 生存しているユーザープレイヤー取得
	public List<Character> SearchAliveUserPlayers()
	{
		// From the user-team snapshot, drops NPC-flagged characters, any Player in slot 4 outside
		// a coop session, and anyone not alive.
		List<Character> result = new List<Character>();
		foreach(Character chara in GetUserPlayers()){
			// IsNPC状態で部屋から去ったオートの場合を除く
			if(chara.IsNPC){
				continue;
			}

			if (!Singleton<CoopManager>.I.IsCoop) {
				Player tmpChara = chara as Player;
				if (tmpChara != null && tmpChara.PlayerSlotNo == 4) {
					continue;
				}
			}

			if(!chara.IsAlive()){
				continue;
			}
			result.Add(chara);
		}
		return result;
	}
	
	/// <summary>生存しているユーザープレイヤー(HP0要素は除く)取得 </summary>
	public List<Character> SearchHpNotZeroPlayers()
	{
		// Applies the same slot 4 rule as SearchAliveUserPlayers, but judges by Hp above zero
		// instead of IsAlive and keeps NPC-flagged characters.
		List<Character> result = new List<Character>();
		foreach(Character chara in GetUserPlayers())
		{
			if (!Singleton<CoopManager>.I.IsCoop) {
				Player tmpChara = chara as Player;
				if (tmpChara != null && tmpChara.PlayerSlotNo == 4) {
					continue;
				}
			}
			
			if (chara.Hp <= 0) continue;
			result.Add(chara);
		}
		return result;
	}

	// 指定したキャラクターのヘルパー取得
	public List<Character> GetFriends(StageObject so = null)
	{
		// Friendship is judged from the given stage object when it is a Character, otherwise from
		// myChara. With neither, or without an InGameManager, the list is empty.
		List<Character> result = new List<Character>();
		Character check = so as Character;
		if (check == null)
		{
			check = myChara;
		}
		if (!Singleton<InGameManager>.IsValid()) return result;
		if (check == null) return result;
		return GetCharas(
			delegate(Character chara) {
				return (chara != null) ? check.IsMatchedRerationShip(chara, Relationship.Type.Friend) : false;
			}
		);
	}

	//　生成済み＆アクティブのキャラを取得します
	public List<Character> GetActiveFriends()
	{
		// Keeps the friends whose GameObject is active in the hierarchy. Unlike GetValidCharas, it
		// does not check for death.
		List<Character> results = new List<Character>();
		foreach(var chara in GetFriends())
		{
			if (chara.gameObject.activeInHierarchy)
			{
				results.Add(chara);
			}
		}
		return results;
	}
	
	/// <summary>生存しているヘルパー取得</summary>
	public List<Character> SearchAliveFriends()
	{
		// Same slot 4 exclusion outside coop as SearchAliveUserPlayers, then keeps the friends
		// that are alive.
		List<Character> result = new List<Character>();
		foreach(Character chara in GetFriends())
		{
			if (!Singleton<CoopManager>.I.IsCoop) {
				Player tmpChara = chara as Player;
				if (tmpChara != null && tmpChara.PlayerSlotNo == 4) {
					continue;
				}
			}
			
			if(!chara.IsAlive()) continue;
			result.Add(chara);
		}
		return result;
	}
	
	public List<Character> SearchValidFriends()
	{
		// Friends of myChara taken from this frame's valid snapshot, so dead or inactive friends
		// are already excluded. The list is empty when myChara is null.
		List<Character> result = new List<Character>();
		if (myChara == null) return result;
		foreach(Character chara in GetValidCharas())
		{
			if (chara != null && myChara.IsMatchedRerationShip(chara, Relationship.Type.Friend))
			{
				result.Add(chara);
			}
		}
		return result;
	}
	
	// 全ての敵を殺す
	public void KillAllEnemies() {
		// Only enemies with stage enemy data are killed, and their HP is set to zero before Death
		// is called.
		List<Character> enemies = GetEnemies();
		foreach(Character chara in enemies) {
			if(chara.stageEnemyData != null) {
				chara.Hp = 0;
				chara.Death(-1, null);
			}
		}
	}
	
	// フレンド終了
	public void DestroyFriends() {
		// Calls Death on each Player among myChara's friends and leaves non-Player friends alone.
		List<Character> friends = CharacterManager.I.GetFriends();
		foreach(Character chara in friends) {
			Player p = chara as Player;
			if(p != null) {
				p.Death(-1, null);
			}
		}
	}
	
	/// <summary>
	/// With asset bundles off, resolves Action/&lt;name&gt;.asset through the resource manager.
	/// With them on, reads the bundle registered under Action and casts with as, so an asset of
	/// another type comes back null.
	/// </summary>
	public UnityEngine.Object LoadAction(string name)
	{
		string dir  = "Action";
		string file = dir + "/" + name + ".asset";
		if(!NetworkManager.UseAssetBundle ) return Singleton<ResourceManager>.I.Load( file );
		
		AssetModel model = Singleton<ResourceManager>.I.GetAssetModel(dir);
		return model.assetBundle.Load(file) as ActionObjectTable;
		
	}
	
	/// <summary>
	/// ボスの協力プレイ時ステート、EventEmitter、NetworkControllerのセットアップを行う
	/// 戻り値falseはミラー側(AI無し)
	/// </summary>
	bool SetupBossCoopParameters(Monster monster)
	{
		// Picks this client's role for a boss or summoned monster in coop. A summoned monster is
		// original here when its summoner is original or standalone; any other monster is original
		// when this client owns the room. The original side gets the boss state machine and
		// position and hate sync emitters firing every 3 and 10 seconds. The mirror side gets a
		// NetworkController and a plain state context. Both start idle, and a false return makes
		// SetupMonster skip the AI controller.
		bool bOriginal = true;
		
		if(monster.IsUsing){
			if(IsOriginalPlayer(monster.SummonsOwnerId) == true){
				monster.StateContext = new BossStateContext();
				monster.CoopMode = StageObject.CoopModeType.ORIGINAL;
				
				SyncPositionEventEmitter positionEmitter = monster.gameObject.AddComponent<SyncPositionEventEmitter>();
				positionEmitter.EmissionInterval = 3.0f;
				
				SyncHateEventEmitter hateEmitter = monster.gameObject.AddComponent<SyncHateEventEmitter>();
				hateEmitter.EmissionInterval = 10.0f;
				
				bOriginal = true;
			}
			else{
				monster.gameObject.AddComponent<NetworkController>();
				monster.StateContext = new StateContext<Character>();
				monster.CoopMode = StageObject.CoopModeType.MIRROR;
				bOriginal = false;
			}
		}
		else{
			if(Singleton<CoopManager>.I.IsRoomOwner())
			{
				monster.StateContext = new BossStateContext();
				monster.CoopMode = StageObject.CoopModeType.ORIGINAL;
				
				SyncPositionEventEmitter positionEmitter = monster.gameObject.AddComponent<SyncPositionEventEmitter>();
				positionEmitter.EmissionInterval = 3.0f;
				
				SyncHateEventEmitter hateEmitter = monster.gameObject.AddComponent<SyncHateEventEmitter>();
				hateEmitter.EmissionInterval = 10.0f;
				
				bOriginal = true;
			}
			else
			{
				monster.gameObject.AddComponent<NetworkController>();
				monster.StateContext = new StateContext<Character>();
				monster.CoopMode = StageObject.CoopModeType.MIRROR;
				bOriginal = false;
			}
		}
		monster.StateContext.SetState(new CharacterStateIdle(monster), true);
		return bOriginal;
	}
	
	
	public bool IsHelper(Character chara)
	{
		// Compares against the singleton instance's helper. Returns false when no manager exists
		// or no helper is set.
		if (!Singleton<CharacterManager>.IsValid()) return false;
		
		if (CharacterManager.I.helper != null)
		{
			 if (CharacterManager.I.helper == chara)
			{
				return true;
			}
		}
		
		return false;
	}
	
	protected override void OnDestroy ()
	{
		// Unloads the resources that ResourceManager holds with this manager as owner, then
		// destroys the pooled inactive enemies before the base singleton teardown.
		if (Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(this);
		}
		DestroyAllReserveMonsters();
		base.OnDestroy ();
	}


	public bool IsOriginalPlayer(StageObject player)
	{
		// True for an object that is the coop original or runs standalone.
		return player.IsOriginal || player.IsStandalone;
	}
	
	public bool IsOriginalPlayer(int stageObjectId)
	{
		// The id is looked up through StageManager and the result is passed straight on, so the id
		// must resolve to an object.
		StageObject player = Singleton<StageManager>.I.GetStageObject(stageObjectId);
		return IsOriginalPlayer(player);
	}

}
