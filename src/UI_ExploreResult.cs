/*
 * Drives the post-exploration result screen as one coroutine that steps through the State enum:
 * rank logo, affection slide-ins, gold count, soul count and item drops, then accessory and
 * ornament dialogs before the OK button appears. Setup must run first. It caches the reward and
 * party data, precomputes image paths and drop entries, and loads their textures asynchronously.
 * Open may only be called after Setup's completion callback, because OpenImp reads the loaded
 * assets. Each phase advances m_State from a tween or coroutine callback while OpenImp polls
 * m_State or local counters every frame. Background taps skip the current phase, and after two
 * taps every later phase skips itself as it starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_ExploreResult : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelSoulAdd;
	[SerializeField]
	private UILabel m_LabelGoldAdd;
	[SerializeField]
	private GameObject m_PlaceCard;
	[SerializeField]
	private GameObject m_WindowWon;
	[SerializeField]
	private UILabel m_Title;
	[SerializeField]
	private GameObject m_PlaceLove;
	[SerializeField]
	private GameObject m_PlaceLabelLove;
	[SerializeField]
	private GameObject m_PlaceGold;
	[SerializeField]
	private GameObject m_PlaceSoul;
	[SerializeField]
	private GameObject m_PlaceLabelReward;
	[SerializeField]
	private GameObject m_PlaceRank;
	[SerializeField]
	private GameObject m_PlaceLogo;
	[SerializeField]
	private GameObject m_BtnOKObj;
	[SerializeField]
	private List<UI_ResultLoveListItem> m_ResultLoveListItems;

	private AssetsModel m_Assets;

	private ExploreCompleteModel.ExploreReward m_RetReward = new ExploreCompleteModel.ExploreReward();

	public List<QuestCompleteModel.UserCard> m_UserCards = new List<QuestCompleteModel.UserCard>();//親愛度更新の配列
	/// <summary>
	/// Shared by the gold and soul counters; only its parity matters, so the count sound plays on
	/// every second update.
	/// </summary>
	private int m_CountSE;
	/// <summary>
	/// Holds one entry per item-id group, followed by one per weapon; its texture paths are also
	/// what LoadAssets requests.
	/// </summary>
	private List<UI_ResultDropItem.DropItemInfo> m_DropItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	/// <summary>
	/// Holds one bust image path per m_UserCards entry, in the same order, so OpenImp can index
	/// both lists with the same counter.
	/// </summary>
	private List<string> m_CharaImagePaths = new List<string>();

	/// <summary>
	/// Grid cells created under m_PlaceCard, always a whole number of 8-cell rows and never fewer
	/// than 3 rows.
	/// </summary>
	private List<UI_ResultDropItem> m_ResultDropItems = new List<UI_ResultDropItem>();
	private System.Action m_OnClose;

	/// <summary>
	/// The grid has 8 columns and at least 3 rows, with cells 80 units apart; row i, column c sits
	/// at (80c, -80i), e.g. row 1, column 2 at (160, -80).
	/// </summary>
	private int m_DropItemColNum = 8;
	private int m_DropItemRowNum = 3;
	private Vector3 m_DropItemMarginH = Vector3.right * 80f;
	private Vector3 m_DropItemMarginV = Vector3.down * 80f;

	private ExploreCompleteModel.Rank m_Rank;
	/// <summary>
	/// Indexed by the rank value, like LogoSE; OpenImp falls back to index 0 past the end, so both
	/// tables must keep the same length and order.
	/// </summary>
	private static string[] RankPrefabNames = new string[] {
		"logo_explore_Failure",
		"logo_explore_Success",
		"logo_explore_GreatSuccess"
	};

	private static SoundManager.SE[] LogoSE = new SoundManager.SE[] {
		SoundManager.SE.explore_logo_fail,
		SoundManager.SE.explore_logo_success,
		SoundManager.SE.explore_logo_g_success
	};
	private GameObject m_RankLogoObj;

#region setup

	/// <summary>
	/// Stores the reward and party data, builds all display data synchronously through InitUI, then
	/// starts the asynchronous texture load. onCompleteSetUp fires only after the load finishes,
	/// which is the earliest point Open may be called. getAccessories holds uaId values and may be
	/// null.
	/// </summary>
	public void Setup(
		ExploreCompleteModel.ExploreReward exploreReward,
		List<QuestCompleteModel.UserCard> userCards,
		System.Action onCompleteSetUp,
		System.Action onClose,
		List<string> getAccessories = null)
	{
		m_OnClose = onClose;
		m_RetReward = exploreReward;
		m_UserCards = userCards;
		// The reward carries the rank as an integer; values past the logo tables fall back to the
		// first entry in OpenImp.
		m_Rank = (ExploreCompleteModel.Rank)m_RetReward.rank;
		m_Title.text = Singleton<GlobalDataManager>.I.m_Player.currentExplore.name;
		m_GetAccessories = getAccessories;

		// InitUI must run before LoadAssets, because it fills m_CharaImagePaths and
		// m_DropItemInfos, which are exactly the paths LoadAssets requests.
		InitUI();

		LoadAssets(() =>
		{
			if (onCompleteSetUp != null)
			{
				onCompleteSetUp();
			}
		});
	}

	private void InitUI()
	{
		// Everything that animates in later starts hidden, so the tweens in OpenImp can reveal it.
		m_WindowWon.gameObject.SetActive(false);

		m_PlaceGold.gameObject.SetActive(false);
		m_PlaceSoul.gameObject.SetActive(false);
		m_PlaceLabelReward.gameObject.SetActive(false);
		m_PlaceLabelLove.gameObject.SetActive(false);

		//親愛度
		foreach (var card in m_UserCards)
		{
			var cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card.before.ucId);
			// A path is added even when no stock card matches, so indices stay aligned with
			// m_UserCards.
			string path = (cardLinq.Count() > 0) ? cardLinq.First().GetImagePath(CardModel.Param.ImageKind.Bust) : string.Empty;
			m_CharaImagePaths.Add(path);
		}
		foreach (var item in m_ResultLoveListItems)
		{
			item.gameObject.SetActive(false);
		}

		//ドロップ品まとめ
		SumupItemDrop();

		//ドロップ装備まとめ
		SumupWeaponDrop();
	}

	private System.Collections.Generic.List<string> m_GetAccessories = new List<string>();
#endregion

	public void Open()
	{
		StartCoroutine(OpenImp());
	}

	/// <summary>
	/// Runs the whole reveal sequence. Each phase waits until m_State leaves it or a local counter
	/// reaches zero, so every phase's tween must reach its oncomplete, either naturally or through
	/// Skip, for the sequence to continue.
	/// </summary>
	private IEnumerator OpenImp()
	{
		List<Texture2D> charaImages = new List<Texture2D>();
		foreach (string path in m_CharaImagePaths)
		{
			charaImages.Add(m_Assets.results[path].asset as Texture2D);
		}

		// displayCardCount packs non-excluded cards into the first list items, while cardCount
		// follows m_UserCards and so indexes charaImages. For example, if the second of three
		// cards has excludeFlag 1, items 0 and 1 get cards 0 and 2 with images 0 and 2.
		int displayCardCount = 0;
		int cardCount = 0;
		foreach (var ucard in m_UserCards)
		{
			var cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == ucard.before.ucId);
			var card = cardLinq.FirstOrDefault();
			if (card != null && card.excludeFlag != 1)
			{
				m_ResultLoveListItems[displayCardCount].SetupCard(card, ucard, charaImages[cardCount]);
				++displayCardCount;
			}
			++cardCount;
		}
		// The remaining slots up to index 3 show an empty entry, so m_ResultLoveListItems needs at
		// least four items.
		for (int i = displayCardCount; i < 4; i++)
		{
			m_ResultLoveListItems[i].SetupNobody();
		}

		// Textures are attached here rather than in Setup, because m_Assets is only set once
		// loading finishes.
		foreach (var dropInfo in m_DropItemInfos)
		{
			dropInfo.texture = m_Assets.results[dropInfo.texturePath].asset as Texture2D;
		}
        //演出待ち
        m_State = State.Rank;
        
		m_PlaceRank.gameObject.SetActive(true);

		// Out-of-range ranks fall back to index 0; e.g. rank 5 plays the first sound and logo in
		// the tables.
		var se = LogoSE.Length <= (int)m_Rank ? LogoSE[0] : LogoSE[(int)m_Rank];
		Singleton<SoundManager>.I.PlaySE(se.ToString(), false, 0f, false);

        string prefabName = RankPrefabNames.Length <= (int)m_Rank ?
            RankPrefabNames[0] : RankPrefabNames[(int)m_Rank];

        m_RankLogoObj = Instantiate(Resources.Load("Logo/Prefabs/" + prefabName)) as GameObject;
        m_RankLogoObj.transform.parent = m_PlaceLogo.transform;
        m_RankLogoObj.transform.localPosition = new Vector3(0.0f, 350.0f, 0.0f);
        m_RankLogoObj.transform.localScale = new Vector3(600.0f, 600.0f, 600.0f);
        Animation anim = m_RankLogoObj.GetComponent<Animation>();
        // The rank phase has no case in Skip, so this always waits for the full logo animation.
        while(anim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        // Moves from Rank to Love; the logo object stays under m_PlaceLogo.
        ++m_State;

        //ウィンドウ
		bool isSlideEnd = false;
        {
			float moveTime = 0.25f;
			float delay1 = 0f;
			float delay2 = 0.125f;
			m_WindowWon.gameObject.SetActive(true);
			// The window grows from zero height, and its oncomplete sets the flag that releases
			// the loop below.
			iTween.ScaleFrom(m_WindowWon.gameObject, iTween.Hash("y", 0f, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
				"oncomplete", (System.Action)(() =>
				{
					isSlideEnd = true;
				})));
        }
		while (!isSlideEnd)
		{
			yield return new WaitForEndOfFrame();
		}

		// With no displayable cards, the affection animation is skipped and the state moves
		// straight to Gold one frame later.
		if (displayCardCount > 0)
		{
			//レベルアップ
			{
				float moveTime = 0.25f;
				float delay1 = 0f;
				m_PlaceLabelLove.gameObject.SetActive(true);
				iTween.ScaleFrom(m_PlaceLabelLove.gameObject, iTween.Hash("x", 0f, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine));

				// StartLoveEffect runs as its own coroutine, and that coroutine is what advances
				// Love to Gold when it finishes.
				StartLoveEffect();
			}
		}
		else
		{
			yield return new WaitForEndOfFrame();
            ++m_State;
		}

		// If two background taps have already happened, this skips the slide-ins that were just
		// scheduled.
		SkipAuto();
		while (m_State == State.Love)
		{
			yield return new WaitForEndOfFrame();
		}

		//報酬部タイトル
		{
			// count starts at 1 and the tween's oncomplete drops it to 0, releasing the wait.
			int count = 1;
			{
				float moveTime = 0.25f;
				float delay1 = 0f;
				m_PlaceLabelReward.gameObject.SetActive(true);
				iTween.ScaleFrom(m_PlaceLabelReward.gameObject, iTween.Hash("x", 0f, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", (System.Action<Vector3>)(v => { --count; })));
			}
			while (0 < count)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		//獲得報酬ゴールド表示
		{
			int count = 1;
			{
				float moveTime = 0.25f;
				float delay1 = 0f;
				var pos0 = m_PlaceGold.transform.localPosition;
				// The panel slides in from 1280 units to the right. Oncomplete puts it back at
				// pos0, so a skip that completes the tween early leaves it at rest.
				var pos1 = m_PlaceGold.transform.localPosition + Vector3.right * 1280f;
				m_PlaceGold.gameObject.SetActive(true);
				{
					iTween.MoveFrom(m_PlaceGold.gameObject, iTween.Hash("name", "gold_slidein", "position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", (System.Action<Vector3>)(v => {
						m_PlaceGold.transform.localPosition = pos0;
						--count;
					})));
				}
			}
			SkipAuto();
			while (0 < count)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		int addGold = m_RetReward.getMoney;
		// Called on each tween update with progress going from 0 to 1, and shows the scaled amount;
		// e.g. addGold 12000 at progress 0.5 shows "6,000".
		System.Action<float> UpdateGoldView = progress =>
		{
			++m_CountSE;
			if (m_CountSE % 2 == 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5);
			}

			float shownGold = (float)addGold * progress;
			m_LabelGoldAdd.text = shownGold.ToString("#,0");
		};

		// Forces the final value so the label is exact even when Skip cuts the tween short, then
		// advances Gold to Soul.
		System.Action CompleteGoldView = () =>
		{
			UpdateGoldView.Invoke(1.0f);
			++m_State;
		};


		// A zero reward still runs a 0.01 s tween, so CompleteGoldView always fires and the state
		// advances.
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "gold",
			"from", 0,
			"to", 1,
			"time", (addGold > 0) ? 1f : 0.01f,
			"onupdate", UpdateGoldView,
			"oncomplete", CompleteGoldView));

		SkipAuto();
		while (m_State == State.Gold)
		{
			yield return new WaitForEndOfFrame();
		}

		//ソウル
		{
			int count = 1;
			{
				float moveTime = 0.25f;
				float delay1 = 0f;
				var pos0 = m_PlaceSoul.transform.localPosition;
				var pos1 = m_PlaceSoul.transform.localPosition + Vector3.right * 1280f;
				m_PlaceSoul.gameObject.SetActive(true);
				{
					iTween.MoveFrom(m_PlaceSoul.gameObject, iTween.Hash("name", "soul_slidein", "position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", (System.Action<Vector3>)(v => {
						m_PlaceSoul.transform.localPosition = pos0;
						--count;
					})));
				}
			}
			yield return new WaitForEndOfFrame();
			SkipAuto();
			while (0 < count)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		int addSoul = m_RetReward.getSoul;
		System.Action<float> UpdateSoulView = progress =>
		{
			++m_CountSE;
			if (m_CountSE % 2 == 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5);
			}

			float shownSoul = (float)addSoul * progress;
			m_LabelSoulAdd.text = shownSoul.ToString("#,0");
		};

		// Advances Soul to Drop after showing the exact final amount.
		System.Action CompleteSoulView = () =>
		{
			UpdateSoulView.Invoke(1.0f);
			++m_State;
		};


		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "soul",
			"from", 0,
			"to", 1,
			"time", (addSoul > 0) ? 1f : 0.01f,
			"onupdate", UpdateSoulView,
			"oncomplete", CompleteSoulView));

		SkipAuto();
		while (m_State == State.Soul)
		{
			yield return new WaitForEndOfFrame();
		}

		int dropCount = 0;
		// Schedules one cell's reveal 0.1 s after the previous one. dropCount rises for every call
		// before any tween finishes, so only the last reveal sees it reach zero and starts
		// drop_after, which plays the jingle and advances Drop to Complete. For example, three
		// cells reveal at 0.1, 0.2 and 0.3 s, and the state advances at 0.55 s.
		System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> DropEffect = (frameIndex, uiDropItem, dropItemInfo) =>
		{
			++dropCount;

			float delayEffectTime = .1f;
			System.Action updateDropEffect = () =>
			{
				uiDropItem.Open(dropItemInfo, true);
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, -5);
				--dropCount;
				if (dropCount <= 0)
				{
					iTween.ValueTo(gameObject, iTween.Hash(
						"name", "drop_after",
						"from", 0,
						"to", 1,
						"time", .25f,
						"onupdate", string.Empty,
						"oncomplete", (System.Action)(() =>
						{
							Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
							++m_State;
						})));
				}
			};
			//
			// アイコンドロップ演出
			//
			iTween.ValueTo(gameObject, iTween.Hash(
				"name", "drop",
				"from", 0,
				"to", 1,
				"time", delayEffectTime,
				"delay", delayEffectTime * frameIndex,
				"onupdate", string.Empty,
				"oncomplete", updateDropEffect));

			System.Action enablePlaceCard = () =>
			{
				enableColliderPlaceCard();
			};
			// Only the last cell schedules this second tween, with the same timing, to enable
			// every cell's collider. It shares the name drop, so Skip completes it too.
			if (Mathf.Min(m_DropItemInfos.Count, m_ResultDropItems.Count) == frameIndex + 1)
			{
				iTween.ValueTo(gameObject, iTween.Hash(
					"name", "drop",
					"from", 0,
					"to", 1,
					"time", delayEffectTime,
					"delay", delayEffectTime * frameIndex,
					"onupdate", string.Empty,
					"oncomplete", enablePlaceCard));
			}
		};
		// Here rowCount is the cell count of the three visible rows (24). For each extra row
		// started past that, one 77-unit scroll is scheduled, the first after 2.4 s and then every
		// 0.8 s. For example, 35 cells give updateCountOver 11 and updateRowCount 1, so scrolls
		// run at 2.4 s and 3.2 s; exactly 24 cells scroll none.
		System.Action<int> DropScrollViewEffect = frameIndex =>
		{
			float delayEffectTime = .1f;

			int rowCount = m_DropItemRowNum * m_DropItemColNum;

			int updateCountOver = 0;
			int updateRowCount = 0;
			if (rowCount <= frameIndex)
			{
				updateCountOver = frameIndex - rowCount;
				updateRowCount = (updateCountOver - 1) / m_DropItemColNum;
			}
			float baseDelay = delayEffectTime * rowCount;
			float dropDelay = delayEffectTime * m_DropItemColNum;

			float scrollVal = 77f;
			// Completes any running scroll so its full 77 units are applied, then resets the delta
			// tracker and starts a new 0.3 s scroll driven by moveScrollView.
			System.Action updateMove = () =>
			{
				m_StartScrollDiff = 0;
				if (iTween.IsRunningByName(gameObject, "drop_scrollViewMove"))
				{
					iTween.StopAndCompleteByName(gameObject, "drop_scrollViewMove");
				}
				iTween.ValueTo(gameObject, iTween.Hash(
					"name", "drop_scrollViewMove",
					"from", 0f,
					"to", scrollVal,
					"time", .3f,
					"onupdate", "moveScrollView"));
			};

			if (rowCount < frameIndex)
			{
				//
				// リスト移動
				//
				for (int i = 0; i <= updateRowCount; ++i)
				{
					iTween.ValueTo(gameObject, iTween.Hash(
						"name", "drop_scrollView",
						"from", 0,
						"to", 1,
						"time", delayEffectTime,
						"delay", baseDelay + i * dropDelay,
						"onupdate", string.Empty,
						"oncomplete", updateMove));
				}
			}
		};

		// Cells and drop entries can differ in count; only the smaller number of them are
		// revealed.
		int countDropEffect = Mathf.Min(m_DropItemInfos.Count, m_ResultDropItems.Count);
		for (int i = 0; i < countDropEffect; ++i)
		{
			DropEffect(i, m_ResultDropItems[i], m_DropItemInfos[i]);
		}
		DropScrollViewEffect(countDropEffect);
		if (countDropEffect == 0)
		{
			++m_State;
		}

		// DropState待ち
		while (m_State == State.Drop)
        {
			yield return new WaitForEndOfFrame();
		}

        yield return new WaitForSeconds(0.5f);

		// Accessory dialogs run first, then ornament dialogs, and the OK button appears only after
		// both have closed.
		yield return StartCoroutine(ShowDropAccessoryDialog());
		yield return StartCoroutine(ShowDropOrnamentDialog());

		m_BtnOKObj.SetActive(true);
	}

	int m_SkipCount;
	private float m_StartScrollDiff = 0;
	/// <summary>
	/// Receives the absolute tween value (0 to 77) by method name and turns it into a per-call
	/// delta for MoveRelative; e.g. values 10 then 25 move the view by 10 then 15.
	/// m_StartScrollDiff must be reset before each new tween.
	/// </summary>
	public void moveScrollView(float moveVal)
	{
		float delta = moveVal - m_StartScrollDiff;
		m_StartScrollDiff += delta;
		m_PlaceCard.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, delta, 0));
	}
	/// <summary>
	/// Cell colliders are turned on only after the last cell has been revealed.
	/// </summary>
	public void enableColliderPlaceCard()
	{
		foreach (UI_ResultDropItem item in m_ResultDropItems)
		{
			item.transform.FindChild("ItemBG").gameObject.GetComponent<BoxCollider>().enabled = true;
		}
	}

	/// <summary>
	/// Shows one dialog per accessory id found in stock, waiting for each to close and destroying
	/// it before showing the next; ids with no match are passed over.
	/// </summary>
	private IEnumerator ShowDropAccessoryDialog()
	{
		var accessories = m_GetAccessories;
		if (accessories == null || accessories.Count == 0) yield break;
		foreach (string name in accessories)
		{
			AccessoryModel.Param accessory = null;
			foreach(var temp in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
			{
				if(temp.uaId == name)
				{
					accessory = temp;
					break;
				}
			}
			if (accessory == null) continue;

			bool bClosed = false;
			GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultAccessoryDialog")) as GameObject;
			UI_ResultAccessoryDialog dialog = dialogObj.GetComponent<UI_ResultAccessoryDialog>();
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;

			dialog.Open(accessory, () =>
			{
				bClosed = true;
			});
			Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
			while (!bClosed)
			{
				yield return new WaitForEndOfFrame();
			}
			Destroy(dialogObj);
			// Waits one frame before the next dialog.
			yield return 0;
		}
	}

	#region 各種ボタン処理


	/// <summary>
	/// Requests the drop textures and bust images in one batch; the callback stores the result,
	/// which OpenImp then reads by path.
	/// </summary>
	private void LoadAssets(System.Action onComplete)
	{
		List<string> loadPathes = new List<string>();
		loadPathes.AddRange(m_DropItemInfos.Select(i => i.texturePath));
		loadPathes.AddRange(m_CharaImagePaths);
		Singleton<ResourceManager>.I.LoadAsyncRequest(loadPathes, this, retAssets =>
			{
				m_Assets = retAssets;
				if (onComplete != null)
				{
					onComplete();
				}
			}, true, false, true);
	}

	/// <summary>
	/// Groups equal item ids into one entry with a count, e.g. [3, 3, 5] becomes id 3 ×2 and id 5
	/// ×1, then rebuilds the grid.
	/// </summary>
	private void SumupItemDrop()
	{
		List<int> getItemList = m_RetReward.getItems;
		//個数でグループ化(ex[3個][2個]...)
		var groups = getItemList.GroupBy(i => i);
		//表示用にIdと個数を入れた配列作成().
		var items = groups.Select(g => new { iId = g.Key, num = g.Count() });
		//つぎ{iId = 3, num = 1}...etc
		foreach (var item in items)
		{

			string str_path = ItemModel.GetImagePath(item.iId);
			UI_ResultDropItem.DropItemInfo info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = str_path;
			info.num = item.num;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_DropItemInfos.Add(info);
		}



		// Destroys previously created cells so that repeated calls don't stack grids.
		foreach (UI_ResultDropItem resultDropItem in m_ResultDropItems)
		{
			Destroy(resultDropItem.gameObject);
		}
		m_ResultDropItems.Clear();
		// The row count is rounded up and kept at least m_DropItemRowNum: 10 entries need 2 rows
		// but 3 are built (24 cells), while 30 entries build 4 rows (32 cells). This runs before
		// SumupWeaponDrop, so the weapon entries it will add are counted from the reward here.
		int dropInfoCount = m_DropItemInfos.Count + m_RetReward.getWeapons.Count();
		int rowCount = dropInfoCount / m_DropItemColNum;
		if (dropInfoCount % m_DropItemColNum >= 1)
		{
			++rowCount;
		}

		rowCount = Mathf.Max(rowCount, m_DropItemRowNum);
		for (int i = 0; i < rowCount; ++i)
		{
			for (int c = 0; c < m_DropItemColNum; ++c)
			{
				GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem")) as GameObject;
				go.transform.parent = m_PlaceCard.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = m_DropItemMarginV * i + m_DropItemMarginH * c;
				UI_ResultDropItem addItem = go.GetComponent<UI_ResultDropItem>();
				m_ResultDropItems.Add(addItem);
			}
		}

		m_PlaceCard.GetComponent<UIScrollView>().ResetPosition();
	}

	/// <summary>
	/// Adds one entry with count 1 per weapon id string, matching stock weapons by their wId text;
	/// duplicates are not grouped.
	/// </summary>
	private void SumupWeaponDrop()
	{
		foreach (string weapon in m_RetReward.getWeapons)
		{
			var weaponLinq = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w=>w.wId.ToString()==weapon);
			string str_path = (weaponLinq.Count() <= 0) ? string.Empty : weaponLinq.First().GetImagePath();
			UI_ResultDropItem.DropItemInfo info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = str_path;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			m_DropItemInfos.Add(info);
		}
	}

	/// <summary>
	/// Loads the town master data first, then builds one message per ornament id from the building
	/// name and its level-1 model. All messages go into a single dialog that must be closed before
	/// the sequence continues.
	/// </summary>
	private IEnumerator ShowDropOrnamentDialog()
	{
		var ornaments = m_RetReward.getOrnaments;
		if (ornaments == null || ornaments.Count == 0) yield break;

		yield return StartCoroutine(TownManager.LoadTownMasterImpl(this));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (var buildingId in ornaments)
		{
			var buildingMaster = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == buildingId);
			var buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);

			var minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.GetModelId(0);
			messageInfos.Add(minfo);
		}

		bool bClosed = false;
		GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;

		dialog.Open(messageInfos, () =>
		{
			bClosed = true;
		});
		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
		while (!bClosed)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(dialogObj);
	}

	/// <summary>
	/// Phases in the order OpenImp runs them; every advance is a ++ on m_State, so reordering the
	/// values changes the sequence.
	/// </summary>
	public enum State
	{
		Rank = 0,
		Love,
		Gold,
		Soul,
		Drop,
		Complete
	}

	public State m_State;

#endregion

	//親愛度
	private void StartLoveEffect()
	{
		StartCoroutine(StartLoveEffectImpl());
	}

	/// <summary>
	/// Slides in all list items with staggered delays and waits for them, then opens each item that
	/// holds a card. It collects a message for cards whose love level rose, shows it in an OK
	/// dialog, and finally advances Love to Gold.
	/// </summary>
	private IEnumerator StartLoveEffectImpl()
	{
		int count = 0;
		System.Action<int> SlideIn = itemIndex =>
		{
			// count is incremented before it is used, so the delays are 0.1, 0.2, 0.3 and 0.4 s
			// for four items.
			++count;
			float delay = 0.1f;
			float moveTime = 0.25f;
			var listItem = m_ResultLoveListItems[itemIndex];
			listItem.gameObject.SetActive(true);

			// Items slide from 860 units to the right back to their original position; onComplete
			// restores that position after a skip.
			Vector3 toPos = listItem.transform.localPosition + Vector3.right * 860f;
			Vector3 endPos = listItem.transform.localPosition;
			System.Action onComplete = () =>
			{
				--count;
				listItem.transform.localPosition = endPos;
			};

			System.Action onStart = () =>
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card);
			};
			iTween.MoveFrom(listItem.gameObject, iTween.Hash("name", "loveslidein", "position", toPos, "time", moveTime, "delay", delay * count, "islocal", true, "easetype", iTween.EaseType.easeInSine, "onstart", onStart, "oncomplete", onComplete));
		};

		for (int i = 0; i < m_ResultLoveListItems.Count; ++i)
		{
			SlideIn(i);
		}
		SkipAuto();


		//レベルアップメッセージ.
		while (0 < count)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();

		int levelUpCount = 0;
		string levelUpMessage = string.Empty;
		foreach (var listItem in m_ResultLoveListItems)
		{
			if (!listItem.IsSetCard())
			{
				continue;
			}
			// levelUpCount counts every opened card, not just level-ups, and each item's Open
			// callback decrements it.
			++levelUpCount;
			if (listItem.m_UserCard.after.loveLevel > listItem.m_UserCard.before.loveLevel)
			{
				levelUpMessage += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_FRIENDLY_NAME), listItem.m_Card.name);
			}
			listItem.Open(() =>
			{
				--levelUpCount;
			});
		}
		SkipAuto();

		while (0 < levelUpCount)
		{
			yield return new WaitForEndOfFrame();
		}

		//LevelUp.

		if (!string.IsNullOrEmpty(levelUpMessage))
		{
			bool bLevelUpDlgClosed = false;

			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup_love, false);
			levelUpMessage += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_MORE_FRIENDLY);
			// The closing suggestion depends on whether the tutorial state reports the town as
			// enabled.
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown())
			{
				levelUpMessage += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_SUGGEST_TOWN);
			}
			else
			{
				levelUpMessage += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_SUGGEST_TOWN_INTUTORIAL);
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, levelUpMessage, (ret) =>
			{
                bLevelUpDlgClosed = true;
			}, false);
			while (!bLevelUpDlgClosed)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		++m_State;
	}

	/// <summary>
	/// Completes the current phase's tweens so their oncomplete callbacks advance the state at
	/// once. In Drop the reveal tweens are completed, but the scroll tweens are stopped without
	/// completing, so pending scrolls never run.
	/// </summary>
	private void Skip()
	{
		switch (m_State)
		{
			case State.Gold:
				iTween.StopAndCompleteByName(m_PlaceGold.gameObject, "gold_slidein");
				iTween.StopAndCompleteByName(gameObject, "gold");
				break;
			case State.Soul:
				iTween.StopAndCompleteByName(m_PlaceSoul.gameObject, "soul_slidein");
				iTween.StopAndCompleteByName(gameObject, "soul");
				break;
			case State.Drop:
				iTween.StopAndCompleteByName(gameObject, "drop");
				iTween.StopByName(gameObject, "drop_scrollView");
				iTween.StopByName(gameObject, "drop_scrollViewMove");
				break;
			case State.Love:
				foreach (var listItem in m_ResultLoveListItems)
				{
					iTween.StopAndCompleteByName(listItem.gameObject, "loveslidein");
					listItem.Skip();
				}
				break;
			default:
				break;
		}
	}

	private void SkipAuto()
	{
		if (IsSkipAll())
		{
			Skip();
		}
	}

	private void ResetSkip()
	{
		m_SkipCount = 0;
	}

	/// <summary>
	/// True once the background has been tapped at least twice; from then on SkipAuto skips each
	/// phase as it begins.
	/// </summary>
	private bool IsSkipAll()
	{
		return m_SkipCount > 1;
	}
	/// <summary>
	/// Buttons are matched by GameObject name, so renaming the button objects breaks the routing.
	/// The first background tap skips only the current phase; the second also makes every later
	/// phase skip itself.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button OK":
				m_OnClose();
				break;
			case "Button (BG)":
				++m_SkipCount;
				Skip();
				break;
			default:
				break;
		}
	}
}
