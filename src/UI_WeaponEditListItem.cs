/*
 * A list cell for one weapon: Open binds a weapon and its enabled state, then draws the rarity
 * stars, frame, type icon, favourite marker and info label. The weapon texture loads
 * asynchronously when a collider named "Collider Cull" enters the trigger. m_LastPath records
 * which path is loaded, so the same image is not loaded twice and the previous one is released
 * through ResourceManager. OnButton ignores clicks until the load callback sets m_IsReady, then
 * routes them to m_OnClick or m_OnClickDisable by the enabled flag. The exchanged, equipped and
 * favourite flags are stored and redrawn together by UpdateMarker, and the equipped marker also
 * loads the equipping unit's face icon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using MessageId = Message.Common_msg;

public class UI_WeaponEditListItem : MonoBehaviour
{
	[SerializeField] public UISprite m_SpriteBG;
	[SerializeField] public UITexture m_TextureImage;
	[SerializeField] private List<UISprite> m_Starts;
	[SerializeField] public UISprite m_SpriteMask;

	[SerializeField] public UISprite	m_SpriteIcnEquiped;

	[SerializeField] public UILabel m_LabelLV;

	[SerializeField] public UISprite m_SpriteFrame;		// 余白に使用以外の事は基本無し
	[SerializeField] public UISprite m_SpriteOverlay;	// NoIconよりも優先して乗算する 武器装備中に利用
	[SerializeField] UI_FaceIcon	m_FaceIcon;

	// 選択申請時のマーカー
	[SerializeField] private GameObject m_ObjSelectedMarker;
	// 全体的な見た目が変わってしまい表示も変化してしまうが装備を禁じるわけではないので注意
	[SerializeField] private GameObject m_ObjExchangedMarker;
	// お気に入りフラグ
	[SerializeField] private GameObject m_ObjFavoriteMarker;
	// 武器タイプアイコン
	[SerializeField] private UISprite m_SpriteTypeIcon;

	private bool m_IsEnable;
	private bool m_IsReady;
	/// <summary>
	/// An empty value means no texture has been requested; the value is also the key passed to
	/// Unload.
	/// </summary>
	private string m_LastPath = string.Empty;

	public WeaponModel.Param m_Weapon;

	// ウィンドウに使う時はcolliderを付けられないのでこのハンドラを使用
	public System.Action<UI_WeaponEditListItem> m_OnClick;
	public System.Action<UI_WeaponEditListItem> m_OnClickDisable;

	//装着中のユニット
	public UnitModel.Param m_EquipedUnit = null;

	/// <summary>
	/// The remembered label mode, which PutLabel(InfoType.None) redraws without changing it.
	/// </summary>
	InfoType m_InfoType;

	bool m_bFocussing = false;

	private bool m_IsExchanged;
	private bool m_IsEquiped;
	private bool m_IsFavorite;

	//------------------------------------------------------------

	void OnDestroy()
	{
		UnloadWeaponObject();
	}

	//武器情報を更新したいときに呼ぶ
	public void Open(WeaponModel.Param weapon, bool isEnable) {

		m_Weapon = weapon;
		m_IsEnable = isEnable;
		m_bFocussing = false;
		// Clearing this blocks OnButton until LoadWeaponObject's callback finishes.
		m_IsReady = false;
		OnSelect(false);

		// The texture stays visible only if an earlier load left a path; a later load with the
		// same path returns early and keeps it.
		m_TextureImage.gameObject.SetActive(!string.IsNullOrEmpty(m_LastPath));

		// Pairs each star sprite with its index, so rarity 3 shows stars 0, 1 and 2 and hides the
		// rest.
		foreach (var i in m_Starts.Select((v, i) => new { v, i })) {
			i.v.spriteName = m_Weapon.GetRarityStarSpriteName();
			i.v.gameObject.SetActive(i.i < m_Weapon.rarity);
		}

		m_SpriteFrame.spriteName = m_Weapon.GetRarityFrameSpriteName();

		if(m_SpriteTypeIcon != null) {
			m_SpriteTypeIcon.spriteName = m_Weapon.GetSpriteElmName();
		}

		SetFavorite(weapon.favorite);

		PutLabel(InfoType.Lv);
	}

	public void PutLabel(InfoType type = InfoType.None) {

		if(type != InfoType.None) {
			m_InfoType = type;
		}

		// A UwId of 0 is treated as an empty slot, so every mode leaves the label blank.
		bool bEmpty = m_Weapon.UwId == 0;

		switch(m_InfoType) {
		case InfoType.Lv:
			m_LabelLV.text = bEmpty ? string.Empty : string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(MessageId.CMN_LV), m_Weapon.level);
			break;
		case InfoType.AtkParam:
			m_LabelLV.text = bEmpty ? string.Empty : string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(MessageId.CMN_ATK), m_Weapon.atk);
			break;
		case InfoType.DefParam:
			m_LabelLV.text = bEmpty ? string.Empty : string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(MessageId.CMN_DEF), m_Weapon.def);
			break;
		case InfoType.HitParam:
			m_LabelLV.text = bEmpty ? string.Empty : string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(MessageId.CMN_CRITICAL), m_Weapon.hit);
			break;
		case InfoType.Price:
			m_LabelLV.text = bEmpty ? string.Empty : string.Format("{0} G", m_Weapon.sMoney.ToString());
			break;
		// Favorite and None reach this branch, so both show the level text.
		default:
			m_LabelLV.text = bEmpty ? string.Empty : string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(MessageId.CMN_LV), m_Weapon.level);
			break;
		}
	}

	void OnTriggerEnter(Collider col) {
		switch(col.name) {
		case "Collider Cull":
			LoadWeaponObject();
			break;
		}
	}

	void OnTriggerExit(Collider col) {
		switch(col.name) {
		case "Collider Cull":
			break;
		}
	}

	public void LoadWeaponObject() {
		if(m_Weapon == null) {
			return;
		}

		// A wId below 1 has no image to load.
		if(m_Weapon.wId < 1) {
			return;
		}

		string new_path = m_Weapon.GetImagePath();

		// A matching path was already requested, so returning here skips a pointless unload and
		// reload.
		if(new_path.Equals(m_LastPath)) {
			return;
		}

		// This must run before m_LastPath is overwritten, because Unload releases the resource by
		// the old path.
		UnloadWeaponObject();

		m_LastPath = new_path;

		if(m_TextureImage != null) {
			m_TextureImage.gameObject.SetActive(false);
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(m_LastPath, this, (asset) => {

			// Unity's overloaded equality reports a destroyed component as null, so a callback
			// that arrives after destruction does nothing.
			if(this != null && m_TextureImage != null) {

				m_TextureImage.gameObject.SetActive(true);

				m_TextureImage.mainTexture = asset.asset as Texture2D;

				m_IsReady = true;
			}
		});
	}

	/// <summary>
	/// Reports true when nothing was requested or the object is inactive; otherwise it waits for a
	/// texture to be assigned.
	/// </summary>
	public bool IsFinishLoading() {
		if(string.IsNullOrEmpty(m_LastPath)) {
			return true;
		}
		if(this.gameObject.activeSelf == false) {
			return true;
		}
		return m_TextureImage.mainTexture != null;
	}

	void IconUpdate() {

		var m_Unit = m_EquipedUnit;

		if(m_Unit == null) return;

		List<string> paths = new List<string>();
		paths.Add(m_Unit.Card.GetImagePath(CardModel.Param.ImageKind.Icon));
		paths.Add(m_Unit.Card.GetIconMaskPath());
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assets) => {
			// On a load error, Yes reruns the whole IconUpdate and any other answer switches to
			// the Fatal out-game scene.
			if(assets.Error != App.Network.Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) => {
					if(sel == Dialog.Result.Yes) {
						IconUpdate();
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			// If either asset is missing or null, the face icon keeps its current look.
			if(!assets.results.ContainsKey(paths[0])) return;
			AssetModel iconAsset = assets.results[paths[0]];
			if(iconAsset == null) return;		// for virtual icon

			if(!assets.results.ContainsKey(paths[1])) return;
			AssetModel maskAsset = assets.results[paths[1]];
			if(maskAsset == null) return;


			if(m_FaceIcon != null) {
				m_FaceIcon.Setup(iconAsset.asset as Texture2D, maskAsset.asset as Texture2D);
				m_FaceIcon.SetBG(m_Unit.Card.WeaponType);
				m_FaceIcon.SetEvol((int)m_Unit.Card.evolveStep);
				m_FaceIcon.SetRare(m_Unit.Card.rarity);
			}
		});
	}

	public void UnloadWeaponObject() {

		if(this != null && m_TextureImage != null) {
			m_TextureImage.gameObject.SetActive(false);
			m_TextureImage.mainTexture = null;
		}

		// Unload is skipped when the ResourceManager singleton is no longer valid.
		if(!string.IsNullOrEmpty(m_LastPath) && Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(m_LastPath, this);
		}

		m_LastPath = string.Empty;
	}

	public void OnButton(GameObject buttonObj) {

		// m_IsReady becomes true only in the texture load callback, so clicks are ignored until
		// the image has arrived.
		if(!m_IsReady) return;

		if(m_IsEnable) {
			if(m_OnClick != null) m_OnClick(this);
		} else {
			if(m_OnClickDisable != null) m_OnClickDisable(this);
		}
	}

	public void OnSelect(bool isSelect) {
		if(m_ObjSelectedMarker == null) return;
		m_ObjSelectedMarker.gameObject.SetActive(isSelect);
	}

	// アイテムボックスで明示的なスプライト表示が欲しいため
	public void SetOverlay(bool isOverlay) {
		m_SpriteOverlay.gameObject.SetActive(isOverlay);
	}

	public void SetExchanged(bool isExchanged) {
		m_IsExchanged = isExchanged;
		UpdateMarker();
	}

	public void SetEquiped(bool isEquiped, UnitModel.Param equipedUnit = null) {
		m_IsEquiped = isEquiped;
		m_EquipedUnit = equipedUnit;
		UpdateMarker();
	}

	/// <summary>
	/// Writes the flag back to the bound weapon as well, so the weapon data matches the marker.
	/// </summary>
	public void SetFavorite(bool isFavorite) {
		m_IsFavorite = isFavorite;
		if(m_Weapon != null) {
			m_Weapon.favorite = isFavorite;
		}
		UpdateMarker();
	}

	/// <summary>
	/// With both exchanged and equipped set, only the exchanged marker shows, while favourite is
	/// drawn independently.
	/// </summary>
	private void UpdateMarker() {
		// 模様替えの強さは他のどのマーカーよりも優先度高 Position hack
		SetMarkerExchanged(m_IsExchanged);
		SetMarkerEquiped(!m_IsExchanged && m_IsEquiped);
		SetMarkerFavorite(m_IsFavorite);
	}

	private void SetMarkerExchanged(bool bEnable) {
		if(m_ObjExchangedMarker == null) return;
		m_ObjExchangedMarker.gameObject.SetActive(bEnable);
	}

	private void SetMarkerEquiped(bool bEnable) {

		// The overlay follows the equipped state here, so a later marker update replaces any value
		// set through SetOverlay.
		m_SpriteIcnEquiped.gameObject.SetActive(bEnable);
		m_SpriteOverlay.gameObject.SetActive(bEnable);

		if(bEnable && m_EquipedUnit != null) {
			IconUpdate();
		}

		// Redraws the label in its stored mode.
		PutLabel(InfoType.None);
	}

	private void SetMarkerFavorite(bool bEnable) {
		if(m_ObjFavoriteMarker == null) return;
		m_ObjFavoriteMarker.gameObject.SetActive(bEnable);
	}

	public enum InfoType
	{
		Lv,
		AtkParam,
		DefParam,
		HitParam,
		Price,
		Favorite,	// the favourite marker, with the level label
		None
	}
}
