/*
 * A LowMonster whose walk and run speeds come from monsterData.speed, with a fallback of 1 when
 * there is no data, scaled by MoveSpeedCoefficient. MovePos builds a move-to-position state with a
 * random duration and hands it to StateContext; the lifecycle methods only forward to the base
 * class.
 */
using UnityEngine;

public class Monster_0016 : LowMonster {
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
	    // Walk is half the base speed, so a speed of 4 with a coefficient of 1 gives 2.
	    return moveSpeed * 0.5f * MoveSpeedCoefficient;
    }

    public override float GetRunSpeed() {
	    float moveSpeed = 1f;
		if( monsterData != null )
			moveSpeed = monsterData.speed;
	    // Run is four times walk, so the same speed of 4 gives 8.
	    return moveSpeed * 2f * MoveSpeedCoefficient;
    }

    // 몬스터가 걷기로 좌표위치로 이동시키는 경우
    public override CharacterStateMoveToPos MovePos( Vector3 targetPosition, bool use_path_find, bool forcedRun ) {
        CharacterStateMoveToPos moveState = new CharacterStateMoveToPos( this );
        
        moveState.goalPosition = targetPosition;
        moveState.IsUsePathFinding = use_path_find;
        moveState.IsForcedRun = forcedRun;

			// Each call draws a new MoveTime between 2 and 4.
			moveState.MoveTime = Random.Range( 2f, 4f );
        
        StateContext.SetState( moveState, true );          // 이동을 시작한다.
        
        return moveState;
    }
}
