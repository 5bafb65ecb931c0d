/*
 * Gives a worker creature two extra states, working and jumping, whose IDs start at 31. Each
 * method creates its state, sets it on the StateContext and returns it.
 */
using UnityEngine;

//! 大工
public class Monster_0008 : LowMonster
{
	//! ステート
	public enum StateID
	{
		Working = 31,										//!< 作業中
		Jump,												//!< ジャンプ
		Max,
	};

	
	//! 作業中
	public virtual CarpenterStateWorking Working()
	{
		// Faces world forward before starting work.
		TargetRotate = Util.LookRotation( Vector3.forward );
		CarpenterStateWorking state = new CarpenterStateWorking(this);
		this.StateContext.SetState( state );
		return state;
	}
	
	//! ジャンプ
	public CarpenterStateJumpBuilding JumpBuilding()
	{
		CarpenterStateJumpBuilding state = new CarpenterStateJumpBuilding(this);
		this.StateContext.SetState( state );
		return state;
	}
};
