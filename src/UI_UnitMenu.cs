/*
 * Open fills the labels from the given unit, replaces the child list item, writes the joined tribe
 * names and then sets each button's visibility from tutorial progress and its enabled look from
 * the caller's flags and the unit's exploration state. The click handlers pass this panel to
 * whichever Action fields are set, so a listener reads the unit back from m_Unit as stored by the
 * last Open. Join and leave also fire m_OnClose afterwards.
 */
using UnityEngine;
using System;
using System.Linq;

public class UI_UnitMenu : MonoBehaviour {
	// アタッチされるオブジェクト
	[SerializeField] private GameObject m_ParentUnitListItem;
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private UILabel m_WeaponLabel;
	[SerializeField] private UILabel m_LvLabel;
	[SerializeField] public UIButton m_ButtonChangeWeapon;
	[SerializeField] public UIButton m_ButtonSoulBoard;
	[SerializeField] public UIButton m_ButtonJoin;
	[SerializeField] public UIButton m_ButtonLeave;
	[SerializeField] private UILabel m_LabelTribe;
	[SerializeField] private UISprite m_SpriteEvoPotential;

	// コールバック
	public Action<UI_UnitMenu> m_OnClickWeaponChange;
	public Action<UI_UnitMenu> m_OnClickShowEnhanceTree;
	public Action<UI_UnitMenu> m_OnClickButtonJoin;
	public Action<UI_UnitMenu> m_OnClickButtonLeave;
	public Action<UI_UnitMenu> m_OnClose;

	// 変数
	public UnitModel.Param m_Unit;
	private UI_UnitListItem m_UnitListItem;

