/*
 * Runs a dog-demon middle monster with no pop or fire logic. If the AI runtime controller only
 * appears after Start, Update resets the monster once: it releases caught characters, becomes
 * visible and hittable, and goes idle. Running is played through the walk motion.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// 犬魔人
/// </summary>
public class Monster_1026 : MiddleMonster
{
	#region Variables
	
	// AIコントローラ
	AIRuntimeController aiRuntimeController;
	
	#endregion
	#region Functions

	protected override void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		
		// AIコントローラの初期化
		EnemyAIController enemyController = controller as EnemyAIController;
		if (null != enemyController) 
		{
			aiRuntimeController = enemyController.aiRuntimeController;
			if (null != aiRuntimeController)
			{
			}
		}
	}

	protected override void SetupShadow()
	{
		if( shadows.Count == 0 )
		{
			// Bones are searched only while the shadow list is empty, so repeated calls add
			// nothing.
			string[] bone_name_list  = { "Spine", "Foot_R", "Foot_L" };
			SearchShadows( bone_name_list, myTransform, ref shadows );
		}
		base.SetupShadow( 0.9f );
	}

	protected override void Update()
	{
		base.Update();
		
		// すでに出現している
		if (null == aiRuntimeController) 
		{
			EnemyAIController enemyController = controller as EnemyAIController;
			if (null != enemyController) 
			{
				aiRuntimeController = enemyController.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					// リセット
					ReleaseAllCatchCharacter(false);
					SetShowRender(true);			// 描画オン
					SetHitMode(true);				// 判定オン
					Idle();							// 待機へ移行させる
				}
			}
		}
	}

	/// <summary>
	/// 移動（走り）の再生.
	/// </summary>
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	/// <summary>
	/// アクションスキル終了時に使用するように派生先からコールしろ.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// Hit mode is switched on before the base end-of-action handling runs, whatever the action
		// changed.
		SetHitMode(true);		// HitOn.

		base.OnActionEnd(skill);
	}

	#endregion
}
