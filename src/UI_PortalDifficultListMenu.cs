/*
 * Builds one row per distinct difficulty among the portal's coop quests whose listId equals the
 * mission's locationId. Rows run from the highest difficulty down and are stacked downward from
 * itemBaseHeight. Open rebuilds the rows and lends them to Portal.m_DifficultInfo for its backward
 * animation only. Close, which OnDestroy also calls, destroys the rows and hides the title
 * background. Portal must be assigned before Open, since building the list reads Portal.CoopQuest.
 */
using System;
using System.Linq;

using UnityEngine;
using System.Collections.Generic;

public class UI_PortalDifficultListMenu : MonoBehaviour 
{
	#region SerializeField
	[SerializeField]
	private float itemBaseHeight;

	[SerializeField]
	private GameObject itemRoot;
	
	
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private GameObject titleBG;
	#endregion SerializeField
	private List<GameObject> itemList = new List<GameObject>();
	
	public GameObject Owner { get; set; }
	public UI_Portal Portal { get; set; }

	public void Open(CoopQuestModel.Mission mission)
	{
		// Clearing first keeps rows from an earlier Open from piling up under itemRoot.
		Close();
		
		if (titleBG != null) titleBG.gameObject.SetActive(true);
		
		titleLabel.text = mission.name;
		
		CreateListItem(mission);
		
		// The rows stay in m_ListItems only until the animation's completion callback clears that
		// list.
		Portal.m_DifficultInfo.m_ListItems.AddRange(itemList);
		Portal.m_DifficultInfo.AnimateFromBackWard(()=>
		{
			Portal.m_DifficultInfo.m_ListItems.Clear();
		});
	}
	
	public void Close()
	{
		DestroyListItem();
		
		if (titleBG != null) titleBG.gameObject.SetActive(false);
	}
	
	private void OnDestroy()
	{
		Close();
	}
	private void CreateListItem(CoopQuestModel.Mission mission)
	{
		var quests = Portal.CoopQuest.coopQuests.FindAll(o => o.listId == mission.locationId);
		var difficultyValues = new List<int>();
		foreach (var q in quests)
		{
			// Duplicates are dropped, for example difficulties 1,3,1,2 become 1,3,2 and then sort
			// to 3,2,1.
			if(!difficultyValues.Contains(q.difficulty))
			{
				difficultyValues.Add(q.difficulty);
			}
		}
		//降順ソート
		difficultyValues.Sort(
			(int x, int y) =>
			{
				// y minus x orders from largest to smallest.
				return y - x;
			}
			);
		
		float y_position = this.itemBaseHeight;
		foreach (var difficulty in difficultyValues)
		{
			var sameDifficultyQuests = quests.Where( q => q.difficulty == difficulty );
			
			var sameDifficultyNum = sameDifficultyQuests.Count();
			var sameDifficultyClearedNum = sameDifficultyQuests.Count(
				( q => (q.QuestStatus == QuestModel.Param.Status.ClearedHalfway || q.QuestStatus == QuestModel.Param.Status.ClearedComplete)
				 )
				);
			//色変え用の情報を抜き出しておく.
			var sameDifficultyNewNum = sameDifficultyQuests.Count(
				( q => (q.QuestStatus == QuestModel.Param.Status.New)
				 )
				);
			
			// New wins if any quest is New. Otherwise the row is ClearedComplete only when every
			// quest is cleared. For example, 3 of 5 cleared stays Normal, since this method never
			// picks ClearedHalfway.
			QuestModel.Param.Status boardStatus = QuestModel.Param.Status.Normal;
			if (sameDifficultyNewNum > 0)
			{
				boardStatus = QuestModel.Param.Status.New;
			}
			else if (sameDifficultyNum == sameDifficultyClearedNum)
			{
				boardStatus = QuestModel.Param.Status.ClearedComplete;
			}
			
			GameObject itemObject = (Instantiate(Resources.Load("UI/Prefabs/UI_PortalDifficultListItem")) as GameObject);
			//transform
			itemObject.transform.parent = itemRoot.transform;
			// The first row sits at itemBaseHeight and each later row 190 lower, for example 0,
			// -190 and -380 for a base of 0.
			itemObject.transform.localPosition = Vector3.up * y_position;
			itemObject.transform.localScale = Vector3.one;
			//setup ui info
			UI_PortalDifficultListItem item = itemObject.GetComponent<UI_PortalDifficultListItem>();
			item.Setup(difficulty, boardStatus
			           , sameDifficultyNum, sameDifficultyClearedNum
			           );
			item.m_OnButton = (pressedItem) =>
			{
				Portal.OnSelectDifficulty(pressedItem.Difficulty);
			};
			itemList.Add(itemObject);
			y_position = y_position - 190.0f;
		}
		// The scroll panel goes back to the origin so the rebuilt list starts at its top row.
		Util.ClearPanelScroll(itemRoot.GetComponent<UIPanel>(), Vector3.zero);
	}
	private void DestroyListItem()
	{
		foreach (var item in itemList)
		{
			Destroy(item);
		}
		itemList.Clear();
	}

}
