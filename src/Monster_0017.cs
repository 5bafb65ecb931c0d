/*
 * A LowMonster with the same speed rules and MovePos behaviour as its sibling: half or double
 * monsterData.speed times MoveSpeedCoefficient. It also ties targetability to hit mode and can
 * enter a caution-idle state through StateContext.
 */
using UnityEngine;

public class Monster_0017 : LowMonster {
    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void Update() {
        base.Update();
    }

    public override float GetWalkSpeed() {
	    float moveSpeed = 1f;
		if( monsterData != null )
			moveSpeed = monsterData.speed;
	    // With no monsterData the walk speed is 0.5 times MoveSpeedCoefficient.
	    return moveSpeed * 0.5f * MoveSpeedCoefficient;
    }

    public override float GetRunSpeed() {
	    float moveSpeed = 1f;
		if( monsterData != null )
			moveSpeed = monsterData.speed;
	    return moveSpeed * 2f * MoveSpeedCoefficient;
    }

    // 몬스터가 걷기로 좌표위치로 이동시키는 경우
    public override CharacterStateMoveToPos MovePos( Vector3 targetPosition, bool use_path_find, bool forcedRun ) {
        CharacterStateMoveToPos moveState = new CharacterStateMoveToPos( this );
        
        moveState.goalPosition = targetPosition;
        moveState.IsUsePathFinding = use_path_find;
        moveState.IsForcedRun = forcedRun;

			// A random duration between 2 and 4 is drawn on every call.
			moveState.MoveTime = Random.Range( 2f, 4f );
        
        StateContext.SetState( moveState, true );          // 이동을 시작한다.
        
        return moveState;
    }
	
	void SetStateCautionIdle() {
		// The new state replaces the current one through the same SetState call that MovePos uses.
		this.StateContext.SetState(new MonsterStateCautionIdle( this, 1.0f, 1.5f, 0.6f, true ), true );
	}

	// 맞기 모드를 설정한다.
	public override void SetHitMode( bool bHit ) {
		base.SetHitMode( bHit );
		
		// This runs after the base update, so turning hit mode off also makes the monster
		// untargetable.
		IsTargetable		= bHit;
	}
}
