/*
 * Switches a Player between its normal side and an enemy "puppet" side, handles its death and the
 * handover of control to another living character, and fires the bullet, charge and taunt actions
 * that its attack motions trigger. SetupPuppet builds stage enemy data from the player's own
 * stats, moves it to team 1 and, in STANDALONE or NONE coop mode, swaps in an EnemyAIController.
 * ClearPuppet undoes this, and OnCompleteDead calls it before picking the next character to
 * control. Most attack helpers take object[] args, read by fixed position, and pass their results
 * to Shoot with the skill id of the current CharacterStateAction.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Player : Character
{
	/// <summary>
	/// 傀儡生成設定(巨人の銅像用)
	/// </summary>
	/// <param name="ringleaderObjectId">リーダー(巨人の銅像)</param>
	public void SetupPuppet(int ringleaderObjectId)
	{
		// Returning early makes a second call harmless, so the stats, controller and
		// prevPlayerController saved by the first call are not overwritten.
		if ( IsEnemyPuppet )
		{ // 既に敵性分身状態
			return;
		}

		// The puppet flag and the ringleader id are set first; ClearPuppet clears them only at its
		// very end.
		IsEnemyPuppet = true;
		puppetRingleaderObjectId = ringleaderObjectId;

		//プレイヤーを敵の初期状態にする
		Hp = MaxHp;
		Sp = MaxSp;
		//座標はそのまま
		//向きもそのまま
		Idle();

		SetHpInfo ();

		ResetColor ();

		collider.enabled = true;

		//パラメータ設定
		QuestGenerateModel.Stage.EnemyParam param = new QuestGenerateModel.Stage.EnemyParam ();
		// The enemy parameters copy the player's current HP, attack, defence, hit, agility, level,
		// scale and weapon, so the puppet fights with the stats it had when it was taken over.
		param.smonId = (XorInt)(-1);
		param.monsterId = (XorInt)30000000;
		param.hp = (XorInt)(MaxHp);
		param.atk = (XorInt)AttackValue;
		param.def = (XorInt)defence.DefenseValue;
		param.hit = (XorInt)Hit;
		param.agi = (XorInt)Agi;
		param.scale = baseScale;
		param.level = (XorInt)unit.Level;
		param.weaponId = (XorInt)EquipWeapon.weaponId;
		param.range = 100f;

		QuestGenerateModel.Stage.Enemy enemy = new QuestGenerateModel.Stage.Enemy ();
		enemy.id = -1;
        enemy.spawnId = -1;
		enemy.group = -1;
		enemy.smonId = -1;
		enemy.appear = 6;
		enemy.boss = 1;

		// Storing this in stageEnemyData is what OnCompleteDead later checks before it runs the
		// base enemy death handling.
		InGameManager.Enemy stageEnemy = new InGameManager.Enemy ( param, enemy );
		stageEnemy.isItemDroped = true;
		stageEnemyData = stageEnemy;

		//敵味方設定
		TeamID = 1;

		IsTargetable = true;
		HateMap.Clear ();

		// チームIDに応じてHPバーを更新
		if ( 0 <= TeamID && TeamID < GlobalDataManager.I.TeamColors.Length )
		{
			hpBar.color = GlobalDataManager.I.TeamColors[TeamID];
		}

		//敵用レイヤー
		Util.SetLayerInChildren ( transform , "Monster" );

		// Only here is the player controller disabled and kept in prevPlayerController; in other
		// coop modes the controller is left alone, and ClearPuppet then finds nothing to restore.
		if (CoopMode == CoopModeType.STANDALONE ||
		    CoopMode == CoopModeType.NONE)
		{
			//Player_ctrは敵用に差し替え
			prevPlayerController = controller;
			prevPlayerController.enabled = false;
			EnemyAIController enemy_controller = gameObject.GetComponent<EnemyAIController> ();
			if ( null == enemy_controller )
			{
				enemy_controller = gameObject.AddComponent<EnemyAIController> ();
			}
			enemy_controller.SetupAIController ( "AISystem/Player/EnemyAI_Puppet" );
			controller = enemy_controller;
		}

		// Any puppet effect already attached is destroyed before a new one is made, so at most one
		// is tracked in puppetEffectCtrl.
		if ( Singleton<EffectManager>.IsValid () )
		{
			if ( null != puppetEffectCtrl )
			{
				Singleton<EffectManager>.I.Destroy ( puppetEffectCtrl, true );
				puppetEffectCtrl = null;
			}

			puppetEffectCtrl = Singleton< EffectManager >.I.Create ( EffectManager.Effect.SetupPuppet, statusTransform );
			if ( null != puppetEffectCtrl )
			{
				puppetEffectCtrl.Parent = statusTransform;        // 追従指定
				puppetEffectCtrl.LocalPosition = Vector3.zero;    // ローカル座標
				puppetEffectCtrl.LocalScale = Vector3.one;        // スケール
				puppetEffectCtrl.isDependRotation = false;        // 回転依存
			}
		}

		//センサー範囲修正
		if ( null != SensorArea )
		{
			// The sensor radius is worked out again last, after the team, layer and controller
			// have all changed.
			SensorArea.radius = GetSensorRadius ();
		}
	}

	/// <summary>
	/// 傀儡状態解除
	/// </summary>
	public void ClearPuppet()
	{
		if ( !IsEnemyPuppet )
		{
			return;
		}

		//プレイヤーをPCの初期状態にする
		stageEnemyData = null;

		//敵味方設定
		TeamID = InGameManager.GetUserTeamId ();

		// Clearing the hate map on both setup and clear means no aggro built up on one side
		// carries over to the other.
		IsTargetable = false;
		HateMap.Clear ();

		// チームIDに応じてHPバーを更新
		if ( 0 <= TeamID && TeamID < GlobalDataManager.I.TeamColors.Length )
		{
			hpBar.color = GlobalDataManager.I.TeamColors[TeamID];
		}

		// The enemy AI component is removed in every case, even when the path below leaves a
		// non-friend controller in place.
		EnemyAIController enemy_controller = gameObject.GetComponent<EnemyAIController> ();
		if ( null != enemy_controller )
		{
			Destroy ( enemy_controller );
		}

		// The player's own character returns to the Player layer and gets back the controller
		// saved by SetupPuppet; any other player goes to the Friend layer.
		if ( this == CharacterManager.I.myChara )
		{
			//自分はPlayerレイヤー
			Util.SetLayerInChildren ( transform , "Player" );

			if ( null != prevPlayerController )
			{
				prevPlayerController.enabled = true;
				controller = prevPlayerController;
				prevPlayerController = null;
			}
		}
		else
		{
			//仲間はFriendレイヤー
			Util.SetLayerInChildren ( transform , "Friend" );

			// In single-player play another player is given a FriendAIController that follows
			// myChara, and the saved controller reference is dropped without being re-enabled.
			if ( Singleton< CoopManager >.IsValid () && Singleton< CoopManager >.I.IsSinglePlayer ())
			{
				FriendAIController friend_controller = gameObject.GetComponent<FriendAIController> ();
				if ( null == friend_controller )
				{
					friend_controller = gameObject.AddComponent<FriendAIController> ();
				}
				if ( friend_controller.owner == null )
				{
					friend_controller.AttachOwner ();
				}
				friend_controller.SetLeaderCharacter ( CharacterManager.I.myChara );
				friend_controller.SetupAIController ( EquipWeapon.type, 0 );
				controller = friend_controller;
				prevPlayerController = null;
			}
			else if ( null != prevPlayerController )
			{
				prevPlayerController.enabled = true;
				controller = prevPlayerController;
				prevPlayerController = null;
			}
		}
		
		// A clear effect replaces the setup effect, and it uses the same puppetEffectCtrl field.
		if ( Singleton<EffectManager>.IsValid () && null != puppetEffectCtrl )
		{
			Singleton<EffectManager>.I.Destroy ( puppetEffectCtrl, true );
			puppetEffectCtrl = null;
		}

		puppetEffectCtrl = Singleton< EffectManager >.I.Create ( EffectManager.Effect.ClearPuppt, statusTransform );
		if ( null != puppetEffectCtrl )
		{
			puppetEffectCtrl.Parent = statusTransform;        // 追従指定
			puppetEffectCtrl.LocalPosition = Vector3.zero;    // ローカル座標
			puppetEffectCtrl.LocalScale = Vector3.one;        // スケール
			puppetEffectCtrl.isDependRotation = false;        // 回転依存
		}

		//センサー範囲修正
		if ( null != SensorArea )
		{
			SensorArea.radius = GetSensorRadius ();
		}

		// The flag is reset after the sensor radius is recomputed, so every step above still runs
		// with IsEnemyPuppet true.
		IsEnemyPuppet = false;
		puppetRingleaderObjectId = -1;
	}

	protected override bool IsEnableReflectedResultValue()
	{
		// While the player is a puppet the reflected result value is turned off.
		return !IsEnemyPuppet;
	}

	public override void OnCompleteDead ()
	{
		killCount = 0;

		if ( null != hpBar )
		{
			hpBar.DispOff ();
		}

		if ( isCarrying () )
		{//所持している場合は、脱着する
			RemoveCarrying();
		}

		// remove marks the paths that end right away without choosing a new character to control
		// or ending the quest.
		bool remove = false;

		//制御がない場合
		if ( null == controller )
		{//制御なし(敵＆高速移動中)
			remove = true;
		}

		//傀儡の場合は解除のみ
		ClearPuppet();
		
		// ClearPuppet has already cleared stageEnemyData for a puppet, so only a non-user
		// character that still holds stage enemy data reaches the base enemy death handling.
		if ( null != controller && false == controller.IsUser() )
		{//ユーザーの制御でない場合は敵と同等
			if ( null != stageEnemyData )
			{//敵仕様によっては倒れるのでその確認
				base.OnCompleteDead();
			}
			// 仲間対戦時は味方も削除する
			remove = true;
		}

        bool isCoop = Singleton< CoopManager >.IsValid () && Singleton< CoopManager >.I.IsCoop4;
		if ( isCoop )
		{
			Singleton< CoopManager >.I.OnCoopCharacterDeath ( this );
			remove = true;
		}

		if ( CharacterManager.I.myChara != this )
		{//自分では無い場合は消滅させてしまう
			remove = true;
		}

		// In two-player coop the death is handed to OnCompleteDeadCoopParty for this player's own
		// side, or to OnBuddyDead for the partner's side, and this method then returns.
		if ( Singleton< CoopManager >.I.IsCoop2p )
		{
			if ( Singleton<CoopManager>.I.IsMyChara( PlayerSlotNo ) )
			{// 自キャラorコンパニオン
				OnCompleteDeadCoopParty();
				remove = true;
			}
			else
			{// 相棒
				OnBuddyDead();
				remove = true;
			}
		}

		// Any reason set above ends the method here, leaving the object active and myChara
		// unchanged.
		if ( remove )
		{//なにもせずに終わる
			return;
		}

		// 自キャラを変更
		Character nextMyChara = null;
		// Only Player entries count: non-players are skipped before i is incremented, so i == 0
		// marks the first living Player, which becomes the new controlled character. Every later
		// one is given it as leader.
		List<Character> friends = Singleton<CharacterManager>.I.SearchAliveFriends ();
		if ( 0 < friends.Count )
		{
            int i = 0;
			foreach ( Character c in friends )
			{
				if (!(c is Player))
				{
					continue;
				}
				if ( 0 == i )
				{
					nextMyChara = c;
					// The slot number is the index of nextMyChara in InGameManager.I.players,
					// found by counting until the loop hits it. For example, a match at the third
					// entry gives slot 2.
					int playerSlotNo=0;
					if ( Singleton<InGameManager>.IsValid () )
					{
						foreach(Player player in InGameManager.I.players)
						{
							if(player==nextMyChara)
							{
								break;
							}
							playerSlotNo++;
						}
						InGameManager.AppearPlayerInfo appear_info = new InGameManager.AppearPlayerInfo();
						// The character that takes over appears with a two-unit noDamageTimer.
						appear_info.noDamageTimer = 2;
						InGameManager.I.AppearPlayer(playerSlotNo,appear_info);
					}
				}
				else if ( null != c.controller )
				{
					((FriendAIController)c.controller).SetLeaderCharacter ( nextMyChara );
				}
				i++;
			}
		}

		// 自キャラが居ないのでクエスト失敗
		if ( null == nextMyChara && Singleton< CharacterManager >.IsValid () && CharacterManager.I.myChara == this )
		{
			//ゲームオーバー
			if ( Singleton<InGameManager>.IsValid () )
			{
				// If no living Player is found and this was myChara, it is recorded as the last
				// playing player and myChara is cleared, which leaves no controlled character.
				Singleton<InGameManager>.I.LastPlayingPlayer = this ;
			}
			
			CharacterManager.I.myChara = null;
		}

        //対象の不能感を消す為に、非アクティブにしておく。
        gameObject.SetActive(false);
	}

	/// <summary>
	/// 死亡時の処理（パーティキャラ).
	/// </summary>
	void OnCompleteDeadCoopParty()
	{
		// 自キャラ変更
		Character nextCoopChara = null;
		// Party members that are dead are skipped before i is incremented, so the first living
		// member takes control and all later living members follow it.
		List<Player> partyMembers = InGameManager.I.partyMembers;
		if ( 0 < partyMembers.Count )
		{
			int i = 0;
			foreach ( Player c in partyMembers )
			{
				if (c.IsAlive() == false )
				{//生きていない
					continue;
				}
				if ( 0 == i )
				{// 生きている最初のキャラ
					nextCoopChara = c;
					int playerSlotNo=0;
					if ( Singleton<InGameManager>.IsValid () )
					{
						foreach(Player player in InGameManager.I.players)
						{
							if(player==nextCoopChara)
							{
								break;
							}
							playerSlotNo++;
						}
						
						InGameManager.AppearPlayerInfo appear_info = new InGameManager.AppearPlayerInfo();
						appear_info.noDamageTimer = 2;
						InGameManager.I.AppearPlayer(playerSlotNo,appear_info);

						// CoopManager is told which slot is now controlled right after that player
						// appears.
						Singleton<CoopManager>.I.OnCoopCharacterChange( playerSlotNo, true);
					}
				}
				else if ( null != c.controller )
				{
					FriendAIController fc = c.controller as FriendAIController;
                    if (fc != null)
                    {
					    fc.SetLeaderCharacter ( nextCoopChara );
                    }
				}
				i++;
			}
		}

		// If no party member is alive, the party death is reported; the dead object is not
		// deactivated on this path.
		if ( null == nextCoopChara )
		{//誰もいないのでクエスト失敗へ。
			Singleton<CoopManager>.I.OnCoopPartyDeath ();
		}
		else
		{// パーティがいるのでクエスト失敗か確認して、インアクティブへ。
			
			// When CheckCoopQuestFailed returns true the method stops, and this object stays
			// active.
			if ( Singleton<CoopManager>.I.CheckCoopQuestFailed() )
			{
				return;
			}
			//対象の不能感を消す為に、非アクティブにしておく。
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 相棒死亡時の処理.
	/// </summary>
	void OnBuddyDead()
	{
		// The buddy is replaced only in single-player play; CheckCoopQuestFailed below runs either
		// way.
		if ( Singleton<CoopManager>.I.IsSinglePlayer () )
		{// 挑む人の1人プレイの場合
			// curPlayer is taken from CurrentCharacterSlotNo before the loop, and every living
			// buddy is given it as leader.
			Player curPlayer = InGameManager.I.players[ InGameManager.I.CurrentCharacterSlotNo ];
			Character nextCoopChara = null;
			List<Player> buddyMembers = InGameManager.I.buddyMembers;
			if ( 0 < buddyMembers.Count )
			{
				int i = 0;
				foreach ( Player c in buddyMembers )
				{
					if (c.IsAlive() == false )
					{//生きていない
						continue;
					}
					if ( 0 == i )
					{// 最初に見つけた生きてる一番若い相棒キャラを変更
						nextCoopChara = c;
						//自キャラ変更

						int playerSlotNo=0;
						if ( Singleton<InGameManager>.IsValid () )
						{
							foreach(Player player in InGameManager.I.players)
							{
								if( player == nextCoopChara )
								{
									break;
								}
								playerSlotNo++;
							}

							// The first living buddy becomes the new partner: it gets a
							// FriendAIController owned by itself and set up for its weapon type,
							// is switched to STANDALONE, and is recorded in CoopManager by slot
							// and unit.
							Player nextBuddyChara = nextCoopChara as Player;
							FriendAIController fc = nextBuddyChara.gameObject.GetComponent<FriendAIController>();
							if ( null == fc )
							{
								fc = nextBuddyChara.gameObject.AddComponent< FriendAIController >();
							}
							fc.owner = nextCoopChara;
							fc.SetupAIController( nextBuddyChara.EquipWeapon.type, 0 ) ;
							nextBuddyChara.controller = fc;
							nextBuddyChara.CoopMode = CoopModeType.STANDALONE;
							Singleton<CoopManager>.I.buddyPlayerSlotNo = playerSlotNo;
							Singleton<CoopManager>.I.buddyPlayer = InGameManager.I.players[ playerSlotNo ].unit;

							// 移動先の等の微調整
							nextBuddyChara.transform.position = transform.position;
							InGameManager.I.PlayAppearAnimation( nextBuddyChara );
							InGameManager.I.InGameUI.PlayAppearBuddyChara( nextBuddyChara );

							//対象の不能感を消す為に、非アクティブにしておく。
							gameObject.SetActive(false);
						}
					}
					// This is not an else branch, so the newly chosen buddy also gets curPlayer as
					// leader.
					if ( null != c.controller )
					{
						FriendAIController fc = c.controller as FriendAIController;
						if ( fc != null )
						{
							fc.SetLeaderCharacter ( curPlayer );
						}
					}
					i++;
				}
			}
		}

		if ( Singleton< CoopManager >.I.CheckCoopQuestFailed () )
		{//誰もいないのでクエスト失敗。
			return;
		}
	}

	public override void SetMulColor ( Color color )
	{
		// While in stealth the given colour is ignored and the stealth shader is refreshed
		// instead.
		if( IsStealth() )
		{
			UpdateStealthShader(); // このシェーダは色情報がないので上書きで問題ない
		}
		else
		{
			base.SetMulColor ( color );
		}
	}

	public override void SetAddColor ( Color color )
	{
		base.SetAddColor ( color );	// 基底処理で自分の色を更新
		// The add colour is also written to the weapon's one or two models, each checked for a
		// model before its renderer is used.
		if ( EquipWeapon != null )
		{
			if (EquipWeapon.model != null)
			{
				// Renderer.material gives this renderer its own material instance, so the colour
				// changes only this weapon.
				EquipWeapon.renderer.material.SetColor("_AddColor", color);
			}

			if (EquipWeapon.model2 != null)
			{
				EquipWeapon.renderer2.material.SetColor("_AddColor", color);
			}
		}
	}

	/// <summary>
	/// 演出管理用のカメラを再生
	/// </summary>
	/// <param name="path">再生に必要なカメラが格納されたプレハブへのパス</param>
	public void PlayCameraAnime(string path)
	{
		// The prefab at path is loaded from Resources and instantiated, then parented to this
		// player so it moves with it.
		GameObject cameraInstance
			= (GameObject)GameObject.Instantiate
			(
				Resources.Load(path)
			);

		cameraInstance.transform.parent = myTransform;
		// Each call adds another CameraAnimePlayer component to the 3D camera root and has it play
		// this instance.
		Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>().Play(cameraInstance);
	}

	/// <summary>
	/// OAWeaponTrail.
	/// </summary>
	/// <param name="is_visible">On/Off.</param>
	private void OAWeaponTrail (bool is_visible)
	{
		// When no weapon is equipped the trail request does nothing.
		if ( EquipWeapon != null )
		{
			EquipWeapon.SetTrailActive ( is_visible );
		}
	}

	/// <summary>
	/// 足の位置の取得.
	/// </summary>
	/// <returns>足の位置.</returns>
	public Transform GetFootTransform ( bool is_right )
	{
		// true selects the right foot and false the left.
		return is_right ? footR.transform : footL.transform;
	}

	/// <summary>
	/// 足の位置の取得(Vector3).
	/// </summary>
	/// <returns>足の位置.</returns>
	public Vector3 GetFootPos ( bool is_right )
	{
		return  GetFootTransform ( is_right ).position ;
	}

	/// <summary>
	/// 移動速度(歩き)の取得.
	/// </summary>
	public override float GetWalkSpeed()
	{
		// The base speed is scaled by MoveSpeedCoefficient. For example, 3.0 × 1.2 gives 3.6.
		return ( baseWalkSpeed * MoveSpeedCoefficient );
	}
	
	/// <summary>
	/// 移動速度(走り)の取得
	/// </summary>
	public override float GetRunSpeed()
	{
		return ( baseRunSpeed * MoveSpeedCoefficient );
	}

	// ボム墜落
	void MeteorStrike(object[] args)
	{
		// args[0] picks the hit data in currentAttack.hitDatas, and args[1] is passed to Shoot as
		// the shoot time.
		int shootIndex = (int)args[0];
		float shootTime = (float)args[1];
		Vector3 p;
		Quaternion r;
		// The drop point starts 2 units ahead of the player, moves to the locked target's position
		// when there is one, and is then raised 5 units so the bullet falls straight down.
		p = myTransform.position + myTransform.rotation * ( Vector3.forward * 2 );
		if ( TargetObject != null )
		{//ロックオン対象がある場合はそちらに向けて
			p = TargetObject.myTransform.position;
		}
		p += ( Vector3.up * 5 );
		r = Util.LookRotation ( Vector3.down );
		int skill_id = -1;
		if( StateContext != null && StateContext.CurrentState!=null )
		{
			CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
			if( action != null )
			{
				skill_id = action.SkillId;
			}
		}
		
		// The attack value comes from the same hit data the bullet uses. The skill id stays -1
		// unless the current state is a CharacterStateAction.
		int attackValue = GetAttackValue( currentAttack.hitDatas[ shootIndex ] );
		BulletController bullet = Shoot ( currentAttack.hitDatas[ shootIndex ], 17, shootTime, p, r, attackValue, Hit, myTransform ) ;
		if( bullet.attackCollision != null )
		{
			bullet.attackCollision.skillId = skill_id;
		}
	}

	void DropBullet(object[] args)
	{
		// 攻撃コレの情報からSkill_Idを取得して設定する.モーションアニメキーで文字列変換して登録のため、対処療法的.
		int shootIndex = (int)args[0];
		// The first three args are required. The range, angle mode, random angle and bullet id are
		// read from args[3] to args[6] only when there are more than six args; otherwise range is
		// 5, no angle is added and no bulletId is given.
		float shootTime = (float)args[1];
		int targetType = (int)args[2];
		float range = 5.0f;
		int addAngle = 0;
		float addRandomDirectionAngle = 0;
		int bulletId = -1;
		if ( 6 < args.Length )
		{
			range = (float) args[3];
			addAngle = (int)args[4];
			addRandomDirectionAngle = (float)args[5];
			bulletId = (int) args[6];
		}


		Vector3 p;
		Quaternion r;
		p = this.myTransform.position + this.myTransform.rotation * ( Vector3.forward * 2.0f );
		if ( TargetObject != null )
		{//ロックオン対象がある場合はそちらに向けて
			p = TargetObject.myTransform.position;
		}
		// Unlike MeteorStrike, the height above the drop point is the range argument.
		p += ( Vector3.up * range );
		int skill_id = -1;
		if( StateContext != null && StateContext.CurrentState!=null )
		{
			CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
			if( action != null )
			{
				skill_id = action.SkillId;
			}
		}


		int attackValue = GetAttackValue( currentAttack.hitDatas[ shootIndex ] );
		r = Util.LookRotation ( Vector3.down );
		BulletController bullet;
		// Modes 1 and 2 turn the falling bullet to the player's yaw, or that yaw plus 180°. Modes
		// 3 and 4 use the target's yaw and do nothing when there is no target. Any other value
		// adds nothing.
		switch( addAngle )
		{
		case 1:// プレイヤーローカルの0度方向
			r.eulerAngles = r.eulerAngles + Vector3.up * this.myTransform.localEulerAngles.y;
			break;

		case 2:// プレイヤーローカルの180度方向
			r.eulerAngles = r.eulerAngles + Vector3.up * ( this.myTransform.localEulerAngles.y + 180.0f );
			break;

		case 3:// ターゲット方向の0度方向
			if( TargetObject != null )
			{
				r.eulerAngles = r.eulerAngles + Vector3.up * TargetObject.myTransform.localEulerAngles.y;
			}
			break;
		case 4:// ターゲット方向の180度方向
			if( TargetObject != null )
			{
				r.eulerAngles = r.eulerAngles + Vector3.up * ( TargetObject.myTransform.localEulerAngles.y + 180.0f );
			}
			break;
		}
		// The random angle is added after the mode's yaw in every case, including mode 0.
		r.eulerAngles += Vector3.up * addRandomDirectionAngle; // 方向にちょっと角度を足し合わせる

		bullet = Shoot ( currentAttack.hitDatas[ shootIndex ], targetType, shootTime, p, r, attackValue, Hit, myTransform ) ;
		if( bullet.attackCollision != null )
		{
			bullet.attackCollision.skillId = skill_id;
		}

		// A negative bulletId leaves the bullet's own id unchanged; a set id lets
		// ChangeBulletBurstIds find this bullet later.
		if (0 <= bulletId)
		{
			bullet.bulletId = bulletId;
		}
	}

	/// <summary>
	/// 特定の弾丸のヒット時のバーストインデックスの指定
	/// </summary>
	/// <param name="args">Arguments.</param>
	void ChangeBulletBurstIds( object[] args )
	{
		// The fired bullets are searched, and the first with a matching bulletId is used; a
		// negative id, no match, or a bullet that has already burst stops the method.
		if( bullets == null )
		{
			return;
		}

		int bulletId = (int)args[0];
		string burstIndexsStr = (string)args[1];
		bool bForceBurst = (bool)args[2];

		if( bulletId < 0 )
		{
			return;
		}

		// 現在出ている弾丸から対象を索敵
		BulletController targetBullet = null;
		foreach(GameObject bulletObj in bullets)
		{
			BulletController bullet = bulletObj.GetComponent<BulletController>();
			if( bullet == null )
			{
				continue;
			}

			if( bullet.bulletId == bulletId )
			{
				targetBullet = bullet;
				break;
			}
		}

		if( targetBullet == null || targetBullet.IsBursted )
		{
			return;
		}

		List<int> burstIndexs = new List<int>();

		// The comma list is parsed entry by entry, and entries that are not integers are dropped.
		// For example, "3,x,5" gives [3, 5].
		if( !string.IsNullOrEmpty(burstIndexsStr) )
		{
			foreach(string strParam in burstIndexsStr.Split(','))
			{
				int param;
				if( int.TryParse(strParam, out param) )
				{
					burstIndexs.Add(param);
				}
			}
		}

		// If no entries parse, burstIndexs is set to null rather than an empty list.
		targetBullet.burstIndexs = (burstIndexs.Count <= 0) ? null : burstIndexs;

		// The new indices are assigned before a forced burst, so Burst runs after the change.
		if( bForceBurst )
		{
			targetBullet.Burst(null);
		}
	}

	void ChangeBulletBurstIdsForCharge( object[] args )
	{
		// This only works during a PlayerStateAction, because the charge level is read from it.
		PlayerStateAction action = StateContext.CurrentState as PlayerStateAction;
		if( action == null )
		{
			return;
		}

		int bulletId = (int)args[0];
		string burstIndexsStr = (string)args[1];
		bool bForceBurst = (bool)args[2];
		int targetChargeMode = (int)args[3];
		// args[4] replaces the burst list in args[1] once the action's charge mode has reached
		// targetChargeMode. For example, a target of 1 matches charge modes 1, 2 and higher.
		if( targetChargeMode <= action.ActionChargeMode )
		{
			// 行動チャージ: チャージ段階が指定より同一以上なら適用される挙動
			burstIndexsStr = (string)args[4];
		}

		// The chosen values are repacked into the three-element form that ChangeBulletBurstIds
		// reads.
		ChangeBulletBurstIds( new object[]{ bulletId, burstIndexsStr, bForceBurst } );
	}

	/// <summary>
	/// ホバリング矢弾発射
	/// </summary>
	/// <param name="args">Arguments.</param>
	void ShootHoveringBullet(object[] args)
	{
		// All args go to the general Shoot; args[6] is read as the hover distance, and only if the
		// bullet it returns is a HoveringBulletController.
		BulletController bullet = Shoot(args);

		HoveringBulletController hoveringBullet = bullet as HoveringBulletController;
		if( hoveringBullet == null )
		{
			return;
		}

		// ホバリング矢弾固有の値を適用
		hoveringBullet.defaultDistance = (float)args[6];
	}

	/// <summary>
	/// 特定の行動チャージ段階時のみ弾丸発射
	/// </summary>
	public void ShootDependOnCharge(object[] args)
	{
		PlayerStateAction action = StateContext.CurrentState as PlayerStateAction;
		if( action == null )
		{
			return;
		}

		// distanceIndex は 1 ずれており、ACTION_CHARGE_LV_XX と同値を指定

		int distanceIndex = (int)args[ 7 ] - 1;
		// With args[7] = 2, distanceIndex is 1. When isSpecificTime is true the shot fires only at
		// charge mode 1; when it is false it fires at mode 1 and any higher mode.
		bool isSpecificTime = (bool)args[ 8 ];

		if( isSpecificTime )
		{
			// 指定時チャージ時のみ対象となる
			if( distanceIndex == action.ActionChargeMode )
			{
				Shoot(args);
			}
		}
		else
		{
			// 指定したチャージ段階に達した時、以後の段階でも対象となる
			if( distanceIndex <= action.ActionChargeMode )
			{
				Shoot(args);
			}
		}
	}

	public void AttackInsideAreaDependOnSP(object[] args)
	{
		PlayerStateAction action = StateContext.CurrentState as PlayerStateAction;
		if( action == null )
		{
			return;
		}

		int value = (int)args[0];
		bool isOnlyOver = (bool)args[1];
		int spValue = (int)args[2];

		// The SP held before the skill becomes a whole percentage of MaxSp, so MaxSp must be
		// nonzero. For example, 45 of 120 gives 4500 / 120 = 37; with spValue 30, isOnlyOver true
		// attacks (37 ≥ 30) and false does not.
		int spRate = action.SpBeforeSkill*100/MaxSp;
		if( isOnlyOver )
		{
			if( spRate >= spValue )
			{
				AttackInsideArea_Impl(value, false);
			}
		}
		else
		{
			if( spRate <= spValue )
			{
				AttackInsideArea_Impl(value, false);
			}
		}
	}

	/// <summary>
	/// 通常攻撃のスキルIndexの取得
	/// XX_XXX_XX のXX_部の削除。
	/// </summary>
	/// <returns>XX_部の削除後のスキルIndex.</returns>
	/// <param name="skillId">武器種別を考慮したスキルIndex.</param>
	public virtual int GetNormalAttackSkillIndex(int skillId)
	{
		// With a normal-attack id built as type × 10000 + base + index, this keeps the last two
		// digits. For example, 20101 gives 1 and 20131 gives 31.
		return skillId % 100; // 10の位まででスキル番号を決定
	}

	/// <summary>
	/// 特殊攻撃のスキルIndexの取得
	/// 十の位がある場合、前から一の位以外を削除。
	/// それ以外の場合はXX_XXX_XX のXX_部の削除。
	/// </summary>
	/// <returns>XX_部の削除後のスキルIndex.</returns>
	/// <param name="skillId">武器種別を考慮したスキルIndex.</param>
	public virtual int GetSpecialAttackSkillIndex(int skillId)
	{
		// Only the last digit is kept, so 20191 gives 1.
		return skillId % 10;
	}

	/// <summary>
	/// 通常攻撃スキルIDの取得
	/// 通常攻撃の場合、ダッシュ通常攻撃など系統でスキルを切り替える.
	/// それ以外は小 大 小大の順（ _XXX_XX ).
	/// </summary>
	public override int GetNormalAttackSkillId(int index)
	{
		if (EquipWeapon != null)
		{
			int baseNo = 100;

			// The base number is chosen in priority order: a ChangeNormalAttack status base, then
			// 160 while transformed, then 130 for a rod with the special rod action, and otherwise
			// 100.
			CharacterStatusChangeNormalAttack statusCNA = GetStatus( Refer.Status.ChangeNormalAttack ) as CharacterStatusChangeNormalAttack;
			CharacterStatusTransform statusTransform =  GetStatus( Refer.Status.Transform ) as CharacterStatusTransform;
			if (statusCNA != null) {
				baseNo = statusCNA.NormalAttackActionBaseNo;
			} else if (statusTransform != null) {
				baseNo = 160;
			}
			else if ( EquipWeapon.type == Refer.WeaponType.Rod && GlobalDataManager.I.m_Player.info.isRodSpecialAction ) {
				baseNo = 130;
			}

			// For a weapon type whose enum value is 2, with base 100 and index 1, the id is 20000
			// + 100 + 1 = 20101.
			return((int)EquipWeapon.type * 10000 + baseNo + index);
		}
		else
		{
			return(base.GetNormalAttackSkillId(index));
		}
	}
	
	/// <summary>
	/// 相手への特殊攻撃スキルIDの取得
	/// ( _XXX_XX ).
	/// </summary>
	public override int GetSpecialAttackSkillId(int index = 0)
	{
		if (EquipWeapon != null)
		{
			// For weapon type value 2 and index 0 with no add number, the id is 20190; the add
			// number from the current status is then added.
			int id = (int)EquipWeapon.type * 10000 + 190 + index;
			id += GetSpecialAttackActionAddNum ( );
			return id ;
		}
		else
		{
			return(base.GetSpecialAttackSkillId(index));
		}
	}

	/// <summary>
	/// 確定回避時の判定
	/// </summary>
	public bool IsJustDodgeAttack( int skillId )
	{
		// The expected id is looked up by the weapon type's enum value and shifted by the same add
		// number as special attacks, so a weapon must be equipped.
		int id = justDodgeSkillIds[ (int)EquipWeapon.type ];
		id += GetSpecialAttackActionAddNum ();
		return ( ( skillId == id ) ? true : false );
	}

	/// <summary>
	/// 特殊攻撃IDの加算値取得
	/// </summary>
	/// <returns></returns>
	private int GetSpecialAttackActionAddNum()
	{
		int actionAddNum = 0;

		// A ChangeNormalAttack status takes priority; the Transform status's add number is used
		// only when that status is missing, so at most one of them is added.
		CharacterStatusChangeNormalAttack statusCNA = GetStatus( Refer.Status.ChangeNormalAttack ) as CharacterStatusChangeNormalAttack;

		if (statusCNA != null)
		{
			actionAddNum += statusCNA.SpecialAttackActionAddNum;
		}
		else
		{
			CharacterStatusTransform statusTransform =  GetStatus( Refer.Status.Transform ) as CharacterStatusTransform;
			if (statusTransform != null) {
				actionAddNum += statusTransform.SpecialAttackActionAddNum;
			}
		}

		return ( actionAddNum );
	}

	/// <summary>
	/// チャージ攻撃状態の設定
	/// </summary>
	public void SetChargeAttackMode( bool isEnable, int mode=0, bool isSync=true )
	{
		// Turning the charge off sets chargeMode to -1 and removes its effects. Turning it on
		// stores the mode, plays the idle charge motion and creates the effect.
		if( isEnable == false )
		{
			chargeMode = -1;
			DeleteChargeEffect();
		}
		else {
			chargeMode = mode;
			PlayMotionIdleCharge();
			CreateChargeEffect( mode );
		}

		// In coop the change is broadcast with this object's stage id; passing isSync false
		// applies it here only.
		bool isCoop = Singleton< CoopManager >.IsValid () && Singleton< CoopManager >.I.IsCoop;
		if( isCoop )
		{
			if( isSync )
			{
				Coop_Model_Charge data = new Coop_Model_Charge();
				data.isEnable = isEnable;
				data.mode = mode;
				data.dest_object_id = Singleton< StageManager >.I.GetStageObjectId ( this );
				Singleton <CoopManager>.I.SendInGameEventPacketBroadcast< Coop_Model_Charge >
				(
					data,
					true,
					null
				);
			}
		}
	}

	/// <summary>
	/// チャージエフェクトの作成（同時に他のエフェクト＆SEも作成する）
	/// </summary>
	private void CreateChargeEffect( int mode )
	{
		// The shared Charge effect is played, and any earlier phase effect is destroyed, so only
		// one is held in m_ChargeEffect.
		PlayEffect( EffectManager.Effect.Charge, name, Vector3.zero );

		if( m_ChargeEffect != null )
		{
			Singleton<EffectManager>.I.Destroy(m_ChargeEffect, true);
			m_ChargeEffect = null;
		}

		SoundManager.SE se = SoundManager.SE.se_as_00050180_0;
		EffectManager.Effect effect = EffectManager.Effect.ChargePhase0;

		// Sword, glove and rod use a fixed sound and effect whatever the mode. Other weapons pick
		// by mode, and any mode other than 1 or 2 keeps the phase-0 defaults.
		if( EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Sword )
		{
			se = SoundManager.SE.se_as_00010180_0;
			effect = EffectManager.Effect.ChargePhase2;
		}
		else if( EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Glove )
		{
			se = SoundManager.SE.se_as_00020180_0;
			effect = EffectManager.Effect.ChargePhase0;
		}
		else if( EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Rod )
		{
			se = SoundManager.SE.se_as_00060180_0;
			effect = EffectManager.Effect.ChargePhase2;
		}
		else
		{
			switch( mode ) {
				case 1: {
					se = SoundManager.SE.se_as_00050180_1;
					effect = EffectManager.Effect.ChargePhase1;
					break;
				}
				case 2: {
					se = SoundManager.SE.se_as_00050180_2;
					effect = EffectManager.Effect.ChargePhase2;
					break;
				}
			}
		}

		Singleton<SoundManager>.I.Play( se, false, 0.0f );

		// The phase effect is parented to the player at its origin and does not follow the
		// player's rotation.
		m_ChargeEffect = Singleton<EffectManager>.I.Create(effect, myTransform);
		m_ChargeEffect.Parent = myTransform;
		m_ChargeEffect.LocalPosition = Vector3.zero;
		m_ChargeEffect.isDependRotation = false;
	}

	/// <summary>
	/// チャージエフェクトの削除（同時に他のエフェクトも削除する）
	/// </summary>
	private void DeleteChargeEffect()
	{
		// This removes both the phase effect and the shared Charge effect started by
		// CreateChargeEffect.
		if( m_ChargeEffect != null )
		{
			Singleton<EffectManager>.I.Destroy(m_ChargeEffect, true);
			m_ChargeEffect = null;
		}

		StopEffect( EffectManager.Effect.Charge );
	}

	/// <summary>
	/// 挑発（単体）
	/// </summary>
	private void ProvocationSingle()
	{
		// Only a target that is a Character can be taunted; it receives 100 hate from this player.
		if( TargetObject == null )
		{
			return;
		}

		Character chara = TargetObject as Character;
		if( chara == null )
		{
			return;
		}

		// 挑発実行
		chara.AddHate( this, 100.0f, 0.0f );

		// 挑発エフェクト
		Singleton<EffectManager>.I.Create( EffectManager.Effect.Provocation , chara.statusTransform);
	}

	/// <summary>
	/// 挑発（範囲）
	/// </summary>
	private void ProvocationArea()
	{
		if( effectArea == null )
		{
			return;
		}

		// Each character inside the area that passes the area's owner filter receives the same 100
		// hate and taunt effect as the single-target version.
		List<Character> targets = effectArea.GetCharactersInside( effectArea.FilterOwner ) ;

		foreach( Character target in targets )
		{
			// 挑発実行
			target.AddHate( this, 100.0f, 0.0f );

			// 挑発エフェクト
			Singleton<EffectManager>.I.Create( EffectManager.Effect.Provocation , target.statusTransform);
		}

		// 使用したら再度使えるように角度エリアは消しておく
		EraseAngleArea(effectArea, 0.5f);
		effectArea = null;
	}

	/// <summary>
	/// 回避反撃時間の更新.
	/// </summary>
	private void UpdateCounter()
	{
		// The timer counts down only while positive, so the end step runs once. For example, 0.1
		// left with a 0.15 delta becomes -0.05, which removes the counter effect, returns to Idle
		// and sets the timer to 0.
		if ( 0.0f < counterTime )
		{
			counterTime -= Singleton< TimeManager >.I.DeltaTime3D ;
			if ( counterTime <= 0.0f )
			{
				if ( null !=  counterEffect )
				{
					Singleton< EffectManager >.I.Destroy ( counterEffect, true );
					counterEffect = null;
				}

				Idle ();
				counterTime = 0.0f;
			}
		}
	}

	/// <summary>
	/// 非ターゲット時間を更新する
	/// </summary>
	void UpdateNonTargetingTimer()
	{
		// The time without a target builds up only while the stage accepts input, and it resets
		// when a target is set or input is disabled. If the StageManager is not valid, the timer
		// is left as it is.
		if( TargetObject != null )
		{// ターゲットが設定されているならば時間リセット
			NonTargetingTimer = 0.0f;
		}
		else
		{
			if( Singleton< StageManager >.IsValid () )
			{
				if( ((StageManagerStateBase)Singleton< StageManager >.I.StateContext.CurrentState).IsInputEnable() == true )
				{// 入力可能状態の時 
					NonTargetingTimer += Singleton< TimeManager >.I.DeltaTime3D;
				}
				else
				{
					// 入力が不可能（入力していないのではない）なら積まれない
					NonTargetingTimer = 0.0f;
				}
			}
		}
	} 
}
