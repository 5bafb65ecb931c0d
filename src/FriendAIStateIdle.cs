/*
 * Idle state for a friend AI controller; Update always returns itself, so the state machine never
 * leaves it.
 */
using UnityEngine;

/// <summary>
/// フレンドエーアイステートIdle.
/// </summary>
public class FriendAIStateIdle : StateBase<FriendAIController>
{
	/// 行動ステップ.
	enum Step
	{
		Idle,
		ChangeMove,
		Max
	}

	public FriendAIStateIdle(FriendAIController faic) : base(faic)
	{
	}

    public override void Start()
    {
    }

    public override IState Update()
    {
        // 他のステートに変えてはいけない...
        return this;
    }
}
