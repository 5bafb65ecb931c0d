/*
 * Shows the dialog that confirms giving items for a character's first or second awakening. Open
 * sets the title and text by GiftType, then fills one slot per required item with the player's
 * stock count, the needed count and a texture loaded in the background. A short item gets a fade
 * and red ping-pong tweens. Visible slots are sorted by GameObject name, laid out one item width
 * apart, and the base is shifted to centre them. OK and Cancel hide the dialog and report true or
 * false through the stored callback. For the second awakening, the help button appears and the
 * help page opens automatically only the first time, tracked by a tutorial flag in save data.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GiftMenu : MonoBehaviour
{
	/// <summary>
	/// Widgets for one item slot, set in the inspector; the number of entries limits how many
	/// required items can be shown.
	/// </summary>
	[System.Serializable]
	public class ItemInfo
	{
		public GameObject	itemObject;
		public UISprite	invalidFade;
		public UITexture	itemTexture;
		public UILabel	needCount;
		public UILabel	posessionLabel;
		public UILabel	posessionCount;
	}

	[SerializeField]
	private GameObject	itemsBase;
	[SerializeField]
	private UILabel	titleLabel;
	[SerializeField]
	private UILabel	commentLabel;
	[SerializeField]
	private List<ItemInfo>	itemInfos;
	[SerializeField]
	private UIButton buttonHelpEvolv;

	/// <summary>
	/// Spacing between slot positions, also used to compute the centring offset.
	/// </summary>
	const float itemWidth  = 125f;
	private System.Action<bool>	callbackComplete;

	public enum GiftType
	{
		FirstAwake,
		SecondAwake
	}
	/// <summary>
	/// Tutorial flag key; once it is set, the second-awakening help no longer opens automatically.
	/// </summary>
	static private string READ_FLG_EVO2_FIRST = "chara_soul_liberate_first";

#region	// functions
	public void Open( string charaName, List<TownModel.EvoluCosts> items, System.Action<bool> onComplete, GiftType giftType = GiftType.FirstAwake )
	{
		callbackComplete = onComplete;

		gameObject.SetActive( true );

		if (giftType == GiftType.FirstAwake)
		{
			if(buttonHelpEvolv != null)
			{
				buttonHelpEvolv.gameObject.SetActive(false);
			}
		}
		else if (giftType == GiftType.SecondAwake)
		{

			if(buttonHelpEvolv != null)
			{
				buttonHelpEvolv.gameObject.SetActive(true);
			}
			OpenTutHelpSecondEvolv();
		}

		if ( giftType == GiftType.FirstAwake )
		{
			titleLabel.text		= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GIFT_TITLE );
			commentLabel.text	= string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GIFT_DESCRIPTION ), charaName );
		}
		else if (giftType == GiftType.SecondAwake)
		{
			titleLabel.text		= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_EVO2_TITLE );
			commentLabel.text	= string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_EVO2_DESCRIPTION ), charaName );
		}
		else
		{
			titleLabel.text = string.Empty;
			commentLabel.text = string.Empty;
		}

		float totalWidth = 0f;
		List<Transform> itemsTransformList = new List<Transform>();

		for( int i=0; i<itemInfos.Count; ++i )
		{
			// Slots beyond the item list are hidden. Items beyond the slot count are never shown.
			if( items.Count <= i )
			{
				// 使用するアイテムが足りない。
				itemInfos[i].itemObject.SetActive( false );
				continue;
			}

			// アイテム情報。
			ItemModel.Param itemData = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(
				(o) => { return o.iId == items[i].iId; } );

			itemInfos[i].itemObject.SetActive( true );

			// 所持数ラベル。
			itemInfos[i].posessionLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_POCESSION );

			// Tween情報を消す
			TweenColor	tween = ( itemInfos[i].posessionCount ).GetComponent<TweenColor>();
			if( null != tween )
			{
				Destroy( tween );
			}
			tween = ( itemInfos[i].posessionLabel ).GetComponent<TweenColor>();
			if( null != tween )
			{
				Destroy( tween );
			}

			int shuyo = 0;
			if( null != itemData )
			{
				shuyo = itemData.num;
			}
			itemInfos[i].posessionCount.text = shuyo.ToString();

			// An item counts as enough only when the need is above 0 and within stock. Needing 3
			// while holding 5 passes; needing 3 while holding 2, or needing 0, shows the fade and
			// the flashing labels.
			if( items[i].num > 0 && (items[i].num <= shuyo) )
			{
				// 足りている。
				( itemInfos[i].invalidFade ).gameObject.SetActive( false );

				itemInfos[i].posessionCount.color = new Color( 0.47f, 0.32f, 0.22f );
				itemInfos[i].posessionLabel.color = new Color( 0.47f, 0.32f, 0.22f );
			}
			else
			{
				// 足りない。
				( itemInfos[i].invalidFade ).gameObject.SetActive( true );

				tween = ( itemInfos[i].posessionCount ).gameObject.AddComponent<TweenColor>(); 
				tween.from = new Color( 74f/255f, 55f/255f, 0f, 1f );
				tween.to = Color.red;
				tween.duration = 1f;
				tween.style = UITweener.Style.PingPong;
				tween = ( itemInfos[i].posessionLabel ).gameObject.AddComponent<TweenColor>(); 
				tween.from = new Color( 74f/255f, 55f/255f, 0f, 1f );
				tween.to = Color.red;
				tween.duration = 1f;
				tween.style = UITweener.Style.PingPong;
			}

			// 必要数ラベル。
			itemInfos[i].needCount.text = ( "x " + items[i].num.ToString() );

			// テクスチャ。
			LoadItemTexture( itemInfos[i].itemTexture, items[i].iId );


			// 先に全 Active にしてからでないと sort できない。
			itemsTransformList.Add( itemInfos[i].itemObject.transform );
			
			// Only visible slots add width. Three items give 375, so the base moves to -187.5 and
			// the slots sit at 0, 125 and 250.
			totalWidth += itemWidth;
		}

		// 真ん中に来るように調整。
		itemsBase.gameObject.transform.localPosition = new Vector3( -( totalWidth * 0.5f ), 0f );

		// ゲームオブジェクト名でソート。
		itemsTransformList.Sort( SortByName );

		// 座標更新。
		for( int i=0; i<itemsTransformList.Count; ++i )
		{
			itemsTransformList[i].transform.localPosition = new Vector3( i * itemWidth, 0f );
		}
	}

	private static int SortByName( Transform a, Transform b )
	{
		return string.Compare( a.name, b.name );
	}

	/// <summary>
	/// Hides the texture until its image arrives; it stays hidden if the load returns null or the
	/// texture is gone by then.
	/// </summary>
	void LoadItemTexture( UITexture texture, int itemId)
	{
		texture.enabled = false;

		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(ItemModel.GetImagePath(itemId), this, (asset) =>
		{
			if (asset == null)
			{
				return;
			}

			if (null != texture)
			{
				texture.mainTexture = asset.asset as Texture2D;
				texture.enabled = true;
			}

		}, true));
	}
#endregion

#region	// UI
	/// <summary>
	/// The dialog is hidden before the callback runs, so a callback that reopens the menu is not
	/// undone afterwards.
	/// </summary>
	private void OnButtonCancel()
	{
		gameObject.SetActive( false );

		if( null != callbackComplete )
		{
			callbackComplete( false );
		}
	}

	private void OnButtonOK()
	{
		gameObject.SetActive( false );

		if( null != callbackComplete )
		{
			callbackComplete( true );
		}
	}

	private void OnButtonEvolv()
	{
		OpenHelpSecondEvolv();
	}
#endregion

	private void OpenHelpSecondEvolv()
	{
		var url = GlobalDataManager.NotificationUrl_SecondEvolvHelp;
		Singleton<NotificationManager>.I.Open(url, null);
	}

	/// <summary>
	/// The flag is set before the help opens, so the automatic help appears once per save data.
	/// </summary>
	private void OpenTutHelpSecondEvolv() 
	{
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_EVO2_FIRST))
		{
			return;
		}
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_EVO2_FIRST);
		
		OpenHelpSecondEvolv();
	}

}
