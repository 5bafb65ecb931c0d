using UnityEngine;

/// <summary>
/// ステージマネージャーのステート基底
/// </summary>
public class StageManagerStateBase : StateBase <StageManager>
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public StageManagerStateBase( StageManager sm ) : base( sm ){}


	/// <summary>
	/// 入力が可能か？
	/// </summary>
	/// <returns>入力が可能か？</returns>
	public virtual bool IsInputEnable()
	{
		// Input is off by default; states that accept input must override this.
		return false;
	}
}
