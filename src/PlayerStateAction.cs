/*
 * Starts a player's action. After the base entry, it copies the charge rates onto the player. For
 * action skills it plays the skill voice and a charge effect chosen by weapon type and charge
 * mode. Other skills have a one-in-ten chance of a strain voice. Bow and Rod keep the first-attack
 * flag while other weapons clear it, and when enabled the shadow clone statuses repeat the same
 * skill.
 */
using UnityEngine;

public class PlayerStateAction : CharacterStateAction
{
	private float		actionUpRate;
	private Player		player;
	/// <summary>
	/// The value -1 means no charge mode, and the effect checks below treat it as uncharged.
	/// </summary>
	private int			actionChargeMode = -1;

	public float	ActionUpRate {get{return actionUpRate;} set	{actionUpRate = value;}}
	public float	ActionUpRateToTheEnd { get; set; }
	public bool		FunnelAttackEnable	{get; set;}
	public int		ActionChargeMode {get{return actionChargeMode;} set{actionChargeMode = value;}}

	public PlayerStateAction(Player p) : base(p)
	{
	}

	public override void Setup(int skillId)
	{
		base.Setup(skillId);
	}	

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		player					= owner as Player;
		if(null != player)
		{
			player.ActionUpRate = ActionUpRate;
			player.ActionUpRateToTheEnd = ActionUpRateToTheEnd;
		}

			// 奥義発動エフェクト
		if(ActionSkillTable.Datas[skillId].IsActionSkill())
		{
			owner.PlayVoice(SoundManager.VoiceType.Skill);

			switch(player.EquipWeapon.type)
			{
				// チャージなしでも必要
				case Refer.WeaponType.Sword:
					// Sword and Bow play an effect at any charge mode other than -1, while Glove,
					// Spear and Rod only do so at mode 2. Every case also needs a positive
					// ActionUpRateToTheEnd.
					if(ActionChargeMode != -1 && ActionUpRateToTheEnd > 0.0f)
					{
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
					}
					break;
				case Refer.WeaponType.Glove:
					if(ActionChargeMode == 2 && ActionUpRateToTheEnd > 0.0f)
					{
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
					}
					break;
				case Refer.WeaponType.Spear:
					if(ActionChargeMode == 2 && ActionUpRateToTheEnd > 0.0f)
					{
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
					}
					break;
				case Refer.WeaponType.Rod:
					if(ActionChargeMode == 2 && ActionUpRateToTheEnd > 0.0f)
					{
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
					}
					break;
				case Refer.WeaponType.Bow:
					if(ActionChargeMode != -1 && ActionUpRateToTheEnd > 0.0f)
					{
						// Each of the two named ranks has its own effect. Any mode that matches
						// neither rank gets ChargeActionAttack2.
						switch(ActionChargeMode)
						{
							case (int)HudController.ChargeLevelRateRank.ChargeRank0:
								player.PlayEffect(EffectManager.Effect.ChargeActionAttack0, player.name, Vector3.zero);
							break;
							
							case (int)HudController.ChargeLevelRateRank.ChargeRank1:
								player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
							break;

							default:
								player.PlayEffect(EffectManager.Effect.ChargeActionAttack2, player.name, Vector3.zero);
								break;
						}
					}
					break;
			}
		}
		else if(Random.Range(0, 100) < 10)
		{
			// Two rolls are made. The first gives a 10 in 100 chance to groan at all. The second
			// is an even split, since values 50 to 99 pick GroanStrain1 and 0 to 49 pick
			// GroanStrain2.
			owner.PlayVoice((Random.Range(0, 100) >= 50) ? SoundManager.VoiceType.GroanStrain1 : SoundManager.VoiceType.GroanStrain2);
		}
		switch(player.EquipWeapon.type)
		{
			case Refer.WeaponType.Bow:
			case Refer.WeaponType.Rod:
				break;
			
			default:
				player.IsFirstAttack	= false;
				break;
		}

		// シャドークローンの分身が攻撃をコピーする
		if(FunnelAttackEnable)
		{
			// Each clone status is optional, and a missing one is skipped.
			CharacterStatusShadowCloneFunnel sf = player.GetStatus(Refer.Status.ShadowCloneFunnel) as CharacterStatusShadowCloneFunnel;
			if(sf != null)
			{
				sf.Attack(skillId, SkillType);
			}

			CharacterStatusShadowCloneStand se = player.GetStatus(Refer.Status.ShadowCloneStand) as CharacterStatusShadowCloneStand;
			if(se != null)
			{
				se.Attack(SkillType);
			}
		}
	}
}
