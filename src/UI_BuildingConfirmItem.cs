using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// UI_BuildingConfirmItem.
/// </summary>
public class UI_BuildingConfirmItem : MonoBehaviour
{
	/// <summary>
	/// The item base.
	/// </summary>
	[SerializeField] private GameObject itemBase = null;

	/// <summary>
	/// The item object.
	/// </summary>
	[SerializeField] private List<ItemObject> itemObject = null;

	/// <summary>
	/// The title label.
	/// </summary>
	[SerializeField] private UILabel titleLabel = null;

	/// <summary>
	/// Is valid whether it can be constructed.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	public bool IsValid(BuildingModel.Param data, BuildingModel.BuildingInfo info)
	{
		// An empty list or a zero total hides the whole section, and GetHeight then returns 0, so
		// posY is left unchanged.
		int count = 0;
		foreach (var itemInfo in info.itemInfo)
		{
			count += itemInfo.num;
		}

		return (0 < count);
	}

	/// <summary>
	/// Setup the specified posY, data and info.
	/// </summary>
	/// <param name="posY">Position y.</param>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info)
	{
		if( false == IsValid( data, info ) )
		{
			gameObject.SetActive( false );
			return;
		}
		else
		{
			gameObject.SetActive( true );
		}

		Vector3 vec = transform.localPosition;
		vec.y = posY;
		transform.localPosition = vec;

		posY -= GetHeight(data, info);

		// Hide every slot first. Only the slots the next loop fills become active, and only active
		// slots are placed by the layout loop.
		foreach (var item in itemObject)
		{
			item.BaseObject.gameObject.SetActive(false);
		}

		int index = 0;
		foreach (var itemInfo in info.itemInfo)
		{
			// Required items beyond the number of slots are skipped and not shown.
			if( index >= itemObject.Count )
			{
				continue;
			}
			var stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( o => o.iId == itemInfo.iId );
			// The slot counts as satisfied only when stock holds at least the required number.
			LoadItemTexture(itemObject[index], itemInfo, (stockItem != null)?(stockItem.num >= itemInfo.num):(false));
			index++;
		}

		// Each active slot is 120 wide, and a 5 gap is added before every slot but the first. Slots
		// fill from index 0, so three items give slot x positions of 0, 125 and 250, and a final x
		// of 370.
		float x = 0.0f;
		for( int i = 0; i < itemObject.Count; i++ )
		{
			if (NGUITools.GetActive(itemObject[i].BaseObject.gameObject) == false)
			{
				continue;
			}

			if (i != 0)
			{
				x += 5.0f;
			}
			itemObject[i].BaseObject.transform.localPosition = new Vector3(x, 0.0f);

			x += 120.0f;
		}

		vec = titleLabel.transform.localPosition;
		// Centres the title over the row. For example, x 370 and a title width of 100 give 135.
		vec.x = x * 0.5f - titleLabel.width * 0.5f;
		titleLabel.transform.localPosition = vec;

		vec = itemBase.gameObject.transform.localPosition;
		// Shifting the base left by half the row width (-185 for 370) centres the row on this
		// object.
		vec.x = -(x * 0.5f);
		itemBase.gameObject.transform.localPosition = vec;
	}

	/// <summary>
	/// Loads the item texture.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="itemInfo">Item info.</param>
	/// <param name="isValid">Whether the is valid flag is set.</param>
	private void LoadItemTexture( ItemObject item, BuildingModel.ItemInfo itemInfo, bool isValid = false )
	{
		// Cleared so that a reused slot does not show the previous item's image while the new one
		// loads.
		item.ItemTexture.mainTexture = null;
		
		if( null == itemInfo )
		{
			item.BaseObject.gameObject.SetActive( false );
			return;
		}
		var stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( o => o.iId == itemInfo.iId );

		item.BaseObject.gameObject.SetActive( true );
		item.ItemValueLabel.text = "x" + itemInfo.num.ToString();

		item.ProsessiondLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_POCESSION );
		item.ProsessiondValueLabel.text = ( stockItem != null )?(stockItem.num.ToString()):(0.ToString());

		TweenColor valueColor = item.ProsessiondValueLabel.gameObject.GetComponent<TweenColor>();
		TweenColor labelColor = item.ProsessiondLabel.gameObject.GetComponent<TweenColor>();
		// One colour serves both as the normal text colour and as the start of the shortage tween.
		Color baseColor = new Color(0.2901961f, 0.21568628f, 0.0f, 1.0f);

		if (true == isValid)
		{
			if (null != valueColor)
			{
				// Removing the tween stops any flashing left over from an earlier shortage; the
				// colour is then reset by hand.
				Destroy(valueColor);
			}
			item.ProsessiondValueLabel.color = baseColor;

			if (null != labelColor)
			{
				Destroy(labelColor);
			}
			item.ProsessiondLabel.color = baseColor;

			item.ItemTexture.color = Color.white;
		}
		else
		{
			// An existing tween is reused, so repeated Setup calls do not stack components. It
			// cycles between the base colour and red every second.
			if (null == valueColor)
			{
				valueColor = item.ProsessiondValueLabel.gameObject.AddComponent<TweenColor>();
			}
			valueColor.from = baseColor;
			valueColor.to = Color.red;
			valueColor.style = UITweener.Style.PingPong;
			valueColor.duration = 1.0f;

			if (null == labelColor)
			{
				labelColor = item.ProsessiondLabel.gameObject.AddComponent<TweenColor>();
			}
			labelColor.from = baseColor;
			labelColor.to = Color.red;
			labelColor.style = UITweener.Style.PingPong;
			labelColor.duration = 1.0f;

			item.ItemTexture.color = Color.gray;
		}


		// The image stays hidden until it arrives, and also stays hidden if loading fails.
		item.ItemTexture.gameObject.SetActive(false);
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync( ItemModel.GetImagePath( itemInfo.iId ), this, (asset) =>
		{
			if (asset == null) { return; } // LoadErrorでコールされる場合がある
			{
				if(item != null)
				{
					item.ItemTexture.mainTexture = ( asset.asset as Texture2D );
					item.ItemTexture.gameObject.SetActive(true);
				}
			}
		}
		));
	}

	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <returns>The height.</returns>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		if( false == IsValid( data, info ) ) return 0;
		// Fixed section height whenever any item is required.
		return 205;
	}

	/// <summary>
	/// Item object.
	/// </summary>
	[System.Serializable]
	public class ItemObject
	{
		public GameObject BaseObject;
		public UITexture ItemTexture;
		public UILabel ItemValueLabel;
		public UILabel ProsessiondLabel;
		public UILabel ProsessiondValueLabel;
	}
}
