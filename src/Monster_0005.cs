/*
 * Runs a creature that can fade into stealth, roll into a target and grab one nearby player
 * character. After the base update, each frame runs three steps. The tackle step ends the roll
 * once the target is within 0.7 units or 1.5 seconds have passed, then starts a follow-up action.
 * The stealth step fades the material. The catch step grabs a friend inside catcherRadius. Stealth
 * switches through MonsterStateModeChange, whose callbacks keep IsTargetable and the AI's
 * IsStealth parameter in step.
 */
using UnityEngine;
using System.Collections.Generic;

//! グランゴルム
public class Monster_0005 : LowMonster
{
	const float TackleTime = 1.5f;
	Material stealthMat = null;
	bool isStealth = false;
	/// <summary>
	/// These AI parameters come from the enemy AI controller and stay null until they are found.
	/// </summary>
	AISystem.BoolParameter isStealthParameter = null;
	AISystem.BoolParameter isRollingTackledParameter = null;
	float tackleTimer = 0.0f;
	float catcherRadius = 0.0f;
	float stealthAlpha = 1.0f;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		Transform body = myTransform.FindChild("body");
		// Unity's renderer.material gives this creature its own material instance, so the shader
		// and colour changes here affect only this creature.
		stealthMat = body.renderer.material;
		EnemyAIController aictrl = controller as EnemyAIController;
		if( null != aictrl && null != aictrl.aiRuntimeController )
		{
			isRollingTackledParameter = (AISystem.BoolParameter)aictrl.aiRuntimeController.controller.GetParameter( "IsRollingTackled" );
			if( null != isRollingTackledParameter )
			{
				isRollingTackledParameter.Value = false;
			}
			isStealthParameter = (AISystem.BoolParameter)aictrl.aiRuntimeController.controller.GetParameter( "IsStealth" );
			if( null != isStealthParameter )
			{
				isStealthParameter.Value = isStealth;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		EnemyAIController aictrl = controller as EnemyAIController;
		// The lookup is retried while the tackle parameter is still null. When it is first found,
		// the tackle timer, hit mode, held characters and state are also reset to idle.
		if( null != aictrl && null != aictrl.aiRuntimeController && null == isRollingTackledParameter )
		{
			isRollingTackledParameter = (AISystem.BoolParameter)aictrl.aiRuntimeController.controller.GetParameter( "IsRollingTackled" );
			if( null != isRollingTackledParameter )
			{
				isRollingTackledParameter.Value = false;
			}
			isStealthParameter = (AISystem.BoolParameter)aictrl.aiRuntimeController.controller.GetParameter( "IsStealth" );
			if( null != isStealthParameter )
			{
				isStealthParameter.Value = isStealth;
			}
			tackleTimer = 0.0f;
			SetHitMode( true );
			ReleaseAllCatchCharacter( false );
			Idle();
		}
		UpdateRolling();
		UpdateStealth();
		UpdateCatch();
	}

	void UpdateRolling()
	{
		if( this.StateContext != null && this.StateContext.CurrentState != null )
		{
			// Any state other than Action cancels a tackle in progress by clearing the flag at
			// once.
			if( this.StateContext.CurrentState.GetID() != (int)Character.StateID.Attack )
			{
				if( null != isRollingTackledParameter && isRollingTackledParameter.Value )
				{
					// キャンセルされた場合は、まず即座にフラグ解除
					isRollingTackledParameter.Value = false;
				}
				return;
			}
		}
		if( null == isRollingTackledParameter )
		{
			return;
		}
		if( false == isRollingTackledParameter.Value )
		{
			return;
		}
		if( tackleTimer >= TackleTime )
		{
			return;
		}
		// タックル後のための移動時間処理
		tackleTimer += Singleton<TimeManager>.I.DeltaTime3D;
		// 対象に近づいた場合の判定
		bool isClose = false;
		if( tackleTimer >= TackleTime )
		{
			isClose = true;
		}
		else if( null != TargetObject )
		{
			// 0.7 squared is 0.49, so a target within 0.7 units ends the tackle early.
			if( 0.7f*0.7f > ( TargetObject.myTransform.position - myTransform.position ).sqrMagnitude )
			{
				isClose = true;
			}
		}
		if( true == isClose )
		{
			// 終了
			tackleTimer = 0.0f;
			isRollingTackledParameter.Value = false;
			if( IsAlive() )
			{
				CharacterStateAction state = new CharacterStateAction( this );
				state.SetupSkillPath( "act_10005101", Character.ActingActionMode.Normal, null   );
				this.StateContext.SetState( state );
			}
		}
	}

	void UpdateStealth()
	{
		if( true == isStealth )
		{
			if( 0.0f < stealthAlpha )
			{
				// Fading out at 0.5 per second takes about 2 seconds from full alpha. Fading in at
				// 3.0 per second takes about a third of a second, and reaching 1 restores the
				// outline shader.
				stealthAlpha -= 0.5f * Singleton<TimeManager>.I.DeltaTime3D;
			}
			else
			{
				stealthAlpha = 0.0f;
			}
		}
		else
		{
			if( 1.0f > stealthAlpha )
			{
				stealthAlpha += 3.0f * Singleton<TimeManager>.I.DeltaTime3D;
				if( 1.0f <= stealthAlpha )
				{
					stealthMat.shader = Singleton<CharacterManager>.I.outlineShader;
					stealthAlpha = 1.0f;
				}
			}
		}
		// Alpha is written only while the stealth shader is on. The outline alpha never drops
		// below 0.2.
		if( stealthMat.shader == Singleton<CharacterManager>.I.stealthShader )
		{
			Color color = StatusColor;
			color.a = stealthAlpha;
			StatusColor = color;
			color = stealthMat.GetColor( "_OutlineColor" );
			color.a = Mathf.Max( 0.2f, stealthAlpha );
			stealthMat.SetColor( "_OutlineColor", color );
		}
	}

	void UpdateCatch()
	{
		// Detection runs only after StartCatch has set a catch bone and a positive radius.
		// EndCatch sets the radius back to zero.
		if( null == CatchTransform )
		{
			return;
		}
		if( 0.0f >= catcherRadius )
		{
			return;
		}
		Character[] charas = GetCatchCharacters();
		if( charas != null && 0 < charas.Length )
		{
			// ひとつ持ってるときは、見つける処理はしない
			return;
		}
		// The search centre is the midpoint between the body and the catch bone.
		Vector3 pos = ( ( myTransform.position + CatchTransform.position ) * 0.5f );
		List< Character > friends = Singleton< CharacterManager >.I.SearchValidFriends();
		foreach( Character entry in friends )
		{
			// Only characters marked IsOriginal or IsStandalone are candidates, and those in a
			// predation state are skipped.
			if( false == entry.IsOriginal && false == entry.IsStandalone )
			{
				continue;
			}
			if( entry.StateContext.CurrentState is CharacterStatePredation )
			{
				continue;
			}
			if( ( entry.GetCenterPosition() - pos ).sqrMagnitude < ( catcherRadius * catcherRadius ) )
			{
				// The search stops at the first successful catch; a failed catch moves on to the
				// next entry.
				if( true == CatchCharacter( entry ) )
				{
					// 一旦ひとりだけ
					break;
				}
			}
		}
	}

	public override void SetupDefaultShader( )
	{
		// While stealthy, the default shader setup is skipped so the stealth shader stays on.
		if( false == isStealth )
		{
			base.SetupDefaultShader();
		}
	}

	protected override void OnDamageReaction( DamageData damage )
	{
		// Taking damage breaks stealth and returns the creature to idle before the base reaction.
		if( isStealth )
		{
			Stealth( false );
			Idle();
		}
		base.OnDamageReaction( damage );
	}

	public override CharacterStateAction Skill( int skillId )
	{
		if( isStealth )
		{
			Stealth( false );
			Idle();
		}
		return base.Skill( skillId );
	}

	//! ステルスアクション
	public void Stealth( bool on )
	{
		// Does nothing when the material is missing or the requested mode is already set. Mode 1
		// plays the stealth action, and mode 0 plays none.
		if( null == stealthMat )
		{
			return;
		}
		if( true == on )
		{
			if( true == isStealth )
			{
				return;
			}
			isStealth = true;
			MonsterStateModeChange state = new MonsterStateModeChange( this );
			state.Setup( 1, "act_10005005", 0.0f );
			this.StateContext.SetState( state );
		}
		else
		{
			if( false == isStealth )
			{
				return;
			}
			isStealth = false;
			MonsterStateModeChange state = new MonsterStateModeChange( this );
			state.Setup( 0, string.Empty, 0.0f );
			this.StateContext.SetState( state );
		}
	}

	public override void OnPreModeChange( int id )
	{
		// Mode 1 is applied before the change: the stealth shader goes on and the creature becomes
		// untargetable. Mode 0 is applied in OnModeChange, and the fade-in later restores the
		// shader.
		if( id == 1 )
		{
			stealthMat.shader = Singleton<CharacterManager>.I.stealthShader;
			isStealth = true;
			IsTargetable = false;
			if( null != isStealthParameter )
			{
				isStealthParameter.Value = isStealth;
			}
		}
	}

	public override void OnModeChange( int id )
	{
		if( id == 0 )
		{
			isStealth = false;
			IsTargetable = true;
			if( null != isStealthParameter )
			{
				isStealthParameter.Value = isStealth;
			}
		}
	}

	public override void Death( int skillId, StageObject attacker )
	{
		// Stealth is dropped before the base death handling.
		Stealth( false );
		base.Death( skillId, attacker );
	}

	public void StartCatch( object[] args )
	{
		// args holds the bone name and a float scale. The radius is the enemy scale times that
		// scale, for example 1.2 × 1.5 = 1.8.
		string bone = (string) args[0];
		float actionScale = (float) args[1];
		// Held characters are released first. If the bone is not found, the earlier catch
		// transform and radius stay.
		ReleaseAllCatchCharacter( false );
		Transform catcher = SearchTransform( bone );
		if( null == catcher )
		{
			return;
		}
		SetCatchTransform( catcher );
		catcherRadius = stageEnemyData.param.scale * actionScale;
	}
	public void EndCatch()
	{
		catcherRadius = 0.0f;
	}
	public void CatchDamage( int attackId )
	{
		// One attack box serves every held character. Each is hurt at its weak point and pushed
		// horizontally away from the creature with magnitude 4 (2 × 2), then all are released.
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision( this, gameObject,  currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f );
		Character[] charas = GetCatchCharacters();
		foreach( Character character in charas )
		{
			character.BeHurt( character.GetWeakPointTransform( this ).gameObject, ac );
			// この結果相手が吹き飛ぶ
			// 転がって突っ込んできてからのなので、方向はこっち基準
			Vector3 dir = character.myTransform.position - myTransform.position;
			dir.y = 0.0f;
			dir.Normalize();
			character.DamageBlast( dir * 2.0f * 2.0f );
		}
		ReleaseAllCatchCharacter( true );
	}
	protected override void OnCatchCharacter( Character target )
	{
		base.OnCatchCharacter( target );
		// その後見えなくする
		target.myTransform.localScale = Vector3.zero;
	}

	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd ( skill );
		// Hit mode is switched back on after every action.
		SetHitMode( true );
	}
};
