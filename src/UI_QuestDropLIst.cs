/*
 * Requests the drop list for the current quest and stores it on that quest. It then totals card,
 * weapon and item drops into display infos and loads their icon textures. Finally it fills each
 * locator in order with a new drop item instance, one per frame. If the current quest changed
 * while the request was in flight, the result is dropped and nothing is rebuilt. clearObjects
 * destroys the tracked instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_QuestDropLIst : MonoBehaviour {
	
	/// <summary>
	/// The locator count sets the number of slots. Infos beyond that count are never shown, and
	/// slots beyond the info count get an empty instance.
	/// </summary>
	public List<Transform> m_ResultDropItemLocators;

	private List<UI_ResultDropItem.DropItemInfo> m_DropItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	/// <summary>
	/// Instances created by AddDropItemInfo. clearObjects destroys them, and RemoveAllItemInfo only
	/// forgets them after destroying the locators' children.
	/// </summary>
	private List<UI_ResultDropItem> m_ResultDropItems = new List<UI_ResultDropItem>();

	public void Open( bool showNum )
	{
		StartCoroutine( OpenImpl( showNum ) );
	}

	private IEnumerator OpenImpl( bool showNum )
	{
		// 討伐中クエストのドロップリストを取得
		QuestDropItemModel.SendParam sendParam = new QuestDropItemModel.SendParam();
		sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
		// Event mode always sends difficulty 0; otherwise the last chosen difficulty is sent.
		sendParam.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode ? 0 : Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;

		var shouldShow = false;
		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<QuestDropItemModel.SendParam,QuestDropItemModel>(
			QuestDropItemModel.URL,
			sendParam,
			( ret ) =>
			{
				// The quest id captured before the request is compared with the current one, so a
				// response for a quest that has since been replaced is ignored.
				if (sendParam.qid == Singleton<GlobalDataManager>.I.m_CurrentQuest.questId)
				{
					shouldShow = true;
					Singleton<GlobalDataManager>.I.m_CurrentQuest.drops = ret.result.drops;
				}
			},
			string.Empty
		)
		);

		// This also stops here when the success callback never ran.
		if (!shouldShow) yield break;

		// 情報を集計する
		m_DropItemInfos.Clear();
		// Unity's Destroy is deferred to the end of the frame, so old children still exist while
		// the new ones are added.
		RemoveAllItemInfo();
		SumupCardDrop();
		SumupWeaponDrop();
		SumupItemDrop();

		// テクスチャのロード
		yield return StartCoroutine( LoadDropItemTextures() );

		// ドロップアイテムが無くても、場所だけは空けておかないといけない。
		// 情報の先頭からロケータを消化していく
		for( var i = 0; i < m_ResultDropItemLocators.Count; ++i )
		{
			var locator = m_ResultDropItemLocators[i];
			// For example, with 5 locators and 3 infos, slots 3 and 4 receive null and get an
			// empty instance.
			var info = m_DropItemInfos.Count <= i ? null : m_DropItemInfos[i];
			AddDropItemInfo( locator, info, showNum );
			// Waits one frame per slot, so the items appear one after another.
			yield return null;
		}
	}

	public void clearObjects()
	{
		if (m_ResultDropItems != null && m_ResultDropItems.Any()) {
			foreach (UI_ResultDropItem item in m_ResultDropItems) {
				GameObject.Destroy(item.gameObject);
			}
		}
		m_ResultDropItems.Clear();
	}

	private IEnumerator LoadDropItemTextures()
	{
		// 情報一覧からテクスチャのパス一覧を作って読み込む
		var paths = new List<string>();
		paths.AddRange( m_DropItemInfos.Select( i => i.texturePath ) );

		var loadCompleted = false;
		Singleton<ResourceManager>.I.LoadAsyncRequest( paths, this,
			( retAssets ) =>
			{
				// 情報を辞書に登録する
				foreach( var e in m_DropItemInfos )
				{
					// The lookup is by path, so infos sharing a path get the same texture. If the
					// asset is not a Texture2D, the cast leaves null.
					e.texture = retAssets.results[e.texturePath].asset as Texture2D;
				}
				loadCompleted = true;
			},
			true, false );
		while( !loadCompleted ) yield return null;
	}

	private void AddDropItemInfo( Transform locator, UI_ResultDropItem.DropItemInfo info, bool showNum  )
	{
		// 前の情報を破棄
		foreach( Transform child in locator )
		{
			GameObject.Destroy( child.gameObject );
		}

		// 次の情報を追加
		var itemObject = GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_ResultDropItem" ) ) as GameObject;
		itemObject.transform.parent = locator;
		itemObject.transform.localScale = Vector3.one;
		itemObject.transform.localPosition = Vector3.zero;

		var item = itemObject.GetComponent<UI_ResultDropItem>();
		// Tracked even when info is null, so empty slots are destroyed by clearObjects too.
		m_ResultDropItems.Add( item );

		if( info != null )
		{
			item.Open( info, showNum );
		}
	}

	private void RemoveAllItemInfo()
	{
		foreach( var locator in m_ResultDropItemLocators )
		{
			foreach( Transform child in locator )
			{
				GameObject.Destroy( child.gameObject );
			}
		}
		m_ResultDropItems.Clear();
	}

	private void SumupCardDrop()
	{
		var currentQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
		foreach( var e in currentQuest.drops.getCards )
		{
			// int.Parse throws if a drop id is not numeric, which aborts the opening coroutine.
			var path = CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, int.Parse( e ) );
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = 1; // カードは特定の一枚なので常に1個
			info.type = UI_ResultDropItem.DropItemInfo.Type.Card;
			m_DropItemInfos.Add( info );
		}
	}

	private void SumupWeaponDrop()
	{
		var currentQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
		foreach( var e in currentQuest.drops.getWeapons )
		{
			var path = WeaponModel.GetImagePath( int.Parse( e ) );
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = 1; // 個数の概念はないので常に1個
			info.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			m_DropItemInfos.Add( info );
		}
	}

	private void SumupItemDrop()
	{
		var currentQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
		// Identical item ids are merged and counted. For example, getItems [5, 3, 5] yields (3, 1)
		// then (5, 2).
		var items = from i in currentQuest.drops.getItems
					orderby i
					group i by i into g
					select new { iId = g.Key, num = g.Count() };

		foreach( var e in items )
		{
			var path = ItemModel.GetImagePath( e.iId );
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = e.num;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_DropItemInfos.Add( info );
		}
	}
}
