/*
 * Carries a character through a cannon warp. Start turns off gravity, loops the warp motion for
 * the equipped weapon type, or sword when unarmed, and asks the CannonWarp to shoot the character
 * toward targetIndex. PrepareGround crossfades to the end motion, and OnGround restores gravity
 * and starts the landing timer, after which Update sends the character idle. OnExit restores
 * acting mode, targeting, gravity and user input.
 */
using UnityEngine;

/// <summary>
/// キャラクター行動ステート(キャノンワープ).
/// </summary>
public class CharacterStateCannonWarp : CharacterState
{
	public CannonWarp CannonWarp { get; private set; }

	public int targetIndex;

	private bool isGrounded;
	private string endAnimationName;

	private float groundTimer = 0f;
	/// <summary>
	/// Seconds the character stays still after landing before going idle.
	/// </summary>
	private const float groundStiffTime = 0.2f;

	public CharacterStateCannonWarp(Character p, CannonWarp c, int index) : base(p) {
		this.CannonWarp = c;
		this.targetIndex = index;
	}

	public override int GetID()
	{
		return (int)Refer.State.CannonWarp;
	}

	public override void OnEnter(IState prev_state)
	{
		// Without a warp object the character goes idle at once, and the acting mode is not set.
		if (this.CannonWarp == null) {
			owner.Idle(false);
			return;
		}

		owner.ActingAction = Character.ActingActionMode.Normal;
	}

	public override void Start()
	{
		owner.IsGravity = false;

		Refer.WeaponType weaponType = Refer.WeaponType.Sword;
		if( owner.EquipWeapon != null ) {
			weaponType = owner.EquipWeapon.type;
		}
		Motion.CrossFadeLoopCannonWarp(owner.animation, weaponType, CardModel.Param.JobStyleScene.InGame, ref owner.currentAnimationName);

		this.CannonWarp.ShootCharacter(owner, targetIndex);
	}

	public override IState Update()
	{
		if (isGrounded) {
			groundTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if (groundTimer > groundStiffTime) {
				owner.Idle(false);
			}
		}

		return this;
	}

	public void OnGround()
	{
		isGrounded = true;
		owner.IsGravity = true;
		groundTimer = 0f;
	}

	public void PrepareGround()
	{
		Refer.WeaponType weaponType = Refer.WeaponType.Sword;
		if (owner.EquipWeapon != null) {
			weaponType = owner.EquipWeapon.type;
		}
		Motion.CrossFadeEndCannonWarp(owner.animation, weaponType, CardModel.Param.JobStyleScene.InGame, ref owner.currentAnimationName);
	}

	public override void OnExit(IState next_state)
	{
		owner.ActingAction = Character.ActingActionMode.None;
		owner.IsTargetable = true;

		owner.IsGravity = true;

		UserController user = owner.controller as UserController;
		if (null != user) {
			user.enabled = true;

			Singleton<InGameManager>.I.IsValidOperation = true;
		}

		// Helper characters also report that the warp is complete.
		if (Singleton<CharacterManager>.I.IsHelper(owner)) {
			owner.OnCompleteCannonWarp();
		}
	}

	/// <summary>
	/// Thinking stays off for the whole warp.
	/// </summary>
	override public bool IsThinkingValid()
	{
		return false;
	}
}
