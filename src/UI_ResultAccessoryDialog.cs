using UnityEngine;
using System;
using System.Collections.Generic;
using App.Network;

public class UI_ResultAccessoryDialog : MonoBehaviour {
	// アクセサリースキルパネル最大表示数
	const int PASSIVE_SKILL_MAX = 3;

	// ダイアログ.
	GameObject			m_DialogObj;

	// コライダー.
	UISprite			m_SpriteBGColider;

	// アクセサリー画像.
	UITexture			m_TextureAccessory;

	// アクセサリー名
	UILabel				m_LabelAccessoryName;

	// 売却値段
	UILabel				m_LabelSellPrice;

	// 表示するアクセサリーパラメータ.
	AccessoryModel.Param m_Accessory;

	// クローズ後のコールバック.
	Action				m_OnClose;

	private string m_IconPath = string.Empty;
	List< UI_WeaponSkillDetailItem > m_ListPassiveSkills		= new List< UI_WeaponSkillDetailItem >();
	Vector3 m_ListItemMargin = Vector3.down * 180f;
	List< UI_WeaponSkillDetail.Skill > m_Skills = new List< UI_WeaponSkillDetail.Skill >();

	public void Awake() {
		var dialogTransform = this.gameObject.transform;

		m_DialogObj			= dialogTransform.FindChild( "Anchor" ).gameObject;
		m_SpriteBGColider	= dialogTransform.FindChild( "Sprite BG Collider Dialog" ).GetComponent< UISprite >();
		m_TextureAccessory	= dialogTransform.FindChild( "Anchor/Sprite Accessory" ).GetComponent< UITexture >();
		m_LabelAccessoryName= dialogTransform.FindChild( "Anchor/Anchor Dialog/Accessory Name/Boarder/Label Name" ).GetComponent< UILabel >();
		m_LabelSellPrice	= dialogTransform.FindChild( "Anchor/Anchor Dialog/Sale Gold Counter/Sprite Sale Gold BG/Label Sale Gold Title/Label Sale Gold Value" ).GetComponent< UILabel >();

		m_ListPassiveSkills.Clear();
		for (var i = 0; i < PASSIVE_SKILL_MAX; i++)
		{
			m_ListPassiveSkills.Add(dialogTransform.FindChild("Anchor/Anchor Dialog/ItemsRoot/Passive Skill " + (i + 1).ToString()).GetComponent<UI_WeaponSkillDetailItem>());
			m_ListPassiveSkills[i].Setup( null, true );
		}
	}

	public void OnDestroy() {
		UnloadIconTexture();
	}

	// 開く.
	public void Open( AccessoryModel.Param accessory, Action onClose ) {
		m_OnClose		= onClose;
		m_Accessory		= accessory;
		m_Skills.Clear();

		// スキル1.
		UI_WeaponSkillDetail.Skill weaponSkillDetail = new UI_WeaponSkillDetail.Skill();
		weaponSkillDetail.Type = m_Accessory.sType1;
		weaponSkillDetail.Id = m_Accessory.sId1;
		weaponSkillDetail.Name = m_Accessory.sName1;
		weaponSkillDetail.Desc = m_Accessory.sDesc1;
		weaponSkillDetail.ColorType = m_Accessory.sDType1;
		m_Skills.Add( weaponSkillDetail );

		// スキル2.
		weaponSkillDetail = new UI_WeaponSkillDetail.Skill();
		weaponSkillDetail.Type = m_Accessory.sType2;
		weaponSkillDetail.Id = m_Accessory.sId2;
		weaponSkillDetail.Name = m_Accessory.sName2;
		weaponSkillDetail.Desc = m_Accessory.sDesc2;
		weaponSkillDetail.ColorType = m_Accessory.sDType2;
		m_Skills.Add( weaponSkillDetail );

		// スキル3.
		weaponSkillDetail = new UI_WeaponSkillDetail.Skill();
		weaponSkillDetail.Type = m_Accessory.sType3;
		weaponSkillDetail.Id = (int)m_Accessory.sId3;
		weaponSkillDetail.Name = m_Accessory.sName3;
		weaponSkillDetail.Desc = m_Accessory.sDesc3;
		weaponSkillDetail.ColorType = m_Accessory.sDType3;
		m_Skills.Add( weaponSkillDetail );

		SetupAccessorySkillDetailItems();
		SetupAccessoryInfo( accessory );

		m_IconPath = m_Accessory.GetImagePath();
		Singleton< ResourceManager >.I.LoadAsyncRequest(m_IconPath, this, (asset) => {
			m_TextureAccessory.mainTexture = asset.asset as Texture2D;
		});

		iTween.ScaleFrom( m_DialogObj, iTween.Hash(
			"scale",	Vector3.zero,
			"isLocal",	true,
			"time",		0.5f,
			"delay",	0.0f
			,"oncomplete",	new Action( () => {
			} ) ) );
	}
		
