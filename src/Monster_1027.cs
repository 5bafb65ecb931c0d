/*
 * Runs a summoned black dog. When it starts it hides its Player owner's OptionNode, and it shows
 * the node again when the return skill ends. It uses appear skill 0 with a named appear animation
 * and returns with skill 1, playing an effect on the owner's OptionNode. Skills 2, 3 and 4 get
 * fixed selection weights.
 */
using UnityEngine;

/// <summary>
/// ブラックドッグ
/// </summary>
public class Monster_1027 : SummonsMonster
{
	/// <summary>
	/// 使用スキル定義.
	/// </summary>
	private enum eSkillNo
	{
		LightAttack		= 0x02,			// 小ダメージ攻撃(Skill 2)
		HighAttack		= 0x03,			// 大ダメージ攻撃(Skill 3)
		JumpAttac		= 0x04,			// ジャンプ攻撃(Skill 4)
	}
	
	/// <summary>
	/// 出現人.
	/// </summary>
	public override int AppearActionSkillNo
	{
		get
		{
			return 0;		// しない.
		}
	}

	/// <summary>
	/// 出現アニメーション.
	/// </summary>
	public override string AppearActionSkillAnimationName 
	{
		get 
		{
			return "anm_11027500";
		}
	}

	/// <summary>
	/// 帰還.
	/// </summary>
	public override int ReturningActionSkillNo
	{
		get
		{
			return 1;		// 帰還.
		}
	}

	private Transform ownerBlackDogParts;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();

		// 主人の身体のパーツは非表示にする.
		SummonsOwnerPartsSetActive( false );
	}

	protected override void SetupShadow()
	{
		if( shadows.Count == 0 )
		{
			string[] bone_name_list  = { "Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head" };
			SearchShadows(bone_name_list, myTransform, ref shadows);
		}
		base.SetupShadow(0.75f);
	}
	
	/// <summary>
	/// スタン待機の再生.
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		// The stun idle motion is played as the plain idle motion.
		PlayMotionIdle();
	}
	
	/// <summary>
	/// 死亡中の再生.
	/// </summary>
	public override void PlayMotionDie()
	{
		// The dying motion is also played as plain idle.
		PlayMotionIdle();
	}

	/// <summary>
	/// スキルのウェイト値を設定する.
	/// </summary>
	protected override int SetSkillWeight(int skillNo)
	{
		// Any int casts to the enum. For example, skill 2 gives 300, skill 3 gives 200, and skill
		// 5 falls through to 100.
		eSkillNo enumSkillNo = (eSkillNo)skillNo;
		switch (enumSkillNo) {
			case eSkillNo.LightAttack:		return 300;		// 小攻撃.
			case eSkillNo.HighAttack:		return 200;		// 大攻撃.
			case eSkillNo.JumpAttac:		return 200;		// ジャンプ攻撃.
		}
		
		return 100;
	}

	/// <summary>
	/// 帰還のアクション.
	/// </summary>
	public override void ReturningAction()
	{
		base.ReturningAction ();

		// 帰還のエフェクトを表示する.
		if (SummonsOwner is Player) 
		{
			Player owner = SummonsOwner as Player;
			
			// プレイヤーのエフェクト再生.
			if( null != owner.OptionNode )
			{
				// The effect is attached by the OptionNode's name at zero offset. PlayDefault runs
				// only when PlayEffect returns a controller.
				EffectController effectController = owner.PlayEffect (4337, owner.OptionNode.name, Vector3.zero);
				if (null != effectController) 
				{
					effectController.PlayDefault ();
				}
			}
		}
	}
	
	/// <summary>
	/// 戻るのアクションスキルが終わったときに呼ばれる.
	/// </summary>
	protected override void ReturningActionSkillEnd ()
	{
		base.ReturningActionSkillEnd ();

		// 主人の身体のパーツは表示する.
		SummonsOwnerPartsSetActive( true );
	}

	/// <summary>
	/// 持ち主のブラックドックパーツを表示を切り替える.
	/// </summary>
	void SummonsOwnerPartsSetActive(bool enable)
	{
		// 主人の身体のパーツの表示を切り替える.
		if (SummonsOwner is Player) 
		{
			// Only a Player owner that has an OptionNode is affected; any other owner type, or a
			// missing node, changes nothing.
			Player owner = SummonsOwner as Player;
			if( null != owner.OptionNode )
			{
				owner.OptionNode.gameObject.SetActive(enable);
			}
		}
	}
}
