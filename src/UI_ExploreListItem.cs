/*
 * Shows one expedition in a list: name, recommendation text, star difficulty, up to five reward
 * icons, and either its duration or its progress with a countdown gauge. Open stores the
 * expedition, the user's progress (which may be null) and the button callback. It then builds the
 * reward icons, and UpdateButton picks badges, colours and icon from the progress. Update counts
 * down while in Progress and, when time runs out, sets the status to Complete and redraws.
 * GetSortPoint turns the state into a number for ordering, and UpdateInfo swaps in new progress
 * data.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;


public class UI_ExploreListItem : MonoBehaviour {
	
	[SerializeField]
	public UILabel	m_LabelName;

	[SerializeField]
	public UITexture	m_TextureHeader;

	[SerializeField]
	private BoxCollider m_BoxcolliderButton;

	[SerializeField]
	private GameObject m_LabelNewObj;

	[SerializeField]
	private GameObject m_LabelProgressObj;

	[SerializeField]
	private GameObject m_LabelCompleteObj;

	[SerializeField]
	private GameObject m_LabelMapKeepObj;

	[SerializeField]
	public UILabel durationLabel;

	[SerializeField]
	public UILabel leftTimeLabel;

	[SerializeField]
	public UILabel m_CompleteLabel;

	[SerializeField]
	private GameObject m_DurationRootObj;

	[SerializeField]
	private GameObject m_LeftTimeRootObj;

	[SerializeField]
	public UILabel	difficultyLabel;

	[SerializeField]
	public UILabel m_RecommendLabel;

	[SerializeField]
	private UISprite m_BgSprite;
	
	[SerializeField]
	private UISprite m_IconSprite;
	
	[SerializeField]
	private GameObject m_MainObj;
	
	[SerializeField]
	private GameObject m_SubObj;
	
	[SerializeField]
	private UISlider m_LeftTimeGuageSlider;

	[SerializeField]
	private GameObject m_IconRootObj;

	[SerializeField]
	private UIScrollBar m_ItemScrollBar;
	
	[SerializeField]
	private Color NormalColor;
	
	[SerializeField]
	private Color CompleteColor;
	
	[SerializeField]
	private Color MonsterColor;

	/// 報酬アイテムIDとアトラス名のマッピング.
	private static Dictionary<int,string> itemIdAtlasNameMap =
		new Dictionary<int, string> () {
		{ 100110, "icon_rune_red" },
		{ 100120, "icon_rune_red" },
		{ 100130, "icon_rune_red" },
		{ 100210, "icon_rune_orange" },
		{ 100220, "icon_rune_orange" },
		{ 100230, "icon_rune_orange" },
		{ 100310, "icon_rune_redyellow" },
		{ 100320, "icon_rune_redyellow" },
		{ 100330, "icon_rune_redyellow" },
		{ 100410, "icon_rune_green" },
		{ 100420, "icon_rune_green" },
		{ 100430, "icon_rune_green" },
		{ 100510, "icon_rune_blue" },
		{ 100520, "icon_rune_blue" },
		{ 100530, "icon_rune_blue" },
		{ 100610, "icon_rune_redpurple" },
		{ 100620, "icon_rune_redpurple" },
		{ 100630, "icon_rune_redpurple" },
		{ 700110, "icon_w_rune_swd" },
		{ 700210, "icon_w_rune_glv" },
		{ 700310, "icon_w_rune_axe" },
		{ 700410, "icon_w_rune_lnc" },
		{ 700510, "icon_w_rune_bow" },
		{ 700610, "icon_w_rune_rod" },
		{ 700710, "icon_w_rune_wswd" },
		{ 700810, "icon_w_rune_rrg" },
	};

	
	private Action<ExploreModel.Param, UserExploreModel.Param> m_OnButton;

	private ExploreModel.Param	m_ExploreInfo;
	
	private UserExploreModel.Param	m_UserExplore;

	/// <summary>
	/// Requires Open to have run; before that m_ExploreInfo is null.
	/// </summary>
	public int exploreId {
		get {
			return m_ExploreInfo.id;
		}
	}
	
	// Update処理
	void Update () {

		if( m_UserExplore == null ) {
			return;
		}

		if( m_UserExplore.CurrentStatus != UserExploreModel.Param.Status.Progress ) {
			return;
		}
		
		TimeSpan restTime = m_UserExplore.GetRestTime();
		
		m_LeftTimeGuageSlider.value = m_UserExplore.GetRestTimeRatio();

		// When time runs out the status is set to Complete and the badges are redrawn through
		// UpdateButton.
		if( restTime.Ticks <= 0 ) {
			m_UserExplore.CurrentStatus = UserExploreModel.Param.Status.Complete;

			UpdateButton();
			return;
		}
		
		leftTimeLabel.text = UI_Explore.GetRemainingTimeString( restTime );
	}
	
	public void Open( ExploreModel.Param exploreModel, UserExploreModel.Param userExplore, Action<ExploreModel.Param, UserExploreModel.Param> onButton ) {

		// チャレンジ情報のラベル
		m_LabelName.text = exploreModel.name;
		m_RecommendLabel.text = exploreModel.recoText;
		m_LabelName.gameObject.SetActive( true );
		
		m_ExploreInfo = exploreModel;
		
		m_OnButton = onButton;

		m_UserExplore = userExplore;
		
		// Insert with a count repeats the star that many times; difficulty 3 gives three stars and
		// 0 gives an empty label.
		difficultyLabel.text = new StringBuilder().Insert(0,"★", exploreModel.difficulty).ToString();

		SetDropIcons();
		
		UpdateButton();
	}

	//ドロップ品画像を追加する
	private void SetDropIcons() {

		int idx = 0;
		// Only ids that are keys of itemIdAtlasNameMap get an icon. The others are skipped without
		// using a slot, so the five icons may come from later entries.
		foreach ( var rewardItemId in this.m_ExploreInfo.rewardItems) {

			// 画像マッピングに画像がないものはスキップ
			if (!itemIdAtlasNameMap.ContainsKey(rewardItemId)) {
				continue;
			}

			// 報酬表示は5つまで
			if (idx > 4) {
				break;
			}

			// ドロップ品のアイコンを追加
			GameObject itemObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreDropItem") ) as GameObject;
			itemObj.transform.parent = m_IconRootObj.transform;
			itemObj.transform.localScale = Vector3.one;
			// Slots sit 100 units apart starting at x = -220: idx 0 is at -220 and idx 4 is at
			// 180.
			itemObj.transform.localPosition = Vector3.left * 220 + Vector3.right * 100 * idx;
			
			UI_ExploreDropItem dropItem = itemObj.GetComponent<UI_ExploreDropItem>();
			if (dropItem != null) {
				dropItem.SetItemIcon(rewardItemId);
			}

			idx++;
		}
	}
	
	/// <summary>
	/// Ranks the item for sorting. With no progress it returns 1 if the expedition is new, else 0;
	/// Progress returns 2, MapKeep 3, Complete 4, and any other status 0.
	/// </summary>
	public int GetSortPoint()
	{
		if( m_UserExplore == null ) {
			return m_ExploreInfo.IsNew ? 1 : 0;
		}
		
		if( m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Progress ) {
			return 2;
		} else if( m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.MapKeep ) {
			return 3;
		} else if( m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Complete ) {
			return 4;
		} else {
			return 0;
		}
	}
	
	private void UpdateButton() {

		// The badges and the colour/icon branch read the raw status field, while the time and
		// complete labels read CurrentStatus.
		if( m_UserExplore != null ) {
			
			m_LabelNewObj.SetActive( false );
			m_IconSprite.gameObject.SetActive( true );
			m_LabelProgressObj.SetActive( m_UserExplore.status ==  1 );
			m_LabelCompleteObj.SetActive( m_UserExplore.status ==  2 );
			m_LabelMapKeepObj.SetActive( m_UserExplore.status ==  3 );
			leftTimeLabel.gameObject.SetActive( m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Progress );
			m_CompleteLabel.gameObject.SetActive( m_UserExplore.CurrentStatus != UserExploreModel.Param.Status.Progress );
			m_DurationRootObj.SetActive( false );
			m_LeftTimeRootObj.SetActive( true );
			if( m_UserExplore.status ==  1 ) {
				m_BgSprite.color = NormalColor;
				m_IconSprite.spriteName = "icon_hikousen";
			} else if( m_UserExplore.status ==  2 ) {
				m_BgSprite.color = CompleteColor;
				m_IconSprite.spriteName = "icon_takarabako";
				m_LeftTimeGuageSlider.value = 1;
			} else {
				// Every status value other than the two above takes this branch.
				m_BgSprite.color = MonsterColor;
				m_IconSprite.spriteName = "icon_monster";
				m_LeftTimeGuageSlider.value = 1;
			}
		} else {
			// With no progress data the item shows the duration and the new badge instead of the
			// countdown.
			m_BgSprite.color = NormalColor;
			m_IconSprite.spriteName = "icon_uketsuke";
			m_DurationRootObj.SetActive( true );
			m_LabelProgressObj.SetActive( false );
			m_LabelCompleteObj.SetActive( false );
			m_LabelMapKeepObj.SetActive( false );
			m_LabelNewObj.SetActive( m_ExploreInfo.IsNew );
			m_LeftTimeRootObj.SetActive( false );
			durationLabel.text = m_ExploreInfo.duration;
		}
	}
	
	/// <summary>
	/// Passes the stored expedition and progress (possibly null) to the callback given in Open.
	/// </summary>
	public void OnButton() {
		m_OnButton( m_ExploreInfo, m_UserExplore );
	}
	
	public void UpdateInfo( UserExploreModel.Param userExplore ) {
		m_UserExplore = userExplore;
		UpdateButton();
	}
	
	/// <summary>
	/// Toggles between the main and description views; exactly one of them is active.
	/// </summary>
	public void ShowDescription( bool showDesc ) {
		m_MainObj.SetActive( !showDesc );
		m_SubObj.SetActive( showDesc );
	}
}
