/*
 * MonoBehaviour that shows the result of a multi-pull weapon gacha. Open blocks input, fills the
 * preset icon slots from the weapon list, sets the pull-count badge and crystal cost from
 * Owner.LastWeaponGachaInfo, refreshes the held crystal label, plays menu BGM and fades in.
 * Clicking an icon spawns a detail panel prefab and hides the list and buttons until that panel's
 * callback restores them. Button handlers report to the callback given to Open, true to pull again
 * and false to go back, while share posts the weapon picked during list creation. Owner must be
 * set before Open, since SetupButtonSprite reads it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

//-------------------------------------
//	10回ガチャ結果.
//-------------------------------------
public class UI_GachaWeaponResultMulti : MonoBehaviour
{
	//===============================================================
	//!<	@brief	武器モデル情報.
	//===============================================================
	[System.Serializable]
	public class GachaWeaponResultInfo
	{
		[SerializeField]
		public UI_WeaponEditListItem	m_Icon;				//	アイコン.
	}


	//===============================================================
	//!<	@brief	数字スプライト.
	//===============================================================
	[System.Serializable]
	public class DigitSprite
	{
		[SerializeField]
		public UISprite	m_Sprite;		//	表示

		[SerializeField]
		public UISprite	m_SpriteShadow;	//	影.

		/// <summary>
		/// Backing value for Num; the sprites change only through the setter.
		/// </summary>
		int	num;

		/// @brief	数値.
		public int	Num
		{
			set
			{
				num = value;
				
				if( m_Sprite != null ){
					// Sprite names come straight from the digit: 7 gives "txt_7" and
					// "txt_7_shadow".
					m_Sprite.spriteName	= string.Format( "txt_{0}", num );
				}
				
				if( m_SpriteShadow != null ){
					m_SpriteShadow.spriteName	= string.Format( "txt_{0}_shadow", num );
				}
			}
			get
			{
				return num;
			}
		}

		bool	enable;

		/// @brief	有効化.
		public bool	Enable
		{
			set
			{
				enable	= value;

				if( m_Sprite != null ){
					// Main sprite and shadow are always toggled together.
					m_Sprite.gameObject.SetActive( enable );
				}

				if( m_SpriteShadow != null ){
					m_SpriteShadow.gameObject.SetActive( enable );
				}
			}

			get
			{
				return enable;
			}
		}
	}


	//===============================================================
	//!<	@brief	数字スプライト.
	//===============================================================
	[System.Serializable]
	public class NumSprite
	{
		[SerializeField]
		public List<DigitSprite>	digitList;

		int	num;

		public int	Num
		{
			set
			{
				num	= value;

				if( digitList != null ){
					// digitList[0] holds the ones digit. With three entries, 120 shows 0, 2, 1
					// from index 0 up; 5 shows 5 and hides the other two; 0 still shows a single
					// "0" because index 0 is never hidden; 1234 shows only 234.
					int	n	= this.num;
				
					for( int i = 0; i < digitList.Count; i++ ){
						if( i != 0 && n == 0 ){
							digitList[i].Enable	= false;
						}
						else{
							int	space	= n % 10;
							digitList[i].Enable	= true;
							digitList[i].Num	= space;

							n	/= 10;
						}
					}
				}
			}

			get
			{
				return num;
			}
		}
	}


	/// <summary>
	/// Read by SetupButtonSprite and handed to each detail panel.
	/// </summary>
	public UI_Gacha		Owner	{ set; get; }											//	オーナー


	[SerializeField]
	private List<GachaWeaponResultInfo>	m_GachaWeaponResultInfoList;					//	武器モデル情報リスト.

	[SerializeField]
	public	UIButton	m_ButtonBack			= null;	//	戻るボタン.
	[SerializeField]
	public	UIButton	m_ButtonOnceMore		= null;	//	もう一回引くボタン.
	[SerializeField]
	public	UIButton	m_ButtonFbShare			= null;	//	fbシェアボタン.

	/// <summary>
	/// Weapon id of the last weapon in list order with rarity 4 or more.
	/// </summary>
	private int			_shareResultId;

	[SerializeField]
	public	GameObject	m_WeaponListRoot		= null;	//	武器一覧.
	[SerializeField]
	public	GameObject	m_ButtonRoot			= null;	//	ボタン.

	[SerializeField]
	private	UISprite	m_SpriteRenzoku			= null;	//	連続ガチャ数.
	
	[SerializeField]
	private	UILabel		m_LabelCrystalNum		= null;	//	所持クリスタル数.
	
	[SerializeField]
	private	NumSprite	m_NumJewel;						//	消費クリスタル数.

	/// <summary>
	/// Set by Open and called by the button handlers; a null callback makes them do nothing.
	/// </summary>
	private System.Action<bool>			completeCallback;				//	完了コールバック.
	/// <summary>
	/// Only one detail panel exists at a time.
	/// </summary>
	private UI_GachaWeaponResult m_WeaponResult = null;	//	武器詳細.
	
	/// @brief	開く.
	public void	Open( List<WeaponModel.Param> weapons, System.Action<bool> onComplete )
	{
		//	操作できないようにする.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		completeCallback	= onComplete;

		//--------------------------------------------
		//	シェアボタン初期化.
		//--------------------------------------------
		if(m_ButtonFbShare != null ) {
			// Hidden first so a reopen shows the button only if this list has a weapon of rarity 4
			// or more.
			m_ButtonFbShare.gameObject.SetActive(false);
		}

		//--------------------------------------------
		//	武器リスト作成.
		//--------------------------------------------
		CreateWeaponList( weapons );
		
		//	ボタン情報をセッティング.
		SetupButtonSprite();
		
		//	所持クリスタル数をリフレッシュ.
		RefreshCrystalNum();

		//	BGMを再生.
		Singleton<SoundManager>.I.Play( SoundManager.BGM.Menu );

		//	開く.
		float	interval	= 0.3f;
		Singleton<TransitionManager>.I.FadeIn( 0f, interval );

		//	操作できるようにする.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

	}
	
	//----------------------------------------------
	//!	@brief	武器リスト作成.
	//----------------------------------------------
	private void	CreateWeaponList( List<WeaponModel.Param> weapons )
	{
		// With no slots configured nothing is shown, the share button stays hidden and the root
		// keeps its position.
		if( m_GachaWeaponResultInfoList == null ){
			return;
		}

		//----------------------------------
		//	リスト順に並べる.
		//----------------------------------
		foreach( WithIndex<GachaWeaponResultInfo,int> w in m_GachaWeaponResultInfoList.Select((v, i) => new WithIndex<GachaWeaponResultInfo,int>( v, i ))){
			// Slots past the weapon count are hidden; weapons past the slot count are never shown.
			if( weapons.Count <= w.i ){
				w.v.m_Icon.gameObject.SetActive( false );
				continue;
			}
			else{
				w.v.m_Icon.gameObject.SetActive( true );
			}
			
			//	武器情報.
			WeaponModel.Param	weapon	= weapons[ w.i ];
			
			UI_WeaponEditListItem item	= w.v.m_Icon;
			if( item != null ){
				// The click handler captures this iteration's weapon, so each icon opens its own
				// detail.
				item.Open( weapon, true );

				//	装備解除.
				item.SetEquiped(false, null );

				//	武器オブジェクトをロード.
				item.LoadWeaponObject();
				
				//	クリック時の処理.
				item.m_OnClick	= (Item)=>{
					//	詳細を開く.
					OpenGachaWeaponResult( weapon );
				};
			}

			//--------------------------------------------
			//	fb	シェアボタン有効化.
			//--------------------------------------------
			if( 4 <= weapon.rarity ) {
				// Later qualifying weapons overwrite _shareResultId, so the last one in the list
				// is shared.
				if( m_ButtonFbShare != null ) {
					m_ButtonFbShare.gameObject.SetActive( true );
					_shareResultId	= weapon.weaponId;
				}
			}
		}

		//	5個より多ければ左寄せ、5個以下は右寄せ.
		if( m_WeaponListRoot != null ){
			// Ten weapons put the root at the origin; five or fewer move it to x 160.
			if( 5 < weapons.Count ){
				m_WeaponListRoot.transform.localPosition	= Vector3.zero;
			}
			else{
				m_WeaponListRoot.transform.localPosition	= new Vector3( 160, 0, 0 );
			}
		}
	}
	
	//----------------------------------------------
	//!	@brief	ガチャ結果詳細を開く.
	//!	@param	weapon	武器情報.
	//----------------------------------------------
	private void OpenGachaWeaponResult(WeaponModel.Param weapon)
	{
		//	既に開いているなら閉じる.
		CloseGachaWeaponResult();
			
		// List and buttons are hidden while the detail panel covers them.
		if( m_ButtonRoot != null ){
			m_ButtonRoot.gameObject.SetActive(false);
		}

		if( m_WeaponListRoot != null ){
			m_WeaponListRoot.gameObject.SetActive(false);
		}

		//----------------------------------------
		//	武器詳細を出す.
		//----------------------------------------
		{
			// The prefab path depends on IsEnableWeaponSkill; each path must hold a
			// UI_GachaWeaponResult component.
			string path	= (GlobalDataManager.I.m_Player.IsEnableWeaponSkill == false) ?
												"UI/Prefabs/Gacha/UI_GachaWeaponResult" :
												"UI/Prefabs/Gacha/UI_GachaWeaponResult_v2";

			// Parented to this object with identity local transform, so it sits at this UI's
			// origin.
			GameObject go = Instantiate(Resources.Load(path)) as GameObject;
			go.transform.parent			= this.transform;
			go.transform.localPosition	= Vector3.zero;
			go.transform.localScale		= Vector3.one;
			go.transform.localRotation	= Quaternion.identity;

			UI_GachaWeaponResult res = go.GetComponent<UI_GachaWeaponResult>();
			res.Owner		= this.Owner;
			res.ButtonEnable= false;
			// The close callback restores the list and buttons and destroys the panel through
			// m_WeaponResult, which is assigned right after Open returns.
			res.Open( weapon, false, false, (ret)=>{
				if( m_ButtonRoot != null ){
					m_ButtonRoot.gameObject.SetActive(true);
				}

				if( m_WeaponListRoot != null ){
					m_WeaponListRoot.gameObject.SetActive(true);
				}
				
				//	削除.
				Destroy( m_WeaponResult.gameObject );
				m_WeaponResult	= null;
			} );
			
			m_WeaponResult	= res;
		}
	}
	
	//----------------------------------------------
	//!	@brief	ガチャ結果詳細を閉じる.
	//----------------------------------------------
	private void	CloseGachaWeaponResult()
	{
		//	既に開いているなら破棄.
		if( m_WeaponResult != null ){
			Destroy( m_WeaponResult.gameObject );
		}

		m_WeaponResult	= null;
	}
	
	//----------------------------------------------
	//!	@brief	ボタン情報をセッティング.
	//----------------------------------------------
	private void	SetupButtonSprite()
	{
		// Owner must be non-null here; a null info leaves the badge and cost as the prefab set
		// them.
		GachaWeaponInfoModel.Param.Info	info	= Owner.LastWeaponGachaInfo;

		if( info != null ){
			//	連続ガチャ種別.
			if( m_SpriteRenzoku != null ){
				m_SpriteRenzoku.gameObject.SetActive( true );

				// A num of 5 picks the 5ren badge and 11 picks the 10ren badge; any other count
				// hides it.
				switch( info.num ){
				case 5:
					//	5連.
					m_SpriteRenzoku.spriteName	= "gacha_icn_5ren";
					m_SpriteRenzoku.MakePixelPerfect();
					break;
				
				case 11:
					//	10連.
					m_SpriteRenzoku.spriteName	= "gacha_icn_10ren";
					m_SpriteRenzoku.MakePixelPerfect();
					break;

				default:
					//	表示しない.
					m_SpriteRenzoku.gameObject.SetActive( false );
					break;
				}
			}
		
			//	使用クリスタル数.
			if( m_NumJewel != null ){
				// Split into digit sprites by the NumSprite setter.
				m_NumJewel.Num	= info.crystalNum;
			}
		}
	}
	
	// 初期化
	void	Start()
	{
	}

	// 更新
	void	Update()
	{
	}

	//--------------------------------------------------
	//!	@brief	所持クリスタル数をリフレッシュ.
	//--------------------------------------------------
	public void	RefreshCrystalNum()
	{
		// The GACHA_HOLD_CRYSTAL message is the format string, with the player's crystal count as
		// its argument.
		m_LabelCrystalNum.text	= string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GACHA_HOLD_CRYSTAL ), GlobalDataManager.I.m_Player.status.crystal );
	}
	
	//--------------------------------------------------
	//!	@brief	ガチャ.
	//--------------------------------------------------
	private void	OnButtonGacha()
	{
		// true asks the caller for another pull.
		if( completeCallback != null ){
			completeCallback( true );
		}
	}
	
	//--------------------------------------------------
	//!	@brief	戻る.
	//--------------------------------------------------
	private void	OnButtonBack()
	{
		if( completeCallback != null ){
			completeCallback( false );
		}
	}
	//--------------------------------------------------
	//!	@brief	シェア.
	//--------------------------------------------------
	private void	OnButtonShare()
	{
		if( completeCallback != null ) {
			// Shares the id chosen in CreateWeaponList; the NEW_WEAPON type tags it as a weapon
			// result.
			Native.ShareToFacebook(FacebookUserShareModel.ShareType.NEW_WEAPON, _shareResultId );
		}
	}
}
