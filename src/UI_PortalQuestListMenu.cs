/*
 * Builds the scrolling quest list for one mission. Quests are those whose listId equals the
 * mission's locationId, further filtered by Portal.SelectDifficult unless that value is zero. One
 * prefab row is stacked per quest, and the clip region is resized depending on whether random
 * matching is offered. The rows are lent to the portal's LocationInfo for the entry animation.
 * Picking a row animates forward and then reports the quest to the portal. Portal must be set
 * before Open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// クエスト一覧
/// </summary>
public class UI_PortalQuestListMenu : MonoBehaviour 
{
	public GameObject Owner{get;set;}
	public UI_Portal Portal{get;set;}
	[SerializeField]
	private float itemBaseHeight;
	[SerializeField]
	private GameObject itemRoot;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private GameObject RandomMatchingButton;
	[SerializeField]
	private GameObject ScrollCollider;
	[SerializeField]
	private GameObject ScrollColliderMini;
	// 共通
	private List<GameObject> itemList = new List<GameObject>();
	
	public void Open(CoopQuestModel.Mission mission)
	{
		// Close destroys the rows from any earlier Open, so lists do not pile up.
		Close();
		
		titleLabel.text = mission.name;;
		
		// CoopQuestModelデータからクリア条件、難易度ごとに表示
		CreateListItem(mission);
		
		// ランダムマッチングの有無
		if(Singleton<CoopManager>.I.isAutoMatchingOpen){
			RandomMatchingButton.SetActive(true);
		}else{
			RandomMatchingButton.SetActive(false);
		}
		
		
		// A copy is handed over, so LocationInfo clearing its list after the animation does not
		// empty itemList.
		this.Portal.m_LocationInfo.m_ListItems = itemList.ToList();
		this.Portal.m_LocationInfo.AnimateFromBackWard(
			()=>{
			this.Portal.m_LocationInfo.m_ListItems.Clear();
		}
		);
	}
	
	public void Close()
	{
		DestroyListItem();
	}
	
	private void OnDestroy()
	{
		Close();
	}
	
	/// <summary>
	/// クエスト一覧を作る
	/// </summary>
	/// <param name="mission"></param>
	private void CreateListItem(CoopQuestModel.Mission mission)
	{	
		// ミッションごとのリストにする
		var questList = Portal.CoopQuest.coopQuests.FindAll((CoopQuestModel.Quest o) => { return o.listId == mission.locationId;});
		
		// A difficulty of zero means no filter; any other value keeps only quests of exactly that
		// difficulty.
		var filteredQuests = (Portal.SelectDifficult == 0)?
			questList :
				questList.Where( q=>q.difficulty == Portal.SelectDifficult );
		
		// マニュアルマッチング
		float y = this.itemBaseHeight;
		foreach(var quest in filteredQuests)
		{
					GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_QuestListItem")) as GameObject;
					itemObject.transform.parent = this.itemRoot.transform;
					itemObject.transform.localPosition = Vector3.up * y;
					itemObject.transform.localScale = Vector3.one;

					// 項目として初期化
					UI_QuestListItem item = itemObject.GetComponent<UI_QuestListItem>();
					item.Open(quest, (selectedItem)=>{
						// The picked quest is stored globally before the forward animation, and
						// the portal is told only once that animation completes.
						Singleton<GlobalDataManager>.I.m_CurrentQuest = selectedItem.m_Quest;

			this.Portal.m_LocationInfo.m_ListItems = itemList.ToList();
			this.Portal.m_LocationInfo.AnimateToForward(
				()=>{
				this.Portal.m_LocationInfo.m_ListItems.Clear();
				this.Portal.OnSelectCoopQuest(selectedItem.m_CoopQuest);
			}
			);						
					});
					itemList.Add(itemObject);
					
					y -= 165.0f;
				
		}
		
		// スクロールの再表示
		Util.ClearPanelScroll( itemRoot.GetComponent<UIPanel>(), Vector3.zero );
		
		// With random matching offered, the clip region is 600 tall instead of 780, the dummy
		// collider item moves to 88, and the mini scroll collider replaces the full one.
		if(Singleton<CoopManager>.I.isAutoMatchingOpen){
			var scrollPanel = this.itemRoot.GetComponent<UIPanel>(); 
			scrollPanel.baseClipRegion = new Vector4(0, 90, 960, 600);
			this.itemRoot.transform.FindChild("Collider Dummy Item").transform.localPosition = new Vector2(0, 88);
			this.ScrollCollider.SetActive(false);
			this.ScrollColliderMini.SetActive(true);
		}
		else{
			var scrollPanel = this.itemRoot.GetComponent<UIPanel>(); 
			scrollPanel.baseClipRegion = new Vector4(0, 90, 960, 780);
			this.itemRoot.transform.FindChild("Collider Dummy Item").transform.localPosition = new Vector2(0, 0);
			this.ScrollCollider.GetComponent<BoxCollider>().size = new Vector3(960, 836, 0);
			this.ScrollCollider.SetActive(true);
			this.ScrollColliderMini.SetActive(false);
		}
	}
	
	/// <summary>
	/// クエスト一覧を破棄
	/// </summary>
	private void DestroyListItem()
	{
		// Runs from Close, which is called before each Open and on destroy.
		foreach(var item in this.itemList)
		{
			Destroy(item);
		}
		itemList.Clear();
	}	
}
