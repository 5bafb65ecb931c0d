/*
 * Registers the animation clips a Player needs for the scene it appears in. Each Attach method
 * first resets the legacy Animation through AddAnimationComponent. It then adds clips whose names
 * Motion builds from an action number, motion type, weapon type and the player's jobStyleScene,
 * each loaded synchronously by LoadCharacterAnimation. The combat variants add combo clips plus
 * charge, charge-best, just-touch and rolling clips numbered upward from 190. Skill clips come
 * from walking the action skill, attack and action tables. motionType and jobStyleScene must be
 * set on the player before attaching, since the names read them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CharacterManager : Singleton<CharacterManager> {

	private void AddAnimationComponent(Player p)
	{
		// An existing Animation is reused: every clip named in the player's animationNames is
		// removed and that list is cleared, so a repeated attach starts clean. Otherwise a new
		// Animation is added.
		var anim = p.gameObject.GetComponent<Animation>();
		if (anim != null)
		{
			foreach (var animName in p.animationNames)
			{
				anim.RemoveClip(animName);
			}
			p.animationNames.Clear();
		}
		else
		{
			anim = p.gameObject.AddComponent<Animation>();
		}
	}

	/// <summary>
	/// Full clip set outside the in-game variant. It covers common stance and rest clips, idle
	/// variations, one evasion clip, combos, charge and finisher clips, return and death clips,
	/// card and weapon skill clips, and emotions. With no weapon equipped it stops after the reset,
	/// since every clip name needs the weapon type.
	/// </summary>
	public void AttachPlayerAnimation(Player player, int comboNum)
	{
		AddAnimationComponent(player);
		if(player.EquipWeapon == null)
			return;
		int weaponType = (int)player.EquipWeapon.type;

		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(0, 0, weaponType, player.jobStyleScene))); // 待機
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(1, 0, weaponType, player.jobStyleScene))); // 戦闘態勢待機
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(2, 0, weaponType, player.jobStyleScene))); // 攻撃態勢待機
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(3, 0, weaponType, player.jobStyleScene))); // 歩行
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(9, 0, weaponType, player.jobStyleScene))); // 休息
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(10, 0, weaponType, player.jobStyleScene))); // 休息終了

		// アイドル
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(2, player.motionType, weaponType, player.jobStyleScene)
		));
		
		// Idle numbers 0 and 2 are added again with motion type 0, so the default variant exists
		// alongside the player's own.
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, 0, weaponType, player.jobStyleScene)
		));

		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(2, 0, weaponType, player.jobStyleScene)
		));

		// 回避
		if (Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction && weaponType == 6)
		{
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByType(6, 0, weaponType, player.jobStyleScene))
			);
		}
		else if(player.rollingActionId != 0)
		{
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByType(player.rollingActionId, 0, weaponType, player.jobStyleScene))
			);
		}
		else
		{
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByType(5, 0, weaponType, player.jobStyleScene))
			);
		}
		
		// Normal combo clips are numbered from 100, or from 130 for a rod under the rod special
		// flag. A combo of 3 adds 100, 101 and 102.
		int LastAnimationID = HumanMonsterCommonAiThreshold;
		if (player.EquipWeapon.type == Refer.WeaponType.Rod)
		{
			if (Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction)
			{
				LastAnimationID = 130;
			}
		}

		// 通常
		for (int i = 0; i < comboNum; ++i) {
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByType(LastAnimationID + i, 0, weaponType, player.jobStyleScene))
			);
		}

		if(player.EquipWeapon != null)
		{
			int chargeAnimeIdOffset = 0;
			// チャージ○
			int weaponIndex = (int)player.EquipWeapon.type - 1;
			// Per-weapon settings are indexed by weapon type minus 1. Charge stages take 190
			// upward, one per ct entry, and the offset then moves past them, so charge best, just
			// touch and rolling take the next free numbers. With three stages and all three
			// extras, the clips are 190 to 195. Weapon type 2 loads each stage as a pair with _s
			// and _e suffixes.
			if( Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > weaponIndex ) {
				if( 0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponIndex].ct.Count ){
					// トリガー
					player.AddAnimationClip( LoadCharacterAnimation(
						Motion.GetAnimationNameByType(180, 0, weaponType, player.jobStyleScene)
					));
					// チャージ中
					player.AddAnimationClip( LoadCharacterAnimation(
						Motion.GetAnimationNameByType(181, 0, weaponType, player.jobStyleScene)
					));

					chargeAnimeIdOffset = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponIndex].ct.Count;
					for( int i = 0 ; i < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponIndex].ct.Count ; i++ )
					{
						if (weaponType == 2)
						{
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + i, 0, weaponType, player.jobStyleScene) + "_s"));
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + i, 0, weaponType, player.jobStyleScene) + "_e"));
						}
						else player.AddAnimationClip( LoadCharacterAnimation(
							Motion.GetAnimationNameByType(190 + i, 0, weaponType, player.jobStyleScene)
						));
					}
				}
				
				if( Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > weaponIndex ) {
					if( 0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[weaponIndex].ct ){
						// チャージベスト
						player.AddAnimationClip( LoadCharacterAnimation(
							Motion.GetAnimationNameByType(190 + chargeAnimeIdOffset, 0, weaponType, player.jobStyleScene)
						));
						chargeAnimeIdOffset++;
					}
				}
				
				// Clips of the first extra skill are added here only when the charge list covers
				// this weapon. The skill loop below requests them again.
				if (player.unit.Card.asExtId1 >= 0)
				{
					var list = LoadAnimationClipsFromSkillId(player, player.unit.Card.asExtId1);
					foreach (var sendAnim in list) {
						player.AddAnimationClip(sendAnim);
					}
				}
			}
			
			// ジャストタッチ
			if( 0 < Singleton<GlobalDataManager>.I.m_Player.info.justTouchLimit[weaponIndex])
			{
				// justTouchLimit is indexed without a length check, so it must have an entry for
				// every weapon type in use.
				player.AddAnimationClip( LoadCharacterAnimation(
					Motion.GetAnimationNameByType(190 + chargeAnimeIdOffset, 0, weaponType, player.jobStyleScene)
				));
				chargeAnimeIdOffset++;
			}
			
			// 乱舞
			if( Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack.Count > weaponIndex
				&& 0 < Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack[weaponIndex].rt){
				player.AddAnimationClip( LoadCharacterAnimation(
					Motion.GetAnimationNameByType(190 + chargeAnimeIdOffset, 0, weaponType, player.jobStyleScene)
				));
				chargeAnimeIdOffset++;
			}
		}

		// 小拠点からの移動帰還モーション
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, 0, weaponType, player.jobStyleScene) + "_s"
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, 0, weaponType, player.jobStyleScene) + "_l"
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(200, 0, weaponType, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(201, 0, weaponType, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(220, 0, weaponType, player.jobStyleScene)
		)); // 死亡
		
		// Card skills are added when their id is zero or above, and weapon skills only for slots
		// whose wsType is 1.
		if (player.unit != null)
		{
			if (player.unit.Card != null)
			{
				SetActionSkillAnimationClip(player, player.unit.Card.asId1);
				SetActionSkillAnimationClip(player, player.unit.Card.asId2);
				SetActionSkillAnimationClip(player, player.unit.Card.asExtId1);
				SetActionSkillAnimationClip(player, player.unit.Card.asExtId2);
			}
			
			if (player.unit.Weapon != null)
			{
				if (player.unit.Weapon.wsType1 == 1) SetActionSkillAnimationClip(player, player.unit.Weapon.wsId1);
				if (player.unit.Weapon.wsType2 == 1) SetActionSkillAnimationClip(player, player.unit.Weapon.wsId2);
				if (player.unit.Weapon.wsType3 == 1) SetActionSkillAnimationClip(player, player.unit.Weapon.wsId3);
				if (player.unit.Weapon.wsType4 == 1) SetActionSkillAnimationClip(player, player.unit.Weapon.wsId4);
			}
		}

		// Emotion clips come last and only when the player has a unit and a card.
		AttachPlayerEmotionAnime(player);
	}
	
	private void SetActionSkillAnimationClip(Player player, int skillId)
	{
		// A negative skill id means no skill and is ignored.
		if (skillId >= 0)
		{
			var list = LoadAnimationClipsFromSkillId(player, skillId);
			foreach (var sendAnim in list) {
				player.AddAnimationClip(sendAnim);
			}
		}
	}
	
	// インゲーム
	public void AttachPlayerAnimationInGame(Player player, int comboNum)
	{
		// In-game clip set. Compared with AttachPlayerAnimation, it adds stage-dependent clips for
		// cannon warp, hot springs and carrying, adventure skill clips, and style-derived combo
		// and finisher clips. It leaves out action 200, the motion type 0 variant of idle 2, and
		// the emotion clips.
		AddAnimationComponent(player);
		if(player.EquipWeapon == null)
			return;

		int weaponType = (int)player.EquipWeapon.type;

		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(0, 0, weaponType, player.jobStyleScene))); // 待機
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(1, 0, weaponType, player.jobStyleScene))); // 戦闘態勢待機
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(2, 0, weaponType, player.jobStyleScene))); // 攻撃態勢待機
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(3, 0, weaponType, player.jobStyleScene))); // 歩行
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(9, 0, weaponType, player.jobStyleScene))); // 休息
		player.AddAnimationClip( LoadCharacterAnimation(Motion.GetAnimationNameByCommon(10, 0, weaponType, player.jobStyleScene))); // 休息終了

		// アイドル
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(2, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, 0, weaponType, player.jobStyleScene)
		));
		
		// 回避
		if (Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction && weaponType == 6)
		{
			player.AddAnimationClip(LoadCharacterAnimation(
				Motion.GetAnimationNameByType(6, 0, weaponType, player.jobStyleScene))
			);
		}
		else if(player.rollingActionId != 0)
		{
			player.AddAnimationClip(LoadCharacterAnimation(
				Motion.GetAnimationNameByType(player.rollingActionId, 0, weaponType, player.jobStyleScene))
			);
		}
		else
		{
			player.AddAnimationClip(LoadCharacterAnimation(
				Motion.GetAnimationNameByType(5, 0, weaponType, player.jobStyleScene))
			);
		}


		// インゲーム大砲ワープ時
		if (Singleton<InGameManager>.I.existCannonWarp)
		{
			// Stage flags on InGameManager decide which of these optional groups load, so those
			// clips exist only on stages that use them.
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByCommon(13, 0, weaponType, player.jobStyleScene)+"_s"
			));
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByCommon(13, 0, weaponType, player.jobStyleScene)+"_l"
			));
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByCommon(13, 0, weaponType, player.jobStyleScene)+"_e"
			));
		}
		// インゲーム温泉時
		if (Singleton<InGameManager>.I.existHotSprings)
		{
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByCommon(9, player.motionType, weaponType, player.jobStyleScene)+"_i"
			));
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByCommon(9, player.motionType, weaponType, player.jobStyleScene)+"_r"
			));
		}

		// インゲーム運び時
		if (Singleton<InGameManager>.I.existCarrying)
		{
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByCommon(22, 0, weaponType, player.jobStyleScene)
			));
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByCommon(23, 0, weaponType, player.jobStyleScene)
			));
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByCommon(24, 0, weaponType, player.jobStyleScene)
			));
		}		
		
		// 冒険スキルモーション
		AttachPlayerAdventureSkillAnime(player);
		
		int LastAnimationID = HumanMonsterCommonAiThreshold;
		if (player.EquipWeapon.type == Refer.WeaponType.Rod)
		{
			if (Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction)
			{
				LastAnimationID = 130;
			}
		}
		
		// 通常
		for (int i = 0; i < comboNum; ++i) {
			player.AddAnimationClip( LoadCharacterAnimation(
				Motion.GetAnimationNameByType(LastAnimationID + i, 0, weaponType, player.jobStyleScene))
			);
		}
		
		// ○コン・ジャスト・乱舞にスタイル派生あり
		int styleNoSpecialSkillId = -1;
		// The first two hold alternative combo base numbers, and styleSpecialSkillId holds an
		// amount added to each finisher number to reach its style variant; -1 means none.
		int changeNormalAttackSkillId = -1;
		int styleSpecialSkillId = -1;
		int chargeAnimeIdOffset = 0;		
		if (player.unit != null)
		{
			if (player.unit.Card != null)
			{
				var checkList = new XorInt[]
				{
					player.unit.Card.asId1,
					player.unit.Card.asId2,
					player.unit.Card.asExtId1,
					player.unit.Card.asExtId2
				};
				// A transform skill has an effect 73 hit of value 0 and fixes the alternative
				// combo base at 160. Effect 83 skills are examined only when no transform skill is
				// equipped, and they take their base from the hit's num2. When several skills
				// qualify, the last one checked wins.
				bool bFindTransformSkill = false;
				foreach (var skill in checkList)
				{
					if (IsTransfromSkill(skill))
					{
						GetAttackMotionData(skill, 73, ref styleNoSpecialSkillId, ref styleSpecialSkillId);
						bFindTransformSkill = true;
					}
				}
				if(!bFindTransformSkill)
				{	//エクシード派生はバフが入るのでセットで無い事を確認
					foreach (var skill in checkList)
					{	if (IsChangeNormalAttackSkill(skill)){
							GetAttackMotionData(skill, 83, ref changeNormalAttackSkillId, ref styleSpecialSkillId);
						}
					}
				}
			}
			// With a transform skill and a combo of 3, clips 160, 161 and 162 are added on top of
			// the regular 100 to 102.
			if(styleNoSpecialSkillId >= 0)
			{	for (int i = 0; i < comboNum; ++i) {
					player.AddAnimationClip( LoadCharacterAnimation(
						Motion.GetAnimationNameByType(styleNoSpecialSkillId + i, 0, weaponType, player.jobStyleScene))
					);
				}
			}
			
			if(changeNormalAttackSkillId >= 0)
			{	for (int i = 0; i < comboNum; ++i) {
					player.AddAnimationClip( LoadCharacterAnimation(
						Motion.GetAnimationNameByType(changeNormalAttackSkillId + i, 0, weaponType, player.jobStyleScene))
					);
				}
			}
		}

		// ○コンボ
		if(player.EquipWeapon != null)
		{
			int weaponIndex = (int)player.EquipWeapon.type - 1;
			if( Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > weaponIndex ) {
				if( 0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponIndex].ct.Count ){
					// トリガー
					player.AddAnimationClip( LoadCharacterAnimation(
						Motion.GetAnimationNameByType(180, 0, weaponType, player.jobStyleScene)
					));
					// チャージ中
					player.AddAnimationClip( LoadCharacterAnimation(
						Motion.GetAnimationNameByType(181, 0, weaponType, player.jobStyleScene)
					));
					
					chargeAnimeIdOffset = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponIndex].ct.Count;
					for( int i = 0 ; i < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponIndex].ct.Count ; i++ )
					{
						if (weaponType == 2)
						{
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + i, 0, weaponType, player.jobStyleScene) + "_s"));
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + i, 0, weaponType, player.jobStyleScene) + "_e"));
							// With styleSpecialSkillId 20 and two charge stages, the stage clips
							// are 190 and 191 plus the style variants 210 and 211.
							if(styleSpecialSkillId > 0)
							{
								player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + i + styleSpecialSkillId, 0, weaponType, player.jobStyleScene) + "_s"));
								player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + i + styleSpecialSkillId, 0, weaponType, player.jobStyleScene) + "_e"));
							}
						}
						else
						{
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + i, 0, weaponType, player.jobStyleScene)));
							if(styleSpecialSkillId > 0)
							{
								player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + i + styleSpecialSkillId, 0, weaponType, player.jobStyleScene)));
							}
						}
					}
				}

				if( Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > weaponIndex ) {
					if( 0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[weaponIndex].ct ){
						// チャージベスト
						player.AddAnimationClip( LoadCharacterAnimation(
							Motion.GetAnimationNameByType(190 + chargeAnimeIdOffset, 0, weaponType, player.jobStyleScene)
						));
						chargeAnimeIdOffset++;
					}
				}

				// A player reaching this point must have a unit with a card, since asExtId1 is
				// read directly.
				if(player.unit.Card.asExtId1 >= 0)
				{
					var list = LoadAnimationClipsFromSkillId(player, player.unit.Card.asExtId1);
					foreach (var sendAnim in list) {
						player.AddAnimationClip(sendAnim);
					}
				}
			}

			// ジャストタッチ
			if( 0 < Singleton<GlobalDataManager>.I.m_Player.info.justTouchLimit[weaponIndex])
			{
				player.AddAnimationClip( LoadCharacterAnimation(
					Motion.GetAnimationNameByType(190 + chargeAnimeIdOffset, 0, weaponType, player.jobStyleScene)
				));
				// Just touch and rolling each also get a style variant at their own number plus
				// styleSpecialSkillId when that amount is positive. The offset still advances by
				// one per finisher.
				if(styleSpecialSkillId > 0)
				{
					player.AddAnimationClip( LoadCharacterAnimation(
						Motion.GetAnimationNameByType(190 + chargeAnimeIdOffset + styleSpecialSkillId, 0, weaponType, player.jobStyleScene)
					));
				}
				chargeAnimeIdOffset++; 
			}

			// 乱舞
			if( Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack.Count > weaponIndex
						&& 0 < Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack[weaponIndex].rt){
				player.AddAnimationClip( LoadCharacterAnimation(
					Motion.GetAnimationNameByType(190 + chargeAnimeIdOffset, 0, weaponType, player.jobStyleScene)
				));
				if(styleSpecialSkillId > 0)
				{
					player.AddAnimationClip( LoadCharacterAnimation(
						Motion.GetAnimationNameByType(190 + chargeAnimeIdOffset + styleSpecialSkillId, 0, weaponType, player.jobStyleScene)
					));
				}
				chargeAnimeIdOffset++; 
			}
		}

		if (player.unit != null)
		{
			if (player.unit.Card != null)
			{
				SetActionSkillAnimationClip(player, player.unit.Card.asId1);
				SetActionSkillAnimationClip(player, player.unit.Card.asId2);
				SetActionSkillAnimationClip(player, player.unit.Card.asExtId1);
				SetActionSkillAnimationClip(player, player.unit.Card.asExtId2);
			}
			
			if (player.unit.Weapon != null)
			{
				if (player.unit.Weapon.wsType1 == 1) SetActionSkillAnimationClip(player, player.unit.Weapon.wsId1);
				if (player.unit.Weapon.wsType2 == 1) SetActionSkillAnimationClip(player, player.unit.Weapon.wsId2);
				if (player.unit.Weapon.wsType3 == 1) SetActionSkillAnimationClip(player, player.unit.Weapon.wsId3);
				if (player.unit.Weapon.wsType4 == 1) SetActionSkillAnimationClip(player, player.unit.Weapon.wsId4);
			}
		}
		
		// 小拠点からの移動帰還モーション
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, 0, weaponType, player.jobStyleScene) + "_s"
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, 0, weaponType, player.jobStyleScene) + "_l"
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(201, 0, weaponType, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(220, 0, weaponType, player.jobStyleScene)
		));	// 死亡
	}
	
	// 個別フィールド
	public void AttachPlayerAnimationArea(Player player)
	{
		AddAnimationComponent(player);
		// EquipWeapon must be set, as its type is read without a check. Only the three idle
		// variants for the player's motion type are added.
		int weaponType = (int)player.EquipWeapon.type;

		// アイドル
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(2, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	// 個別温泉
	public void AttachPlayerAnimationInn(Player player)
	{
		// Adds the idle variants, action 10 with motion type 0, and common clips 0 to 2 built with
		// the player's motion type.
		AddAnimationComponent(player);
		int weaponType = (int)player.EquipWeapon.type;

		// アイドル
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(2, player.motionType, weaponType, player.jobStyleScene)
		));
		
		// 個別温泉時
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(10, 0, weaponType, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(0, player.motionType, weaponType, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(1, player.motionType, weaponType, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(2, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	// チーム編成画面
	public void AttachPlayerAnimationTeamEdit(Player player)
	{
		// アイドル
		AddAnimationComponent(player);
		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(1, player.motionType, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(2, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	//　錬金術
	public void AttachPlayerAnimationSoulBoard(Player player)
	{
		// The soul board, equip, join, gacha and gacha result views each need only idle 0 for the
		// player's motion type.
		AddAnimationComponent(player);
		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	//　ガチャ前プレビュー
	public void AttachPlayerAnimationGachaPreview(Player player)
	{
		AddAnimationComponent(player);
		
		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
		
		// The gacha preview adds common clips 9 and 10 after idle 0.
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(9, 0, weaponType, player.jobStyleScene)
		));
		
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(10, 0, weaponType, player.jobStyleScene)
		));
	}
	
	// ガチャ
	public void AttachPlayerAnimationGacha(Player player)
	{
		AddAnimationComponent(player);
		
		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	// ガチャ結果
	public void AttachPlayerAnimationGachaResult(Player player)
	{
		AddAnimationComponent(player);
		
		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	// マルチロビー
	public void AttachPlayerAnimationPortalLobby(Player player)
	{
		AddAnimationComponent(player);
		
		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
		
		// Adds the emotion clips after idle 0.
		AttachPlayerEmotionAnime(player);
	}
	
	// 装備画面
	public void AttachPlayerAnimationEquipWeapon(Player player)
	{
		AddAnimationComponent(player);

		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	// 錬成
	public void AttachPlayerAnimationForSoulBoard(Player player)
	{
		AddAnimationComponent(player);
		
		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	// 加入進化
	public void AttachPlayerAnimationForJoin(Player player)
	{
		AddAnimationComponent(player);
		
		int weaponType = (int)player.EquipWeapon.type;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByType(0, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	// タウン
	public void AttachPlayerAnimationTown(Player player)
	{
		AddAnimationComponent(player);
		
		AttachPlayerEmotionAnime(player);

		// The weapon type comes from the unit's card rather than EquipWeapon, so the unit and its
		// card must be set.
		int weaponType = (int)player.unit.Card.WeaponType;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(4, player.motionType, weaponType, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(5, player.motionType, weaponType, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(6, player.motionType, weaponType, player.jobStyleScene)
		));
	}
	
	public void AttachPlayerEmotionAnime(Player player)
	{
		// Adds common clips 30 to 35, named from the card's motion type and weapon type rather
		// than the player's fields. Without a unit or card nothing is added.
		if (player.unit == null) return;
		if (player.unit.Card == null) return;
		
		int motionType = (int)player.unit.Card.motionType;
		int weaponId = (int)player.unit.Card.WeaponType;
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(30, motionType, weaponId, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(31, motionType, weaponId, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(32, motionType, weaponId, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(33, motionType, weaponId, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(34, motionType, weaponId, player.jobStyleScene)
		));
		player.AddAnimationClip( LoadCharacterAnimation(
			Motion.GetAnimationNameByCommon(35, motionType, weaponId, player.jobStyleScene)
		));
	}

	private void AttachPlayerAdventureSkillAnime(Player player)
	{
		// Runs only for adventure quests. It uses the quest's adventure skill id, switched to the
		// rider id for RiderLance cards, and the activation clips Motion lists for the quest's
		// adventure type and the card's weapon type.
		if (!Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAdventureQuest)
			return;

		int skillId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillId;
		if(player.unit.Card.WeaponType == Refer.WeaponType.RiderLance)
		{
			skillId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillIdRider;
		}
		SetActionSkillAnimationClip(player, skillId);

		// 発動時のモーション
		Refer.AdventureSkill type = (Refer.AdventureSkill)Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adType;
		List<string> motionNameList = Motion.GetAdventureSkillAnimationNames(type, player.unit.Card.WeaponType);
		foreach (string motionName in motionNameList)
		{
			player.AddAnimationClip(LoadCharacterAnimation(motionName));
		}
	}

	public List<AnimationClip> LoadAnimationClipsFromSkillId(Character chara, int skillId)
	{
		// Collects clips for a skill by following its attack ids to attack rows, each attack's
		// action id to an action table, and each action object to its animation name. Missing
		// rows, missing tables, empty names and clips that fail to load are skipped, so the list
		// can be empty. Touchable skills also bring numbered tap variants: with TouchActionLength
		// 2 and animation atk, it looks for atk_tap_0 and atk_tap_1.
		List<AnimationClip> animations = new List<AnimationClip>();
		if(ActionSkillTable.Datas == null)
			return animations;
		
		if(ActionSkillTable.Datas.ContainsKey(skillId) == false)
			return animations;

		ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[skillId];
		
		foreach (int attackId in actionSkillData.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(attackId)) continue;
			var attackData = AttackTable.Datas[attackId];
			
			var actionObj = (ActionObjectTable)Singleton<CharacterManager>.I.LoadAction(attackData.actionId);
			if (actionObj == null) continue;
			
			// 読み込んだデータからアニメーターを作成
			foreach(ActionObject o in actionObj.actionObjects) {
				
				if (string.IsNullOrEmpty(o.animeName)) continue;
				
				AnimationClip ac = Singleton<CharacterManager>.I.LoadCharacterAnimation(o.animeName);
				if (ac == null) continue;
				
				animations.Add(ac);
				
				if (actionSkillData.Touchable)
				{
					for (int i = 0; i < actionSkillData.TouchActionLength; ++i)
					{
						string tapAnimationName = o.animeName + "_tap_" + i;
						AnimationClip tap_ac = Singleton<CharacterManager>.I.LoadCharacterAnimation(tapAnimationName);
						if (tap_ac == null) continue;
						animations.Add(tap_ac);
					}
				}
			}
		}
		
		return animations;
	}
	
	private bool IsActionSkillData(int skillId)
	{
		// A negative id, a missing table and an unknown id all count as no skill.
		if (skillId < 0) return false;
		if (ActionSkillTable.Datas == null) return false;
		if (ActionSkillTable.Datas.ContainsKey(skillId) == false) return false;
		return true;
	}
	
	private bool IsTargetStatus(int effectId, int skillId)
	{
		// True when any hit of any existing attack of the skill carries the given effect id. The
		// skill must be in the table; callers check with IsActionSkillData first.
		ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[skillId];
		foreach (int attackId in actionSkillData.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(attackId)) continue;
			AttackTable.Data attackData = AttackTable.Datas[attackId];
			if (attackData.hitDatas.Exists(delegate(AttackTable.HitData hit) { return hit.effect == effectId; }))
			{
				return true;
			}
		}
		return false;
	}

	private bool IsTransfromSkill(int skillId)
	{
		// Tests for effect 73, where IsChangeNormalAttackSkill tests for 83.
		if (!IsActionSkillData(skillId)) return false;
		
		return IsTargetStatus(73, skillId);
	}
	private bool IsChangeNormalAttackSkill(int skillId)
	{	if (!IsActionSkillData(skillId)) return false;
		
		return IsTargetStatus(83, skillId);
	}
	
	private void GetAttackMotionData(int skillId, int ef, ref int NormalAttackMotionBaseId, ref int SpecialAttackMotionAddNum)
	{
		// Scans the skill's attacks for a hit with effect ef and value 0. For a match, the base
		// becomes 160 when ef is 73 or the hit's num2 otherwise, and the added count becomes
		// statVal2. A later matching attack overwrites an earlier one, and with no match both refs
		// keep their prior values. The skill is indexed directly, so it must be in the table.
		ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[skillId];
		if(actionSkillData == null)
		{
			NormalAttackMotionBaseId = -1;
			SpecialAttackMotionAddNum = -1;
			return;
		}
		foreach (int attackId in actionSkillData.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(attackId)) continue;
			AttackTable.Data attackData = AttackTable.Datas[attackId];
			AttackTable.HitData hit = attackData.hitDatas.Find(delegate(AttackTable.HitData hitData) { return hitData.effect == ef && hitData.value == 0; });
			if (hit != null)
			{	if (ef == 73)
				{	NormalAttackMotionBaseId = 160;
				}
				else
				{	NormalAttackMotionBaseId = hit.num2;//ベースモーションIDが必要なのでnum2で設定される慣習を利用。
				}
				SpecialAttackMotionAddNum = hit.statVal2;//statVal2をスタイルチェンジモーション派生数として流用
			}
		}
	}

	public AnimationClip LoadCharacterAnimation(string name)
	{
		// Builds Character/Animations/Player/<name>.anim, so atk_100 resolves to
		// Character/Animations/Player/atk_100.anim, and loads it synchronously. An asset that is
		// not an AnimationClip comes back null through the as cast.
		string animDir = "Character/Animations/Player";
		string path = animDir + "/" + name;
		
		AnimationClip clip = null;
		path += ".anim";
		
		clip = Singleton<ResourceManager>.I.Load(path) as AnimationClip;
		
		return clip;
	}
}
