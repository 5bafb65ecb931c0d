/*
 * Drives a boss monster with two sphere weak points, stomach and head, which are added in Awake
 * and report hits through HitListener. Hits are queued by DamageProcess, and Update passes only
 * one of them to the base damage handling every sixth frame, preferring a weak-point hit. Stomach
 * hits raise a counter that Update copies into the AI parameter "StomachDamageCount" every frame.
 * SetupKnockDown and RecoverStandUp start and end the knock-down phase: they toggle the stomach
 * collider, reset the counter and set isKnockDown. The methods that take object[] args build the
 * attacks: falling rocks, a fan-shaped howl area, grabbing and slamming players, and rising rock
 * traps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ストーンゴーレム
/// </summary>
public class Monster_2001 : BossMonster
{
	public enum StateID
	{
		/// <summary>
		/// The values start at 31, so GetAngry is 32 and Max is 33. GetWeakPointTransform compares
		/// the current state ID against KnockDown.
		/// </summary>
		KnockDown = 31,
		GetAngry,
		Max,
	}

	// ストマック受けたダメージをカウントする変数
	int stmachDamageCount = 0;

	// 弱点位置
	Transform weakTransformBody;
	Transform weakTransformHead;
	// 弱点あたり判定
	SphereCollider weakCollisionBody;
	SphereCollider weakCollisionHead;

	bool isKnockDown = false;

	// プレイヤー行動エリア
	AngleArea howlingArea;

	/// <summary>
	/// Found in Start, or looked up again in Update until it is found. Once set, Update overwrites
	/// its Value with stmachDamageCount every frame.
	/// </summary>
	AISystem.IntParameter stomachDamageCountParam;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		RotateSpeed = 0.5f;

		// ダメージ部位
		weakTransformBody = SearchTransform("WeakPoint_Stomach");
		// The collider is added at runtime on the bone found by name, so the model must contain a
		// transform called "WeakPoint_Stomach".
		weakCollisionBody = weakTransformBody.gameObject.AddComponent<SphereCollider>();
		weakCollisionBody.radius = 0.25f;
		// Moves the stomach sphere 0.2 back along the bone's local z. The head sphere keeps its
		// default center.
		weakCollisionBody.center = new Vector3( 0f, 0f, -0.2f );

		// Each weak point gets a HitListener that is given this monster through SetSendCharacter.
		HitListener hBody = weakTransformBody.gameObject.AddComponent<HitListener>();
		hBody.SetSendCharacter( this );

		weakTransformHead = SearchTransform("WeakPoint_Head");
		weakCollisionHead = weakTransformHead.gameObject.AddComponent<SphereCollider>();
		weakCollisionHead.radius = 0.25f;

		HitListener hHead = weakTransformHead.gameObject.AddComponent<HitListener>();
		hHead.SetSendCharacter( this );

		// モンスターの場合、ロックオンされない部位を設定する
		// カーソル表示部位無しを設定
		isLookDamage = false;
	}
	
	/// <summary>
	/// 開始時に１回呼ばれます
	/// </summary>
	protected override void Start()
	{
		base.Start();
		EnemyAIController eccont = controller as EnemyAIController;
		if ((null != eccont) && ( null != eccont.aiRuntimeController ) ) 
		{
			// The AI controller may not exist yet at Start. If the lookup fails here, Update keeps
			// trying.
			stomachDamageCountParam = eccont.aiRuntimeController.controller.GetParameter("StomachDamageCount") as AISystem.IntParameter;
			if ( null != stomachDamageCountParam ) 
			{
				stomachDamageCountParam.Value = stmachDamageCount;
			}

		}
	}

	/// <summary>
	/// One queued hit. It holds every argument DamageProcess received, so Update can replay the
	/// call later.
	/// </summary>
	protected class DamageInfo
	{
		public GameObject hitObj;
		public StageObject attacker;
		public AttackTable.HitData hit;
		public StatusData status;
		public DamageData damage;
		public DamageInfo( GameObject hitObj, StageObject attacker,
		 	AttackTable.HitData hit, StatusData status, DamageData damage )
		{
			this.hitObj = hitObj;
			this.attacker = attacker;
			this.hit = hit;
			this.status = status;
			this.damage = damage;
		}
	}
	/// <summary>
	/// Frame counter for the damage batch. It counts 1 to 6, then the batch is processed and the
	/// counter resets.
	/// </summary>
	protected int damageProcessCount = 0;
	protected List<DamageInfo> damageInfos = new List<DamageInfo>(); 
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// Because the test is > 5, queued damage is handled on every sixth Update: counts 1 to 5
		// skip, and 6 processes and resets to 0. At 60 frames per second, that allows at most ten
		// damage applications per second.
		damageProcessCount++;
		if( damageProcessCount > 5 )
		{
			damageProcessCount = 0;
			if( damageInfos.Count > 0 )
			{
				DamageInfo info = null;
				// The loop takes the first queued entry that hit either weak point, whichever of
				// the two comes first in the list. For example, a queue of [arm, stomach, head]
				// picks the stomach hit.
				foreach( var data in damageInfos)
				{
					if( data.hitObj.name == "WeakPoint_Head" )
					{
						info = data;
						break;
					}
					else if (data.hitObj.name == "WeakPoint_Stomach")
					{
						info = data;
						break;
					}
				}
				// If no entry in the batch hit a weak point, the oldest entry is used.
				if( info == null ) { info = damageInfos[0]; }
				base.DamageProcess(info.hitObj, info.attacker, info.hit, info.status, info.damage );
				// Every other hit gathered during the six frames is dropped, not carried into the
				// next batch.
				damageInfos.Clear();
			}
		}

		// チュートリアル中2014/12/19Add
		if( null == stomachDamageCountParam )
		{
			// This runs every frame in which the parameter is still unset and the controller
			// exists. Besides retrying the lookup, it cancels grabbing, forced movement, the
			// stomach effect and the howl area, then puts the monster into idle.
			EnemyAIController eccont = controller as EnemyAIController;
			if ((null != eccont) && ( null != eccont.aiRuntimeController ) ) 
			{
				stomachDamageCountParam = eccont.aiRuntimeController.controller.GetParameter("StomachDamageCount") as AISystem.IntParameter;
				if ( null != stomachDamageCountParam ) 
				{
					stomachDamageCountParam.Value = stmachDamageCount;
				}

				// ----↓もろもろActionの中断-----
				ReleaseChara();
				StopForceMoveWithPlayer();
				StopEffect(Monster.Effect.StomachDamage);
				if(howlingArea != null){
					EraseAngleArea(this.howlingArea , 0f);
					this.howlingArea = null;
				}
				ReleaseAllCatchCharacter(false);

				// 行動停止
				Idle( false );
				// ----↑もろもろActionの中断-----
			}
		}
		else
		{
			// Keeps the AI parameter equal to the counter, which OnDamageReaction raises and
			// SetupKnockDown and RecoverStandUp reset.
			stomachDamageCountParam.Value = stmachDamageCount;
		}
	}

	/// <summary>
	/// 死亡します.
	/// </summary>
	public override void Death()
	{
		base.Death();
		// Frees any grabbed players so that they are not left held by a dead monster.
		ReleaseChara();
	}

	/// <summary>
	/// 弱点Transformを取得します.
	/// </summary>
	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// While the knock-down state is current, the head is the weak point returned; otherwise
		// the stomach is. The target cursor follows this choice through GetTargetCursorTransform.
		if (this.StateContext.CurrentState.GetID() != (int)Monster_2001.StateID.KnockDown)
		{
			return weakTransformBody;
		}
		else
		{
			return weakTransformHead;
		}
	}
	
	/// <summary>
	/// 待機アニメーションを仰け反り再生します.
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}
	/// <summary>
	///気絶開始モーションを再生
	/// </summary>
	public void PlayMotionKnockDown()
	{
		animation.Stop();
		// Both clips are queued after Stop, so the knock-down animation plays first and the
		// knocked-down idle follows it.
		animation.CrossFadeQueued("anm_12001203" /*Motion.StoneGolem.KnockDown*/);
		animation.CrossFadeQueued("anm_12001204" /*Motion.StoneGolem.idle*/);
	}
	/// <summary>
	///起き上がりモーションを再生
	/// </summary>
	public void PlayMotionKnockDownRecovery()
 	{
		Animation anim = GetAnimation();
		if ( null != anim ) 
		{
			anim.CrossFade( "anm_12001205" /*Motion.StoneGolem.KnockDownRecovery*/ );
		}
	}
	/// <summary>
	/// 気絶中ダメージをうけた時のモーションを再生
	/// </summary>
	public void PlayMotionKnockDownDamageReaction()
	{
		Animation anim = GetAnimation();
		if ( null != anim ) 
		{
			anim.CrossFade( "anm_12001206" /*Motion.StoneGolem.KnockDownDamageReaction*/ );
		}
	}
    /// <summary>
    /// スタン
    /// </summary>
    public override CharacterStatusStun Stun(AttackTable.HitData hit)
    {
		// The base stun is applied first, then the animation is replaced with this monster's own
		// stun motion.
		CharacterStatusStun stun = base.Stun(hit);
		
        // モーションの変更
		animation.Stop();
		animation.CrossFade("anm_12001003");

        return stun;
    }

	/// <summary>
	/// ノックバック属性が掛かるかどうかを返す.
	/// </summary>
	/// <returns></returns>
	protected override bool CanKnockBack()
	{
		// ストーンゴーレムはノックバックしない
		return false;
	}

	/// <summary>
	/// ダメージリアクションを受け取る.
	/// </summary>
	protected override void OnDamageReaction(DamageData damage)
	{
		// The base reaction always runs, even when the monster is dead.
		base.OnDamageReaction(damage);
		// 死んでいたらダメージリアクションしない2014/12/16Add
		if(IsDead()== true) {return;}

		// While knocked down, damage is passed to the knock-down state and stomach hits are not
		// counted, so the counter grows only while the monster is standing.
		if( isKnockDown == true )
		{
			StoneGolemStateKnockDown state = this.StateContext.CurrentState as StoneGolemStateKnockDown;
			if (state != null)
			{
				state.OnDamageReaction();
			}
		}
		else
		{
			// Compares against the name that CreateDamageData stored. Only stomach hits count
			// toward StomachDamageCount.
			if( damage.HitObjName == "WeakPoint_Stomach" )
			{
				stmachDamageCount++;
			}
		}
	}

	/// <summary>
	/// ダメージ処理
	/// </summary>
	protected override void DamageProcess(GameObject hitObj, StageObject attacker,
		 AttackTable.HitData hit, StatusData status, DamageData damage )
	{
		// Only queues the hit. Update replays one queued hit through the base DamageProcess every
		// sixth frame.
		damageInfos.Add(new DamageInfo(hitObj, attacker, hit, status, damage));
	}

	/// <summary>
	/// ダメージデータを作成する.
	/// </summary>
	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		// For a weak-point hit, resistances come from a separate MonsterTable row: monsterId +
		// 9000 for the stomach and monsterId + 9100 for the head. Any other hit object keeps the
		// monster's normal defence.
		MonsterTable.Data wpData = null;
		if( hitObj.name == "WeakPoint_Stomach" )
		{
			wpData = MonsterTable.Datas[monsterData.monsterId + 9000];
		}
		else if( hitObj.name == "WeakPoint_Head" )
		{
			wpData = MonsterTable.Datas[monsterData.monsterId + 9000 + 100];
		}

		StageObject.Defence defValue = this.defence;
		if( wpData != null )
		{
			// A new Defence is built instead of editing this.defence, so the weak-point values
			// apply to this hit only. The base DefenseValue and the element-invalid flags are
			// copied from the monster, and every block and ailment resistance comes from the table
			// row.
			defValue = new StageObject.Defence();
			defValue.DefenseValue = defence.DefenseValue;
			
			defValue.WeaponAttributeBlock.SlashBlock = wpData.slashBlock;
			defValue.WeaponAttributeBlock.BeatBlock = wpData.beatBlock;
			defValue.WeaponAttributeBlock.StabBlock =wpData.stabBlock;
			defValue.WeaponAttributeBlock.MagicBlock = wpData.magicBlock;
			
			defValue.AttributeBlock.FireBlock = wpData.fireBlock;
			defValue.AttributeBlock.WaterBlock = wpData.waterBlock;
			defValue.AttributeBlock.ThunderBlock = wpData.thunderBlock;
			defValue.AttributeBlock.DarkBlock = wpData.darkBlock;
			defValue.AttributeBlock.LightBlock = wpData.lightBlock;
			
			defValue.ElementInvalid.IsFireInvalid = this.defence.ElementInvalid.IsFireInvalid;
			defValue.ElementInvalid.IsWaterInvalid = this.defence.ElementInvalid.IsWaterInvalid;
			defValue.ElementInvalid.IsThunderInvalid = this.defence.ElementInvalid.IsThunderInvalid;
			
			defValue.StatusAilmentsBlock.faint = wpData.faint;
			defValue.StatusAilmentsBlock.flame = wpData.flame;
			defValue.StatusAilmentsBlock.slow = wpData.slow;
			defValue.StatusAilmentsBlock.shock = wpData.shock;
			defValue.StatusAilmentsBlock.poison = wpData.poison;
			defValue.StatusAilmentsBlock.dark = wpData.dark;
			defValue.StatusAilmentsBlock.freeze = wpData.freeze;
			defValue.StatusAilmentsBlock.knockBack[0] = wpData.knockBack1;
			defValue.StatusAilmentsBlock.knockBack[1] = wpData.knockBack2;
			defValue.StatusAilmentsBlock.knockBack[2] = wpData.knockBack3;
		}

		DamageData damage = ac.CreateDamageData( defValue, isBackAttack );
		// The hit object's name travels with the damage so that OnDamageReaction can recognise
		// stomach hits.
		damage.HitObjName = hitObj.name;
		return damage;
	}

	/// <summary>
	/// ダメージエフェクトを再生.
	/// </summary>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		// The effect is placed at the monster's center position rather than at the hit point.
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, true);
	}

	/// <summary>
	/// 気絶ダウンステートに変更する
	/// </summary>
	void KnockDown()
	{
		StateContext.SetState( new StoneGolemStateKnockDown( this ), true );
	}
	
    /// <summary>
    /// ドゴンガへのパラメータ受け取り用のメソッド
    /// </summary>
    public void SetupKnockDown( )
    {
        // ダメージオブジェクトの有効/無効
        weakCollisionBody.enabled = false;

        // ストマックカウント初期化
        this.stmachDamageCount = 0;

		// Entering knock-down cancels forced movement, both stomach-related effects and the howl
		// area, so nothing from the attack before the fall stays active.
		StopForceMoveWithPlayer();
		StopEffect(Monster.Effect.StomachDamage);
		StopEffect(Monster.Effect.PreKnockDown);

		if(howlingArea != null){
			GameObject.Destroy(this.howlingArea.gameObject);
			this.howlingArea = null;
		}

		// Set last. OnDamageReaction reads this flag to send damage to the knock-down state.
		isKnockDown = true;
    }

	/// <summary>
	/// ActionTable.xlsから
	/// </summary>
	public void RecoverStandUp( )
	{
		// ダメージオブジェクトの有効/無効
		weakCollisionBody.enabled = true;

		// ストマックカウント初期化
		this.stmachDamageCount = 0;
		
		// 気絶フラグ
		isKnockDown = false;
	}

	/// <summary>
	/// モーション移行待ち中の回転速度を得る
	/// </summary>
	public override float GetMoveToActionRotationSpeed()
	{
		return 1.0f;
	}

	/// <summary>
	/// 画面を揺らします.
	/// </summary>
	void Shake()
	{
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake( new Vector3(0, 0.1f, 0), 0.5f , true );
	}
	
	// 落下物を降らせます.
	void Falling()
	{
        // Without a target, nothing falls and the camera does not shake.
        if (null == TargetObject)
            return;

        // 画面を揺らす
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake( new Vector3(0, 0.1f, 0), 3.0f , true );
        
		const float dropHeight = 8f;
		const int count = 5;
		// One of the five objects, chosen at random, lands right over the target. The int overload
		// of Random.Range excludes the upper bound, so the index is 0 to 4.
		int targetIndex = UnityEngine.Random.Range(0, count);

        for (int i = 0; i < count; i++)
        {
            GameObject target = GameObject.Instantiate(Resources.Load("Weapon/Prefabs/Bullet/wep_blt_00000003")) as GameObject;
            // 攻撃判定位置調整しました.
            target.transform.parent = Singleton<StageManager>.I.fieldRoot.transform;
            AttackCollision ac = target.AddComponent<AttackCollision>();
            BoxCollider bc = target.GetComponent(typeof(BoxCollider)) as BoxCollider;
            
            // The first collision value rises by 0.25 per object, in step with the 0.25 s stagger
            // of the iTween delay below: 2.5, 2.75 and so on up to 3.5.
            ac.SetCollisionData(2.5f + i * 0.25f, bc.center, bc.size, 100, Hit);
            ac.SetupAttacker(this);

			// TargetObjectの位置に飛ばす
			Vector3 pos = TargetObject.GetWeakPointTransform(null).position;
			// Every object starts at a fixed height of 8, horizontally at the target's weak point.
			pos.y = dropHeight;
			if (i == targetIndex)
			{
	            target.transform.position = pos;
			}
			else
			{
	            // The other objects are offset 2 to 4 units in a random horizontal direction from
	            // that point.
	            target.transform.localPosition = pos + Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0) * Vector3.forward * UnityEngine.Random.Range(2f, 4f);
			}
            target.transform.localRotation = Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0);
            target.transform.localScale = Vector3.one * 4.0f;
            // Each object drops to y = 0 over 2 seconds, and the i-th one starts i * 0.25 s late.
            // The last one therefore starts at 1.0 s and lands at 3.0 s.
            iTween.MoveTo(target, iTween.Hash("y", 0f, "time", 2.0f, "delay", i * 0.25f, "easetype", iTween.EaseType.easeInQuart, "oncomplete", string.Empty));
        }
	}
	
	/// <summary>
	/// 引き寄せます？
	/// </summary>
	void Attracted(bool isValid)
	{
		// true starts forced movement with the player using the values -5 and 0; false stops it.
		if (isValid == true)
		{
			// 移動
			StartForceMoveWithPlayer( -5.0f, 0.0f );
		}
		else
		{
			// 移動終了
			StopForceMoveWithPlayer();
		}
	}

	
	/// <summary>
	/// 咆哮します.
	/// </summary>
	void Howling(int attackID)
	{
		// Damage is dealt only if CreateAreaFan has built the area. Forced movement is stopped in
		// either case.
		if(howlingArea != null)
		{
			// 行動範囲にいるキャラクターを見る
			List<Character> charas = this.howlingArea.GetCharactersInside(this.howlingArea.FilterOwner);

			// 攻撃コリジョンを作って、プレイヤーにダメージを与える
			AttackCollision ac = howlingArea.gameObject.AddComponent<AttackCollision>();
            ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1f, AttackValue, Hit);
			// Without a current attack, the collision keeps the hit from SetCollisionData.
			// Otherwise attackID indexes the current attack's hitDatas.
			if(currentAttack != null){
				ac.hit = this.currentAttack.hitDatas[attackID];
			}

			foreach(Character chara in charas)
			{
				chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
			}

	        // 画面を揺らす
			Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake( new Vector3(0, 0.1f, 0), 1.5f , true );
		}
		StopForceMoveWithPlayer();
	}

    /// <summary>
    /// ターゲットカーソルを表示するTransformを取得する(頭上にする)
    /// </summary>
	public override Transform GetTargetCursorTransform()
	{
		// The cursor follows the weak point, so it moves to the head during knock-down.
		return GetWeakPointTransform(null);
	}

	/// <summary>
	///行動範囲エリア（扇形のエリア）を生成する.
	/// </summary>
	void CreateAreaFan(object[] args)
	{
        // args[0] chooses between creating and removing the area. When creating, args[1] and
        // args[2] must be boxed floats, because unboxing a boxed int as float throws.
        bool isCreate = (bool)args[0];
        if (isCreate == true)
        {
        	// Any existing area is destroyed first, so only one howl area exists at a time.
        	if (howlingArea != null)
        	{
        		GameObject.Destroy(howlingArea.gameObject);
        		howlingArea = null;
        	}
			howlingArea = CreateAngleArea((float)args[1], (float)args[2], 0f, Color.red);
        }
        else
        {
        	if (howlingArea != null)
        	{
        		GameObject.Destroy(howlingArea.gameObject);
        		howlingArea = null;
        	}
        }
	}

	/// <summary>
	/// 範囲内のキャラを捕食する 弊社専用
	/// </summary>
	/// <param name="args"></param>
	void CatchChara( object[] args )
	{
        // args[0] is the joint that marks one end of the catch range, and args[1] is the radius.
        string jointName = (string)args[0];
        float range = (float)args[1];
        
        // 捕食中は自分の弱点あたり判定を強制的にOFF
        weakCollisionBody.enabled = false;

        // ドゴンガの口の位置をキャラチェックする中心にしましょう
        Transform transRange = SearchTransform( jointName );
        // If the joint is missing, the method returns with the stomach collider already turned
        // off.
        if ( null == transRange ) { return; }
        SetCatchTransform( transRange );

        // The range is centered halfway between the monster root and the joint. For example, a
        // root at (0,0,0) and a joint at (0,2,4) give (0,1,2).
        Vector3 rangeCenter = (myTransform.position + CatchTransform.position) * 0.5f;

		// 範囲内にいる、生存しているパーティメンバーを得る
        List<Character> charas = Singleton<CharacterManager>.I.SearchValidFriends();
        foreach (Character character in charas) 
        {
            // Only player-controlled or standalone characters can be caught; every other character
            // is skipped.
            if( false == ( character.IsOriginal || character.IsStandalone) ) {// プレイヤー、スタンドアローン以外は強制にリムーブ
                continue;
            }
            // Squared distances are compared. With range 3, characters whose sqrMagnitude is below
            // 9, that is, closer than 3 units, are caught.
            if ((character.GetCenterPosition() - rangeCenter).sqrMagnitude < (range * range))
            {
                CatchCharacter(character);
            }
        }
	}
	
	/// <summary>
	/// キャラチェックをリリースします
	/// </summary>
	void ReleaseChara()
	{
        ReleaseAllCatchCharacter(false);
	}
	
	/// <summary>
	/// 範囲内のキャラを捕食し、スランプ状態にする
	/// </summary>
	/// <param name="args"></param>
	void Stump( object[] args )
	{
		// args[0] is an index into currentAttack, args[1] is the joint and args[2] is the radius,
		// read the same way as in CatchChara.
		int attackID = (int)args[0];

        string jointName = (string)args[1];
        float range = (float)args[2];

        // ドゴンガの口の位置をキャラチェックする中心にしましょう
        Transform transRange = SearchTransform( jointName );
        Vector3 rangeCenter = (myTransform.position + transRange.position) * 0.5f;

		// 範囲内にいる、生存しているパーティメンバーを得る
        List<Character> charas = new List<Character>();
        if ((null != transRange)) 
        {
            // チェックオブジェクトがいなくなると、危険ッ！
            Character[] catchCharacters = GetCatchCharacters();
            
            List<Character> validFriends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach( var character in validFriends )
			{
				if( false == ( character.IsOriginal || character.IsStandalone) ) { // プレイヤー、スタンドアローン以外は強制にリムーブ
					continue;
				}
                // Characters that are already caught are hit wherever they are; others are hit
                // only if they are inside the range around the midpoint.
                if (catchCharacters.Contains(character))
                {
                    charas.Add(character);
                }
                else if ((character.GetCenterPosition() - rangeCenter).sqrMagnitude < (range * range))
                {
                    charas.Add(character);
                }
			}
        }
	
		// 攻撃コリジョンを作って、プレイヤーにダメージを与える
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision( this, gameObject,
			currentAttack, attackID, Vector3.zero, Vector3.one , string.Empty, 0.1f );
		// The box collision built from the current attack is applied directly to each chosen
		// character's weak point.
		foreach(Character chara in charas)
		{
			chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
		}
        // Caught characters are released with true after the damage, whereas ReleaseChara passes
        // false.
        ReleaseAllCatchCharacter( true );


        // 捕食が終わったので弱点あたり判定をオン
        weakCollisionBody.enabled = true;
	}

	/// <summary>
	/// 地雷を生成する.
	/// 弊社専用メソッド
	/// </summary>
	public void CreatePile(object[] args)
	{
        if (null == TargetObject)
            return;

        float startWait = (float)args[0];
        float endWait = (float)args[1];
		// The target's position is captured now, so the rock rises where the target stood, not
		// where it is after startWait.
		StartCoroutine( ProcessPilie( TargetObject.myTransform.position, startWait, endWait ) );
	}
	
	IEnumerator ProcessPilie( Vector3 pos, float startWait, float endWait )
	{
		// startWait delays the rock, and endWait is handed to the rock as its Wait.
		yield return new WaitForSeconds( startWait );
		
		Singleton<SoundManager>.I.Play( SoundManager.SE.se_as_12001101_2 , false , 0f );
		RisingRock rockObject = Singleton<StageManager>.I.PopPlacementObject(30013 /*Placement.Id.pile_rock_001*/, pos,
			Quaternion.identity, Vector3.one, -1, -1, true)
				as RisingRock;

		rockObject.Owner = this;
		rockObject.Wait = endWait;
		// The hit data is the first entry of a fixed AttackTable row, not of the current attack.
		rockObject.HitData = AttackTable.Datas[12001005].hitDatas[0];
	}

	/// <summary>
	/// 怒り状態への遷移.
	/// </summary>
	protected override void Angry(float time)
	{	
		// Replaces the inherited anger transition with this monster's own state and motion.
		// BaseAngry below still reaches the inherited version.
		StoneGolemStateGetAngry state = new StoneGolemStateGetAngry(this);
		state.Setup(time , "act_12001011");// 通常の怒りモーションとは違うモーションに
		StateContext.SetState(state, true);        
	}
	
	/// <summary>
	/// 通常の怒り状態への遷移.
	/// </summary>
	public void BaseAngry(float time)
	{
		base.Angry(time);
	}

	/// <summary>
	/// キャッチしました
	/// </summary>
	protected override void OnCatchCharacter(Character target)
	{
		base.OnCatchCharacter( target );
		// A zero scale hides the caught character while it is held.
		target.myTransform.localScale = Vector3.zero;
	}
	
	/// <summary>
	/// 行動が終了したときに呼ばれる
	/// </summary>
	/// <param name="skill"></param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// ドゴンガに掛かってるエフェクトを消す
		StopEffect(Monster.Effect.StomachDamage);

		// 一応範囲を消しておく
		if(this.howlingArea != null){
			EraseAngleArea(this.howlingArea , 0f);
			this.howlingArea = null;
		}
	}
}
