/*
 * Warps a monster in four steps. It plays the vanish animation, then hides the monster and
 * disables hits. It waits moveTime seconds, moving along the way if so configured. It then shows
 * the monster, cross-fades into the appear animation, and goes idle when that animation finishes.
 * The public fields must be set before Start, and an empty animation name sends the monster
 * straight to Idle. OnExit restores visibility, hits, targeting and culling whichever step was
 * reached.
 */
using UnityEngine;


/// <summary>
/// ワープ状態.
/// </summary>
public class MonsterStateWarp : StateBase<Monster>
{
	enum Step{
		Vanish,
		Move,
		AppearBegin,
		Appear,
	}



	Step			step	= Step.Vanish;

	/// <summary>
	/// 消えるアニメーション名.
	/// 消えたあとに移動開始する.
	/// </summary>
	public string	startAnimationName;

	/// <summary>
	/// 現れるアニメーション名.
	/// 移動してから現れる.
	/// </summary>
	public string	endAnimationName;

	/// <summary>
	/// 出現地点距離
	/// </summary>
	public float	warpDistance	= 5.0f;

	/// <summary>
	/// 移動速度.
	/// </summary>
	public float	moveSpeed;

	/// <summary>
	/// 移動経過時間.
	/// </summary>
	float			elapsedTime;

	/// <summary>
	/// 移動時間.
	/// </summary>
	public float	moveTime = 2.0f;

	/// <summary>
	/// 移動方向ベクトル.
	/// </summary>
	public Vector3	moveDirection;

	/// <summary>
	/// 段階的に移動するかどうか
	/// </summary>
	public bool		stepMove;
	


	public MonsterStateWarp(Monster m) : base(m)
	{
	}



	public override int GetID()
	{
		return (int)eStateID.Warp;
	}



	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
	}



	public override void Start()
	{
		if(string.IsNullOrEmpty(startAnimationName) ||
			string.IsNullOrEmpty(endAnimationName))
		{
			owner.Idle();
			return;
		}

		// 行動開始
		owner.IsTargetable			= false;
		owner.currentAttack			= null;
		owner.ActingAction			= Character.ActingActionMode.None;

		// 移動停止
		owner.MoveState				= Character.MoveStateType.Stop;
		owner.MoveSpeed				= 0.0f;

		owner.OnWarpStartAnimationBegin();
		owner.animation.Play(startAnimationName);
		// Keeps the clips advancing while renderers are hidden or off-screen, which the IsPlaying
		// checks in Update depend on.
		owner.animation.cullingType	= AnimationCullingType.AlwaysAnimate;

		step				= Step.Vanish;
	}



	public override IState Update()
	{
		switch(step)
		{
			case Step.Vanish:
				// 消えるアニメーション終了で姿消し
				if(Motion.IsPlaying(owner.animation, startAnimationName) == false)
				{
					owner.SetHitMode(false);
					owner.HideHpBar();
					owner.SetShowRender(false);
					owner.ShadowRoot.SetActive(false);

					elapsedTime		= 0.0f;

					owner.OnWarpStartAnimationFinish();

					step		= Step.Move;
				}
				break;

			case Step.Move:
				elapsedTime		   += Singleton<TimeManager>.I.DeltaTime3D;
				// With stepMove, the monster travels at moveSpeed for the whole hidden phase; 3
				// units per second over a moveTime of 2 covers about 6 units.
				if(stepMove)
				{
					owner.MoveSpeed	= moveSpeed;
					owner.MoveDirection = moveDirection;
				}

				if(moveTime < elapsedTime)
				{
					if(stepMove == false)
					{
						// Without stepMove, the speed is moveSpeed divided by this frame's delta,
						// so moveSpeed works as a distance covered in one frame; moveSpeed 5 at a
						// delta of 0.02 sets 250.
						owner.MoveSpeed = moveSpeed / Singleton<TimeManager>.I.DeltaTime3D;
						owner.MoveDirection = moveDirection;
					}

					owner.SetShowRender(true);
					owner.SetHitMode(true);
					owner.animation.CrossFade(endAnimationName);

					step	= Step.AppearBegin;
				}

				break;

			// A one-frame step between Move and Appear. Speed set during Move is only zeroed once
			// Appear runs.
			case Step.AppearBegin:
				owner.OnWarpEndAnimationBegin();
				owner.ShadowRoot.SetActive(true);

				step	= Step.Appear;
				break;

			case Step.Appear:
				owner.MoveSpeed	= 0.0f;

				// 現れるアニメーション終了で退場
				if(Motion.IsPlaying(owner.animation, endAnimationName) == false)
				{
					owner.Idle();
				}
				break;
		}

		return this;
	}



	public override void OnExit(IState next_state)
	{
		owner.animation.cullingType	= AnimationCullingType.BasedOnRenderers;
		owner.OnWarpEndAnimationFinish();

		// 移動停止
		owner.MoveSpeed			= 0.0f;
		owner.SetShowRender(true);
		owner.SetHitMode(true);
		owner.IsTargetable		= true;

		base.OnExit(next_state);
	}
}