	// 閉じる.
	public void Close() {
		iTween.ScaleTo( m_DialogObj, iTween.Hash(
			"scale",	Vector3.zero,
			"isLocal",	true,
			"time",		0.25f,
			"delay",	0.0f
			,"oncomplete",	new Action( () => {
			} ) ) );
		
		m_SpriteBGColider.color		= Color.clear;

		if ( m_OnClose != null ) {
			m_OnClose();
		}
	}

	private void SetupAccessoryInfo(AccessoryModel.Param accessory) {
		m_LabelAccessoryName.text		= accessory.name;
		m_LabelSellPrice.text			= string.Format("{0} G", accessory.sMoney);
	}
		
	// ボタン押下.
	private void OnButton( GameObject buttonObj ) {
		switch( buttonObj.name ) {

		// OKボタン.
		case "Button Own":
			Close();

			break;

		// 売却ボタン.
		case "Button Sell":
			Action onComplete = () => {
				var sellMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_CONFIRM), m_Accessory.name, m_Accessory.sMoney);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, sellMessage, (res) => {
					if (res == Dialog.Result.No) {
						return;
					}

					var sendParam = new DeckSellAccessorySendParam ();
					var sellAccessories = new List<AccessoryModel.Param> ();
					sellAccessories.Add(m_Accessory);
					sendParam.SetMaterialUaIds (sellAccessories);

					RequestAccessorySell (sendParam);
				}, false);
			};
			ProcessCheckRare(onComplete);

			break;
		}
	}

	// アクセサリのスキル情報
	private void SetupAccessorySkillDetailItems()
	{
		// アクセサリ未開放なら表示しない.
		if (!Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory)
		{
			return;
		}

		// スキル情報セットアップ.
		for (var i = 0; i < m_Skills.Count; i++)
		{
			var accessorySkill = m_Skills[i];
			if (i < m_ListPassiveSkills.Count)
			{
				var item = m_ListPassiveSkills[i];
				if (item != null)
				{
					item.gameObject.SetActive(true);
					item.Setup(accessorySkill, false);
				}
			}
		}

		// 項目の高さ計算.
		var sumSkillItemHeight = 160;
		var itemSpace = 0;
		var itemCount = 0;
		m_ListPassiveSkills.ForEach(x =>{
			if (x != null && x.gameObject.activeSelf)
			{
				itemSpace += x.ItemHeight;
				itemCount++;
			}
		});

		// スキルパネル１枠当たりの高さ.
		var itemHeight = (sumSkillItemHeight - itemSpace) / itemCount;

		// 位置決め.
		int curSkillItemPos = 0;
		m_ListPassiveSkills.ForEach(x => {
			if (x != null && x.gameObject.activeSelf)
			{
				x.transform.localPosition = Vector3.down * curSkillItemPos;

				curSkillItemPos += x.ItemHeight + itemHeight;
			}
		});
	}

	// アイコン解放.
	private void UnloadIconTexture() {
		if( m_IconPath != string.Empty ) {
			m_TextureAccessory.mainTexture = null;
			Singleton< ResourceManager >.I.Unload( m_IconPath, this );
			m_IconPath = string.Empty;
		}
	}

	// アクセサリ売却
	private void RequestAccessorySell(DeckSellAccessorySendParam sendParam)
	{
		Singleton< UIManager >.I.CommonUI.FrontalCollider = true;
		Singleton< NetworkManager >.I.Request< DeckSellAccessorySendParam, DeckSellAccessoryModel >( 
			DeckSellAccessoryModel.URL, 
			sendParam, 
			ret => {
				switch( ret.Error ) {
				case Error.None:
					Singleton< UIManager >.I.CommonUI.FrontalCollider = false;

					Singleton< GlobalDataManager >.I.m_Player.status.gold = ret.result.money;
					Singleton< GlobalDataManager >.I.m_Player.stockAccessories = ret.result.accessories;
					Singleton< GlobalDataManager >.I.m_Player.RefreshDecks();

					Singleton< SoundManager >.I.Play( SoundManager.SE.sell, false, 0.0f );

					string message = string.Empty;
					string sellName = m_Accessory.name;
					message = string.Format(Singleton< MessageManager >.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_REPORT), sellName, ret.result.sellMoney);
					Singleton< UIManager >.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>{
						Close();
					}, false);
					break;

				case Error.ERR_DECK_EMPTY_WEAPON_ID:
				case Error.ERR_DECK_NOT_SELL_WEAPON:
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, ( sel ) => {
						Singleton< UIManager >.I.CommonUI.FrontalCollider = false;
						Close();
					} );
					break;

				default:
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( s ) => {
						if ( s == Dialog.Result.Yes ) {
							RequestAccessorySell( sendParam );
						} else {
							Singleton< UIManager >.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
				}
			},
			string.Empty // Error.jsをセットしないことでページ独自のエラー処理を行う
		);
	}

	// レア度による売却処理
	private void ProcessCheckRare(Action oncomplete)
	{
		if (m_Accessory == null)
		{
			// 想定外.
			oncomplete();
			return;
		}
		if (m_Accessory.rar < 3)
		{
			// 低レア.
			oncomplete();
			return;
		}
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_WARN_SELL_RARE);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) => {
			if (sel == Dialog.Result.No)
			{
				return;
			}
			oncomplete();
		});
	}
}
