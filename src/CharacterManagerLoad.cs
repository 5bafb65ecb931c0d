/*
 * Preloads the assets a screen or game mode needs before its characters are spawned. The
 * coroutines gather paths for card icons and masks, the scene-specific body model, weapon models,
 * motions and voice clips into one list. They then wait on ResourceManager.LoadAsync, passing the
 * manager, or a given owner, as the owner that OnDestroy hands to Unload. Dual-sword units add a
 * second weapon model, and voice sets follow the SE loading setting and the hot-spring flag. Some
 * builders skip paths already listed while others allow repeats, and LoadPlayerPrefab reads a
 * model back synchronously for the spawn routines.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public partial class CharacterManager : Singleton<CharacterManager> {

	// 冒険ターン
	public IEnumerator LoadAsyncHandUnits()
	{
		// Reuses the inn asset set for every hand unit of the current deck.
		yield return StartCoroutine (LoadUnitsForInn (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
	}
	
	// インゲーム
	public IEnumerator LoadAsyncHandUnitsForInGame()
	{
		// Waits for the in-game asset set of every hand unit of the current deck.
		yield return StartCoroutine (LoadUnitsForInGame (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
	}

	// エリア
	public IEnumerator LoadLeaderUnitArea()
	{
		// Only the deck's leader unit is loaded for the area view.
		yield return StartCoroutine (LoadUnitForArea (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit));
	}

	public IEnumerator LoadUnitForArea(UnitModel.Param unit)
	{
		// Requests the area body model, the main weapon model, a second weapon model for dual
		// swords, and the area motions. It requests no icons or voices and does not check for
		// duplicates.
		List<string> paths = new List<string>();
		paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Area));

		paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
			// Dual swords ask for the same weapon id again with the flag set to true, which gives
			// the second model path.
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}

		// アイドル、歩行、戦闘態勢待機
		List<string> mpa = unit.Card.GetMotionPathArea();
		paths.AddRange(mpa);

		// Waits until LoadAsync finishes, with the manager as owner and no completion callback.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}

	// 宿
	public IEnumerator LoadUnitsInn()
	{
		// Loads the deck leader with the area set through LoadUnitForArea. The inn-scene set for a
		// list of units comes from LoadUnitsForInn.
		yield return StartCoroutine (LoadUnitForArea (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit));
	}

	public IEnumerator LoadUnitsForInn(List<UnitModel.Param> units)
	{
		// For each unit, the icon, icon mask and inn model are always added, while weapon and
		// motion paths are added only when not already listed. The join voice and both attack
		// voices are added for every unit.
		List<string> paths = new List<string>();
		foreach (var unit in units)
		{
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(unit.Card.cardId));
			paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Inn));
			string wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, false);
			// Units can carry the same weapon, so a weapon path is checked against the list before
			// it is added.
			if (!paths.Contains(wp)) paths.Add(wp);
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, true);
				if (!paths.Contains(wp)) paths.Add(wp);
			}

			// モーション
			List<string> motions = unit.Card.GetMotionPathInn();
			foreach (string m in motions)
			{
				if (paths.Contains(m)) continue;
				paths.Add(m);
			}
			
			// Voice paths are not checked for duplicates, so a card that appears twice requests
			// its voices twice.
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Join));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack1));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack2));
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}
	
	// 個別装備
	public IEnumerator LoadUnitForEquip(UnitModel.Param unit)
	{
		// Same layout as LoadUnitForArea, with the equip model and equip idle motions.
		List<string> paths = new List<string>();
		paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Equip));
		
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		
		// アイドル
		paths.AddRange(unit.Card.GetMotionPathEquip());
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}
	
	// チーム編成
	public IEnumerator LoadUnitsTeamEdit(List<UnitModel.Param> units, UnityEngine.Object owner = null)
	{
		// Team edit set, with weapons and motions deduplicated across units.
		List<string> paths = new List<string>();
		foreach (var unit in units)
		{
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(unit.Card.cardId));
			paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.TeamEdit));
			string wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, false);
			if (!paths.Contains(wp)) paths.Add(wp);
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, true);
				if (!paths.Contains(wp)) paths.Add(wp);
			}

			// アイドル
			List<string> pt = unit.Card.GetMotionPathsTeamEdit();
			foreach (string p in pt)
			{
				if (paths.Contains(p)) continue;
				paths.Add(p);
			}
		}
		
		// The owner falls back to the manager here instead of in the parameter list, because a
		// default parameter must be a constant and cannot be this.
		if (owner == null) owner = this;
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, owner, null, true, false));
	}
	
	//　錬成
	public IEnumerator LoadUnitForSoulBoard(UnitModel.Param unit)
	{
		// Soul board set for one unit, with the same layout as the equip set.
		List<string> paths = new List<string>();
		paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.SoulBoard));
		
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		
		// アイドル
		paths.AddRange(unit.Card.GetMotionPathsSoulBoard());
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}

	// ガチャ
	public IEnumerator LoadUnitsCharaGacha(List<UnitModel.Param> units, bool isMulti)
	{
		// Uses the bust image instead of icons and adds the join voice. Only motions are
		// deduplicated, so a repeated weapon is requested again. isMulti is passed to the card to
		// choose its gacha motion list.
		List<string> paths = new List<string>();
		foreach (var unit in units)
		{
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, unit.Card.cardId));
			paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Gacha));
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
			}
			
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Join));

			// モーション
			List<string> motions = unit.Card.GetMotionPathsCharaGacha(isMulti);
			foreach (string m in motions)
			{
				if (paths.Contains(m)) continue;
				paths.Add(m);
			}
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}
	
	// ガチャ結果
	public IEnumerator LoadUnitsForGachaResult(List<UnitModel.Param> units)
	{
		// Uses the default weapon for each unit's weapon type instead of the unit's own weapon.
		// Weapons and motions are deduplicated across units.
		List<string> paths = new List<string>();
		foreach (var unit in units)
		{
			paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Gacha));
			string wp = WeaponModel.GetModelPath(WeaponModel.GetDefaultWeapon(unit.Card.WeaponType).weaponId, false);
			if (!paths.Contains(wp)) paths.Add(wp);
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				wp = WeaponModel.GetModelPath(WeaponModel.GetDefaultWeapon(unit.Card.WeaponType).weaponId, true);
				if (!paths.Contains(wp)) paths.Add(wp);
			}

			// モーション
			List<string> motions = unit.Card.GetMotionPathsGachaResult();
			foreach (string m in motions)
			{
				if (paths.Contains(m)) continue;
				paths.Add(m);
			}
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}
	

	public IEnumerator LoadUnitsForInGame(List<UnitModel.Param> units)
	{
		// In-game set per unit: icon, mask, the bust image unless low memory mode is on, the
		// in-game model, weapons, and card and weapon motions. With SE loading on it adds twelve
		// voices, plus the bath voice when the stage has hot springs. Nothing is deduplicated.
		List<string> paths = new List<string>();
		foreach (var unit in units)
		{
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(unit.Card.cardId));
			if (!Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode)
			{
				paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, unit.Card.cardId));
			}

			paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.InGame));

			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
			}

			// 待機モーション
			paths.AddRange(unit.Card.GetMotionPathInGame());
			paths.AddRange(unit.Weapon.GetMotionPathInGame());

			if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad) {
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack1));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack2));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Appear));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Damage1));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Damage2));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Damage3));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Die));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Rest));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Return));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Skill));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Start));
				paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Win));
				if (Singleton<InGameManager>.I.existHotSprings) {
					paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Bath));
				}
			}
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}
	
	// ヘルパー
	public IEnumerator LoadAsyncFriendUnit()
	{
		// Stops at once when no helper is set. Otherwise it requests the same in-game set as a
		// hand unit for the helper's card and weapon, without the bust image.
		if (Singleton<GlobalDataManager>.I.m_Helper == null) {
			yield break;
		}
		
		CardModel.Param card = Singleton<GlobalDataManager>.I.m_Helper.Card;
		
		List<string> paths = new List<string>();
		
		paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
		paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
		paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));
		
		paths.Add(WeaponModel.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId, false));
		// The dual-sword test reads the helper weapon's own type, whereas the hand unit loaders
		// read the card's weapon type.
		if (Singleton<GlobalDataManager>.I.m_Helper.Weapon.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add(WeaponModel.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId, true));
		}
		
		paths.AddRange(card.GetMotionPathInGame());
		WeaponModel.Param weapon = Singleton<GlobalDataManager>.I.m_Helper.Weapon;
		paths.AddRange(weapon.GetMotionPathInGame());
		
		if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad) {
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Start));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win));
			if (Singleton<InGameManager>.I.existHotSprings) {
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Bath));
			}
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}
	
	// マルチロビー
	public IEnumerator LoadUnitForPortalLobby(UnitModel.Param unit)
	{
		List<string> paths = new List<string>();
		paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Portal));
		
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}

		if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad) {
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet1));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet2));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet3));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet4));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet5));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Happy));
		}

		// アイドル、パーティーメンバー
		paths.AddRange(unit.Card.GetMotionPathsPortalLobby());
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
	}

	// マルチ参加者
	public IEnumerator LoadAsyncPortalUnit()
	{
		// Collects the in-game set for each client's single UnitParam, adding emotion motions.
		// With SE loading on it adds nineteen voices, the combat ones plus greetings, happy and
		// sad, and bath on hot-spring stages.
		List<string> paths = new List<string>();
		foreach (var info in Singleton<CoopManager>.I.ClientList)
		{
			// Null client entries are skipped.
			if (info == null) continue;
			var card = info.UnitParam.Card;

			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

			paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));
			
			paths.Add(WeaponModel.GetModelPath(info.UnitParam.Weapon.weaponId, false));
			if (info.UnitParam.Weapon.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add(WeaponModel.GetModelPath(info.UnitParam.Weapon.weaponId, true));
			}
			
			paths.AddRange(card.GetMotionPathInGame());
			WeaponModel.Param weapon = info.UnitParam.Weapon;
			paths.AddRange(weapon.GetMotionPathInGame());

			paths.AddRange(card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame));

			if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad) {
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Start));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Sad));
				if (Singleton<InGameManager>.I.existHotSprings) {
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Bath));
				}
			}
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));

	}

	// インゲーム
	public IEnumerator LoadAsyncCoop2pUnit()
	{
		// Same set as LoadAsyncPortalUnit, but it walks every unit in each client's UnitParams
		// list and tests dual swords by the card's weapon type.
		List<string> paths = new List<string>();
		foreach (var info in Singleton<CoopManager>.I.ClientList)
		{
			if (info == null) continue;
			foreach (var unit in info.UnitParams)
			{
				var card = unit.Card;

				paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
				paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
				paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));
				
				paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
				if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
					paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
				}
				
				paths.AddRange(card.GetMotionPathInGame());
				WeaponModel.Param weapon = unit.Weapon;
				paths.AddRange(weapon.GetMotionPathInGame());

				paths.AddRange(card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame));

				if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad) {
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Start));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Sad));
					if (Singleton<InGameManager>.I.existHotSprings) {
						paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Bath));
					}
				}
			}
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false));
		
	}

	public IEnumerator LoadJoinCardModels(List<CardModel.Param> cards, System.Action onComplete)
	{
		// Join set for cards without a unit: icon, mask, portal model, the default weapon for the
		// card's weapon type, and join motions.
		List<string> paths = new List<string>();
		foreach (CardModel.Param card in cards) {
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
			paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Portal));
			WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
			paths.Add(WeaponModel.GetModelPath(defaultWeapon.weaponId, false));
			if (defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add(WeaponModel.GetModelPath(defaultWeapon.weaponId, true));
			}
			paths.AddRange(card.GetMotionPathsJoin());
		}

		// The callback ignores the AssetsModel result and only forwards completion; a null
		// onComplete is skipped.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel r) {
			if(onComplete != null) onComplete();
		}, true, false));
	}
	
	//　進化先素体のロード
	public IEnumerator LoadEvolCardModels(List<CardModel.Param> cards, System.Action onComplete)
	{
		// Like LoadJoinCardModels, but with the evolution model and the card's full voice path
		// list instead of motions.
		List<string> paths = new List<string>();
		foreach (CardModel.Param card in cards) {
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
			paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Evolu));
			WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
			paths.Add(WeaponModel.GetModelPath(defaultWeapon.weaponId, false));
			if (defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add(WeaponModel.GetModelPath(defaultWeapon.weaponId, true));
			}
			paths.AddRange(SoundManager.GetAssetVoicePaths(card.cardId));
		}

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel r) {
			if(onComplete != null) onComplete();
		}, true, false));
	}
	
	// タウン
	public IEnumerator LoadTownCardModels(List<CardModel.Param> cards, System.Action onComplete = null)
	{
		// Town set: icon, mask, town model, town and emotion motions without duplicates, and the
		// greeting and happy voices. No weapon path is requested.
		List<string> paths = new List<string>();
		foreach (CardModel.Param card in cards) {
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
			paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Town));
			
			List<string> motions = card.GetMotionPathsForTown();
			foreach (string m in motions)
			{
				if (paths.Contains(m)) continue;
				paths.Add(m);
			}
			
			motions = card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.Town);
			foreach (string m in motions)
			{
				if (paths.Contains(m)) continue;
				paths.Add(m);
			}

			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
		}
		
		// onComplete is optional here and is only called when given.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel r) {
			if(onComplete != null) onComplete();
		}, true, false));
	}
	
	//　進化演出用
	public IEnumerator LoadEvolutionMotion(CardModel.Param player, CardModel.Param evolution_card)
	{
		// Loads the current card's player-side evolution motions and the target card's evolution
		// motions, leaving LoadAsync's other arguments at their defaults.
		List<string> paths = new List<string>();
		
		paths.AddRange(player.GetMotionPathsForEvolutionPlayer());
		paths.AddRange(evolution_card.GetMotionPathsForEvolution());
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	//　2次進化演出用
	public IEnumerator LoadSecondEvolvMotion(CardModel.Param evolCard)
	{
		// Second evolution motions for the given card only.
		List<string> paths = new List<string>();
		paths.AddRange(evolCard.GetMotionPathsForSecondEvolution());
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	public void RequestLoadGachaAllChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine and returns at once; completion is reported only through
		// onComplete.
		StartCoroutine(LoadGachaAllChara(gacha, onComplete));
	}

	public IEnumerator LoadGachaAllChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// Loads a preview set for every advertised card across all of the gacha's masters. The
		// bust path serves as the duplicate key. The first time a card id appears, its bust, gacha
		// model, default weapon and preview motions are added, while the appear voice is added for
		// every occurrence.
		List<string> paths = new List<string>();
		foreach (GachaMaster gm in gacha.gachaMasterList)
		{
			foreach (GachaMaster.CardAd c in gm.cardAds)
			{
				string p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId);
				if (!paths.Contains(p))
				{
					paths.Add(p);
					paths.Add(CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha));
					WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(c.WeaponType());
					paths.Add(WeaponModel.GetModelPath(defaultWeapon.weaponId, false));
					if (defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword) {
						paths.Add(WeaponModel.GetModelPath(defaultWeapon.weaponId, true));
					}
					// A throwaway card is built only to ask for preview motion paths. Its motion
					// type is the ten-million digit: card id 31234567 gives 31234567 / 10000000 =
					// 3, and 3 % 10 = 3.
					CardModel.Param cmp = new CardModel.Param();
					cmp.cardId = c.cId;
					cmp.motionType = (XorInt)((cmp.cardId / 10000000) % 10);
					paths.AddRange(cmp.GetMotionPathsGachaPreview());
				}
				paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Appear));
			}
		}
		
		// Here the caller's callback receives the AssetsModel directly.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, onComplete, true, false));
	}
	
	public void RequestLoadGachaFirstChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		StartCoroutine(LoadGachaFirstChara(gacha, onComplete));
	}

	public IEnumerator LoadGachaFirstChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// Loads only the first card ad of each master and skips masters with no ads. No weapon or
		// motion path is requested.
		List<string> paths = new List<string>();
		foreach (GachaMaster gm in gacha.gachaMasterList)
		{
			if (gm.cardAds.Count > 0)
			{
				GachaMaster.CardAd c = gm.cardAds[0];
				{
					string p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId);
					if (!paths.Contains(p))
					{
						paths.Add(p);
						paths.Add(CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha));
					}
					paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Appear));
				}
			}
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, onComplete, true, false));
	}
	
	public void RequestLoadGachaChara(int cardId, System.Action<AssetsModel> onComplete)
	{
		StartCoroutine(LoadGachaChara(cardId, onComplete));
	}

	public IEnumerator LoadGachaChara(int cardId, System.Action<AssetsModel> onComplete)
	{
		// Bust image, gacha model and appear voice for a single card id.
		List<string> paths = new List<string>();
		paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, cardId));
		paths.Add(CardModel.Param.GetModelPath(cardId, CardModel.Param.JobStyleScene.Gacha));
		paths.Add(SoundManager.GetAssetVoicePath(cardId, SoundManager.VoiceType.Appear));
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, onComplete, true, false));
	}
	
	public IEnumerator LoadCarpenter()
	{
		// Waits for the monster 80 motions first, then loads the monster 80 model, so the two
		// loads run one after the other.
		List<string> paths = new List<string>();
		
		// 大工
		paths.Add(AssetModel.Monster.GetAssetPath(80));
		yield return StartCoroutine(LoadAsyncMonsterAnimations(80));
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	// 討伐用人型モンスターをロード
	public IEnumerator LoadMotionsEnemyHuman(int monsterId)
	{
		// Reuses the card motion rules for a human enemy by building a card from its monster table
		// entry. The card id is the model id, the combo count is one, and the motion type is the
		// ten-million digit. The first four skills go in order to asId1, asId2, asExtId1 and
		// asExtId2. The monster id must be in MonsterTable, since it is indexed directly.
		List<string> paths = new List<string>();
		
		MonsterTable.Data monsterData = MonsterTable.Datas[monsterId];
		int modelId = monsterData.modelId;
		
		CardModel.Param card = new CardModel.Param();
		card.cardId = modelId;
		card.comboNum = 1;
		card.motionType = (XorInt)((card.cardId / 10000000) % 10);
		
		// スキル毎に設定する
		if (monsterData.skills.Count > 0) card.asId1 = monsterData.skills[0];
		if (monsterData.skills.Count > 1) card.asId2 = monsterData.skills[1];
		if (monsterData.skills.Count >	2) card.asExtId1 = monsterData.skills[2];
		if (monsterData.skills.Count >	3) card.asExtId2 = monsterData.skills[3];
		
		paths.AddRange(card.GetMotionPathInGame());
		
		
		// 特殊モデルは座りモーションも読み込む
		if (modelId == 20600000) {
			paths.Add(card.GetMotionPathEventSitting());
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	public IEnumerator LoadAsyncMonsterAnimations(int monsterId)
	{
		// Turns each motion name registered for the monster into its anm_-prefixed asset path and
		// drops duplicates. Unlike SetupMonsterMotion, it indexes the motion table directly, so
		// the id must have an entry.
		List<string> paths = new List<string>();
		
		foreach (string name in Singleton<GlobalDataManager>.I.monsterMotions[monsterId])
		{
			string path = AssetModel.Monster.GetMotionAssetPath(monsterId, "anm_" + name);
			if (!paths.Contains(path)) paths.Add(path);
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	public UnityEngine.Object LoadPlayerPrefab(int modelId, CardModel.Param.JobStyleScene scene)
	{
		// Synchronous lookup of the body model for a model id and scene. CreatePlayer and
		// PopTownCharacter treat a null result as a failed spawn.
		string path = CardModel.Param.GetModelPath(modelId, scene);
		UnityEngine.Object obj = Singleton<ResourceManager>.I.Load(path);
		return obj;
	}
}
