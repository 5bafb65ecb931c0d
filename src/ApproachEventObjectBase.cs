using UnityEngine;

/// <summary>
/// 近づくと反応するオブジェクトの基底. The kinds react in their trigger callbacks to the player
/// that the user controls, through their animator.
/// </summary>
public class ApproachEventObjectBase : PlacementObject
{
	protected Animator animator;

	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// 操作中のプレイヤーか.
	/// </summary>
	protected bool IsPlayerControlledByUser(Collider collider)
	{
		Player player = collider.gameObject.GetComponent<Player>();
		return player != null && Singleton<CharacterManager>.IsValid() && Singleton<CharacterManager>.I.myChara == player;
	}
}
