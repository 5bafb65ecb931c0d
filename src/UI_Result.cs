/*
 * Plays the result screen after a quest as a chain of animated stages, then returns control
 * through a close callback. Setup must run first: it stores the result, resets the widgets in
 * InitUI, builds the card and drop lists, and loads their assets. Open may only be called after
 * Setup's callback fires, because OpenImp reads those loaded assets by the same paths. OpenImp is
 * a single coroutine that starts each stage and then polls m_State until a tween callback, a
 * dialog or a button press moves it to the next State value. Skip completes the current stage's
 * named iTween tweens, and OnButton_Name runs the helper-follow prompt, the reward dialog and
 * Close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Message;

public class UI_Result : MonoBehaviour
{
	/// <summary>
	/// Stages in the order OpenImp runs them. A stage ends only through m_State++, so this
	/// declaration order is the control flow: inserting or reordering a value changes which wait
	/// loop a callback releases. When the quest is not a time attack, each TimeAttack_ stage is
	/// passed with a single increment and nothing is shown.
	/// </summary>
	public enum State
	{
		Wait = 0,
		TimeAttack_RestTime,
		TimeAttack_NewRecord,
		TimeAttack_Grade,
		TimeAttack_Gold,
		TimeAttack_Soul,
		TimeAttack_Reward,
		TimeAttack_OK,
		Star,
		RankingPoint,
		Exp,
		Love,
		Gold,
		Soul,
		Drop,
		EventReport,
		EndingDialog,
		Complete,
	}

	[SerializeField] private GameObject m_PlaceChara; // キャラ画像を置く場所
	[SerializeField] private GameObject m_PlacePlayer; // プレイヤー情報を置く場所
	[SerializeField] private GameObject m_WindowSubMission; // サブミッション情報を置くオブジェクト
	[SerializeField] private GameObject m_WindowQuestInfo; // クエスト名を置くオブジェクト
	[SerializeField] private GameObject m_WindowPlayer; // プレイヤー情報オブジェクト
	[SerializeField] private GameObject m_WindowWon; // プレイヤー情報と獲得品のウィンドウオブジェクト
	[SerializeField] private GameObject m_WindowBattlePoint;	// バトルポイント情報を置くオブジェクト
	[SerializeField] private GameObject m_PlaceGold; // ゴールド獲得情報を置く場所
	[SerializeField] private GameObject m_PlaceSoul; // 魂獲得情報を置く場所
	[SerializeField] private GameObject m_PlaceLabelLove; // 絆情報を置く場所
	[SerializeField] private GameObject m_PlaceLabelReward; // 獲得アイテム情報を置く場所
	[SerializeField] private GameObject m_PlaceLove; // 絆情報を置く場所
	[SerializeField] private GameObject m_PlaceDrop; // アイテム情報を置く場所
	[SerializeField] private GameObject m_PlaceCard; // アイテム情報を置く場所
	[SerializeField] private GameObject m_PlaceCrusadePoint; // 十字軍ポイント情報を置く場所
	[SerializeField] private GameObject m_PlaceLogoBoost1; // ブーストのロゴオブジェクトを置く場所
	[SerializeField] private GameObject m_PlaceLogoBoost2; // ブーストのロゴオブジェクトを置く場所
	[SerializeField] private UISprite m_SpriteWonBG; // ゲットしたアイテムの背景のスプライトをフェード表示するのに使用
	[SerializeField] private UIButton m_ButtonCharaNext; // 次へボタン
	[SerializeField] private UIButton m_ButtonPlayerNext; // 次へボタン
	[SerializeField] public UIButton m_ButtonFbShare; // FBシェアボタン
	/// <summary>
	/// Quest id for the share button. OpenImp negates it in hard mode, so quest 1203 played hard is
	/// stored as -1203 and one int carries both the quest and the mode.
	/// </summary>
	int _shareResultId = 0; // 選択したクエストID
	[SerializeField] private GameObject m_ButtonPlayerNextObject; // 次へボタンオブジェクト
	[SerializeField] private GameObject m_ButtonBGObject; // 次へボタンBGオブジェクト
	[SerializeField] private UIButton m_ButtonPlayerNextRetry;	// 再戦ボタン
	[SerializeField] private UIButton m_ButtonRetry;			// やり直すボタン
	[SerializeField] private UILabel m_LabelLocationName; // ステージ名
	[SerializeField] private UILabel m_LabelQuestName; // クエスト名
	[SerializeField] private UILabel m_LabelLevel; // プレイヤーレベル
	[SerializeField] private UILabel m_LabelLevelAdd; // プレイヤーレベルが上昇した値
	[SerializeField] private UILabel m_LabelLevelUp; // プレイヤーレベルアップ文字
	[SerializeField] private UILabel m_LabelExp; // プレイヤー現在の経験値
	[SerializeField] private UILabel m_LabelExpAdd; // プレイヤー経験値増量分
	[SerializeField] private UISlider m_SliderExp; // 経験値ゲージ
	[SerializeField] private UILabel m_LabelExpAt; // 経験値ゲージ右側のあと何％
	[SerializeField] private UILabel m_LabelGold; // ゴールド
	[SerializeField] private UILabel m_LabelGoldAdd; // ゴールド加算量
	[SerializeField] private UILabel m_LabelSoul; // 精霊の魂
	[SerializeField] private UILabel m_LabelSoulAdd; // 精霊の魂の加算量
	[SerializeField] private UILabel m_LabelCardNothing; // カードが一枚もゲットできてない場合に表示する文字
	[SerializeField] private UILabel m_LabelBpClass; // 現在のクラス名
	[SerializeField] private UILabel m_LabelBp; // 獲得戦績点
	[SerializeField] private UILabel m_LabelTotalBp; // 戦績点
	[SerializeField] private UILabel m_LabelNextClassBp; // 次のクラスの戦績点
	[SerializeField] private UISprite m_SpriteRoll; // 1クエストクリア時のロール表示演出用
	[SerializeField] private UISlider m_SliderTotalBp; // 戦績点ゲージ
	[SerializeField] private GameObject m_WindowTimeAttack; 
	[SerializeField] private GameObject m_PlaceTimeAttackTime; 
	[SerializeField] private GameObject m_PlaceTimeAttackGrade; 
	[SerializeField] private GameObject m_PlaceTimeAttackReward;
	[SerializeField] private GameObject m_PlaceTimeAttackGold;
	[SerializeField] private GameObject m_PlaceTimeAttackSoul;
	[SerializeField] private GameObject m_PlaceTimeAttackCard;
	[SerializeField] private UILabel m_LabelTimeAttackRewardTitle;
	[SerializeField] private UILabel m_LabelTimeAttackTimeValue;
	[SerializeField] private UILabel m_LabelTimeAttackGoldAdd;
	[SerializeField] private UILabel m_LabelTimeAttackSoulAdd;
	[SerializeField] private UILabel m_LabelTimeAttackRankingPointAdd;
	[SerializeField] private UILabel m_LabelTimeAttackCardNothing; 
	[SerializeField] private UIButton m_ButtonTimeAttackNext; // タイムアタック用：次へボタン
	public UIButton ButtonTimeAttackNext { get { return m_ButtonTimeAttackNext; } }
	[SerializeField] private GameObject m_PlaceTimeAttackLogoItemBoost; // タイムアタック用：ブーストのロゴオブジェクトを置く場所
	[SerializeField] private List<UITexture> m_TextureTimeAttackGrade; // タイムアタック用：ランク表示テクスチャの配列。G~Aのランクの順に挿入すること。
	/// <summary>
	/// Display names indexed by the time-attack grade value. Index 0 is G, 6 is A, and 7 to 9 are
	/// S, SS and SSS. Grades 7 to 9 use a logo prefab instead of a texture from
	/// m_TextureTimeAttackGrade.
	/// </summary>
	static string[] GradeNames = new string[]{ "G", "F", "E", "D", "C", "B", "A", "S", "SS", "SSS" };
	[SerializeField] private UISprite m_SpriteBestRecord; // タイムアタック用：ベストレコード更新！のスプライト
	[SerializeField] private GameObject m_PlaceTimeAttackNewRecord; // タイムアタック用：三角ロゴ紙吹雪
	[SerializeField] private UILabel m_TimeAttackRecord; // タイムアタック用：記録時間表示用ラベル
	[SerializeField] private GameObject m_TimeAttackNewRecordLogoRoot; // タイムアタック用：ロゴの表示先
	[SerializeField] private GameObject m_TimeAttackGradeLogoRoot; // タイムアタック用：ロゴの表示先
	/// <summary>
	/// The grade logo and grade effect are kept in fields so the grade stage can remove an earlier
	/// instance and the window-exit step can destroy them.
	/// </summary>
	GameObject m_GradeLogoObject; // タイムアタック用：ロゴ本体
	EffectController effectTimeAttackGrade;
	[SerializeField] private UILabel m_LabelCrusadePoint;
	[SerializeField] private UILabel m_LabelCrusadeRewardPoint;
	[SerializeField] private UISprite m_LabelCrusadePointGuage;
	[SerializeField] private GameObject m_CrusadeNextRewradItemRoot;
	[SerializeField] private List<UITexture> m_TextureCharacters;
	[SerializeField] private List<UISprite> m_SpriteStars; // 星の配列
	[SerializeField] private List<UISprite> m_SpriteStarsShines; // キラ演出の配列
	[SerializeField] private List<UILabel> m_LabelStars; // サブミッション名の配列
	[SerializeField] private List<GameObject> m_ResultCharaListItemParents;
	/// <summary>
	/// OpenImp fills indices 0 to 3 with SetupCard or SetupNobody, and StartLoveEffectImpl animates
	/// indices 0 to 3, so this list needs at least four entries.
	/// </summary>
	[SerializeField] private List<UI_ResultLoveListItem> m_ResultLoveListItems;
	[SerializeField] private UI_ResultRewardDialog m_ResultRewardDialog;
	/// <summary>
	/// The info lists and the slot object lists are paired by index. Reveal effects run for
	/// Min(info count, slot count) entries, and InitUI always pads the slots to whole rows of
	/// m_DropItemColNum, so the slots never run short.
	/// </summary>
	private List<UI_ResultDropItem.DropItemInfo> m_DropItemInfos = new List<UI_ResultDropItem.DropItemInfo>(); // ドロップ品のリスト
	private List<UI_ResultDropItem> m_ResultDropItems = new List<UI_ResultDropItem>(); // ドロップ品のオブジェクトのリスト
	private List<UI_ResultDropItem.DropItemInfo> m_TimeAttackItemInfos = new List<UI_ResultDropItem.DropItemInfo>(); // タイムアタック報酬のリスト
	private List<UI_ResultDropItem> m_ResultTimeAttackItems = new List<UI_ResultDropItem>(); // タイムアタック報酬のオブジェクトのリスト
	private UI_ResultTowerAttack resultTowerAttack;
	/// <summary>
	/// Label color InitUI applies to the exp, gold and soul labels when the matching boost is
	/// active. Labels without a boost keep the color set in the scene.
	/// </summary>
	Color m_BoostLabelColor = new Color(1.0f, 0.27f, 0.43f, 1f);

	/// <summary>
	/// The server result for the finished quest. Setup replaces it, and every stage reads the
	/// before and after user status and the reward blocks from it.
	/// </summary>
	public QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();
	/// <summary>
	/// Running level, class, exp and bp values shown during the effects. They start at the result's
	/// before values, and the level and class advance one step per rank-up or class-up panel.
	/// </summary>
	private int m_NowLevel;
	private int m_NowBpLevel;
	private float m_NowExp;
	private float m_NowBp;
	/// <summary>
	/// Tick counter shared by every counting animation. The count sound plays only when the counter
	/// is even, so it sounds on every second update.
	/// </summary>
	private int m_CountSE;
	private int m_SkipCount;
	/// <summary>
	/// The drop grid has 8 columns. 3 is the minimum number of rows built and also the visible
	/// window used for auto-scrolling, so 24 slots appear before any scroll starts.
	/// </summary>
	private int m_DropItemColNum = 8;
	private int m_DropItemRowNum = 3;
	/// <summary>
	/// Slot spacing. The slot at row i and column j sits at (80*j, -80*i), so row 2, column 3 is at
	/// (240, -160).
	/// </summary>
	private Vector3 m_DropItemMarginH = Vector3.right * 80.0f;
	private Vector3 m_DropItemMarginV = Vector3.down * 80.0f;
	/// <summary>
	/// Set by Open. OnCompleteExpEffect uses it to choose the out-game rank-up prefab instead of
	/// the in-game one.
	/// </summary>
	private bool m_IsOutGame;
	/// <summary>
	/// Assets loaded by LoadAssets, keyed by path. OpenImp, StartAllAreaClearActing and
	/// ShowTowerAttack read from it, so it must be set before Open runs.
	/// </summary>
	private AssetsModel assets;
	/// <summary>
	/// One bust image path per result user card, in userCards order. OpenImp builds its texture
	/// list at the same positions.
	/// </summary>
	private List<string> m_CharaImagePaths = new List<string>();
	/// <summary>
	/// Callback passed to Open. Close invokes it once with the retry flag, then clears it.
	/// </summary>
	private System.Action<bool> m_OnClose;
	/// <summary>
	/// The part of the current scroll tween's value already applied to the scroll view. The scroll
	/// handlers use it to turn the tween's absolute value into per-update deltas.
	/// </summary>
	private float m_StartScrollDiff;
	/// <summary>
	/// Current stage. It is public and is advanced from tween callbacks, dialog callbacks and
	/// OnButton_Name.
	/// </summary>
	public State m_State;

	void Awake()
	{
	}

	/// <summary>
	/// 結果一覧画面が開けるまで待つ
	/// </summary>
	public void Open(System.Action<bool> onComplete, bool isOutGame = false)
	{
		// The result assets are read inside OpenImp, so this must be called after Setup's
		// completion callback.
		m_IsOutGame = isOutGame;
		StartCoroutine(OpenImp(onComplete));
	}

	/// <summary>
	/// Runs every stage in enum order. Each stage either starts its work and arranges a later
	/// m_State++, or increments at once when it does not apply. The while loop after each stage
	/// waits for the state to leave that stage's value.
	/// </summary>
	private IEnumerator OpenImp(System.Action<bool> onComplete)
	{
		// チュートリアル中はクエストクリアフラグをつける
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() )
		{
			// During the tutorial, every run that reaches the result screen is marked as a cleared
			// quest.
			Singleton<GlobalDataManager>.I.m_Environment.isQuestClear = true;
		}

		m_OnClose = onComplete;
		// Read once here; every later time-attack branch in this coroutine uses this value.
		bool isTimeAttack = IsTimeAttack();

		// テクスチャ取得
		foreach (var dropInfo in m_DropItemInfos)
		{
			// Textures are fetched by the paths LoadAssets requested. The lookups only work after
			// Setup's load has finished.
			dropInfo.texture = assets.results[dropInfo.texturePath].asset as Texture2D;
		}
		foreach (var itemInfo in m_TimeAttackItemInfos)
		{
			itemInfo.texture = assets.results[itemInfo.texturePath].asset as Texture2D;
		}
		var charaImages = new List<Texture2D>();
		foreach (string path in m_CharaImagePaths)
		{
			// charaImages keeps the full userCards order, including cards later skipped for
			// excludeFlag. It is therefore indexed by cardCount, not by displayCardCount.
			charaImages.Add(assets.results[path].asset as Texture2D);
		}

		// Picks one boost logo. A result with both item and campaign boost gets the combined logo,
		// a campaign-only boost gets the campaign logo, and every other boosted case keeps the
		// item-boost logo.
		if( m_Result.IsBoosted() )
		{
			string path = "Logo/Prefabs/logo_itemboost";
			if( m_Result.IsItemBoosted() && m_Result.IsCampaignBoosted() )
			{
				path = "Logo/Prefabs/logo_itemkyoryokuboost";
			}
			else if( m_Result.IsCampaignBoosted() )
			{
				path = "Logo/Prefabs/logo_kyoryokuboost";
			}
			else if( m_Result.IsCampaignBoosted() )
			{
				path = "Logo/Prefabs/logo_kyoryokuboost";
			}
			// If the prefab does not load, no boost logo appears and the remaining stages run
			// unchanged.
			Object boostLogoPrefab = Resources.Load(path);
			if( boostLogoPrefab != null )
			{
				{
					LogoItemBoost logoItemBoost = ((GameObject)GameObject.Instantiate(boostLogoPrefab)).GetComponent<LogoItemBoost>();
					logoItemBoost.transform.parent = m_PlaceLogoBoost1.transform;
					logoItemBoost.transform.localPosition = Vector3.zero;
					logoItemBoost.transform.localScale = Vector3.one;
					// タイムアタック用の表示でも使う
					if( isTimeAttack )
					{
						// Time attack shows the same logo again inside its own window, so a second
						// instance is made from the same prefab.
						LogoItemBoost timeAttackBoost = ((GameObject)GameObject.Instantiate(boostLogoPrefab)).GetComponent<LogoItemBoost>();
						timeAttackBoost.transform.parent = m_PlaceTimeAttackLogoItemBoost.transform;
						timeAttackBoost.transform.localPosition = Vector3.zero;
						timeAttackBoost.transform.localScale = Vector3.one;
					}
				}
			}
		}

		// 休息ボーナスロゴ
		if( m_Result.isRestBonus )
		{
			// The prefab path carries the bonus percentage padded to three digits, so 50 becomes
			// logo_restbonus_050.prefab.
			string path = "OutGame/Logo/logo_restbonus_" + m_Result.restBonusAdditionalPercentage.ToString("000") + ".prefab";
			// The coroutine waits for the load. The logo goes into the first logo slot when no
			// boost logo is there, and into the second slot when the result is boosted.
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this
				, (AssetModel asset)=>
				{
					GameObject logoRestbonus = asset.asset as GameObject;
					if (logoRestbonus != null)
					{
						GameObject restBonusLogoObject = (GameObject)GameObject.Instantiate(logoRestbonus);
						(restBonusLogoObject ).transform.parent = (m_Result.IsBoosted() == false) ? m_PlaceLogoBoost1.transform : m_PlaceLogoBoost2.transform;
						(restBonusLogoObject).transform.localPosition = Vector3.zero;
						(restBonusLogoObject).transform.localScale = Vector3.one;
					}
				}));
		}

		// The sequence starts at the first stage. The character panel is hidden and the player
		// panel shown for the whole run.
		m_State = State.TimeAttack_RestTime;
		m_PlaceChara.gameObject.SetActive (false);
		m_PlacePlayer.gameObject.SetActive (true);

		// The share button exists only on some screens. When present, it is shown only for epic
		// quests, and the stored id is kept for presses made later on this screen.
		if( m_ButtonFbShare !=null)
		{
			// 最高難易度のエピックならばシェアボタンを有効にする
			if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEpic)
			{
				m_ButtonFbShare.gameObject.SetActive(true);
				// 結果画面に戻ってきた時のために、選択済みクエストのIDを保持しておく
				_shareResultId = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
				// 激辛だ
				if( Singleton<InGameManager>.I.IsHardMode() )
				{
					_shareResultId = - _shareResultId;
				}
			}
			else
			{
				m_ButtonFbShare.gameObject.SetActive(false);
			}
		}

		// ２人クエストならサブミッション非表示
		if( IsCoopResult() )
		{
			// Coop results show neither the sub-mission window nor the battle point window at this
			// point. The panels below shift down to fill the space: windows by 40, logo slots by
			// 50 and the next button by 20. The reward background also shrinks by 15.
			m_WindowSubMission.gameObject.SetActive(false);
			m_WindowBattlePoint.gameObject.SetActive(false);
			m_WindowPlayer.transform.localPosition += Vector3.down * 40;
			m_WindowWon.transform.localPosition += Vector3.down * 40;

			// 背景も小さくする
			m_SpriteWonBG.height -= 15;
			m_PlaceLogoBoost1.transform.localPosition += Vector3.down * 50;
			m_PlaceLogoBoost2.transform.localPosition += Vector3.down * 50;
			m_ButtonPlayerNextObject.transform.localPosition += Vector3.down * 20;
		}

		// Crusade results replace the sub-mission window with the crusade point panel. The
		// location label shows the crusade result title instead of the location name.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade)
		{
			// サブミッション消しちゃいなよ
			m_WindowSubMission.gameObject.SetActive(false);
			// 十字軍ウィンドウ
			m_PlaceCrusadePoint.gameObject.SetActive(true);
			// 選択したクエストによって、クエスト名の表示を変える
			m_LabelLocationName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CRUSADE_RESULT);
			// 十字軍ポイント表示
			m_LabelCrusadePoint.text = (Singleton<InGameManager>.I.CrusadePoint).ToString();
			// 十字軍の報酬もろもろ
			m_LabelCrusadeRewardPoint.text = m_Result.retRewards.crusadeRewards.afterPoint.ToString() + "/" + m_Result.retRewards.crusadeRewards.nextPointReward.targetNum.ToString();
			// Gauge fill is afterPoint / targetNum, capped at 1 and applied as the x scale. For
			// example, 30 of 40 points gives 0.75, and 50 of 40 gives 1.
			float val = (float)m_Result.retRewards.crusadeRewards.afterPoint / (float)m_Result.retRewards.crusadeRewards.nextPointReward.targetNum;
			if( val > 1f )
			{
				val = 1f;
			}
			m_LabelCrusadePointGuage.transform.localScale = new Vector3(val, 1, 1);
			Object gameObjForIcon = Resources.Load("UI/Prefabs/UI_TownMissionIcon");
			GameObject iconObject = GameObject.Instantiate(gameObjForIcon) as GameObject;
			iconObject.transform.parent = m_CrusadeNextRewradItemRoot.transform;
			iconObject.transform.localPosition = Vector3.zero;
			iconObject.transform.localScale = Vector3.one * 1.2f;
			UI_TownMissionIcon townMissionIcon = iconObject.GetComponent<UI_TownMissionIcon>();
			// Preview of the next point reward. A nonzero box rarity shows a box icon carrying the
			// item list. Otherwise an item icon is set only when exactly one item is rewarded, so
			// several items leave the icon unset.
			if( m_Result.retRewards.crusadeRewards.nextPointReward.boxRarity != 0 )
			{
				townMissionIcon.setSumIcon(m_Result.retRewards.crusadeRewards.nextPointReward.boxRarity);
				townMissionIcon.setDialogInfo( string.Empty, string.Empty, m_Result.retRewards.crusadeRewards.nextPointReward.items );
			}
			else if( m_Result.retRewards.crusadeRewards.nextPointReward.items.Count == 1 )
			{
				townMissionIcon.setIcon( m_Result.retRewards.crusadeRewards.nextPointReward.items.First(), true );
			}
		}

		// カード情報
		int displayCardCount = 0;
		{
			// cardCount walks every result card, while displayCardCount counts only the shown
			// ones. For example, with three cards and the second excluded, slots 0 and 1 get cards
			// 1 and 3, and slots 2 and 3 get SetupNobody.
			int cardCount = 0;
			foreach (QuestCompleteModel.UserCard ucard in m_Result.userCards)
			{
				// この値を引いた方が、ゲストのデータを引かなくて済むので
				var cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where((CardModel.Param c) => { return c.ucId == ucard.before.ucId; });
				CardModel.Param card = cardLinq.First();
				// カードの表示が除外フラグがたっていたら表示しない
				if( card.excludeFlag != 1 )
				{
					m_ResultLoveListItems[displayCardCount].SetupCard(card, ucard, charaImages[cardCount]); // カードをゲットしてても、カード情報のセットしかせず非表示にしておいて、演出になったタイミングで表示を行う
					displayCardCount++;
				}
				cardCount++;
			}
			// 非戦闘員置く
			for( int i = displayCardCount; i < 4 ; i ++ )
			{
				// Slots after the last shown card are filled as empty, up to the fixed four slots.
				m_ResultLoveListItems[i].SetupNobody();
			}
			if( displayCardCount <= 0 )
			{
				// With no card to show, the drop panel moves up into the love panel's place and
				// the reward background is set to 480 high.
				m_PlaceDrop.transform.localPosition = m_PlaceLove.transform.localPosition;
				m_SpriteWonBG.height = 480;
			}
		}

		// アイテム情報
		if ( isTimeAttack || IsTowerAttack() )
		{ 
			// Time attack and tower results show their rewards in their own panels. The drop panel
			// is hidden here and the background shortened by 345.
			m_PlaceDrop.gameObject.SetActive(false);
			m_SpriteWonBG.height -= 345;
		}

		// クエスト情報
		{
			// Wait pattern used throughout this coroutine: a counter is set to the number of
			// tweens, each oncomplete decrements it, and the loop polls once per frame. Here the
			// quest info window drops in from 320 units above with an elastic ease.
			int count = 1;
			float moveTime = 0.4f;
			float delay1 = 0.0f;

			Vector3 pos1 = m_WindowQuestInfo.transform.localPosition + Vector3.up * 320f;
			m_WindowQuestInfo.gameObject.SetActive(true);
			iTween.MoveFrom(
				m_WindowQuestInfo.gameObject,
				iTween.Hash("position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeOutElastic,
				"oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// 登城演出
		if( IsTowerAttack() )
		{
			// Tower attack runs its own result panel first, and this stage waits until that panel
			// reports closed.
			yield return StartCoroutine(ShowTowerAttack());
		}

		// タイムアタックの報酬ウィンドウ（ジェムも一緒に表示）
		if (isTimeAttack)
		{
			// The time-attack window slides in from 1280 units to the right after a 0.125 s delay.
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.125f;

			GameObject target = m_WindowTimeAttack.gameObject;

			Vector3 pos1 = target.transform.localPosition + Vector3.right * 1280f;
			target.SetActive(true);
			Hashtable tweenHash = iTween.Hash("position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; }));
			iTween.MoveFrom(target, tweenHash);

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();			
			}
		}
	
		// 記録演出
		if (isTimeAttack)
		{
			// The remaining-time panel slides in from the right and is returned to its stored
			// position on completion. The time then counts up from zero.
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;

			Vector3 pos0 = m_PlaceTimeAttackTime.transform.localPosition;
			Vector3 pos1 = m_PlaceTimeAttackTime.transform.localPosition + Vector3.right * 1280f;
			m_PlaceTimeAttackTime.gameObject.SetActive(true);
			iTween.MoveFrom(
				m_PlaceTimeAttackTime.gameObject,
				iTween.Hash("name", "TimeAttack_Time_slidein", "position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { m_PlaceTimeAttackTime.transform.localPosition = pos0;  count--; })));

			// IsSkipAll returns true, so every SkipAuto call runs Skip for the current state at
			// once. In TimeAttack_RestTime this forces the named slide-in to finish.
			SkipAuto();

			// ギミック
			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}

			// The rest time is in milliseconds, and each update shows the fraction val of it.
			int rest_time = m_Result.retRewards.timeAttackRewards.getRestTime;
			
			System.Action<float> UpdateRestTimeView = (float val) =>
			{
				m_CountSE++;
				if (m_CountSE % 2 == 0)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
				}

				// 記録演出更新
				float time = (float)rest_time * val; // ミリ秒単位
				
				// ボードの表示
				int minuteInt= (int)(time / 1000.0f / 60.0f); // ミリ秒→分
				int secondInt= (int)(time / 1000.0f) % 60; // 秒
				int milliSecondInt= (int)(time % 1000.0f / 10.0f); // 百分の一秒
				// Worked example: 83456 ms at val 1 gives minute 1, second 83 % 60 = 23, and
				// hundredths 456 / 10 = 45, shown as 01:23.45.
				m_LabelTimeAttackTimeValue.text = minuteInt.ToString("00") + ":" + secondInt.ToString("00") + "." + milliSecondInt.ToString("00");

				// チャレンジヘッド右上
				int minute_bast = (int)(time / 1000.0f / 60.0f) ;
				int second_bast = (int)(time / 1000.0f) % 60;
				// The header label gets the same hundredths by another route: (int)(83.456 * 100)
				// % 100 is also 45.
				int milli_bast = (int)(time / 1000.0f * 100.0f) % 100;
				m_TimeAttackRecord.text = string.Format("{0:D2}:{1:D2}.{2:D2}", minute_bast, second_bast, milli_bast);
			};

			// Completion plays the gold sound, forces the final value and moves to
			// TimeAttack_NewRecord. It is the oncomplete of the tween named TimeAttack_Time, so
			// Skip triggers it through StopAndCompleteByName.
			System.Action CompleteRestTimeView = () =>
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.gold, false, 0.0f);
				UpdateRestTimeView(1);
				m_State++;
			};

			// A rest time of zero or less still runs a 0.01 s tween, so the completion callback
			// fires and the state advances.
			iTween.ValueTo(base.gameObject,
					iTween.Hash("name", "TimeAttack_Time",
						"from", 0,
		                "to", 1,
		                "time", (rest_time <= 0) ? 0.01f : 1f,
		                "onupdate", UpdateRestTimeView,
						"oncomplete", CompleteRestTimeView));
		}
		else
		{
			// Outside time attack, the stage passes with this single increment.
			m_State++;
		}

		SkipAuto();

		while (m_State == State.TimeAttack_RestTime)
		{
			yield return new WaitForEndOfFrame();
		}

		// ベストレコードの表示
		if (isTimeAttack && m_Result.retRewards.timeAttackRewards.IsNewRecord == 1)
		{
			// Runs only when the server flags a new record with 1. The logo animation plays at
			// scale 7 and is destroyed when it stops. The best-record sprite then grows from 0.01
			// to full size in 0.1 s.
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Challenge, false);

			GameObject logoObject = ((GameObject)GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_Bestrecord"))) as GameObject;
			logoObject.transform.parent = m_TimeAttackNewRecordLogoRoot.transform;
			logoObject.transform.localPosition = Vector3.zero;
			logoObject.transform.localScale = new Vector3(7f, 7f, 7f);
			Animation animation = logoObject.transform.GetComponentInChildren<Animation>();
			animation.Play("Take 001");
			while (animation.isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
			Destroy(logoObject);

			{
				int count = 1;

				float moveTime = 0.1f;
				m_SpriteBestRecord.gameObject.SetActive(true);
				m_SpriteBestRecord.gameObject.transform.localScale = Vector3.one * 0.01f;
				iTween.ScaleTo(m_SpriteBestRecord.gameObject,
					iTween.Hash("scale", Vector3.one, "time", moveTime, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));

				yield return new WaitForEndOfFrame();

				SkipAuto();

				while (count > 0)
				{
					yield return new WaitForEndOfFrame();
				}
			}

			m_State++;
		}
		else
		{
			m_State++;
		}

		SkipAuto();

		while (m_State == State.TimeAttack_NewRecord)
		{
			yield return new WaitForEndOfFrame();
		}

		if (isTimeAttack)
		{
			// The grade is both the GradeNames index and the texture index. The reward title is
			// the grade name followed by the localized title text.
			int grade = (int)m_Result.retRewards.timeAttackRewards.getTimeAttackGrade;

			m_LabelTimeAttackRewardTitle.text = GradeNames[grade] + Singleton<MessageManager>.I.GetMessage(Common_msg.TIME_ATTACK_REWARD_TITLE);

			// ランク演出
			{
				int count = 1;

				float moveTime = 0.25f;
				float delay1 = 0f;

				Vector3 pos0 = m_PlaceTimeAttackGrade.transform.localPosition;
				Vector3 pos1 = m_PlaceTimeAttackGrade.transform.localPosition + Vector3.right * 1280f;

				m_PlaceTimeAttackGrade.gameObject.SetActive(true);
				iTween.MoveFrom(
				m_PlaceTimeAttackGrade.gameObject,
					iTween.Hash("name", "TimeAttack_Grade_slidein", "position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
						"oncomplete", (System.Action<Vector3>)((Vector3 v) => { m_PlaceTimeAttackGrade.transform.localPosition = pos0; count--; })));

				yield return new WaitForEndOfFrame();

				SkipAuto();

				while (count > 0)
				{
					yield return new WaitForEndOfFrame();
				}
			}


			// S, SS and SSS (7 to 9) get an animated logo prefab with a jingle. Lower grades use a
			// texture from m_TextureTimeAttackGrade.
			if (grade == 7 || grade == 8 || grade == 9)
			{
				// Any earlier grade logo is destroyed first, so at most one exists under the logo
				// root.
				if ((m_GradeLogoObject) != null)
				{
					Destroy(m_GradeLogoObject);
					m_GradeLogoObject = null;
				}

				// ロゴオブジェクトの作成 S, SS, SSS だけ 
				if (grade == 9)
				{
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
					m_GradeLogoObject = ((GameObject)GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_sss"))) as GameObject;
				}
				else if (grade == 8)
				{
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
					m_GradeLogoObject = ((GameObject)GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_ss"))) as GameObject;
				}
				else
				{
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
					m_GradeLogoObject = ((GameObject)GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_s"))) as GameObject;
				}

				// Placement and scale of the logo are fixed. The coroutine waits for the logo
				// animation to stop, then plays the open sound.
				m_GradeLogoObject.transform.parent = m_TimeAttackGradeLogoRoot.transform;
				m_GradeLogoObject.transform.localPosition = new Vector3(-30.0f, -165.0f, 0.0f);
				m_GradeLogoObject.transform.localScale = new Vector3(6f, 6f, 6f);
				Animation animation = m_GradeLogoObject.transform.GetComponentInChildren<Animation>();
				animation.Play("Take 001");
				while (animation.isPlaying)
				{
					yield return new WaitForEndOfFrame();
				}

				Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0.0f);

			}
			else
			{
				// Grades 0 to 6 show the texture at their index, so the list needs seven entries
				// in G to A order.
				m_TextureTimeAttackGrade[grade].gameObject.SetActive(true);

				// スケール大きい状態から 1.0に縮小 + 回転しながら
				{
					// Two tweens, one for scale and one for rotation, each decrement count. Both
					// must finish before the bounce step begins.
					int count = 2;

					float moveTime = 0.25f;
					m_TextureTimeAttackGrade[grade].transform.localScale = Vector3.one * 5.0f;
					iTween.ScaleTo(m_TextureTimeAttackGrade[grade].gameObject,
						iTween.Hash("scale", Vector3.one, "time", moveTime, "islocal", true, "easetype", iTween.EaseType.linear,
							"oncomplete", (System.Action<Vector3>)((Vector3 v) => {
							Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0.0f);
							count--;
					})));


					m_TextureTimeAttackGrade[grade].transform.localRotation = new Quaternion(0f, 0f, -90.0f, 0f);
					iTween.RotateTo(m_TextureTimeAttackGrade[grade].gameObject,
						iTween.Hash("z", 0.0f, "islocal", true,  "time", moveTime, "easetype", iTween.EaseType.linear, "oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));
			

					yield return new WaitForEndOfFrame();

					SkipAuto();

					while (count > 0)
					{
						yield return new WaitForEndOfFrame();
					}
				}

				if( effectTimeAttackGrade != null )
				{
					Singleton<EffectManager>.I.Destroy(effectTimeAttackGrade);
					effectTimeAttackGrade = null;
				}
				// Grade 6 (A) gets its own effect, and grades 0 to 5 share the generic one. Any
				// previous effect is destroyed first.
				if( grade == 6 )
				{
					effectTimeAttackGrade = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGradeA);
				}
				else
				{
					effectTimeAttackGrade = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGrade);
				}
				if (effectTimeAttackGrade != null)
				{
					effectTimeAttackGrade.Parent = m_TimeAttackGradeLogoRoot.transform;
					effectTimeAttackGrade.LocalPosition = new Vector3(0f, 0f, 0f);
					effectTimeAttackGrade.LocalScale = Vector3.one;
				}

				// ランク表示バウンドする様に見せる
				{
					// A short bounce from 1.1 back to 1.0 after the effect appears, and then the
					// rotation is reset.
					int count = 1;

					float moveTime = 0.15f;
					m_TextureTimeAttackGrade[grade].transform.localScale = Vector3.one * 1.1f;
					iTween.ScaleTo(m_TextureTimeAttackGrade[grade].gameObject,
						iTween.Hash("scale", Vector3.one, "time", moveTime, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));

					yield return new WaitForEndOfFrame();

					SkipAuto();

					while (count > 0)
					{
						yield return new WaitForEndOfFrame();
					}
				}

				m_TextureTimeAttackGrade[grade].transform.localRotation = new Quaternion(0f, 0f, 0.0f, 0f);
			}

			
			m_State++;
		}
		else
		{
			m_State++;
		}

		SkipAuto();

		while (m_State == State.TimeAttack_Grade)
		{
			yield return new WaitForEndOfFrame();
		}

		// The boost logo slot inside the time-attack area is enabled for any boosted result.
		if (m_Result.IsBoosted() )
		{
			m_PlaceTimeAttackLogoItemBoost.gameObject.SetActive(true);
		}


		if (isTimeAttack)
		{
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;

			m_PlaceTimeAttackReward.gameObject.SetActive(true);
		
			// The reward panel unfolds horizontally from zero x scale, and the stage waits for it
			// before the gold count.
			iTween.ScaleFrom(
				m_PlaceTimeAttackReward.gameObject,
				iTween.Hash("x", 0f, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// タイムアタック報酬情報：ゴールド
		if (isTimeAttack)
		{
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;

			Vector3 pos0 = m_PlaceTimeAttackGold.transform.localPosition;
			Vector3 pos1 = m_PlaceTimeAttackGold.transform.localPosition + Vector3.right * 1280f;
			m_PlaceTimeAttackGold.gameObject.SetActive(true);
			iTween.MoveFrom(
				m_PlaceTimeAttackGold.gameObject,
				iTween.Hash("name", "time_attack_gold_slidein", "position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { m_PlaceTimeAttackGold.transform.localPosition = pos0;  count--; })));

			SkipAuto();

			// ギミック
			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
			// Gold gained is after minus before, and the label counts from 0 to that amount. A
			// gain of 1,500 shows 750 at val 0.5. The format #,0 rounds the value and adds
			// thousands separators.
			int addGold = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
			System.Action<float> UpdateTimeAttackGoldView = (float val) =>
			{
				m_CountSE++;
				if (m_CountSE % 2 == 0)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
				}

				float g = addGold * val;

				m_LabelTimeAttackGoldAdd.text = g.ToString("#,0");
			};
			System.Action CompleteTimeAttackGoldView = () =>
			{
				UpdateTimeAttackGoldView(1);
				m_State++;
			};

			iTween.ValueTo(base.gameObject,
					iTween.Hash("name", "time_attack_gold",
						"from", 0,
						"to", 1,
						"time", (addGold <= 0) ? 0.01f : 1f,
						"onupdate", UpdateTimeAttackGoldView,
						"oncomplete", CompleteTimeAttackGoldView));
		}
		else
		{
			m_State++;
		}

		SkipAuto();

		while (m_State == State.TimeAttack_Gold)
		{
			yield return new WaitForEndOfFrame();
		}

		// タイムアタック報酬情報：精霊の魂
		if (isTimeAttack)
		{
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;

			Vector3 pos0 = m_PlaceTimeAttackSoul.transform.localPosition;
			Vector3 pos1 = m_PlaceTimeAttackSoul.transform.localPosition + Vector3.right * 1280f;
			m_PlaceTimeAttackSoul.gameObject.SetActive(true);
			iTween.MoveFrom(
				m_PlaceTimeAttackSoul.gameObject,
				iTween.Hash("name", "time_attack_soul_slidein", "position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { m_PlaceTimeAttackSoul.transform.localPosition = pos0; count--; })));

			yield return new WaitForEndOfFrame();

			SkipAuto();

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
			// Soul follows the same scheme as gold: the gain is after minus before, counted over 1
			// s, or 0.01 s when there is no gain, so the completion still fires.
			int addSoul = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
			System.Action<float> UpdateSoulView = (float val) =>
			{
				m_CountSE++;
				if (m_CountSE % 2 == 0)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
				}

				float g = addSoul * val;

				m_LabelTimeAttackSoulAdd.text = g.ToString("#,0");
			};
			System.Action CompleteSoulView = () =>
			{
				UpdateSoulView(1);
				m_State++;
			};

			iTween.ValueTo(base.gameObject,
					iTween.Hash("name", "time_attack_soul",
						"from", 0,
						"to", 1,
						"time", (addSoul <= 0) ? 0.01f : 1f,
						"onupdate", UpdateSoulView,
						"oncomplete", CompleteSoulView));
		}
		else
		{
			m_State++;
		}

		SkipAuto();

		while (m_State == State.TimeAttack_Soul)
		{
			yield return new WaitForEndOfFrame();
		}

		// タイムアタックのアイテムドロップ演出
		if (isTimeAttack)
		{
			// アイテムドロップのエフェクト
			int count = 0;
			// Each call adds one to count and schedules that slot's reveal frameIndex * 0.1 s
			// later. Each reveal opens the slot and decrements count, and the last reveal starts a
			// 0.25 s tween whose completion plays the jingle and advances TimeAttack_Reward. The
			// reveal tweens share the name TimeAttack_Reward, so Skip completes them together.
			System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> DropEffect =
				(int frameIndex, UI_ResultDropItem uiDropItem, UI_ResultDropItem.DropItemInfo dropItemInfo) =>
				{
					count++;

					float frameTime = 0.1f;

					// 正面に見せた後にダイアログを表示してバック
					System.Action complete = () =>
					{
						uiDropItem.Open(dropItemInfo);

						Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, -5.0f);

						if (--count <= 0)
						{
							iTween.ValueTo(base.gameObject,
								iTween.Hash("name", "TimeAttack_Reward_after",
									"from", 0,
									"to", 1,
									"time", 0.25f,
									"onupdate", string.Empty,
									"oncomplete", (System.Action)(() =>
										{
											Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
											m_State++;
										})));
						}
					};

					// とりあえず裏で全部見せる
					iTween.ValueTo(base.gameObject,
						iTween.Hash("name", "TimeAttack_Reward",
							"from", 0,
							"to", 1,
							"time", frameTime,
							"delay", frameTime * frameIndex,
							"onupdate", string.Empty,
							"oncomplete", complete));

					System.Action completeEnable = () => { enableColliderTimeAttackPlaceCard(); };

					//update collider when open done
					if( Mathf.Min(m_TimeAttackItemInfos.Count, m_ResultTimeAttackItems.Count) == frameIndex + 1 )
					{
						// For the final slot, a second tween with the same name and delay
						// re-enables the slot colliders once the reveals end.
						iTween.ValueTo(base.gameObject,
							iTween.Hash("name", "TimeAttack_Reward",
								"from", 0,
								"to", 1,
								"time", frameTime,
								"delay", frameTime * frameIndex,
								"onupdate", string.Empty,
								"oncomplete", completeEnable));
					}
				};

			// アイテムドロップのスクロールビュー移動演出
			System.Action<int> DropScrollViewEffect =
				(int frameIndex) =>
				{
					// Auto-scroll for long lists, with 24 visible slots (3 rows of 8). For 30
					// items, (30-24)/8 = 0, giving one scroll at 2.4 s. For 35 items, 11/8 = 1,
					// giving scrolls at 2.4 s and 3.2 s. Exactly 24 items never scroll. Each
					// scroll tweens 0 to 77 through moveTimeAttackScrollView.
					float frameTime = 0.1f;

					int rowNum = m_DropItemRowNum * m_DropItemColNum;
					int scrollMoveframe = 0;
					int yMin = 0;
					float firstScrollDelay = frameTime * rowNum;
					float scrollInterval = frameTime * m_DropItemColNum;
					float scrollVal = 77;
					float scrollTime = 0.3f;
					if (rowNum <= frameIndex)
					{
						// 何回移動させるか計算
						scrollMoveframe = (frameIndex - rowNum);
						yMin = scrollMoveframe / m_DropItemColNum;
					}

					System.Action complete = () =>
					{
						// The reset makes each scroll's deltas start from zero. A scroll still
						// running is completed first, so two scrolls never apply at once.
						m_StartScrollDiff = 0f;

						if (iTween.IsRunningByName(base.gameObject, "drop_TimeAttackscrollViewMove"))
						{
							iTween.StopAndCompleteByName(base.gameObject, "drop_TimeAttackscrollViewMove");
						}
						iTween.ValueTo(base.gameObject,
							iTween.Hash("name", "drop_TimeAttackscrollViewMove",
								"from", 0f,
								"to", scrollVal,
								"time", scrollTime,
								"onupdate", "moveTimeAttackScrollView"));
					};
					if (rowNum < frameIndex)
					{
						for (int i = 0; i <= yMin; i++)
						{
							iTween.ValueTo(base.gameObject,
								iTween.Hash("name", "TimeAttack_Reward_scrollView",
									"from", 0,
									"to", 1,
									"time", frameTime,
									"delay", firstScrollDelay + (i * scrollInterval),
									"onupdate", string.Empty,
									"oncomplete", complete));
						}
					}
				};

			// 評価に応じたフレームの設定
			int grade = (int)m_Result.retRewards.timeAttackRewards.getTimeAttackGrade;
			// Every slot, including the empty padding slots, is given the grade for its frame.
			foreach (UI_ResultDropItem item in m_ResultTimeAttackItems) { item.SetTimeAttackGrade(grade); }

			// ドロップ演出開始
			int countDropEffect = Mathf.Min(m_TimeAttackItemInfos.Count, m_ResultTimeAttackItems.Count);

			for (int i = 0; i < countDropEffect; ++i)
			{
				DropEffect(i, m_ResultTimeAttackItems[i], m_TimeAttackItemInfos[i]);
			}
			DropScrollViewEffect(countDropEffect);

			// count is still zero only when there were no reward items. In that case the grid is
			// hidden, the no-reward label shown, and the stage advanced here, because no
			// completion callback exists.
			if (count <= 0)
			{
				m_PlaceTimeAttackCard.gameObject.SetActive(false);
				m_LabelTimeAttackCardNothing.gameObject.SetActive(true);
				m_State++;
			}
		}
		else
		{
			m_State++;
		}

		SkipAuto();

		while (m_State == State.TimeAttack_Reward)
		{
			yield return new WaitForEndOfFrame();
		}

		if (isTimeAttack)
		{
			// The ornament and accessory dialogs for time-attack rewards run one after the other.
			// Each returns at once when its list is empty.
			yield return StartCoroutine(ShowTimeAttackOrnamentDialog());
		}
		if (isTimeAttack)
		{
			yield return StartCoroutine(ShowTimeAttackAccessoryDialog());
		}

		if (isTimeAttack)
		{
			// TimeAttack_OK ends only when the press of Button Time Attack Next raises m_State.
			m_ButtonTimeAttackNext.gameObject.SetActive(true);

			while (m_State == State.TimeAttack_OK)
			{
				yield return new WaitForEndOfFrame();
			}

			m_ButtonTimeAttackNext.gameObject.SetActive(false);

		}
		else
		{
			m_State++;
		}

		// タイムアタックウィンドウを外にぶん投げる
		if (isTimeAttack)
		{
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;

			// The window leaves 1280 units to the left. After it has gone, the grade logo and
			// effect are destroyed and the window is hidden.
			Vector3 pos1 = m_WindowTimeAttack.gameObject.transform.localPosition - Vector3.right * 1280f;
			m_WindowTimeAttack.gameObject.SetActive(true);
			iTween.MoveTo(
				m_WindowTimeAttack.gameObject,
				iTween.Hash("position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}

			if (m_GradeLogoObject != null)
			{
				Destroy(m_GradeLogoObject);
				m_GradeLogoObject = null;
			}

			if (effectTimeAttackGrade != null)
			{
				Singleton<EffectManager>.I.Destroy(effectTimeAttackGrade);
				effectTimeAttackGrade = null;
			}

			m_WindowTimeAttack.gameObject.SetActive(false);

			// The skip count restarts before the normal stages.
			ResetSkip();
		}

		// After a time attack or tower result, only the side window slides in: the battle point
		// window for coop, otherwise the sub-mission window.
		if (isTimeAttack || IsTowerAttack())
		{
			// サブ系ウィンドウを出す
			int count = 1;

			Vector3 posStart = Vector3.zero;

			GameObject tweenTarget = null;
			if( IsCoopResult() )
			{
				tweenTarget = m_WindowBattlePoint.gameObject;
				posStart = m_WindowBattlePoint.gameObject.transform.localPosition + Vector3.right * 1280f;
				m_WindowBattlePoint.gameObject.SetActive(true);
			}
			else
			{
				tweenTarget = m_WindowSubMission.gameObject;
				posStart = m_WindowSubMission.gameObject.transform.localPosition + Vector3.right * 1280f;
				m_WindowSubMission.gameObject.SetActive(true);
			}
			if( tweenTarget != null )
			{
				iTween.MoveFrom(
					tweenTarget.gameObject,
					iTween.Hash("position", posStart, "time", 0.25f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));
			}
			else
			{
				count = 0;
			}

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}

		}
		else
		{
			// チーム戦（協力戦）
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.125f;

			Vector3 posStart = Vector3.zero;

			GameObject tweenTarget = null;
			// Normal results branch three ways. Coop shows the battle point window and slides the
			// roll sprite in from the left over 0.8 s. Crusade slides the crusade panel in from
			// the right and hides the sub-missions. Any other result slides the sub-mission window
			// in.
			if( IsCoopResult() )
			{
				m_WindowBattlePoint.gameObject.SetActive(true);
				moveTime = 0.8f;
				tweenTarget = m_SpriteRoll.gameObject;
				posStart = tweenTarget.transform.localPosition + Vector3.left * 1280f;
			}
			else
			{

				if( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade)
				{
					posStart = m_PlaceCrusadePoint.gameObject.transform.localPosition + Vector3.right * 1280f;
					tweenTarget = m_PlaceCrusadePoint;
					m_PlaceCrusadePoint.gameObject.SetActive(true);
					m_WindowSubMission.gameObject.SetActive(false);

				}
				else
				{
					tweenTarget = m_WindowSubMission.gameObject;
					posStart = tweenTarget.transform.localPosition + Vector3.right * 1280f;
				}

			}
			tweenTarget.SetActive(true);

			Hashtable tweenHash = iTween.Hash("position", posStart, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; }));

			iTween.MoveFrom(
				tweenTarget,
				tweenHash);

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// チームウィンドウ
		if( IsCoopResult() )
		{
			// Coop tracks battle points inside State.Star. The BP tween is named star, so Skip in
			// this state completes it. The first pass is capped at the current class maximum, so
			// each class-up happens at its boundary.
			m_NowBpLevel = m_Result.userStatus.before.bpLevel;
			m_NowBp = m_Result.userStatus.before.bp;
			StartBpEffect(m_NowBp, Mathf.Min(m_Result.userStatus.after.bp, GetBpMax(m_NowBpLevel)));
		}
		else
		{
			// Solo results animate the stars of newly cleared sub-missions instead, and
			// StartStarEffectImpl advances State.Star.
			StartStarEffect();
		}
		SkipAuto();

		while (m_State == State.Star)
		{
			yield return new WaitForEndOfFrame();
		}

		// オールエリアクリア演出
		yield return StartCoroutine(StartAllAreaClearActing());

		// ギルドランキングポイント
		int addRankingPoint = m_Result.retRewards.guildRankingRewards.afterPoint - m_Result.retRewards.guildRankingRewards.beforePoint;
		// The guild ranking panel opens only when the points rose, after a 0.8 s pause. Its
		// completion destroys it and advances from RankingPoint. Otherwise one frame passes before
		// the state advances.
		if( addRankingPoint > 0 )
		{
			yield return new WaitForSeconds(0.8f);
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
			Object guildRankingPrefab = Resources.Load("UI/Prefabs/UI_ResultGuildRanking");
			GameObject guildRankingObject = GameObject.Instantiate(guildRankingPrefab) as GameObject;
			UI_ResultGuildRanking resultGuildRanking = guildRankingObject.GetComponent<UI_ResultGuildRanking>();
			resultGuildRanking.transform.parent = base.transform;
			resultGuildRanking.transform.localPosition = Vector3.zero;
			resultGuildRanking.transform.localScale = Vector3.one;
			resultGuildRanking.Open(m_Result.retRewards.guildRankingRewards);
			resultGuildRanking.m_OnComplete =
				()=>
				{
					Destroy(resultGuildRanking.gameObject);
					m_State++;
				};
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State++;
		}
		SkipAuto();

		while (m_State == State.RankingPoint)
		{
			yield return new WaitForEndOfFrame();
		}

		// ロールとプレイヤー情報
		{
			// The won window unfolds vertically while the player window slides in half a move
			// later (0.125 s). Both tweens must finish.
			int count = 2;
			float moveTime = 0.25f;
			float delay1 = 0.0f;
			float delay2 = moveTime/2;

			m_WindowWon.gameObject.SetActive(true);
			iTween.ScaleFrom(
				m_WindowWon.gameObject,
				iTween.Hash("y", 0f, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));

			Vector3 pos = m_WindowPlayer.transform.localPosition + Vector3.right * 1280f;
			m_WindowPlayer.gameObject.SetActive(true);
			iTween.MoveFrom(
				m_WindowPlayer.gameObject,
				iTween.Hash("position", pos, "time", moveTime, "delay", delay2, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => 
						{ 
							Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
							count--; 
						})));

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// The exp display starts from the before values, and the logo slots are shown. The first
		// target is capped at the current level's maximum, so a level-up stops at each boundary.
		m_NowLevel = m_Result.userStatus.before.level;
		m_NowExp = m_Result.userStatus.before.exp;
		m_PlaceLogoBoost1.gameObject.SetActive(true);
		m_PlaceLogoBoost2.gameObject.SetActive(true);
		StartExpEffect(m_NowExp, Mathf.Min(m_Result.userStatus.after.exp, GetExpMax(m_NowLevel)));
		SkipAuto();

		while (m_State == State.Exp)
		{
			yield return new WaitForEndOfFrame();
		}

		// 絆情報のラベル
		if (displayCardCount > 0)
		{
			// Runs only when at least one card is shown. The label scales in, and StartLoveEffect
			// advances State.Love when its dialogs are done.
			float moveTime = 0.25f;
			float delay1 = 0.0f;

			m_PlaceLabelLove.gameObject.SetActive(true);

			iTween.ScaleFrom(
				m_PlaceLabelLove.gameObject,
				iTween.Hash("x", 0f, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { })));

			StartLoveEffect();
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State++;
		}
		SkipAuto();

		while (m_State == State.Love)
		{
			yield return new WaitForEndOfFrame();
		}

		// 獲得アイテムラベル
		if (isTimeAttack == false
			&& IsTowerAttack() == false )
		{
			// The reward label, gold, soul and drop stages apply only to normal quests. Time
			// attack and tower showed their rewards earlier, so those stages only advance here.
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;

			m_PlaceLabelReward.gameObject.SetActive(true);

			iTween.ScaleFrom(
				m_PlaceLabelReward.gameObject,
				iTween.Hash("x", 0f, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { count--; })));

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// ゴールド演出
		if (isTimeAttack == false
			&& IsTowerAttack() == false )
		{
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;

			Vector3 pos0 = m_PlaceGold.transform.localPosition;
			Vector3 pos1 = m_PlaceGold.transform.localPosition + Vector3.right * 1280f;
			m_PlaceGold.gameObject.SetActive(true);
			iTween.MoveFrom(
				m_PlaceGold.gameObject,
				iTween.Hash("name", "gold_slidein", "position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { m_PlaceGold.transform.localPosition = pos0; count--; })));

			SkipAuto();

			// ギミック
			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
			// Same counting scheme as the time-attack gold. The tweens are named gold_slidein on
			// the panel and gold on this object, the names Skip uses in State.Gold.
			int addGold = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
			System.Action<float> UpdateGoldView = (float val) =>
			{
				m_CountSE++;
				if (m_CountSE % 2 == 0)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
				}

				float g = addGold * val;

				m_LabelGoldAdd.text = g.ToString("#,0");
			};
			System.Action CompleteGoldView = () =>
			{
				UpdateGoldView(1);
				m_State++;
			};

			iTween.ValueTo(base.gameObject,
					iTween.Hash("name", "gold",
						"from", 0,
						"to", 1,
						"time", (addGold <= 0) ? 0.01f : 1f,
						"onupdate", UpdateGoldView,
						"oncomplete", CompleteGoldView));
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State++;
		}

		SkipAuto();

		while (m_State == State.Gold)
		{
			yield return new WaitForEndOfFrame();
		}

		// 精霊の魂演出
		if (isTimeAttack == false
			&& IsTowerAttack() == false )
		{
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;


			Vector3 pos0 = m_PlaceSoul.transform.localPosition;
			Vector3 pos1 = m_PlaceSoul.transform.localPosition + Vector3.right * 1280f;
			m_PlaceSoul.gameObject.SetActive(true);
			iTween.MoveFrom(
				m_PlaceSoul.gameObject,
				iTween.Hash("name", "soul_slidein", "position", pos1, "time", moveTime, "delay", delay1, "islocal", true, "easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((Vector3 v) => { m_PlaceSoul.transform.localPosition = pos0; count--; })));

			yield return new WaitForEndOfFrame();

			SkipAuto();

			// ギミック
			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
			// The soul count uses the names soul_slidein and soul, which Skip completes in
			// State.Soul.
			int addSoul = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
			System.Action<float> UpdateSoulView = (float val) =>
				{
					m_CountSE++;
					if (m_CountSE % 2 == 0)
					{
						Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
					}

					float g = addSoul * val;

					m_LabelSoulAdd.text = g.ToString("#,0");
				};
			System.Action CompleteSoulView = () =>
				{
					UpdateSoulView(1);
					m_State++;
				};

			iTween.ValueTo(base.gameObject,
					iTween.Hash("name", "soul",
						"from", 0,
						"to", 1,
						"time", (addSoul <= 0) ? 0.01f : 1f,
						"onupdate", UpdateSoulView,
						"oncomplete", CompleteSoulView));
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State++;
		}

		SkipAuto();

		while (m_State == State.Soul)
		{
			yield return new WaitForEndOfFrame();
		}

		// ドロップ演出
		if (isTimeAttack == false
			&& IsTowerAttack() == false )
		{
			// アイテムドロップのエフェクト
			int count = 0;
			// Same reveal scheme as the time-attack rewards, using tweens named drop, drop_after,
			// drop_scrollView and drop_scrollViewMove. In State.Drop, Skip completes the drop
			// tweens and only stops the scroll tweens.
			System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> DropEffect =
				(int frameIndex, UI_ResultDropItem uiDropItem, UI_ResultDropItem.DropItemInfo dropItemInfo) =>
				{
					count++;

					float frameTime = 0.1f;

					// 正面に見せた後にダイアログを表示してバック
					System.Action complete = () =>
					{
						uiDropItem.Open(dropItemInfo);
						
						Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, -5.0f);

						if (--count <= 0)
						{
							iTween.ValueTo(base.gameObject,
								iTween.Hash("name", "drop_after",
									"from", 0,
									"to", 1,
									"time",0.25f,
									"onupdate", string.Empty,
									"oncomplete", (System.Action)(() => 
										{
											Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
											m_State++;
									})));
						}
					};
					// とりあえず裏で全部見せる
					iTween.ValueTo(base.gameObject,
						iTween.Hash("name", "drop",
							"from", 0,
							"to", 1,
							"time", frameTime,
							"delay", frameTime * frameIndex,
							"onupdate", string.Empty,
							"oncomplete", complete));
					System.Action completeEnable = () => { enableColliderPlaceCard();};

					//update collider when open done
					if( Mathf.Min(m_DropItemInfos.Count, m_ResultDropItems.Count) == (frameIndex +1 ))
					{
						iTween.ValueTo(base.gameObject,
							iTween.Hash("name", "drop",
								"from", 0,
								"to", 1,
								"time", frameTime,
								"delay", frameTime * frameIndex,
								"onupdate", string.Empty,
								"oncomplete", completeEnable));
					}
				};

			// アイテムドロップのスクロールビュー移動演出
			System.Action<int> DropScrollViewEffect	=
				(int frameIndex)=>
				{
					float frameTime = 0.1f;

					int rowNum = m_DropItemRowNum * m_DropItemColNum;
					int scrollMoveframe = 0;
					int yMin = 0;
					float firstScrollDelay = frameTime * rowNum;
					float scrollInterval = frameTime * m_DropItemColNum;
					float scrollVal = 77;
					float scrollTime = 0.3f;
					if(rowNum <= frameIndex)
					{
						// 何回移動させるか計算
						scrollMoveframe = (frameIndex - rowNum);
						yMin = scrollMoveframe / m_DropItemColNum;
					}

					System.Action complete =
					() => 
					{
						m_StartScrollDiff = 0f;
                        if (iTween.IsRunningByName(base.gameObject, "drop_scrollViewMove"))
						{
                            iTween.StopAndCompleteByName(base.gameObject, "drop_scrollViewMove");
						}
						iTween.ValueTo(base.gameObject,
							iTween.Hash("name", "drop_scrollViewMove",
								"from", 0f,
								"to", scrollVal,
								"time", scrollTime,
								"onupdate", "moveScrollView"));
					};
					if(rowNum < frameIndex)
					{
						for(int i = 0; i <= yMin; i ++)
						{
							iTween.ValueTo(base.gameObject,
								iTween.Hash("name", "drop_scrollView",
									"from", 0,
									"to", 1,
									"time", frameTime,
									"delay", firstScrollDelay + (i * scrollInterval),
									"onupdate", string.Empty,
									"oncomplete", complete));
						}
					}
				};



			// ドロップ演出開始
			int countDropEffect = Mathf.Min(m_DropItemInfos.Count, m_ResultDropItems.Count);
			for (int i = 0; i < countDropEffect; ++i)
			{
				DropEffect(i, m_ResultDropItems[i], m_DropItemInfos[i]);
			}
			DropScrollViewEffect(countDropEffect);

			// No drop at all: the card grid is hidden, the nothing label shown, and the stage
			// advanced directly.
			if (count <= 0)
			{
				m_PlaceCard.gameObject.SetActive(false);
				m_LabelCardNothing.gameObject.SetActive(true);
				m_State++;
			}
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State++;
		}

		SkipAuto();

		while (m_State == State.Drop)
		{
			yield return new WaitForEndOfFrame();
		}

		if (isTimeAttack == false
			&& IsTowerAttack() == false )
		{
			yield return StartCoroutine(ShowDropOrnamentDialog());
		}
		if (isTimeAttack == false
			&& IsTowerAttack() == false )
		{
			yield return StartCoroutine(ShowDropAccessoryDialog());
		}

		// A vote report needs three things: the quest allows voting, the result's ballot flag is
		// set, and a helper exists. The helper's voice is loaded first, then played together with
		// an OK dialog whose close advances EventReport.
		bool needReport = Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableToVoteFourStarProject() && m_Result.ballotFlag;
		if( Singleton<GlobalDataManager>.I.m_HelperInfo != null && needReport != false )
		{
			CardModel.Param helperCard = Singleton<GlobalDataManager>.I.m_HelperInfo.card;
			string reportMsg = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.RESULT_VOTE_FOURSTAR), helperCard.name);
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(helperCard.cardId, SoundManager.VoiceType.Compose, (AssetModel a) =>
				{
					// 報酬ダイアログを出した直あとに再生するといい感じだと思うので
					Singleton<SoundManager>.I.PlayVoice(helperCard.cardId, SoundManager.VoiceType.Compose);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, reportMsg, (Dialog.Result r) =>
						{
							m_State++;
						});
				}));

		}
		else
		{
			m_State++;
		}
		while (m_State == State.EventReport)
		{
			yield return new WaitForEndOfFrame();
		}

		if (m_Result.endingDialogs.Any())
		{
			// Ending lines are shown one dialog at a time. ShowEndingDialog advances EndingDialog
			// after the last line is closed.
			ShowEndingDialog(0, m_Result.endingDialogs.ToArray().Length);
		}
		else
		{
			m_State++;
		}

		while (m_State == State.EndingDialog)
		{
			yield return new WaitForEndOfFrame();
		}

		m_ButtonPlayerNext.gameObject.SetActive(true);
		// 報酬獲得がなく、リトライ可能な場合はリトライボタンを表示
		if( !IsReward() && Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsValidQuestRetry() )
		{
			// When nothing was rewarded and the quest can be retried, the next button is replaced
			// by the two retry buttons. The player status is written from the result only after
			// all stages have finished.
			m_ButtonPlayerNext.gameObject.SetActive(false);
			m_ButtonPlayerNextRetry.gameObject.SetActive(true);
			m_ButtonRetry.gameObject.SetActive(true);			
		}
		else
		{
			m_ButtonPlayerNext.gameObject.SetActive(true);	
			m_ButtonPlayerNextRetry.gameObject.SetActive(false);
			m_ButtonRetry.gameObject.SetActive(false);
		}

		// ボタンを表示する
		iTween.ScaleFrom(
			m_ButtonPlayerNextObject,
			iTween.Hash("scale", Vector3.zero, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeInSine));

		// プレイヤーステータス更新
		Singleton<GlobalDataManager>.I.m_Player.status = m_Result.userStatus.after;
	}

	public void moveScrollView(float moveVal)
	{
		// Turns the absolute tween value into a delta. Tween values 0, 30 and 77 move the view by
		// 30 and then 47, a total of 77.
		float scollDiff = moveVal - m_StartScrollDiff;

		m_StartScrollDiff += scollDiff;		
		m_PlaceCard.GetComponent<UIScrollView>().MoveRelative(new Vector3(0,scollDiff,0));
	}

	public void moveTimeAttackScrollView(float moveVal)
	{
		float scollDiff = moveVal - m_StartScrollDiff;

		m_StartScrollDiff += scollDiff;
		m_PlaceTimeAttackCard.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, scollDiff, 0));
	}

	public void enableColliderPlaceCard()
	{
		foreach (UI_ResultDropItem item in m_ResultDropItems)
		{
			// Enables the collider on each slot's ItemBG child once the reveal has ended, so slots
			// respond to touch only after they are shown.
			item.transform.FindChild("ItemBG").gameObject.GetComponent<BoxCollider>().enabled = true;
		}
	}

	public void enableColliderTimeAttackPlaceCard()
	{
		foreach (UI_ResultDropItem item in m_ResultTimeAttackItems)
		{
			item.transform.FindChild("ItemBG(TimeAttack)").gameObject.GetComponent<BoxCollider>().enabled = true;
		}
	}

	/// <summary>
	/// 帰宅時のセリフを連続で表示
	/// </summary>
	/// <param name="index"></param>
	/// <param name="max"></param>
	private void ShowEndingDialog(int index, int max)
	{
		// Recurses from each dialog's close callback. index is increased, the state is advanced
		// once index reaches max, and otherwise the next line opens. With three lines, the state
		// moves after the third close.
		string[] endingDialogs = m_Result.endingDialogs.ToArray();

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, endingDialogs[index], (Dialog.Result result) =>
		{
			index++;
			if (index >= max)
			{
				m_State++;
			}
			if (index < max)
			{
				ShowEndingDialog(index, max);
			}
		});
	}

	private IEnumerator StartAllAreaClearActing()
	{
		// Returns at once unless the all-clear reward is valid and a weapon model was made. A
		// double sword also needs its second model.
		if( m_Result.retRewards.subMissionAllClearRewards.IsValid == false ){ yield break; }
		string itemName = string.Empty;

		GameObject itemObjectMain = null; 
		GameObject itemObjectSub = null; 
		if( 0 < m_Result.retRewards.subMissionAllClearRewards.getWeapons.Count() )
		{
			int wId = m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].weaponId;
			// The models come from assets that LoadAssets preloaded under the same GetModelPath
			// keys. Only the first weapon in the list is shown.
			itemObjectMain = (GameObject.Instantiate(assets.results[WeaponModel.GetModelPath(wId, false)].asset)) as GameObject;
			if( m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].WeaponType == Refer.WeaponType.DoubleSword )
			{
				itemObjectSub = (GameObject.Instantiate(assets.results[WeaponModel.GetModelPath(wId, true)].asset)) as GameObject;
			}
			itemName = m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].name;
		}
		if( null == itemObjectMain ) { yield break; }
		if( m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].WeaponType == Refer.WeaponType.DoubleSword )
		{
			if( null == itemObjectSub ) { yield break; }
		}

		GameObject logoObject = ((GameObject)GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_completebonus"))) as GameObject;
		logoObject.transform.localPosition = Vector3.zero;
		logoObject.transform.localScale = Vector3.one;
		Animation animation = logoObject.transform.GetComponentInChildren<Animation>();
		Transform transformLogo = logoObject.transform.FindChild("logo");
		Transform transformBase = transformLogo.transform.FindChild("base");
		Transform transformItem = null; 
		Transform transformItemSub = null; 
		if( 0 < m_Result.retRewards.subMissionAllClearRewards.getWeapons.Count() )
		{
			// Picks the attach point on the logo's base by weapon type. A type without an entry,
			// or a missing child, falls back to the child named posision.
			switch( m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].WeaponType )
			{
			case Refer.WeaponType.Sword:
				transformItem = transformBase.FindChild("posision_swd");
				break;
			case Refer.WeaponType.Axe:
				transformItem = transformBase.FindChild("posision_axe");
				break;
			case Refer.WeaponType.Bow:
				transformItem = transformBase.FindChild("posision_bow");
				break;
			case Refer.WeaponType.Glove:
				transformItem = transformBase.FindChild("posision_glv");
				break;
			case Refer.WeaponType.Rod:
				transformItem = transformBase.FindChild("posision_rod");
				break;
			case Refer.WeaponType.Spear:
				transformItem = transformBase.FindChild("posision_lnc");
				break;
			case Refer.WeaponType.DoubleSword:
				transformItem = transformBase.FindChild("position_wswd");
				transformItemSub = transformBase.FindChild("posision_wswd_sub");
				break;
			case Refer.WeaponType.RiderLance:
				transformItem = transformBase.FindChild("posision_ride");
				break;
			}
		}
		if( null == transformItem )
		{
			transformItem = transformBase.FindChild("posision");
		}
		if( null != transformItem )
		{
			itemObjectMain.layer = transformItem.gameObject.layer;
			itemObjectMain.transform.parent = transformItem;
			itemObjectMain.transform.localPosition = Vector3.zero;
			itemObjectMain.transform.localScale = Vector3.one;
			itemObjectMain.transform.localRotation = Quaternion.identity;
		}
		if( 0 < m_Result.retRewards.subMissionAllClearRewards.getWeapons.Count() )
		{
			if( m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].WeaponType == Refer.WeaponType.DoubleSword )
			{
				// The second double-sword model falls back to the child named position.
				if( null == transformItemSub )
				{
					transformItemSub = transformBase.FindChild("position");
				}
				if( null != transformItemSub )
				{
					itemObjectSub.layer = transformItemSub.gameObject.layer;
					itemObjectSub.transform.parent = transformItemSub;
					itemObjectSub.transform.localPosition = Vector3.zero;
					itemObjectSub.transform.localScale = Vector3.one;
					itemObjectSub.transform.localRotation = Quaternion.identity;
				}
			}
		}

		// The logo animation plays with a jingle. The models and logo are then destroyed, and a
		// dialog names the area and the weapon. The coroutine ends when that dialog closes.
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);
		animation.Play("logo_completebonus");
		while (animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(itemObjectMain);
		if( null != itemObjectSub )
		{
			Destroy(itemObjectSub);
		}
		Destroy(logoObject);

		bool isOpen = true;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.REWARD_ALL_AREA),
			Singleton<GlobalDataManager>.I.m_CurrentArea.name, itemName), (Dialog.Result r) => { isOpen = false;});
		while (isOpen)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// 読み込みリストに登録
	/// </summary>
	/// <param name="onComplete"></param>
	private void LoadAssets(System.Action onComplete)
	{
		// Collects every path the sequence later reads from assets: drop and time-attack textures,
		// card busts, all-clear weapon models (two for a double sword) and tower reward textures.
		// Loading with this as owner lets Close release them all through Unload(this).
		var paths = new List<string>();
		paths.AddRange(m_DropItemInfos.Select((UI_ResultDropItem.DropItemInfo i) => i.texturePath));
		paths.AddRange(m_TimeAttackItemInfos.Select((UI_ResultDropItem.DropItemInfo i) => i.texturePath));
		paths.AddRange(m_CharaImagePaths);
		// サブクリア報酬も読み込む
		if( m_Result.retRewards.subMissionAllClearRewards.IsValid )
		{
			foreach( WeaponModel.Param param in m_Result.retRewards.subMissionAllClearRewards.getWeapons )
			{
				paths.Add( WeaponModel.GetModelPath( param.weaponId, false ) );
				if( param.WeaponType == Refer.WeaponType.DoubleSword )
				{
					paths.Add(WeaponModel.GetModelPath(param.weaponId, true));
				}
			}
		}
		// 登城報酬モデル読み込む
		if( IsTowerAttack() )
		{
			paths.AddRange(resultTowerAttack.RewardItemInfos.Select((UI_ResultDropItem.DropItemInfo i) => i.texturePath));
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel retAssets) =>
		{
			assets = retAssets;
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	public void Setup(QuestCompleteModel.Param result, System.Action onComplete)
	{
		// The result must be set before InitUI, which derives the item lists and paths that
		// LoadAssets then requests.
		m_Result = result;
		InitUI();

		// セットアップが終わったら情報読み込み
		LoadAssets(() =>
		{
			if (onComplete != null)
				onComplete();
		});
	}

	public void Close(bool isRetry)
	{
		// 結果画面を元がわのやつ
		if (m_OnClose != null)
		{
			// The close callback runs at most once, because it is cleared after use, so a second
			// Close does not invoke it again.
			m_OnClose(isRetry);
			m_OnClose = null;
		}

		// リソースを解放する
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	private void InitUI()
	{
		// Hides every animated panel and sets the labels to their before values, so OpenImp can
		// reveal everything in order.
		m_WindowQuestInfo.gameObject.SetActive(false);
		m_WindowSubMission.gameObject.SetActive(false);
		m_WindowWon.gameObject.SetActive(false);
		m_WindowPlayer.gameObject.SetActive(false);
		m_WindowBattlePoint.gameObject.SetActive(false);
		m_PlaceGold.gameObject.SetActive(false);
		m_PlaceSoul.gameObject.SetActive(false);
		m_PlaceLabelLove.gameObject.SetActive(false);
		m_PlaceLabelReward.gameObject.SetActive(false);
		m_PlaceLogoBoost1.gameObject.SetActive(false);
		m_PlaceLogoBoost2.gameObject.SetActive(false);
		m_PlaceCrusadePoint.gameObject.SetActive(false);
		m_PlaceChara.gameObject.SetActive (true);
		m_PlacePlayer.gameObject.SetActive (false);
		m_ButtonCharaNext.gameObject.SetActive (false);
		m_ButtonPlayerNext.gameObject.SetActive(false);
		m_ButtonPlayerNextRetry.gameObject.SetActive(false);
		m_ButtonRetry.gameObject.SetActive(false);

		// 現在のスポット名 + クエスト名
		m_LabelLocationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
		m_LabelQuestName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
		// レベルとEXP
		m_LabelLevel.text = m_Result.userStatus.before.level.ToString();
		m_LabelLevelAdd.text = string.Empty;
		m_LabelExp.text = m_Result.userStatus.before.exp.ToString("#,0");
		m_LabelExpAdd.text = string.Empty;
		// The slider shows the fraction through the current level. The label next to it shows the
		// exp still needed for the next level.
		m_SliderExp.value = GetExpSliderValue(m_Result.userStatus.before.level, m_Result.userStatus.before.exp);
		m_LabelExpAt.text = (GetExpMax(m_Result.userStatus.before.level) - m_Result.userStatus.before.exp).ToString("#,0");
		// GOLDとスピリット
		m_LabelGold.text = m_Result.userStatus.before.gold.ToString("#,0");
		m_LabelGoldAdd.text = string.Empty;
		m_LabelSoul.text = m_Result.userStatus.before.soul.ToString("#,0");
		m_LabelSoulAdd.text = string.Empty;
		m_LabelLevelUp.gameObject.SetActive(false);
		// 戦績点
		m_LabelBpClass.text = m_Result.userStatus.before.bpName;
		m_LabelBp.text = "0";
		m_LabelNextClassBp.text = GetBpMax(m_Result.userStatus.before.bpLevel).ToString("#,0");

		m_SliderTotalBp.value = GetBpSliderValue(m_Result.userStatus.before.bpLevel, m_Result.userStatus.before.bp);

		// ブースト時はラベルの色を変える
		m_LabelExpAt.color = !m_Result.IsBoostedExp() ? m_LabelExpAt.color : m_BoostLabelColor;
		m_LabelSoulAdd.color = !m_Result.IsBoostedSoul() ? m_LabelSoulAdd.color : m_BoostLabelColor;
		m_LabelGoldAdd.color = !m_Result.IsBoostedMoney() ? m_LabelGoldAdd.color : m_BoostLabelColor;
		m_LabelTimeAttackSoulAdd.color = !m_Result.IsBoostedSoul() ? m_LabelTimeAttackSoulAdd.color : m_BoostLabelColor;
		m_LabelTimeAttackGoldAdd.color = !m_Result.IsBoostedMoney() ? m_LabelTimeAttackGoldAdd.color : m_BoostLabelColor;

		m_WindowTimeAttack.gameObject.SetActive(false);

		m_PlaceTimeAttackTime.gameObject.SetActive(false);

		m_SpriteBestRecord.gameObject.SetActive(false);

		m_PlaceTimeAttackGrade.gameObject.SetActive(false);
		m_PlaceTimeAttackReward.gameObject.SetActive(false);
		m_PlaceTimeAttackSoul.gameObject.SetActive(false);
		m_PlaceTimeAttackGold.gameObject.SetActive(false);


		m_LabelTimeAttackRewardTitle.text = string.Empty;
		m_LabelTimeAttackTimeValue.text = string.Empty;
		m_LabelTimeAttackGoldAdd.text = string.Empty;
		m_LabelTimeAttackSoulAdd.text = string.Empty;

		m_ButtonTimeAttackNext.gameObject.SetActive(false);

		m_PlaceTimeAttackLogoItemBoost.gameObject.SetActive(false);

		foreach (UITexture t in m_TextureTimeAttackGrade)
		{
			t.gameObject.SetActive(false);
		}

		// カード情報初期化
		foreach (QuestCompleteModel.UserCard card in m_Result.userCards)
		{
			// Adds one path per result card, empty when the card is not in stock, so the indices
			// stay aligned with userCards.
			var cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where((CardModel.Param c) => { return c.ucId == card.before.ucId; });
			string path = !cardLinq.Any() ? string.Empty : cardLinq.First().GetImagePath(CardModel.Param.ImageKind.Bust);
			m_CharaImagePaths.Add(path);
		}
		foreach (UI_ResultLoveListItem item in m_ResultLoveListItems)
		{
			item.gameObject.SetActive(false);
		}

		// アイテム情報初期化
		{
			// Old slot objects are destroyed and rebuilt, so slots do not pile up across repeated
			// Setup calls.
			m_DropItemInfos.Clear();
			foreach (UI_ResultDropItem item in m_ResultDropItems)
			{
				Destroy(item.gameObject);
			}
			m_ResultDropItems.Clear();
			// カードとその他アイテムの情報をまとめる
			SumupCardDrop();
			SumupWeaponDrop();
			SumupItemDrop();

			// 行数に足りない分は空で埋める
			int itemColNum = m_DropItemInfos.Count / m_DropItemColNum;
			if (m_DropItemInfos.Count % m_DropItemColNum >= 1)
			{
				itemColNum++;
			}
			itemColNum = Mathf.Max(itemColNum, m_DropItemRowNum);
			// アイテムをならべる
			for (int i = 0; i < itemColNum; ++i)
			{
				for (int j = 0; j < m_DropItemColNum; ++j)
				{
					GameObject dropItemObject = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem"))) as GameObject;
					dropItemObject.transform.parent = m_PlaceCard.transform;
					dropItemObject.transform.localScale = Vector3.one;
					dropItemObject.transform.localPosition = (m_DropItemMarginV * i) + (m_DropItemMarginH * j);

					UI_ResultDropItem resultDropItem = dropItemObject.GetComponent<UI_ResultDropItem>();
					m_ResultDropItems.Add(resultDropItem);
				}
			}
			// スクロールは初期位置に
			m_PlaceCard.GetComponent<UIScrollView>().ResetPosition();

			m_LabelCardNothing.gameObject.SetActive(false);
		}

		// タイムアタック報酬アイテム情報初期化
		{
			m_TimeAttackItemInfos.Clear();
			foreach (UI_ResultDropItem item in m_ResultTimeAttackItems)
			{
				Destroy(item.gameObject);
			}
			m_ResultTimeAttackItems.Clear();
			// カードとその他アイテムの情報をまとめる
			SumupCardTimeAttack();
			SumupWeaponTimeAttack();
			SumupItemTimeAttack();

			// 行数に足りない分は空で埋める
			int itemColNum = m_TimeAttackItemInfos.Count / m_DropItemColNum;
			if (m_TimeAttackItemInfos.Count % m_DropItemColNum >= 1)
			{
				itemColNum++;
			}
			itemColNum = Mathf.Max(itemColNum, m_DropItemRowNum);
			// アイテムをならべる
			for (int i = 0; i < itemColNum; ++i)
			{
				for (int j = 0; j < m_DropItemColNum; ++j)
				{
					GameObject dropItemObject = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem"))) as GameObject;
					dropItemObject.transform.parent = m_PlaceTimeAttackCard.transform;
					dropItemObject.transform.localScale = Vector3.one;
					dropItemObject.transform.localPosition = (m_DropItemMarginV * i) + (m_DropItemMarginH * j);

					UI_ResultDropItem resultDropItem = dropItemObject.GetComponent<UI_ResultDropItem>();
					m_ResultTimeAttackItems.Add(resultDropItem);
				}
			}
			// スクロールは初期位置に
			m_PlaceTimeAttackCard.GetComponent<UIScrollView>().ResetPosition();

			m_LabelTimeAttackCardNothing.gameObject.SetActive(false);
		}

		// The tower panel is created here, before loading, so LoadAssets can add its reward
		// textures.
		if( IsTowerAttack() )
		{
			GameObject towerAttackObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultTowerAttack")) as GameObject;
			resultTowerAttack = towerAttackObject.GetComponent<UI_ResultTowerAttack>();
			resultTowerAttack.Init(m_Result);
		}

		// サブミッションの状態と名前を設定する
		List<QuestModel.Param.SubMission> questSubMissions = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions;

		// Stars and shines for sub-missions cleared before this run are shown at once. List index
		// i maps to sub-mission i, so SubMissions needs at least as many entries as these lists.
		foreach( var pair in m_SpriteStars.Select((UISprite v, int i) => new { v, i }))
		{
			pair.v.gameObject.SetActive(questSubMissions[pair.i].IsCleared);
		}

		foreach (var pair in m_SpriteStarsShines.Select((UISprite v, int i) => new { v, i }))
		{
			pair.v.gameObject.SetActive(questSubMissions[pair.i].IsCleared);
		}


		foreach (var pair in m_LabelStars.Select((UILabel v, int i) => new { v, i }))
		{
			pair.v.text = questSubMissions[pair.i].name;
		}
	}

	private void SumupCardDrop()
	{
		foreach (string card in m_Result.retRewards.drops.getCards)
		{
			// Each dropped card is one slot with count 1. A card missing from stock gets an empty
			// path.
			var cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where((CardModel.Param c) => { return c.ucId == card; });
			string path = cardLinq.Count() <= 0 ? string.Empty : cardLinq.First().GetImagePath(CardModel.Param.ImageKind.Icon);
			UI_ResultDropItem.DropItemInfo dropItem = new UI_ResultDropItem.DropItemInfo();
			dropItem.texturePath = path;
			dropItem.num = 1;
			dropItem.type = UI_ResultDropItem.DropItemInfo.Type.Card;
			m_DropItemInfos.Add(dropItem);
		}
	}

	private void SumupWeaponDrop()
	{
		foreach (string weapon in m_Result.retRewards.drops.getWeapons)
		{
			var weaponLinq = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where((WeaponModel.Param w) => { return w.uwId == weapon; });
			string path = weaponLinq.Count() <= 0 ? string.Empty : weaponLinq.First().GetImagePath();
			UI_ResultDropItem.DropItemInfo dropItem = new UI_ResultDropItem.DropItemInfo();
			dropItem.texturePath = path;
			dropItem.num = 1;
			dropItem.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			m_DropItemInfos.Add(dropItem);
		}
	}

	private void SumupItemDrop()
	{
		// 比較的おおめのアイテムの場合個数をまとめる
		var dropItems = from i in m_Result.retRewards.drops.getItems
						group i by i into g
			            select new { iId = g.Key, num = g.Count() };

		// Repeated item ids are grouped into one slot with a count, in first-seen order. For
		// example, [5, 5, 7] gives slots (5, 2) and (7, 1).
		foreach (var item in dropItems)
		{
			string path = ItemModel.GetImagePath(item.iId);
			UI_ResultDropItem.DropItemInfo dropItem = new UI_ResultDropItem.DropItemInfo();
			dropItem.texturePath = path;
			dropItem.num = item.num;
			dropItem.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_DropItemInfos.Add(dropItem);
		}
	}

	private void SumupCardTimeAttack()
	{
		// The time-attack summaries mirror the drop summaries, but read the time-attack reward
		// block and fill m_TimeAttackItemInfos.
		if (m_Result.retRewards.timeAttackRewards.rewards.getCards.Any())
		{
			foreach (string card in m_Result.retRewards.timeAttackRewards.rewards.getCards)
			{
				var cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where((CardModel.Param c) => { return c.ucId == card; });
				string path = cardLinq.Count() <= 0 ? string.Empty : cardLinq.First().GetImagePath(CardModel.Param.ImageKind.Icon);
				UI_ResultDropItem.DropItemInfo dropItem = new UI_ResultDropItem.DropItemInfo();
				dropItem.texturePath = path;
				dropItem.num = 1;
				dropItem.type = UI_ResultDropItem.DropItemInfo.Type.Card;
				m_TimeAttackItemInfos.Add(dropItem);
			}
		}
	}

	private void SumupWeaponTimeAttack()
	{
		if (m_Result.retRewards.timeAttackRewards.rewards.getWeapons.Any())
		{
			foreach (string weapon in m_Result.retRewards.timeAttackRewards.rewards.getWeapons)
			{
				var weaponLinq = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where((WeaponModel.Param w) => { return w.uwId == weapon; });
				string path = weaponLinq.Count() <= 0 ? string.Empty : weaponLinq.First().GetImagePath();
				UI_ResultDropItem.DropItemInfo dropItem = new UI_ResultDropItem.DropItemInfo();
				dropItem.texturePath = path;
				dropItem.num = 1;
				dropItem.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
				m_TimeAttackItemInfos.Add(dropItem);
			}
		}
	}

	private void SumupItemTimeAttack()
	{
		if (m_Result.retRewards.timeAttackRewards.rewards.getItems.Any())
		{
			// 比較的おおめのアイテムの場合個数をまとめる
			var dropItems = from i in m_Result.retRewards.timeAttackRewards.rewards.getItems
							group i by i into g
							select new { iId = g.Key, num = g.Count() };

			foreach (var item in dropItems)
			{
				string path = ItemModel.GetImagePath(item.iId);
				UI_ResultDropItem.DropItemInfo dropItem = new UI_ResultDropItem.DropItemInfo();
				dropItem.texturePath = path;
				dropItem.num = item.num;
				dropItem.type = UI_ResultDropItem.DropItemInfo.Type.Item;
				m_TimeAttackItemInfos.Add(dropItem);
			}
		}
	}

	private void StartExpEffect(float start, float end)
	{
		float diff = end - start;
		float diffAddExp = m_Result.userStatus.after.exp - m_Result.userStatus.before.exp;
		float time = diffAddExp <= 0f ? 0f : 2f * diff / diffAddExp;
		// Completion handling is called directly, so the display jumps to each level boundary and
		// then to the final value.
		OnCompleteExpEffect();
	}

	private void OnUpdateExpEffect(float val)
	{
		m_NowExp = val;
		m_LabelExp.text = m_NowExp.ToString("#,0");
		m_LabelExpAt.text = (GetExpMax(m_NowLevel) - m_NowExp).ToString("#,0");
		m_SliderExp.value = GetExpSliderValue(m_NowLevel, m_NowExp);
		
		int expGain = (int)m_NowExp - m_Result.userStatus.before.exp;
		if (expGain > 0)
		{
			m_LabelExpAdd.text = string.Format("(↑{0:#,0})", expGain);
			m_LabelExp.color = m_LabelExpAdd.color;
		}

		m_LabelLevel.text = m_NowLevel.ToString();
		int levelGain = m_NowLevel - m_Result.userStatus.before.level;
		if (levelGain > 0)
		{
			m_LabelLevelAdd.text = string.Format("(↑{0:#,0})", levelGain);
			m_LabelLevel.color = m_LabelLevelAdd.color;
		}

		m_CountSE++;
		if (m_CountSE % 2 == 0)
		{
            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		}
	}

	private void OnCompleteExpEffect()
	{
        Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		// While the running level is below the final level, the bar fills, m_NowLevel rises and
		// the rank-up panel opens. Its close restarts from the new level. For example, level 4 to
		// 6 shows two panels, then the last pass writes the after values and advances State.Exp.
		if (m_NowLevel < m_Result.userStatus.after.level)
		{
			m_LabelLevel.text = m_NowLevel.ToString();
			m_LabelExp.text = GetExpMax(m_NowLevel).ToString("#,0");
			m_LabelExpAt.text = (0).ToString("#,0");
			m_SliderExp.value = 1f;
			
			m_NowLevel++;
			GameObject rankUpObject;
			if (m_IsOutGame)
			{
				rankUpObject = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_OutGameRankUp"))) as GameObject;
			}
			else
			{
				rankUpObject = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_RankUp"))) as GameObject;
			}


			UI_RankUp rankup = rankUpObject.GetComponent<UI_RankUp>();
			rankup.transform.parent = base.transform;
			rankup.transform.localPosition = Vector3.zero;
			rankup.transform.localScale = Vector3.one;
			// The rank-up panel gets the buildings the result opened. Its close resets the skip
			// count, so the next pass is handled like a fresh stage.
			rankup.Open("", m_Result.openBuildList, m_IsOutGame);
			rankup.m_OnComplete = () =>
				{
					GameObject.Destroy(rankup.gameObject);
					ResetSkip();
					StartExpEffect(m_NowExp, Mathf.Min(m_Result.userStatus.after.exp, GetExpMax(m_NowLevel)));
				};
		}
		else
		{
			m_LabelLevel.text = m_Result.userStatus.after.level.ToString();
			m_LabelExp.text = m_Result.userStatus.after.exp.ToString("#,0");
			m_LabelExpAt.text = (GetExpMax(m_Result.userStatus.after.level) - m_Result.userStatus.after.exp).ToString("#,0");
			m_SliderExp.value = GetExpSliderValue(m_Result.userStatus.after.level, m_Result.userStatus.after.exp);
			iTween.StopByName(base.gameObject, "se");
			m_State++;
		}
	}

	private int GetExpMax(int level)
	{
		// Returns expNext of the matching level entry. Without an entry it returns int.MaxValue,
		// so the Min cap keeps the after value and the slider stays near zero.
		var lLinq = m_Result.userStatus.expInfos.Where((QuestCompleteModel.ExpInfo i) => { return i.level == level; });
		if (lLinq.Count() <= 0)
			return int.MaxValue;
		return lLinq.FirstOrDefault().expNext;
	}

	private int GetExpMin(int level)
	{
		// Returns expPrev of the level entry, or 0 when the level has none.
		var lLinq = m_Result.userStatus.expInfos.Where((QuestCompleteModel.ExpInfo i) => { return i.level == level; });
		if (lLinq.Count() <= 0)
			return 0;
		return lLinq.FirstOrDefault().expPrev;
	}

	private float GetExpSliderValue(int level, float exp)
	{
		// Fraction through the level. With min 1000, max 2000 and exp 1500, it returns 0.5.
		float max = GetExpMax(level);
		float min = GetExpMin(level);
		return (exp - min) / ((max - min));
	}

	private void StartBpEffect(float start, float end)
	{
		// The time is proportional to this pass's share of the total gain. For before 100, after
		// 400 and a first cap of 250, it is 2 * 150 / 300 = 1 s. The tween time is floored at 0.01
		// s, so the completion still fires with no gain.
		float diff = end - start;
		float diffAddBp = m_Result.userStatus.after.bp - m_Result.userStatus.before.bp;
		float time = diffAddBp <= 0f ? 0f : 2f * diff / diffAddBp;
		m_LabelTotalBp.text = 0.ToString("#,0");
		m_LabelNextClassBp.text = GetBpMax(m_NowBpLevel).ToString("#,0");
		System.Action<float> OnUpdate = OnUpdateBpEffect;
		System.Action OnComplete = OnCompleteBpEffect;
		// The tween is named star, so Skip in State.Star completes it and runs OnCompleteBpEffect.
		iTween.ValueTo(base.gameObject,
		               iTween.Hash("name", "star",
		             "from", start,
		             "to", end,
		             "time", Mathf.Max(time, 0.01f),
					 "onupdate", OnUpdate,
					 "oncomplete", OnComplete));
	}

	private void OnUpdateBpEffect(float val)
	{
		// Labels, slider and class name follow the tween value. The gained points label changes
		// only once the gain is positive.
		m_NowBp = val;
		m_LabelTotalBp.text = m_NowBp.ToString("#,0");
		m_SliderTotalBp.value = GetBpSliderValue(m_NowBpLevel, m_NowBp);
		int bpGain = (int)m_NowBp - m_Result.userStatus.before.bp;
		if (bpGain > 0)
		{
			m_LabelBp.text = bpGain.ToString("#,0");
		}
		m_LabelBpClass.text = GetBpName(m_NowBpLevel);

		m_CountSE++;
		if (m_CountSE % 2 == 0)
		{
            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		}
	}

	private void OnCompleteBpEffect()
	{
        Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		// On a class-up, the level rises and the class-up panel opens. Its close continues from
		// the current value up to the next cap. Otherwise the final values are written and
		// State.Star advances.
		if (m_NowBpLevel < m_Result.userStatus.after.bpLevel)
		{
			m_NowBpLevel++;
			GameObject classUpObject = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ClassUp"))) as GameObject;
			UI_ClassUp classup = classUpObject.GetComponent<UI_ClassUp>();
			classup.transform.parent = base.transform;
			classup.transform.localPosition = Vector3.zero;
			classup.transform.localScale = Vector3.one;
			classup.Open();
			classup.m_OnComplete = () =>
				{
					GameObject.Destroy(classup.gameObject);
					StartBpEffect(m_NowBp, Mathf.Min(m_Result.userStatus.after.bp, GetBpMax(m_NowBpLevel)));
				};
		}
		else
		{
			m_LabelTotalBp.text = m_Result.userStatus.after.bp.ToString("#,0");
			m_SliderTotalBp.value = GetBpSliderValue(m_Result.userStatus.after.bpLevel, m_Result.userStatus.after.bp);
			m_LabelBp.text = (m_Result.userStatus.after.bp - m_Result.userStatus.before.bp).ToString("#,0");
			m_LabelBpClass.text = GetBpName(m_Result.userStatus.after.bpLevel);
			iTween.StopByName(base.gameObject, "se");
			m_State++;
		}
	}

	private int GetBpMax(int bpLevel)
	{
		// Returns bpNext for the class level, or int.MaxValue when absent. GetBpMin returns bpPrev
		// or 0, and GetBpName returns the name or an empty string.
		var lLinq = m_Result.userStatus.bpInfos.Where((QuestCompleteModel.BpInfo i) => { return i.bpLevel == bpLevel; });
		if (lLinq.Count() <= 0)
			return int.MaxValue;
		return lLinq.FirstOrDefault().bpNext;
	}

	private int GetBpMin(int bpLevel)
	{
		var lLinq = m_Result.userStatus.bpInfos.Where((QuestCompleteModel.BpInfo i) => { return i.bpLevel == bpLevel; });
		if (lLinq.Count() <= 0)
			return 0;
		return lLinq.FirstOrDefault().bpPrev;
	}

	private string GetBpName(int bpLevel)
	{
		var lLinq = m_Result.userStatus.bpInfos.Where((QuestCompleteModel.BpInfo i) => { return i.bpLevel == bpLevel; });
		if (lLinq.Count() <= 0)
			return string.Empty;
		return lLinq.FirstOrDefault().bpName;
	}

	private float GetBpSliderValue(int bpLeve, float bp)
	{
		// Returns (bp - min) / (max - min), the fraction through the class.
		float max = GetBpMax(bpLeve);
		float min = GetBpMin(bpLeve);
		return (bp - min) / (max - min);
	}

	private void StartStarEffect()
	{
		StartCoroutine(StartStarEffectImpl());
	}

	private IEnumerator StartStarEffectImpl()
	{
		int count = 0;
		// count rises before the delay is computed, so the queued stars start 1/15 s, 2/15 s and
		// 3/15 s later. Each star shrinks from 10x, flies in from the world origin in x and y, and
		// spins from 720 to 0 degrees. It then shows its shine and decrements count.
		System.Action<int> StarEffect = (int starIndex) =>
		{
			count++;
			float starTime = 1f / 15f;
			System.Action CompleteStarSlideIn = () =>
			{
				m_SpriteStarsShines[starIndex].gameObject.SetActive(true);
				count--;
			};
			System.Action action = delegate()
			{
				m_SpriteStars[starIndex].gameObject.SetActive(true);
				m_SpriteStars[starIndex].transform.localScale = Vector3.one * 10f;
				iTween.ScaleTo(m_SpriteStars[starIndex].gameObject, iTween.Hash(new object[]
				{
					"scale",
					Vector3.one,
					"time",
					starTime,
					"islocal",
					true,
					"easetype",
					iTween.EaseType.linear
				}));
				Vector3 position = m_SpriteStars[starIndex].gameObject.transform.position;
				position.x = 0f;
				position.y = 0f;
				iTween.MoveFrom(m_SpriteStars[starIndex].gameObject, iTween.Hash(new object[]
				{
					"position",
					position,
					"time",
					starTime,
					"islocal",
					false,
					"easetype",
					iTween.EaseType.linear
				}));
				iTween.ValueTo(m_SpriteStars[starIndex].gameObject, iTween.Hash(new object[]
				{
					"from",
					720f,
					"to",
					0f,
					"time",
					starTime,
					"islocal",
					true,
					"easetype",
					iTween.EaseType.linear,
					"onupdate",
					(System.Action<float>)delegate(float r)
					{
						m_SpriteStars[starIndex].gameObject.transform.rotation = Quaternion.Euler(0f, 0f, r);
					},
					"oncomplete",
					CompleteStarSlideIn
				}));
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_star, false, 0f);
			};
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"name",
				"star",
				"from",
				0,
				"to",
				1,
				"time",
				starTime,
				"delay",
				starTime * (float)count,
				"onupdate",
				string.Empty,
				"oncomplete",
				action
			}));
		};
		// clearIds idx1 to idx3 map to sub-missions 0 to 2, and an id of 0 or more means cleared
		// in this result. Stars already cleared before the run are not animated again.
		if (m_Result.retRewards.subMissionRewards.clearIds.idx1.id >= 0 &&
			!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared)
		{
			StarEffect(0);
		}
		if (m_Result.retRewards.subMissionRewards.clearIds.idx2.id >= 0 &&
			!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared)
		{
			StarEffect(1);
		}
		if (m_Result.retRewards.subMissionRewards.clearIds.idx3.id >= 0 &&
			!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared)
		{
			StarEffect(2);
		}
		while (count > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		// If not all three were cleared before but all three ids are now set, each star gets a
		// completion effect 1/30 s apart. Both branches then advance State.Star.
		bool beforeAllCleared = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared &&
			Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared &&
			Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared;
		bool afterAllCleared = m_Result.retRewards.subMissionRewards.clearIds.idx1.id >= 0 &&
			m_Result.retRewards.subMissionRewards.clearIds.idx2.id >= 0 &&
			m_Result.retRewards.subMissionRewards.clearIds.idx3.id >= 0;
		if (!beforeAllCleared && afterAllCleared)
		{
			float delay = 1f / 30f;
			int starIndex = 0;
			while (starIndex < 3)
			{
				Transform starTrans = m_SpriteStars[starIndex].transform;
				
				EffectController ef = Singleton<EffectManager>.I.Create(EffectManager.Effect.StarComplete, starTrans);
				if (ef != null)
				{
					ef.Parent = starTrans;
					ef.LocalPosition = Vector3.zero;
					ef.LocalScale = Vector3.one;
				}

				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
				yield return new WaitForSeconds(delay);
				starIndex++;
			}
			m_State++;
		}
		else
		{
			m_State++;
		}
		yield break;
	}

	private void StartLoveEffect()
	{
		StartCoroutine(StartLoveEffectImpl());
	}
	private IEnumerator StartLoveEffectImpl()
	{
		int count = 0;

		// Each item is activated and slides in from 860 units to the right, delayed 0.1 s per
		// queued item, with a slide sound when it starts.
		System.Action<int> LoveEffect =
			(int itemIndex) =>
			{
				count++;

				float itemTime = 0.1f;
				float runTime = 0.25f;
				UI_ResultLoveListItem listItem = m_ResultLoveListItems[itemIndex];
				listItem.gameObject.SetActive(true);
				Vector3 startPos = listItem.transform.localPosition + Vector3.right * 860f;
				Vector3 endPos = listItem.transform.localPosition;
				System.Action CompleteLoveSlideIn = () =>
					{
						count--;
						listItem.transform.localPosition = endPos;
					};

				System.Action SlideStart = () =>
					{
						Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, false, 0.0f);
					};


				iTween.MoveFrom(
					listItem.gameObject,
					iTween.Hash("name", "loveslidein", "position", startPos, "time", runTime, "delay", itemTime * count, "islocal", true, "easetype", iTween.EaseType.easeInSine,
						"onstart", SlideStart,
						"oncomplete", CompleteLoveSlideIn));
			};

		int index = 0;
		// All four slots slide in, including empty ones.
		for (int i = 0; i < 4; ++i)
		{
			LoveEffect(index);
			index++;
		}

		SkipAuto();
		while (count > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		int openingItemCount = 0;
		string message = string.Empty;

		// Only slots holding a card open. A card whose love level rose and is now 5 or more adds
		// its name to the message.
		foreach (UI_ResultLoveListItem item in m_ResultLoveListItems)
		{
			if (item.IsSetCard() == false)
			{
				continue;
			}

			openingItemCount++;

			if (item.m_UserCard.after.loveLevel > item.m_UserCard.before.loveLevel && item.m_UserCard.after.loveLevel >= 5)
			{
				message += string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.RESULT_FRIENDLY_NAME), item.m_Card.name);
			}
			item.Open(() => { openingItemCount--; });
		}

		SkipAuto();
		while (openingItemCount > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		{
			// Any such names produce one combined dialog with a town hint, using different text
			// during the tutorial. The state advances after the dialog closes, or at once when
			// there are no names.
			if (string.IsNullOrEmpty(message) == false)
			{
				bool isClose = false;
				message += Singleton<MessageManager>.I.GetMessage(Common_msg.RESULT_MORE_FRIENDLY);
				if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown())
				{
					message += Singleton<MessageManager>.I.GetMessage(Common_msg.RESULT_SUGGEST_TOWN);
				}
				else
				{
					message += Singleton<MessageManager>.I.GetMessage(Common_msg.RESULT_SUGGEST_TOWN_INTUTORIAL);
				}

				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup_love, false);

				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result ret) =>
				{
					isClose = true;
				});

				while (isClose == false)
				{
					yield return new WaitForEndOfFrame();
				}
			}

			m_State++;
			yield break;
		}
	}

	private IEnumerator ShowDropOrnamentDialog()
	{
		// Returns at once for a null or empty list. Otherwise town master data is loaded to name
		// each building and take its level-1 model. One dialog lists them all, and the coroutine
		// waits until it closes.
		List<int> getOrnaments = m_Result.retRewards.drops.getOrnaments;
		if (getOrnaments == null || getOrnaments.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(TownManager.LoadTownMasterImpl(this));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (int buildingId in getOrnaments)
		{
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((BuildingModel.Param o) => o.bId == buildingId);
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == 1);
			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.GetModelId(0);
			messageInfos.Add(minfo);
		}

		bool bClosed = false;
		GameObject dialogObj = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog"))) as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open(messageInfos, () =>
		{
			bClosed = true;
		});
		// The dialog and its children are moved to the SystemGUI layer before waiting.
		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
		while (!bClosed)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(dialogObj);
	}

	private IEnumerator ShowTimeAttackOrnamentDialog()
	{
		List<int> getOrnaments = m_Result.retRewards.timeAttackRewards.rewards.getOrnaments;
		if (getOrnaments == null || getOrnaments.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(TownManager.LoadTownMasterImpl(this));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (int buildingId in getOrnaments)
		{
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((BuildingModel.Param o) => o.bId == buildingId);
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == 1);
			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.GetModelId(0);
			messageInfos.Add(minfo);
		}

		bool bClosed = false;
		GameObject dialogObj = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog"))) as GameObject;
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

	private IEnumerator ShowDropAccessoryDialog()
	{
		// Shows one dialog per accessory found in the player's stock, each waited for and
		// destroyed before the next. Ids not in stock are skipped.
		List<string> getAccessories = m_Result.retRewards.drops.getAccessories;
		if (getAccessories == null || getAccessories.Count == 0)
		{
			yield break;
		}

		foreach (string accessoryId in getAccessories)
		{
			AccessoryModel.Param accessory = null;
			foreach (AccessoryModel.Param stockAccessory in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
			{
				if (stockAccessory.uaId == accessoryId) { accessory = stockAccessory; break; }
			}
			if (accessory == null)
			{
				continue;
			}

			bool bClosed = false;
			GameObject dialogObj = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultAccessoryDialog"))) as GameObject;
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

			// yield return 0 waits one frame between dialogs.
			yield return 0;
		}
	}
	private IEnumerator ShowTimeAttackAccessoryDialog()
	{
		List<string> getAccessories = m_Result.retRewards.timeAttackRewards.rewards.getAccessories;
		if (getAccessories == null || getAccessories.Count == 0)
		{
			yield break;
		}

		foreach (string accessoryId in getAccessories)
		{
			AccessoryModel.Param accessory = null;
			foreach (AccessoryModel.Param stockAccessory in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
			{ 
				if (stockAccessory.uaId == accessoryId) { accessory = stockAccessory; break; }
			}
			if (accessory == null)
			{
				continue;
			}

			bool bClosed = false;
			GameObject dialogObj = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultAccessoryDialog"))) as GameObject;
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

			yield return 0;
		}
	}

	private IEnumerator ShowTowerAttack()
	{
		// Places the tower panel under this object, opens it with the shared assets, and waits for
		// its close callback.
		bool bClosed = false;
		resultTowerAttack.transform.parent = transform;
		resultTowerAttack.transform.localPosition = Vector3.zero;
		resultTowerAttack.transform.localScale = Vector3.one;
		resultTowerAttack.Open(assets, () =>
			{
				bClosed = true;
			});
		while (!bClosed)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(resultTowerAttack);
		yield return 0;
	}

	// 手助け依頼の結び処理：監督者が登録予定になっていない & 

	public void HelperFollowProc(System.Action onComplete)
	{
		// followIdx is the helper's index in the quest's npc list, or 0 when there is no helper.
		// Only a helper missing from that list (index -1) can lead to a prompt.
		int followIdx = ( Singleton<GlobalDataManager>.I.m_HelperInfo != null )? Singleton<GlobalDataManager>.I.m_CurrentQuest.npc.IndexOf(Singleton<GlobalDataManager>.I.m_HelperInfo) : 0;
		bool isFollowing =  followIdx >= 0;
		int maxFollow = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow;
		int followNum = m_Result.followNum;

		// ヘルパはいる

		
		if( Singleton<GlobalDataManager>.I.m_HelperInfo != null && Singleton<GlobalDataManager>.I.m_HelperInfo.following == false && Singleton<GlobalDataManager>.I.m_HelperInfo.dummyUserFlag == false )
		{
			// 冒険中の監督者があり、かつフレンド登録可能な人なら
			if( (Singleton<GlobalDataManager>.I.m_HelperInfo.adventureFlag || Singleton<GlobalDataManager>.I.m_HelperInfo.guildMemberFlag) )
			{
				// The prompt appears only for a non-coop result with follow slots left (followNum
				// below maxFollow). Every branch ends in one onComplete call after its dialogs,
				// except the fatal-scene path inside RequestFriendFollow.
				if(!isFollowing && !IsCoopResult() && followNum < maxFollow)
				{
					string confirmMsg = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.RESULT_CONFIRM_FOLLOW), Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.GetMaskedName());
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmMsg, (Dialog.Result sel) =>
						{
							if( sel == Dialog.Result.Yes )
							{
								// フレンドリクエスト
								RequestFriendFollow((bool success) =>
									{
										if( success )
										{
											string reportMsg = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.RESULT_REPORT_FOLLOW), Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.GetMaskedName());
											Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, reportMsg, (Dialog.Result s) =>
												{
													onComplete();
												});
										}
										else
										{
											onComplete();
										}
									});
							}
							else
							{
								onComplete();
							}
						});
				}
				else
				{
					onComplete();
				}
			}
			else
			{
				onComplete();
			}
		}
		else
		{
			onComplete();
		}
	}

	private bool IsReward()
	{
		// Returns true when any of the sub-mission, quest, area or first-matching reward blocks
		// holds a reward. OpenImp uses a false result to offer retry.
		if (m_Result.retRewards.subMissionRewards.IsValid && m_Result.retRewards.subMissionRewards.IsSubMissionClear)
			return true;
		if (m_Result.retRewards.subMissionRewards.IsValid && m_Result.retRewards.subMissionRewards.IsSubMissionComplete)
			return true;
		if (m_Result.retRewards.questRewards.IsValid)
			return true;
		if (m_Result.retRewards.areaRewards.IsValid)
			return true;
		if (m_Result.retRewards.firstMatchingRewards.IsValid)
			return true;

		return false;
	}


	private void AllRewardProc(System.Action<bool> onComplete)
	{
		// The reward dialog is moved down 125 units, or 150 for coop. Its callback hides the logo
		// slots and slides the player and won windows 860 units left over 0.25 s. onComplete is
		// handed on unchanged.
		if (!IsCoopResult())
		{
			// タイムアタック、登城時は演出後を基準に決めてる
			m_ResultRewardDialog.transform.localPosition += Vector3.down * 125;
		}
		else
		{
			m_ResultRewardDialog.transform.localPosition += Vector3.down * 150;
		}
		m_ResultRewardDialog.Open(
			m_Result.retRewards,
			()=>
			{
				m_PlaceLogoBoost1.gameObject.SetActive(false);
				m_PlaceLogoBoost2.gameObject.SetActive(false);
				float delay = 0.25f;
				Hashtable playerWindowTween = iTween.Hash(
					"position", m_WindowPlayer.transform.localPosition + Vector3.left * 860,
		            "time", delay,
		            "islocal", true);
				iTween.MoveTo(m_WindowPlayer.gameObject, playerWindowTween);
				Hashtable wonWindowTween = iTween.Hash(
					"position", m_WindowWon.transform.localPosition + Vector3.left * 860f,
		            "time", delay,
		            "islocal", true);
				iTween.MoveTo(m_WindowWon.gameObject, wonWindowTween);

			},
			onComplete);
	}

	private void RequestFriendFollow(System.Action<bool> onComplete)
	{
		// A front collider blocks input while the request runs. Each end path turns it off, except
		// a retry, which keeps it on.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		FriendFollowSendParam fSendParam = new FriendFollowSendParam();
		if( Singleton<GlobalDataManager>.I.m_HelperInfo != null )
		{
			fSendParam.friendUserId = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
		}

		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(FriendFollowModel.URL, fSendParam, (FriendFollowModel ret) =>
			{
				// Follow or follower limit errors show an OK dialog and report false. OK clears
				// the helper's adventureFlag and reports true. Any other error offers a retry.
				switch (ret.Error)
				{
					// フォロー上限
					case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
					case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) =>
					{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							onComplete(false);
					});
					break;
					// フレンドリクエスト成功
					case App.Network.Error.OK:
					if (Singleton<GlobalDataManager>.I.m_HelperInfo != null)
					{
						Singleton<GlobalDataManager>.I.m_HelperInfo.adventureFlag = false;
					}
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					onComplete(true);
					break;
					// 再リクエスト・フェイタル・アウトゲーム遷移
					default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							// Yes retries with the same callback. No turns the collider off and
							// moves to the fatal scene without calling onComplete.
							RequestFriendFollow(onComplete);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	/// <summary>
	/// 演出をスキップ
	/// </summary>
	private void Skip()
	{
		// Completes the current stage's named tweens. StopAndComplete runs their oncomplete, which
		// is what advances m_State. Scroll tweens are only stopped. RankingPoint and unlisted
		// states do nothing.
		switch (m_State)
		{
			case State.RankingPoint:
			break;

			case State.Exp:
			iTween.StopAndCompleteByName(base.gameObject, "exp");
			break;

			case State.Gold:
			iTween.StopAndCompleteByName(m_PlaceGold.gameObject, "gold_slidein");
			iTween.StopAndCompleteByName(base.gameObject, "gold");
			break;

			case State.Soul:
			{
				iTween.StopAndCompleteByName(m_PlaceSoul.gameObject, "soul_slidein");
				iTween.StopAndCompleteByName(base.gameObject, "soul");
			}
			break;

			case State.Drop:
			iTween.StopAndCompleteByName(base.gameObject, "drop");
			iTween.StopByName(base.gameObject, "drop_scrollView");
			iTween.StopByName(base.gameObject, "drop_scrollViewMove");
			break;

			case State.Star:
			iTween.StopAndCompleteByName(base.gameObject, "star");
			break;

			case State.Love:
			{
				foreach (UI_ResultLoveListItem item in m_ResultLoveListItems)
				{
					iTween.StopAndCompleteByName(item.gameObject, "loveslidein");
					item.Skip();
				}
			}
			break;

			case State.TimeAttack_RestTime:
			{
				iTween.StopAndCompleteByName(m_PlaceTimeAttackTime.gameObject, "TimeAttack_Time_slidein");
				iTween.StopAndCompleteByName(base.gameObject, "TimeAttack_Time");
			}
			break;

			case State.TimeAttack_Grade:
			{
				iTween.StopAndCompleteByName(m_PlaceTimeAttackGrade.gameObject, "TimeAttack_Grade_slidein");
				iTween.StopAndCompleteByName(m_PlaceTimeAttackGrade.gameObject, "TimeAttack_Grade");
			}
			break;

			case State.TimeAttack_Gold:
			{
				iTween.StopAndCompleteByName(m_PlaceTimeAttackGold.gameObject, "time_attack_gold_slidein");
				iTween.StopAndCompleteByName(base.gameObject, "time_attack_gold");
			}
			break;

			case State.TimeAttack_Soul:
			{
				iTween.StopAndCompleteByName(m_PlaceTimeAttackSoul.gameObject, "time_attack_soul_slidein");
				iTween.StopAndCompleteByName(base.gameObject, "time_attack_soul");
			}
			break;

			case State.TimeAttack_Reward:
			{
				iTween.StopAndCompleteByName(base.gameObject, "TimeAttack_Reward");
				iTween.StopByName(base.gameObject, "TimeAttack_Reward_scrollView");
				iTween.StopByName(base.gameObject, "drop_TimeAttackscrollViewMove");
			}
			break;
		}
	}

	/// <summary>
	/// スキップ可能なら演出をスキップ
	/// </summary>
	private void SkipAuto()
	{
		// IsSkipAll returns true, so every SkipAuto call skips the current stage immediately.
		if (IsSkipAll())
		{
			Skip();
		}
	}

	/// <summary>
	/// スキップ回数リセット
	/// </summary>
	private void ResetSkip()
	{
		m_SkipCount = 0;
	}

	/// <summary>
	/// スキップ可能かどうか
	/// </summary>
	/// <returns></returns>
	private bool IsSkipAll()
	{
		return true;
	}

	private void OnButton(GameObject buttonObj)
	{
		OnButton_Name(buttonObj.name);
	}

	public void OnButton_Name(string button_name)
	{
		// Dispatches on the pressed object's name. Any unmatched name takes the default
		// next-button path.
		switch (button_name)
		{
			// Skip
			case "Button (BG)":
			{
				// A tap on the background skips the current stage's animation.
				m_SkipCount++;
				Skip();
			}
			break;

			case "Button Chara Next":
			{
				// Advances whatever stage is current and releases its wait loop.
				m_State++;
			}
			break;

			case "Button Time Attack Next":
			{
				m_State++;
			}
			break;

			case "Button FacebookShare":
			{
				// Fb 投稿
				Native.ShareToFacebook(FacebookUserShareModel.ShareType.DEFEAT_EPIC, _shareResultId);
			}
			break;

			case "RetryButton":
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_RETRY_CONFIRM), (Dialog.Result r) =>
					{
						if (r == Dialog.Result.Yes)
						{
							// The buttons are disabled and hidden before the async steps, so a
							// second tap cannot start another close. The follow prompt then runs,
							// and Close(true) reports a retry.
							m_ButtonPlayerNext.collider.enabled = m_ButtonPlayerNext.isEnabled = false;
							m_ButtonPlayerNextRetry.collider.enabled = m_ButtonPlayerNextRetry.isEnabled = false;
							m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = false;

							// ボタンを隠す
							iTween.ScaleTo(
								m_ButtonPlayerNextObject,
								iTween.Hash("scale", Vector3.zero, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeInSine));
							// フレンドリクエスト
							HelperFollowProc(()=>
								{
									Close(true);
								});
						}
					}, false);
				break;

			// 報酬取ったよウィンドウを出す

			case "Button Player Next":
			case "ButtonPlayerNextRetry":
			default:
			{
				// The same guard as retry, but the reward dialog runs after the follow prompt.
				m_ButtonPlayerNext.collider.enabled = m_ButtonPlayerNext.isEnabled = false;
				m_ButtonPlayerNextRetry.collider.enabled = m_ButtonPlayerNextRetry.isEnabled = false;
				m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = false;

				// ボタンを隠す
				iTween.ScaleTo(
					m_ButtonPlayerNextObject,
					iTween.Hash("scale", Vector3.zero, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeInSine));
				// フレンドリクエスト
				HelperFollowProc(()=>
					{
						// Close receives the bool the reward dialog passes on completion.
						AllRewardProc( Close );
					});
			}
			break;
		}
	}

	/// <summary>
	/// タイムアタック中かどうか。
	/// タイムアタック終了時の報酬画面でのみ有効
	/// </summary>
	private bool IsTimeAttack()
	{
		// True only while an InGameManager exists and flags time attack.
		bool result = Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTimeAttack;
		return result;
	}

	private bool IsTowerAttack()
	{
		return (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTowerAttack);
	}

	// 協力プレイの結果表示かどうか（1人で2P扱いの場合は除く）
	private bool IsCoopResult()
	{
		// Coop counts only when the game type is not Single2p, so a solo player in a two-player
		// slot gets the solo layout.
		if( Singleton<CoopManager>.I.IsCoop )
		{
			if( Singleton<CoopManager>.I.gameType == CoopManager.GameType.Single2p )
			{
				return false;
			}
			return true;
		}
		return false;
	}
}
