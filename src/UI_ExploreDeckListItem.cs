/*
 * Shows one expedition deck: a unit list item per hand unit under preset parent slots, plus a
 * countdown gauge and status badges in list mode, or leader skill labels in quest mode. Open
 * stores the data and mode, rebuilds the members through UpdateDeckMember and, in list mode, sets
 * the badges through UpdateBtn. Update then refreshes the countdown each frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UI_ExploreDeckListItem : MonoBehaviour {

	[SerializeField]
	private List<GameObject> m_HandUnitListItemParents;

	[SerializeField]
	private UILabel m_LeaderSkillName;

	[SerializeField]
	private UILabel m_LeaderSkillDescription;
	
	// 進行情報
	[SerializeField]
	private GameObject m_ProgressInfoObj;

	// 残り時間
	[SerializeField]
	private UILabel m_LabelLeftTime;

	// 情報獲得完了
	[SerializeField]
	private GameObject m_CompleteLabelObj;

	// 所持ユニット
	private List<UI_UnitListItem> m_HandUnitListItems = new List<UI_UnitListItem>();

	// 残り時間ゲージ
	[SerializeField]
	private UISlider m_LeftTimeSlider;
	
	[SerializeField]
	private List<UISprite> m_HandUnitSpriteRestrictIcons;
	
	// デッキデータ
	private UserExploreModel.Param	m_UserExplore;

	public int deckNo = -1;

	public Boolean alreadyShowAlert = false;
	
	public enum ShowMode {
		List,
		Quest,
	}
	
	private ShowMode	m_Mode = ShowMode.List;
	
	public GameObject LogoObj = null;
	
	[SerializeField]
	private UnityEngine.Color m_RestrictIconColor;
	
	/// <summary>
	/// Hides LogoObj by scaling it to zero instead of deactivating it, and restores it at the
	/// shared logo size.
	/// </summary>
	private void SetActiveLogoObj(bool active)
	{
		if (LogoObj != null) {
			Vector3 scale = (active == false) ?
				Vector3.zero : UI_ExploreMap.LOGO_SIZE;
			LogoObj.transform.localScale = scale;
		}
	}
	
	// Update処理
	private void Update () {

		if( m_Mode == ShowMode.Quest ) {
			return;
		}

		if( m_UserExplore == null ) {
			return;
		}

		if( m_UserExplore.CurrentStatus != UserExploreModel.Param.Status.Progress ) {
			m_LeftTimeSlider.value = 1;
			return;
		}

		TimeSpan restTime = m_UserExplore.GetRestTime();
		m_LeftTimeSlider.value = m_UserExplore.GetRestTimeRatio();
		// When time is up the gauge is filled, the time label hidden and the complete badge shown.
		// The status itself is not changed, so this branch repeats each frame.
		if( restTime.Ticks <= 0 ) {
			m_LeftTimeSlider.value = 1.0f;
			m_LabelLeftTime.gameObject.SetActive(            false );
			m_CompleteLabelObj.SetActive(           true  );
			return;
		}

		m_LabelLeftTime.text = UI_Explore.GetRemainingTimeString( m_UserExplore.GetRestTime() );
	}

	public void Open( UserExploreModel.Param userExplore, ShowMode mode ) {

		deckNo = userExplore.deckNo;
		m_UserExplore = userExplore;
		m_Mode = mode;

		DeckModel.Param deck = userExplore.deck;

		UpdateDeckMember();

		if( m_Mode == ShowMode.List ) {
			UpdateBtn();
		}
	}
	

	public void UpdateDeckMember() {

		// Old items are destroyed and the list cleared, so each call rebuilds the row from the
		// deck's hand units.
		foreach( UI_UnitListItem item in m_HandUnitListItems ) {
			GameObject.Destroy( item.gameObject );
		}
		m_HandUnitListItems.Clear();

		DeckModel.Param deck = m_UserExplore.deck;
		foreach( var item in deck.HandUnits.Select( (v, i) => new { v, i } ) ) {
			UI_UnitListItem uiUnitListItem = null;
			if( item.i >= m_HandUnitListItems.Count ) {
				// Units beyond the parent slot count get no item; with 3 parents the 4th unit is
				// skipped.
				if( item.i < m_HandUnitListItemParents.Count ) {
					GameObject itemObj = GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_UnitListItem" ) ) as GameObject;
					itemObj.transform.parent = m_HandUnitListItemParents[item.i].transform;
					// Reparenting keeps the world transform, so local scale and position are reset
					// to seat the item at its slot.
					itemObj.transform.localScale = Vector3.one;
					itemObj.transform.localPosition = Vector3.zero;
					
					uiUnitListItem = itemObj.GetComponent<UI_UnitListItem>();
					m_HandUnitListItems.Add( uiUnitListItem );
				}
			} else {
				uiUnitListItem = m_HandUnitListItems[item.i];
			}

			if( uiUnitListItem != null ) {
				// Hides the logo while the unit detail is open; the close callback restores it.
				System.Action<UI_UnitListItem> OnClickEvent = (listItem) => {
					SetActiveLogoObj(false);
					Singleton<OutGameManager>.I.Menu.OpenUnitDetail( listItem.m_Unit, 
						() => { SetActiveLogoObj(true); } );
				};
				
				uiUnitListItem.Open( item.v );
				uiUnitListItem.m_OnClick = OnClickEvent;
				// Units whose card is in a deck member are greyed out; HaveMainMember tests the
				// same flag.
				bool deckMenber = uiUnitListItem.m_Unit.Card.IsInDeckMember;
				uiUnitListItem.SetColorEnable( !deckMenber );
			}
		}

		if( this.m_Mode == ShowMode.Quest ) {
			UnitModel.Param lu = deck.HandLeaderUnit;
			if( lu != null ) {
				m_LeaderSkillName.text = lu.Card.LeaderSkillName;
				m_LeaderSkillDescription.text = lu.Card.LeaderSkillDescription;
			}
		}
		alreadyShowAlert = false;
	}

	/// <summary>
	/// Only swaps the data; nothing is redrawn until UpdateBtn or UpdateDeckMember runs.
	/// </summary>
	public void SetUserExplore(UserExploreModel.Param userEx) {
		m_UserExplore = userEx;
	}

	public void UpdateBtn() {

		// Progress info shows for Progress, Complete and MapKeep, and the time label only for
		// Progress.
		UserExploreModel.Param.Status status = m_UserExplore.CurrentStatus;
		m_ProgressInfoObj.SetActive( status == UserExploreModel.Param.Status.Progress ||
		                             status == UserExploreModel.Param.Status.Complete ||
		                             status == UserExploreModel.Param.Status.MapKeep );
		
		m_LabelLeftTime.text = UI_Explore.GetRemainingTimeString( m_UserExplore.GetRestTime() );
		m_LabelLeftTime.gameObject.SetActive( m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Progress );
		
		m_CompleteLabelObj.SetActive( status == UserExploreModel.Param.Status.Complete || 
			status == UserExploreModel.Param.Status.MapKeep );
	}
	
	/// <summary>
	/// An empty row returns false.
	/// </summary>
	public Boolean HaveMainMember(){
		foreach( UI_UnitListItem item in m_HandUnitListItems ) {
			if (item.m_Unit.Card.IsInDeckMember){
				return true;
			}
		}
		return false;
	}
}
