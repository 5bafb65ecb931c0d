/*
 * Makes the owner switch to the attacker's team. The first Setup records the original team and
 * leader. If the owner was user-controlled, its UserController is replaced by a FriendAIController
 * led by the attacker. OnDestroy rebuilds user control for the player's own character, or an AI
 * following it for others. It then restores the recorded leader and team.
 */
using UnityEngine;

public class CharacterStatusConversion : CharacterStatus
{
	private Character defaultLeader;
	private bool isUser;
	/// <summary>
	/// Guards the capture so a repeated conversion doesn't record the already-converted team as the
	/// original.
	/// </summary>
	private bool isFirstSetup = true;
	private int defaultTeamID = -1;

	/// <summary>
	/// 洗脳された時の汎化した処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="attacker">攻撃者.</param>
	public void Setup( Character owner, AttackTable.HitData hit, Character attacker )
	{
		// 汎化.
		base.Setup( owner , hit, 28 );
		
		statusId = StatusEffectID.CONVERSION; // ステータスの設定.

		// 初回のみ元のチームとリーダーを保持.
		if ( isFirstSetup )
		{
			// Only the first Setup on this component captures these values, so a second conversion
			// by another attacker still restores the true originals.
			defaultTeamID	= owner.TeamID;
			defaultLeader	= owner.controller.GetLeaderCharacter();
			isFirstSetup	= false;
		}
		// 攻撃者のチームに寝返る.
		owner.TeamID = attacker.TeamID;

		owner.Idle( false );

		UserController	controller	= owner.controller as UserController;
		if ( controller != null )
		{
			// Remembered so OnDestroy knows it has to rebuild a controller that was swapped out
			// here.
			isUser = true;

			// Unity defers Destroy to the end of the frame; the new AI controller is assigned to
			// owner.controller right away.
			Destroy( owner.controller );

			var friendAIController = owner.gameObject.AddComponent<FriendAIController>();
			friendAIController.SetLeaderCharacter( attacker );
			owner.controller = friendAIController;
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// デストロイ中に状態異常を受けるとnullになる.
		if ( owner.gameObject == null )
		{
			// Skips the controller and team restore entirely.
			return;
		}

		// ユーザーならば.
		if ( isUser )
		{
			// AIコントロールを削除.
			Destroy( owner.controller );

			// 自パーティなら.
			if ( Singleton<CharacterManager>.I.myChara == owner )
			{
				// 自パーティのリーダーはユーザー操作.
				var controller			= owner.gameObject.AddComponent<UserController>();
				controller.virtualStick	= Singleton<InGameManager>.I.virtualStick;
				owner.controller		= controller;
			}
			else
			{
				// そうでないなら仲間AIにリーダー付与
				var friendAIController	= owner.gameObject.AddComponent<FriendAIController>();
				friendAIController.SetLeaderCharacter( Singleton<CharacterManager>.I.myChara );
				owner.controller		= friendAIController;
			}
		}
		// Runs for every owner; in the non-player branch it replaces the myChara leader just set
		// with the original leader.
		owner.controller.SetLeaderCharacter( defaultLeader );
		owner.TeamID = defaultTeamID;
	}

}
