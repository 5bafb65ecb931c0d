using UnityEngine;

/// <summary>
/// UI_BuildingConfirmButton.
/// </summary>
public class UI_BuildingConfirmButton : MonoBehaviour
{
	/// <summary>
	/// The enable button.
	/// </summary>
	[SerializeField] private UIButton enableBuildButton = null;

	/// <summary>
	/// The disable button.
	/// </summary>
	[SerializeField] private UIButton disableBuildButton = null;

	/// <summary>
	/// The enable level up button.
	/// </summary>
	[SerializeField] private UIButton enableLvupButton = null;

	/// <summary>
	/// The disable level up button.
	/// </summary>
	[SerializeField] private UIButton disableLvupButton = null;


	/// <summary>
	/// The back button.
	/// </summary>
	[SerializeField] private UIButton backButton = null;

	/// <summary>
	/// The warning message.
	/// </summary>
	private string warningMessage = null;

	/// <summary>
	/// Setup the specified posY, data, info and bUpgrade.
	/// </summary>
	/// <param name="posY">Position y.</param>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	/// <param name="bUpgrade">Whether the upgrade flag.</param>
	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool bUpgrade )
	{
		TownMasterModel.Buildable current = Singleton<TownManager>.I.GetActiveBuildableInfo( data.bId );
		TownMasterModel.Buildable next = Singleton<TownManager>.I.GetNextBuildableInfo( data.bId );

		// canProceed stays true only if every check below passes. Each failing check overwrites
		// warningMessage, so the last failing one decides what the dialog says.
		bool canProceed = true;

		// 新規作成時には軍団レベルチェック
		if( bUpgrade == false )
		{
			// 必要な軍団レベルをチェック
			if (current.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
			{
				warningMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG), current.level);
				canProceed = false;
			}

			// 施設の最大数をチェック
			if (current.bNum <= Singleton<TownManager>.I.GetBuildingCount(data.bId))
			{
				warningMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_MAX_CONSTRUCTION);
				canProceed = false;
			}
		}

		// 選択中の施設の最大レベルをチェック
		if( current.bLevel < info.bLevel )
		{
			// Needing a higher level than the current limit: if the next tier needs the same
			// player level, no higher tier exists; otherwise the message names the level the next
			// tier needs.
			if (current.level == next.level)
			{
				warningMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_MAX_LEVEL);
			}
			else
			{
				warningMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG), next.level);
			}

			canProceed = false;
		}

		// 必要なゴールドをチェック
		if (info.money > Singleton<GlobalDataManager>.I.m_Player.status.gold)
		{
			warningMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GOLD_SHORTAGE);
			canProceed = false;
		}

		// 必要なアイテムチェック
		foreach (var itemInfo in info.itemInfo)
		{
			var stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( o => o.iId == itemInfo.iId );
			// A missing stock entry counts as holding none.
			if( stockItem == null || itemInfo.num > stockItem.num )
			{
				warningMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE));
				canProceed = false;
			}
		}

		// Hide all five buttons first so exactly one confirm button ends up visible, plus the back
		// button when building.
		enableBuildButton.gameObject.SetActive( false );
		disableBuildButton.gameObject.SetActive( false );
		enableLvupButton.gameObject.SetActive( false );
		disableLvupButton.gameObject.SetActive( false );
		backButton.gameObject.SetActive( false );

		if (bUpgrade == true)
		{
			if( canProceed == true)
			{
				enableLvupButton.gameObject.SetActive( true );
			}
			else
			{
				disableLvupButton.gameObject.SetActive( true );
			}
		}
		else
		{
			if( canProceed == true)
			{
				enableBuildButton.gameObject.SetActive( true );
			}
			else
			{
				disableBuildButton.gameObject.SetActive( true );
			}

			// The back button is shown only for new construction, not for upgrades.
			backButton.gameObject.SetActive( true );
		}

		Vector3 vec = transform.localPosition;
		// Worked example: posY 500 puts the buttons at y 400, and posY then drops by the fixed 110
		// to 390.
		vec.y = posY - 100.0f;
		transform.localPosition = vec;

		posY -= GetHeight( data, info );
	}

	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <returns>The height.</returns>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		return 110;
	}

	/// <summary>
	/// Raises the button warning event.
	/// </summary>
	private void OnButtonWarning()
	{
		// Shows the message left by the last failing check in Setup.
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, warningMessage , null );
	}
}
