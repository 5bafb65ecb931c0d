/*
 * Shows up to three board message notifications that slide in from the right and slide back out
 * after five seconds. Open rebuilds the items, starts the slide-in and records the open time;
 * Update checks elapsed time while m_IsOpen is set. Clicking an item passes its message to
 * m_OnClickListItem, destroys all items and stops the timer. Slid-out items are not destroyed;
 * they stay off to the right until the next Open or DestroyBoardListItem.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_BoardNotify : MonoBehaviour {

	[SerializeField]
	private UIPanel m_MessageList;

	private List<BoardMessageModel.Param> m_BoardMessageLists = new List<BoardMessageModel.Param>();
	private List<UI_BoardNotifyListItem> m_BoardItemList = new List<UI_BoardNotifyListItem>();

	private System.DateTime m_OpenTime;
	private bool m_IsOpen;

	private static float	FADEOUT_TIME_INTERVAL = 5.0f;     // N秒たったら閉じる
	private static int		MAX_LIST_ITEM_NUM = 3;            // リスト表示最大数

	public	System.Action<BoardMessageModel.Param> m_OnClickListItem;

	void Start() 
	{
	}
	
	void Update() 
	{
		if (!m_IsOpen)
		{
			return;
		}

		// 一定時間たったら閉じる
		System.TimeSpan tsa = System.DateTime.Now - m_OpenTime;	
		// Uses wall-clock DateTime.Now in seconds. FadeOutItem clears m_IsOpen, so the slide-out
		// starts only once per Open.
		if (FADEOUT_TIME_INTERVAL < tsa.TotalSeconds)
		{
			FadeOutItem();
		}
	}

	public void Open(List<BoardMessageModel.Param> boardMessageList)
	{
		CreateBoardList(boardMessageList);
		FadeInItem();

		m_IsOpen = true;
	}

	private void FadeInItem()
	{
		// Each item waits 0.1 seconds more than the one before, so the third starts at 0.2 seconds
		// and lands at 0.5 seconds.
		int cnt = 0;
		foreach (UI_BoardNotifyListItem i in m_BoardItemList)
		{
			// アニメーションする前に座標を移動
			Vector3 startPos = new Vector3(500, i.gameObject.transform.localPosition.y, 0);
			Vector3 endPos = new Vector3(0, i.gameObject.transform.localPosition.y, 0);
			i.gameObject.transform.localPosition = startPos;
			
			// アニメーション
			iTween.MoveTo(i.gameObject, iTween.Hash(
				"position", endPos,
				"time", 0.3,//移動時間
				"delay", 0.1 * cnt,//ディレイ 
				"islocal", true, 
				"easetype", iTween.EaseType.easeOutBack,
				"oncomplete",(System.Action<Vector3>)(v =>{
			})));

			cnt++;
		}

		// The five-second timer counts from when the slide-in starts, not from when it ends.
		m_OpenTime = System.DateTime.Now;
	}

	private void FadeOutItem()
	{
		int cnt = 0;
		foreach (UI_BoardNotifyListItem i in m_BoardItemList)
		{
			// アニメーションする前に座標を移動
			Vector3 startPos = new Vector3(0, i.gameObject.transform.localPosition.y, 0);
			Vector3 endPos = new Vector3(500, i.gameObject.transform.localPosition.y, 0);
			i.gameObject.transform.localPosition = startPos;
			
			// アニメーション
			iTween.MoveTo(i.gameObject, iTween.Hash(
				"position", endPos,
				"time", 0.3,//移動時間
				"delay", 0.1 * cnt,//ディレイ 
				"islocal", true, 
				"easetype", iTween.EaseType.easeInBack,
				"oncomplete",(System.Action<Vector3>)(v =>{
			})));

			cnt++;
		}

		m_IsOpen = false;
	}

	public void Close()
	{
		Destroy(gameObject);
	}

	public void DestroyBoardListItem()
	{
		m_BoardItemList.ForEach(x => {
			if (x != null) {
				Destroy(x.gameObject);
			}
		});

		m_BoardItemList.Clear();
	}
	
	private void CreateBoardList(List<BoardMessageModel.Param> boardMessageList)
	{
		DestroyBoardListItem();

		int listIndex = 0;

		foreach (BoardMessageModel.Param model in boardMessageList)
		{
			// At most three messages are shown; the rest of the list is ignored.
			if (MAX_LIST_ITEM_NUM <= listIndex) break;

			var listItemObject = Instantiate(Resources.Load("UI/Prefabs/UI_BoardNotifyListItem")) as GameObject;
			listItemObject.transform.parent = m_MessageList.gameObject.transform;
			listItemObject.transform.localScale = Vector3.one;
			// Rows are stacked at y = 100 - 100 × index, giving 100, 0 and -100.
			listItemObject.transform.localPosition = Vector3.up * 100 + Vector3.down * 100 * listIndex;
			UI_BoardNotifyListItem messageNotifyListItem = listItemObject.GetComponent<UI_BoardNotifyListItem>();
			messageNotifyListItem.CreateItem(model);

			messageNotifyListItem.m_OnClickListItem = OnClickListItem;

			m_BoardItemList.Add(messageNotifyListItem);

			listIndex++;
		}
	}

	private void OnClickListItem(BoardMessageModel.Param boardMessageModel)
	{
		if (m_OnClickListItem != null)
		{
			m_OnClickListItem(boardMessageModel);
		}
		// Clicking any item removes all items at once and stops the timer.
		DestroyBoardListItem();
		m_IsOpen = false;
	}
}
