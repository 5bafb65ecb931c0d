/*
 * Fills the confirmation comment with either the first reason the build or upgrade is blocked or a
 * confirm prompt, and reports whether it may go ahead. Setup first places the object 6 below posY
 * and lowers posY by the label height plus 16, and only then sets the text. The checks run in a
 * fixed order. For a new building, it checks the brigade level and then the building count; for
 * both cases, it then checks the level cap, gold, crystal and items. The first failing check sets
 * the label and returns false.
 */
using UnityEngine;

/// <summary>
/// UI_BuildingConfirmComment.
/// </summary>
public class UI_BuildingConfirmComment : MonoBehaviour
{
	[SerializeField] private UILabel commentLabel = null;

	/// <summary>
	/// Setup the specified y, data and info.
	/// </summary>
	/// <param name="posY">Position y.</param>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	public bool Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool bUpgrade)
	{
		TownMasterModel.Buildable current = Singleton<TownManager>.I.GetActiveBuildableInfo( data.bId );
		TownMasterModel.Buildable next = Singleton<TownManager>.I.GetNextBuildableInfo( data.bId );

		Vector3 vec = transform.localPosition;
		vec.y = posY - 6.0f;
		transform.localPosition = vec;

		// Example: with posY at 0 and a label 40 high, the object sits at -6 and posY ends at -56
		// (40 plus the 10 from GetHeight, plus this 6).
		posY -= (GetHeight( data, info ) + 6);

		// 新規作成時には軍団レベルチェック
		if( bUpgrade == false )
		{
			// 必要な軍団レベルをチェック
			if (current.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
			{
				commentLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG), current.level);
				return false;
			}

			// 施設の最大数をチェック
			if (current.bNum <= Singleton<TownManager>.I.GetBuildingCount(data.bId))
			{
				commentLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_MAX_CONSTRUCTION);
				return false;
			}
		}

		// Runs for both new buildings and upgrades. If the next tier needs the same level as the
		// current one, the label says the maximum level is reached. Otherwise it names the brigade
		// level the next tier needs.
		if( current.bLevel < info.bLevel )
		{
			if (current.level == next.level)
			{
				commentLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_MAX_LEVEL);
			}
			else
			{
				commentLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG), next.level);
			}

			return false;
		}

		if (info.money > Singleton<GlobalDataManager>.I.m_Player.status.gold)
		{
			commentLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GOLD_SHORTAGE);
			return false;
		}

		// A crystal shortage shows its message and returns false, and the item checks below
		// are not reached.
		if( info.crystal > Singleton<GlobalDataManager>.I.m_Player.status.crystal )
		{
			commentLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_CRYSTAL_SHORTAGE );
			return false;
		}

		// Each required item must be in stock with at least the needed count. An item with no
		// stock entry counts as a shortage.
		foreach (var itemInfo in info.itemInfo)
		{
			var stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( o => o.iId == itemInfo.iId );
			if( stockItem == null || itemInfo.num > stockItem.num )
			{
				commentLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE));
				return false;
			}
		}

		// Reached only when every check has passed, so the label becomes a prompt to confirm the
		// level-up or the construction.
		if (bUpgrade == true)
		{
			commentLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_LVUP_CONFIRM);
		}
		else
		{
			commentLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CONSTRUCT_CONFIRM);
		}

		return true;
	}

	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <returns>The height.</returns>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		// The cast drops the fraction of the label height before the 10 margin is added.
		return (int)this.commentLabel.localSize.y + 10;
	}
}
