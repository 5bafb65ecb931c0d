/*
 * Drives equipment editing and the 3D characters on the inn screen. ShowWeaponEdit opens a weapon
 * list and an accessory list on one character model, and the two lists hand control back and
 * forth. Each change goes to the server through RequestWeaponUpdate or RequestAttachmentUpdate,
 * which replace the player's decks on success and offer a retry or the Fatal scene on other
 * errors. After a weapon change, LoadCharacterWeapon reloads the weapon's model assets and
 * re-equips the matching inn character. LoadAsyncCharacter first syncs the m_InnCharacterInfos
 * slots with the hand units and destroys stale models, then a coroutine spawns players for the
 * empty slots, and the remaining helpers walk, turn and animate them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Inn : UIController {

	private void ShowWeaponEdit(UnitModel.Param unit, Action onClose = null)
	{
		// editUnit is captured by every callback below, so all of them compare against and update
		// this one unit object.
		UnitModel.Param editUnit = unit;
		UI_WeaponEditList weaponEditList = m_InnWeaponEditList;
		UI_AccessoryEquipList accessoryEditList = m_AccessoryEquipList;
		weaponEditList.gameObject.SetActive( true );
		// The candidates are the player's stock weapons whose type matches the weapon type of the
		// unit's card.
		IEnumerable<WeaponModel.Param> weaponQuery = from w in Singleton<GlobalDataManager>.I.m_Player.stockWeapons
		                                             where w.WeaponType == editUnit.Card.WeaponType
		                                             select w;
		List<WeaponModel.Param> sourceWeapons = weaponQuery.ToList();
		IEnumerable<WeaponModel.Param> defaultWeapons = from w in Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons
		                                                where w.WeaponType == editUnit.Card.WeaponType
		                                                select w;
		// Only the first default weapon of that type is put at the head of the list. If none
		// matches, the list holds stock weapons only.
		WeaponModel.Param defaultWeapon = defaultWeapons.FirstOrDefault();
		if(defaultWeapon != null) {
			sourceWeapons.Insert( 0, defaultWeapon );
		}
		// Collects, across all decks, every unit whose UwId is not "0" and hands them to the list
		// as units that already hold a weapon. A unit that sits in several decks is added once per
		// deck.
		List<UnitModel.Param> equipmentsWeapon = new List<UnitModel.Param>();
		Singleton<GlobalDataManager>.I.m_Player.decks.ForEach( delegate (DeckModel.Param deck) {
			var query = from u in deck.units
			            where "0" != u.UwId
			            select u;
			equipmentsWeapon.AddRange( query );
		});
		weaponEditList.cameraPlayer = this.InnPlayerCamera;
		weaponEditList.Open( sourceWeapons, Vector3.zero, equipmentsWeapon, editUnit);

		// Scene-change hook. It replaces the close handler of whichever list is active with one
		// that saves the pending choice and then calls oncomplete, and it cancels that list so the
		// handler fires. oncomplete runs when nothing changed, on server success, and on the
		// OK-dialog error path.
		Singleton<OutGameManager>.I.m_OnChangeScene = delegate(System.Action oncomplete) {
			if(weaponEditList.gameObject.activeSelf) {
				weaponEditList.m_OnClose = delegate (WeaponModel.Param weapon) {
					// A change counts only when a weapon was picked and its uwId differs from the
					// one the unit holds. A null weapon means the list was cancelled.
					bool bUpdate = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
					if(bUpdate == true) {
						DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
						sendParam.ueid = editUnit.ueId;
						sendParam.uwid = weapon.uwId;
						RequestWeaponUpdate( sendParam, () => { oncomplete(); }, () => { oncomplete(); } );
					}
					else
					{
						oncomplete();
					}
				};
				weaponEditList.OnCancelEvent();
			}
			else {
				accessoryEditList.m_OnClose = delegate(AccessoryModel.Param accessory) {
					bool bUpdate = accessory != null && accessory.uaId != editUnit.Accessory.uaId;
					if(bUpdate == true) {
						DeckUpdateAttachmentSendParam sendParam = new DeckUpdateAttachmentSendParam();
						sendParam.ueid = editUnit.ueId;
						sendParam.uaid = accessory.uaId;
						RequestAttachmentUpdate( sendParam, () => { oncomplete(); }, () => { oncomplete(); } );
					}
					else
					{
						oncomplete();
					}
				};
				accessoryEditList.ChancelEvent();
			}
		};

		weaponEditList.m_OnClose = delegate (WeaponModel.Param weapon) {
			// Clearing the hook first keeps a later scene change from replacing this handler while
			// its request is still running.
			Singleton<OutGameManager>.I.m_OnChangeScene = null;
			bool bUpdate = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
			// isChangedSub is decided before the request because a successful request replaces the
			// decks. It is true when the chosen weapon is already held by a hand unit of the
			// current deck.
			bool isChangedSub = false;
			if(bUpdate == true) {
				foreach(UnitModel.Param u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
					if(u.Weapon.uwId == weapon.uwId) {
						isChangedSub = true;
						break;
					}
				}
			}
			if(bUpdate == true) {
				DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
				sendParam.ueid = editUnit.ueId;
				sendParam.uwid = weapon.uwId;
				// The snatched unit is read before the request. After the new weapon loads, that
				// unit is given the default weapon for the type, and onClose is passed to this
				// last load so it runs after the whole chain.
				var snatchedUnit = weaponEditList.GetSnatchedUnit();
				RequestWeaponUpdate( sendParam,
					delegate {
						// When the weapon came from another hand unit, every other hand unit
						// reloads u.Weapon, which is read from the decks the server just returned.
						if(isChangedSub == true) {
							foreach(UnitModel.Param u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
								if(u.Card.cId != editUnit.Card.cId) {
									LoadCharacterWeapon( u, u.Weapon );
								}
							}
						}

						LoadCharacterWeapon( editUnit, weapon, delegate {
							if(snatchedUnit == null) {
								if(onClose != null) {
									onClose();
								}
							}
							else {
								WeaponModel.Param snatchedUnitDefaultWeapon = WeaponModel.GetDefaultWeapon( weapon.WeaponType );
								LoadCharacterWeapon( snatchedUnit, snatchedUnitDefaultWeapon, onClose );
							}
						} );
					},
					onClose
				);
			}
			else if(onClose != null) {
				onClose();
			}
		};
		// Shows the accessory list on the weapon list's Player model at the origin, then hides the
		// weapon list.
		weaponEditList.m_OnSwitchAccessory = delegate {
			accessoryEditList.gameObject.SetActive( true );
			accessoryEditList.SetModelParent( weaponEditList.Player, Vector3.zero );
			accessoryEditList.Resume();
			weaponEditList.gameObject.SetActive( false );
		};
		// Saves a change without closing the list. Every branch (no change, request failure,
		// success) ends in m_OnSwitchAccessory.
		weaponEditList.m_OnUpdateWeapon = delegate (WeaponModel.Param weapon) {
			bool bUpdate = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
			if(bUpdate == true) {
				DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
				sendParam.ueid = editUnit.ueId;
				sendParam.uwid = weapon.uwId;
				RequestWeaponUpdate( sendParam,
					delegate {
						// update stock data.
						editUnit.Weapon = weapon;
						var snatchedUnit = weaponEditList.GetSnatchedUnit();
						LoadCharacterWeapon( editUnit, weapon, delegate {
							if(snatchedUnit == null) {
								weaponEditList.m_OnSwitchAccessory();
							}
							else {
								WeaponModel.Param snatchedUnitDefaultWeapon = WeaponModel.GetDefaultWeapon( weapon.WeaponType );
								LoadCharacterWeapon( snatchedUnit, snatchedUnitDefaultWeapon );
								weaponEditList.m_OnSwitchAccessory();
							}
							// The success branch of RequestWeaponUpdate leaves FrontalCollider on,
							// so this path turns it off once the weapon model has loaded.
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						} );
					},
					delegate {
						weaponEditList.m_OnSwitchAccessory();
					} );
			}
			else {
				weaponEditList.m_OnSwitchAccessory();
			}
		};
		accessoryEditList.m_CameraPlayer = InnPlayerCamera;
		accessoryEditList.Setup( editUnit );
		// Same rule as the weapon list's close handler. Success and the OK-dialog failure both go
		// to onClose, and no model is reloaded for an accessory change.
		accessoryEditList.m_OnClose = delegate(AccessoryModel.Param accessory) {
			Singleton<OutGameManager>.I.m_OnChangeScene = null;
			bool bUpdate = accessory != null && accessory.uaId != editUnit.Accessory.uaId;
			if(bUpdate == true) {
				DeckUpdateAttachmentSendParam sendParam = new DeckUpdateAttachmentSendParam();
				sendParam.ueid = editUnit.ueId;
				sendParam.uaid = accessory.uaId;
				var snatchedUnit = weaponEditList.GetSnatchedUnit();
				RequestAttachmentUpdate(sendParam, onClose, onClose);
			}
			else {
				if(onClose != null) onClose();
			}
		};
		// Mirror of m_OnSwitchAccessory: the weapon list takes over the accessory list's Player
		// model.
		accessoryEditList.m_OnSwitchWeapon = delegate {
			weaponEditList.gameObject.SetActive( true );
			weaponEditList.SetModelParent( accessoryEditList.Player, Vector3.zero );
			weaponEditList.Resume();
			accessoryEditList.gameObject.SetActive( false );
		};
		// After the server accepts the change, editUnit.Accessory is updated so later comparisons
		// use it. Every branch returns to the weapon list.
		accessoryEditList.m_OnUpdateAccessory = delegate (AccessoryModel.Param accessory) {
			bool bUpdate = accessory != null && accessory.uaId != editUnit.Accessory.uaId;
			if(bUpdate == true) {
				DeckUpdateAttachmentSendParam sendParam = new DeckUpdateAttachmentSendParam();
				sendParam.ueid = editUnit.ueId;
				sendParam.uaid = accessory.uaId;
				RequestAttachmentUpdate( sendParam,
					delegate {
						// update stock data.
						editUnit.Accessory = accessory;
						accessoryEditList.m_OnSwitchWeapon();
					},
					delegate {
						accessoryEditList.m_OnSwitchWeapon();
					} );
			}
			else {
				accessoryEditList.m_OnSwitchWeapon();
			}
		};

		// When DidCalledChangeScene is already set, the flag is cleared and the weapon list is
		// cancelled at once, which runs m_OnClose with the handlers wired above.
		if(DidCalledChangeScene) {
			DidCalledChangeScene = false;
			weaponEditList.OnCancelEvent();
		}
	}

	/// <summary>
	/// Finds the first inn slot whose unit holds a weapon with this uwId and reloads that unit.
	/// With no match nothing loads, but onClose still runs.
	/// </summary>
	private void LoadCharacterWeapon(WeaponModel.Param weapon, Action onClose = null)
	{
		var q = from i in m_InnCharacterInfos
		        where i.m_Unit != null && i.m_Unit.Weapon != null && i.m_Unit.Weapon.uwId == weapon.uwId
		        select i;
		var info = q.FirstOrDefault();

		if(info == null)
		{
			if(onClose != null) {
				onClose();
			}
			return;
		}
		LoadCharacterWeapon( info.m_Unit, weapon, onClose );
	}

	/// <summary>
	/// The slot is matched by ueId. When no slot shows the unit, the assets still load and onClose
	/// still runs, but no character changes. A load error offers Yes, which repeats this same call,
	/// or No, which goes to the Fatal scene.
	/// </summary>
	private void LoadCharacterWeapon(UnitModel.Param editUnit, WeaponModel.Param weapon, Action onClose = null)
	{
		var q = from i in m_InnCharacterInfos
		        where i.m_UeId == editUnit.ueId
		        select i;
		CharacterInfo info = q.FirstOrDefault();

		List<string> usedWeaponPaths = new List<string>();
		usedWeaponPaths.Add( WeaponModel.GetModelPath( weapon.weaponId, false ) );
		// A DoubleSword needs a second model path, the one from GetModelPath with true, in
		// addition to the first.
		if(weapon.WeaponType == Refer.WeaponType.DoubleSword)
		{
			usedWeaponPaths.Add( WeaponModel.GetModelPath( weapon.weaponId, true ) );
		}
		Singleton<ResourceManager>.I.Unload( usedWeaponPaths, this );
		StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( usedWeaponPaths, this, delegate (AssetsModel assets) {
			if(assets.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, assets.Error, delegate(Dialog.Result sel) {
					if(sel == Dialog.Result.Yes)
					{
						LoadCharacterWeapon( editUnit, weapon, onClose );
					}
					else
					{
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				});
				return;
			}
			if(info != null) {
				info.m_Character.CleanupWeapon();
				info.m_Character.SetupWeapon( weapon );
			}
			if(onClose != null) {
				onClose();
			}
		}, true, false, true ));
	}

	/// <summary>
	/// Sends the equip change with FrontalCollider on. Deck-rule errors show an OK dialog, clear
	/// the collider and call onFailed. Success replaces stock cards, decks and status, refreshes
	/// the decks and calls onComplete with the collider still on. Any other error asks Yes/No: Yes
	/// re-sends the same params and No goes to the Fatal scene.
	/// </summary>
	private void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, Action onComplete, Action onFailed)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>( DeckUpdateEquipmentModel.URL, sendParam, delegate(DeckUpdateEquipmentModel ret) {
			switch(ret.Error)
			{
			case App.Network.Error.ERR_DECK_NO_SET_CARD:
			case App.Network.Error.ERR_DECK_NO_SET_WEAPON:
			case App.Network.Error.ERR_DECK_EXCLUSIVE_USE_WEAPON:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, delegate(Dialog.Result s) {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					onFailed();
				});
				break;

			case App.Network.Error.None:
				Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
				Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				// The status carries the tutorial's step, which the tutorial's equip moves on.
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				if(onComplete != null) {
					onComplete();
				}
				break;

			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s) {
					if(s == Dialog.Result.Yes)
					{
						RequestWeaponUpdate(sendParam, onComplete, onFailed);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				});
				break;
			}
		}, string.Empty );
	}

	/// <summary>
	/// Same shape as RequestWeaponUpdate, with three differences. ERR_DECK_EXCLUSIVE_USE_WEAPON
	/// falls into the retry dialog, success clears the collider itself, and only the decks are
	/// replaced.
	/// </summary>
	private void RequestAttachmentUpdate(DeckUpdateAttachmentSendParam sendParam, Action onComplete, Action onFailed)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<DeckUpdateAttachmentSendParam, DeckUpdateAttachmentModel>( DeckUpdateAttachmentModel.URL, sendParam, delegate(DeckUpdateAttachmentModel ret) {
			switch(ret.Error)
			{
			case App.Network.Error.ERR_DECK_NO_SET_CARD:
			case App.Network.Error.ERR_DECK_NO_SET_WEAPON:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, delegate(Dialog.Result s) {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					onFailed();
				});
				break;

			case App.Network.Error.None:
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				if(onComplete != null) {
					onComplete();
				}
				break;

			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s) {
					if(s == Dialog.Result.Yes)
					{
						RequestAttachmentUpdate(sendParam, onComplete, onFailed);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				});
				break;
			}
		}, string.Empty );
	}

	private void ShowEnhanceTree(UnitModel.Param unit, Action onClose = null)
	{
		StartCoroutine( this.ShowEnhanceTree_Impl( unit, onClose ) );
	}

	/// <summary>
	/// Waits for the soul-board assets, then parents a fresh player to this UI at the origin with
	/// unit scale. The wrapped callback destroys that player before calling onClose.
	/// </summary>
	private IEnumerator ShowEnhanceTree_Impl(UnitModel.Param unit, Action onClose = null)
	{
		yield return StartCoroutine( Singleton<CharacterManager>.I.LoadUnitForSoulBoard( unit ) );
		Player chara = Singleton<CharacterManager>.I.PopSoulBoardPlayer( unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer( "Player" ) );
		chara.transform.parent = transform;
		chara.transform.localScale = Vector3.one;
		chara.transform.localPosition = Vector3.zero;
		chara.transform.localRotation = Quaternion.identity;
		Action enhanceTreeCloseCallback = delegate() {
			Destroy(chara.gameObject);
			if(onClose != null) onClose();
		};

		ShowEnhanceTree(chara, unit, enhanceTreeCloseCallback);
	}

	/// <summary>
	/// Any tree still open is destroyed first. The active states of InnBG and m_PlaceInnTop are
	/// recorded before both are hidden, and the close handler restores exactly those states rather
	/// than forcing them on.
	/// </summary>
	private void ShowEnhanceTree(Player chara, UnitModel.Param unit, Action onClose = null) {
		if(m_UnitEnhanceTree != null) {
			UI_UnitEnhanceTree.Destroy(m_UnitEnhanceTree.gameObject);
			m_UnitEnhanceTree = null;
		}
		bool isActiveInnBG = InnBG.activeSelf;
		bool isActivePlaceInnTop = m_PlaceInnTop.activeSelf;
		InnBG.SetActive( false );
		m_PlaceInnTop.SetActive( false );

		GameObject obj = GameObject.Instantiate( Resources.Load( "UI/Prefabs/SoulBoard/UI_UnitEnhanceTree" ) ) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.zero;
		obj.transform.localPosition = new Vector3( 0f, -1500f, 0f );
		m_UnitEnhanceTree = obj.GetComponent<UI_UnitEnhanceTree>();

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		m_UnitEnhanceTree.m_OnClose = delegate() {
			InnBG.SetActive( isActiveInnBG );
			m_PlaceInnTop.SetActive( isActivePlaceInnTop );
			// Each inn character restarts its current animation, since the characters were left in
			// the background while the tree was open.
			foreach(CharacterInfo i in m_InnCharacterInfos) {
				if(i.m_Character != null) {
					Motion.ResetAnimation( i.m_Character.animation, i.m_Character.currentAnimationName );
				}
			}

			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			SetupLight();

			// Refreshes the bar's level label from the tree's unit so it shows the card level as
			// the tree left it.
			m_InnUnitBar.LvLabel.text = m_UnitEnhanceTree.m_Unit.Card.level.ToString();

			UI_UnitEnhanceTree.Destroy( m_UnitEnhanceTree.gameObject );
			if ( onClose!= null) onClose();
		};
		// The soul-board start tutorial flag is written only while the soul-board tutorial is
		// unfinished and the flag is not yet set.
		if(!Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd() &&
			!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("unit_soulboard_start")) {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "unit_soulboard_start" );
		}
		m_UnitEnhanceTree.Open( chara, unit );
	}

	private void ShowWeaponEnhanceDetaill() {

	}

	/// <summary>
	/// Tweens the slot's parent to pos in local space under the name "walk". A time of 0 moves at
	/// m_TestCharacterWalkSpeed, and any other value sets the duration. A move shorter than
	/// float.Epsilon returns before any tween starts.
	/// </summary>
	private void WalkCharacter(CharacterInfo info, Vector3 pos, float time = 0f)
	{
		if(info == null)
		{
			return;
		}
		var target = info.m_CharacterParent;
		Vector3 oldPosition = target.transform.localPosition;
		if((pos - oldPosition).magnitude < float.Epsilon)
		{
			return;
		}
		Action onStart = delegate() {
			if(info.m_Character != null) {
				Motion.CrossFadeRun(info.m_Character.animation, (int)info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
			}
		};
		Action onUpdate = delegate() {
			// Faces the character along the step taken since the last update. Example: a step
			// along +z gives Atan2 of 90°, and 90 − 90 = 0, so the character faces forward. A step
			// along +x gives 0 − 90 = −90 about the down axis, so the character turns toward +x.
			Vector3 move = target.transform.localPosition - oldPosition;
			if(move.sqrMagnitude <= 0f) {
				return;
			}
			float rad = Mathf.Atan2( move.z, move.x );
			float angle = rad * Mathf.Rad2Deg;
			float resultAngle = angle - 90;
			if(info.m_Character != null) {
				info.m_Character.TargetRotate = Quaternion.AngleAxis( resultAngle, Vector3.down );
			}

			oldPosition = target.transform.localPosition;
		};
		Action onComplete = delegate() {
			// On arrival the character faces angle 0, switches to the idle motion for its
			// placement, and is snapped exactly onto pos.
			int angle = 0;
			if(info.m_Character != null) {
				info.m_Character.TargetRotate = Quaternion.AngleAxis( angle, Vector3.down );
				Motion.CrossFadeIdleForInn(info.m_PlacementIndex, info.m_Character.animation, (int)info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
			}

			target.transform.localPosition = pos;
		};
		if(time == 0f) {
			iTween.MoveTo(target.gameObject, iTween.Hash(
				"name",			"walk",
				"position",		pos,
				"speed",		m_TestCharacterWalkSpeed,
				"islocal",		true,
				"movetopath",	false,
				"easetype",		iTween.EaseType.linear,
				"onstart",		onStart,
				"onupdate",		onUpdate,
				"oncomplete",	onComplete
			));
		}
		else {
			iTween.MoveTo(target.gameObject, iTween.Hash(
				"name",			"walk",
				"position",		pos,
				"time",			time,
				"islocal",		true,
				"movetopath",	false,
				"easetype",		iTween.EaseType.linear,
				"onstart",		onStart,
				"onupdate",		onUpdate,
				"oncomplete",	onComplete
			));
		}
	}

	/// <summary>
	/// Reports walking when any iTween component on the player's own GameObject has the name
	/// "walk".
	/// </summary>
	private bool IsWalkingCharacter(Player player) {
		List<iTween> tweens = new List<iTween>( player.gameObject.GetComponents<iTween>() );
		foreach(iTween t in tweens) {
			if(t._name == "walk") {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the character at placement 0 turns. The rotation is multiplied into TargetRotate, so
	/// repeated calls add up.
	/// </summary>
	private void CharacterRotate(float angle)
	{
		CharacterInfo info = GetCharacterInfoByPlacementIndex( 0 );
		if(info == null || info.m_Character == null) {
			return;
		}
		var rotation = Quaternion.AngleAxis( angle, Vector3.down );
		info.m_Character.TargetRotate *= rotation;
	}

	// 感情表現.
	private void CharacterEmotion(int placementIndex)
	{
		// Only a character in the idle state reacts. Range(0, 100) returns 0–99, so values 50–99
		// pick In1 and 0–49 pick In0, an even split.
		CharacterInfo info = GetCharacterInfoByPlacementIndex( placementIndex );
		if(info == null) {
			return;
		}
		if(info.m_Character == null) {
			return;
		}
		if(!(info.m_Character.StateContext.CurrentState is CharacterStateIdle)) {
			return;
		}
		Singleton<SoundManager>.I.PlayVoice( info.m_Character.unit.Card.cardId, UnityEngine.Random.Range( 0, 100 ) >= 50 ? SoundManager.VoiceType.In1 : SoundManager.VoiceType.In0 );
		info.m_Character.PlayMotionSwing();
	}

	private void PlayAnimation(Animation anim, string clipName, Action onComplete)
	{
		StartCoroutine( PlayAnimation_Impl( anim, clipName, onComplete ) );
	}

	private IEnumerator PlayAnimation_Impl(Animation anim, string clipName, Action onComplete)
	{
		anim.Play( clipName );
		// Polls once per frame end until the clip stops or the Animation is destroyed, then calls
		// onComplete.
		while(anim != null && anim.isPlaying) {
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}

	private CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		int index = GetCharacterInfoIndexByPlacementIndex( placementIndex );
		if(index < 0) {
			return null;
		}
		return m_InnCharacterInfos[index];
	}

	/// <summary>
	/// Returns the list position of the first info with this placement index, or −1 when none has
	/// it.
	/// </summary>
	private int GetCharacterInfoIndexByPlacementIndex(int placementIndex)
	{
		foreach(var i in m_InnCharacterInfos.Select((v, i) => new {v, i})) {
			if(i.v.m_PlacementIndex == placementIndex) {
				return i.i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Slot i takes units[i] and keeps its model only if both ueId and inn model path still match.
	/// Slots past units.Count are emptied; for example, 3 units and 4 slots clear slot 3.
	/// m_LastHandUnitUeIds is rebuilt in unit order.
	/// </summary>
	public void LoadAsyncCharacter(List<UnitModel.Param> units, Action onComplete = null)
	{
		m_LastHandUnitUeIds.Clear();
		foreach(UnitModel.Param u in units) {
			m_LastHandUnitUeIds.Add( u.ueId );
		}

		for(int i = 0; i < m_InnCharacterInfos.Count; ++i) {
			CharacterInfo info = m_InnCharacterInfos[i];
			if(i < units.Count) {
				UnitModel.Param updateUnit = units[i];
				string newModelPath = updateUnit.Card.GetModelPath( CardModel.Param.JobStyleScene.Inn );
				if(info.m_UeId != updateUnit.ueId || info.m_ModelPath != newModelPath) {
					if(info.m_Character != null) {
						UI_Inn.Destroy( info.m_Character.gameObject );
						info.m_Character = null;
					}
					info.m_UeId = updateUnit.ueId;
					info.m_ModelPath = newModelPath;
				}
			}
			else {
				if(info.m_Character != null) {
					UI_Inn.Destroy( info.m_Character.gameObject );
					info.m_Character = null;
				}
				info.m_UeId = string.Empty;
				info.m_ModelPath = string.Empty;
			}
		}
		StartCoroutine( LoadAsyncCharacter_Impl( units, onComplete ) );
	}

	/// <summary>
	/// After the hand units load, a player is spawned for each slot that has a unit but no
	/// character. Each one is scaled by 6, given a trigger capsule, and started on its placement
	/// idle only if its current animation isn't already playing. The method waits three frame ends
	/// before calling onComplete.
	/// </summary>
	private IEnumerator LoadAsyncCharacter_Impl(List<UnitModel.Param> units, Action onComplete)
	{
		yield return StartCoroutine( Singleton<CharacterManager>.I.LoadAsyncHandUnits() );

		for(int i = 0; i < m_InnCharacterInfos.Count; ++i) {
			CharacterInfo info = m_InnCharacterInfos[i];
			UnitModel.Param unit = info.m_Unit;
			if(info.m_Character == null && unit != null) {
				Player player = Singleton<CharacterManager>.I.PopInnCharacter( unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer( "Player" ) );
				info.m_Character = player;
				info.m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;
				player.transform.parent = info.m_CharacterParent.transform;
				player.transform.localPosition = Vector3.zero;
				player.transform.localRotation = Quaternion.identity;
				player.transform.localScale = new Vector3( 6, 6, 6 );
				player.ShadowRoot.SetActive( true );

				CapsuleCollider cc = player.gameObject.AddComponent<CapsuleCollider>();
				cc.isTrigger = true;
				cc.height = 1f;
				cc.radius = 0.2f;
				cc.center = new Vector3(0f, 0.5f, 0f);

				if(!Motion.IsPlaying( player.animation, player.currentAnimationName )) {
					Motion.PlayIdleForInn( info.m_PlacementIndex, player.animation, (int)player.unit.Card.motionType, player.EquipWeapon.type, player.jobStyleScene, ref player.currentAnimationName );
				}
			}
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if(onComplete != null) {
			onComplete();
		}
	}

	public void SetOverAll(bool isActiveOverAll)
	{
		m_OverAll.gameObject.SetActive( isActiveOverAll );
	}

	public void LoadAsyncBG()
	{
		// The coroutine is started on the OutGameManager instance rather than this component, so
		// its lifetime follows that object.
		Singleton<OutGameManager>.I.StartCoroutine( LoadAsyncBG_Impl() );
	}
}
