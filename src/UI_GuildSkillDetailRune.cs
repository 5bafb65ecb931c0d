/*
 * Shows one required item of a guild skill: its image, a completion mark, a select button, and two
 * sliders that compare the stocked and pending amounts with the cost. UpdateView stores the cost
 * and stock entries, starts an async image load and a looping alpha tween, then resets the pending
 * count to zero. UpdateItemNum redraws the counts when the owner changes the pending amount. A tap
 * reports this rune and its item id through m_OnSelect.
 */
using UnityEngine;
using System;

/// <summary>
/// ギルド　スキル詳細　ルーンパネル
/// </summary>
public class UI_GuildSkillDetailRune : MonoBehaviour {
	[SerializeField]
	UISprite m_ItemImage;
	[SerializeField]
	public UITexture m_ItemImageTexture;
	[SerializeField]
	UISprite m_CompleteImage;
	[SerializeField]
	UISprite m_SelectImage;
	[SerializeField]
	UILabel m_UseItemNumLabel;
	[SerializeField]
	UILabel m_CostItemNumLabel;
	[SerializeField]
	UISlider m_ValueSlider;
	[SerializeField]
	UISlider m_IncreaseSlider;
	[SerializeField]
	UISprite m_IncreaseForeground;
	[SerializeField]
 	UISprite m_SelectButton;

	/// <summary>
	/// Read by the owning panel to match this rune to its parameter by iId.
	/// </summary>
	public ItemModel.Param m_ItemCost;
	private ItemModel.Param m_StockedItem;
	public Action<UI_GuildSkillDetailRune, int> m_OnSelect;

	void Start () {

	}
	
	void Update () {
	}

	/// <summary>
	/// 表示更新
	/// </summary>
	/// <param name="itemCost">必要アイテム</param>
	/// <param name="stockedItem">ストックしているアイテム</param>
	/// <param name="canOpen">開けられるか</param>
	public void UpdateView(ItemModel.Param itemCost, ItemModel.Param stockedItem, bool canOpen) {
		m_ItemCost = itemCost;
		m_StockedItem = stockedItem;
		// 画像更新
		m_ItemImageTexture.mainTexture = null;
		m_ItemImageTexture.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(itemCost.GetImagePath(), this,
		(asset) => {
			// The load finishes later, so the texture is checked before use.
			if (m_ItemImageTexture != null) {
				m_ItemImageTexture.mainTexture = asset.asset as Texture2D;
				m_ItemImageTexture.gameObject.SetActive(true);
			}
		});

		int stockedItemNum = stockedItem != null ? stockedItem.num : 0;
		// Complete only when the stock equals the cost exactly; a complete item hides its select
		// button whatever canOpen is.
		bool isComplete = stockedItemNum == itemCost.num;
		if (isComplete) {
			m_CompleteImage.gameObject.SetActive(true);
			m_SelectButton.gameObject.SetActive(false);
		}
		else {
			m_CompleteImage.gameObject.SetActive(false);
			m_SelectButton.gameObject.SetActive(canOpen);
		}

		// Stops the earlier tween by name so repeated UpdateView calls do not stack loops; each
		// second the value runs from 0.7 to 1 into OnUpdateColor.
		iTween.StopByName(gameObject, "IncreaseAlpha");
		iTween.ValueTo(gameObject, iTween.Hash("name", "IncreaseAlpha", "from", 0.7f, "to", 1.0f, "onupdate", "OnUpdateColor", "time", 1f, "looptype", iTween.LoopType.loop));

		UpdateItemNum(0);
		SetSelectImageActive(false);
	}

	public void SetSelectImageActive(bool isActive) {
		m_SelectImage.gameObject.SetActive(isActive);
	}

	public void UpdateItemNum(int useItemNum) {
		int stockedItemNum = m_StockedItem != null ? m_StockedItem.num : 0;
		// Shows stocked plus pending: 2 stocked, 3 pending and a cost of 10 give "5", a value
		// slider of 0.2 and an increase slider of 0.5.
		m_UseItemNumLabel.text = (stockedItemNum + useItemNum).ToString();
		m_CostItemNumLabel.text = m_ItemCost.num.ToString();
		if(0 < useItemNum){
			m_UseItemNumLabel.color = new Color(0f, 150f / 255f, 240f / 255f);
		}
		else{
			m_UseItemNumLabel.color = new Color(112f / 255f, 82f / 255f, 40f / 255f);
		}
		m_ValueSlider.value = (float)stockedItemNum / (float)m_ItemCost.num;
		m_IncreaseSlider.value = (float)(stockedItemNum + useItemNum) / (float)m_ItemCost.num;
	}

	private void OnUpdateColor(float value) {
		var col = m_IncreaseForeground.color;
		m_IncreaseForeground.color = new Color(col.r, col.g, col.b, value);
	}

	/// <summary>
	/// 画像を押された
	/// </summary>
	private void OnSelectButtonClick() {
		if (m_OnSelect != null) {
			m_OnSelect(this, m_ItemCost.iId);
		}
	}
}