	public void Open( UnitModel.Param unit, bool enableJoin, bool enableLeave, bool disableButton = false, bool diableSoul = false ) {
		m_Unit = unit;

		// 基本情報
		this.m_NameLabel.text = this.m_Unit.Name;
		this.m_WeaponLabel.text = this.m_Unit.Weapon.name;
		this.m_LvLabel.text = this.m_Unit.Level.ToString();

		// UI_UnitListItem生成
		if( this.m_UnitListItem != null )
		{
			// Reopening the panel removes the old list item first, so only one stays under
			// m_ParentUnitListItem.
			GameObject.Destroy( this.m_UnitListItem.gameObject );
			this.m_UnitListItem = null;
		}

		GameObject	itemObject = Instantiate( Resources.Load( "UI/Prefabs/UI_UnitListItem" ) ) as GameObject;
		itemObject.transform.parent		= m_ParentUnitListItem.transform;
		// After reparenting, scale and position are reset so the item sits at the parent's origin
		// at unit scale.
		itemObject.transform.localScale	= Vector3.one;
		itemObject.transform.localPosition	= Vector3.zero;

		// 初期化&ボタン登録
		this.m_UnitListItem = itemObject.GetComponent<UI_UnitListItem>();
		this.m_UnitListItem.Open( this.m_Unit, UI_UnitListItem.ParamShowType.None, false, false );
		// Clicking the list item opens the detail view for the unit that item holds.
		this.m_UnitListItem.m_OnClick = delegate(UI_UnitListItem item) {
			Singleton<OutGameManager>.I.Menu.OpenUnitDetail( item.m_Unit );
		};

		// 部族表示をセット
		SetupTribe( m_Unit, m_LabelTribe );

		// 進化振り分け表示
		if( (m_SpriteEvoPotential != null) )
		{
			m_SpriteEvoPotential.gameObject.SetActive( m_Unit.Card.IsEnableShowEvolvPotential );
	   	}

		// 武器・強化ボタンの無効
		m_ButtonChangeWeapon.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange() );
		m_ButtonSoulBoard.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance() );

		// 隊列ボタンの無効
		EnableButton(m_ButtonJoin, enableJoin);
		EnableButton(m_ButtonLeave, enableLeave);

		// 特定条件でボタン無効
		if (disableButton || unit.Card.IsInExplore)
		{
			if (diableSoul)
			{
				// 武器ボタンを有効にして、ソウルボタンを無効にする
				EnableButton(m_ButtonChangeWeapon, true);
				DisableSoulButtons();
			}
			else
			{
				DisableButtons();
			}
		}
		else
		{
			// This overload takes no arguments and resets only the weapon and soul buttons to
			// enabled with their default colours.
			EnableButton();
		}
	}

	/// <summary>
	/// 部族表示を更新
	/// </summary>
	private void SetupTribe(UnitModel.Param unit, UILabel label)
	{
		var tribeNames = unit.Card.TribeNames;
		// The text is cleared first because names are appended with +=. An empty list leaves it
		// empty.
		label.text = string.Empty;

		if ( tribeNames.Count > 0 )
		{
			var lots = tribeNames.Select((v,i) => new 
				{
					v = v,
					i = i,
				});

			foreach( var lot in lots )
			{
				// A separator goes before every name except the first, so ["A","B","C"] becomes
				// "A、B、C".
				if( lot.i != 0 )
				{
					label.text += "、";
				}
				label.text += lot.v;
			}
		}
	}

	/// <summary>
	/// ボタンを有効にする
	/// </summary>
	private void EnableButtons()
	{
		EnableButton(m_ButtonChangeWeapon, true);			
		EnableButton(m_ButtonSoulBoard, true);
		
		EnableButton(m_ButtonJoin, true);
		EnableButton(m_ButtonLeave, true);
	}
	
	/// <summary>
	/// ボタンを無効にする
	/// </summary>
	private void DisableButtons()
	{
		EnableButton(m_ButtonChangeWeapon, false);
		EnableButton(m_ButtonSoulBoard, false);
	}

	/// <summary>
	/// ボタンを無効にする
	/// </summary>
	private void DisableSoulButtons()
	{
		EnableButton(m_ButtonSoulBoard, false);
	}

	/// <summary>
	/// ボタンの色を変えて有効状態を切り替えできるようにする
	/// </summary>
	private void EnableButton(UIButton button, bool enable) 
	{
		// Every child UISprite is recoloured along with isEnabled, so the whole button looks
		// greyed out or normal to match its state.
		button.isEnabled = enable;
		foreach( var sprite in button.GetComponentsInChildren<UISprite>() ) {
			sprite.color = (enable == true) ? button.defaultColor : button.disabledColor;
		}
	}

	/// <summary>
	/// ボタンの有効にする
	/// </summary>
	private void EnableButton()
	{
		m_ButtonChangeWeapon.isEnabled = true;			
		m_ButtonSoulBoard.isEnabled = true;
		foreach( var sprite in m_ButtonChangeWeapon.GetComponentsInChildren<UISprite>() ) {
			sprite.color = m_ButtonChangeWeapon.defaultColor;
		}
		foreach( var sprite in m_ButtonSoulBoard.GetComponentsInChildren<UISprite>() ) {
			sprite.color = m_ButtonSoulBoard.defaultColor;
		}
	}
	
	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// Only the three object names below do anything. Any other clicked object is ignored, and
		// an unset callback is skipped.
		switch( buttonObj.name )
		{
			case "Button Weapon Change":
				if( m_OnClickWeaponChange != null )
				{
					m_OnClickWeaponChange( this );
				}
				break;

			case "Button Show Enhance Tree":
				if( m_OnClickShowEnhanceTree != null )
				{
					m_OnClickShowEnhanceTree( this );
				}
				break;

			case "Button Close":
				if( m_OnClose != null )
				{
					m_OnClose( this );
				}
				break;
			}
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButtonJoin(GameObject buttonObj)
	{
		// The join callback runs before the close callback, so the listener sees the panel before
		// it closes.
		if( this.m_OnClickButtonJoin != null )
		{
			this.m_OnClickButtonJoin( this );
		}

		// ウィンドウを閉じる
		if( m_OnClose != null )
		{
			m_OnClose( this );
		}
	}
	
	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButtonLeave(GameObject buttonObj)
	{
		if( this.m_OnClickButtonLeave != null )
		{
			this.m_OnClickButtonLeave( this );
		}
		// ウィンドウを閉じる
		if( m_OnClose != null )
		{
			m_OnClose( this );
		}
	}
}
