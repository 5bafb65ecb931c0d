/*
 * Edits a guild search filter held in an AdvGuildSearchParams and hands it to m_OnSearch. Open
 * keeps a reference to the caller's object and shows its values, and the buttons change that same
 * object in place, so edits reach the caller even without a search. Accept type cycles with
 * wraparound, country comes from a child country picker, and the search button checks the rank and
 * level fields before sending.
 */
using System;
using UnityEngine;
using static GuildInfoModel;

/// <summary>
/// Filter values for the guild search; isActive and forJoin are stored as ints, and isActive is
/// read here as 0 or 1.
/// </summary>
public class AdvGuildSearchParams
{
	public int minLevel;
	public int maxLevel;
	public int minRank;
	public int maxRank;
	public int isActive;
	public GuildAcceptType acceptType;
	public int country;
	public int forJoin;
}

public class UI_GuildAdvancedSearch : MonoBehaviour
{
	[SerializeField]
	private GameObject m_AdvSearchObj = null;
	
	[SerializeField]
	private UILabel m_MinLevelLabel = null;
	[SerializeField]
	private UIInput m_MinLevelInput = null;
	[SerializeField]
	private UILabel m_MaxLevelLabel = null;
	[SerializeField]
	private UIInput m_MaxLevelInput = null;
	
	[SerializeField]
	private UILabel m_MinRankLabel = null;
	[SerializeField]
	private UIInput m_MinRankInput = null;
	[SerializeField]
	private UILabel m_MaxRankLabel = null;
	[SerializeField]
	private UIInput m_MaxRankInput = null;

	[SerializeField]
	private UI_Toggle m_ToggleActive = null;
	
	[SerializeField]
	private UILabel m_AcceptTypeLabel = null;
	[SerializeField]
	private UILabel m_CountryLabel = null;

	private AdvGuildSearchParams m_SearchParams;

	public Action m_OnClose;
	public Action<AdvGuildSearchParams> m_OnSearch;

	private void Awake()
	{
	}

	private void OnDestroy()
	{
		m_OnClose = null;
		m_OnSearch = null;
	}

	public void Open(AdvGuildSearchParams searchParams)
	{
		m_SearchParams = searchParams;

		 m_SearchParams.acceptType = (GuildInfoModel.GuildAcceptType)(m_SearchParams.acceptType);


		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_SearchParams.acceptType);
		
		m_MinLevelInput.value = m_SearchParams.minLevel.ToString();
		m_MaxLevelInput.value = m_SearchParams.maxLevel.ToString();
		m_MinRankInput.value = m_SearchParams.minRank.ToString();
		m_MaxRankInput.value = m_SearchParams.maxRank.ToString();

		// Only 0 and 1 change the toggle; any other isActive value leaves it as it was.
		if (m_SearchParams.isActive == 0)
		m_ToggleActive.IsValid =false;

		if(m_SearchParams.isActive == 1)
		m_ToggleActive.IsValid = true;
		
		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_SearchParams.country);
	}


	private void OnToggleActiveButton()
	{
		m_ToggleActive.IsValid = !m_ToggleActive.IsValid;

		if(m_ToggleActive.IsValid)
			m_SearchParams.isActive = 1;
		else
			m_SearchParams.isActive = 0;
	}

	private void OnAcceptTypePrevButton(GameObject buttonObj)
	{
		// Stepping back from the value 0 wraps to Private, and stepping forward from Private wraps
		// to Public, so both buttons cycle through the accept types.
		if(m_SearchParams.acceptType == 0)
			m_SearchParams.acceptType = GuildAcceptType.Private;
		else
			m_SearchParams.acceptType--;

		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_SearchParams.acceptType);
	}

	private void OnAcceptTypeNextButton(GameObject buttonObj)
	{
		if(m_SearchParams.acceptType == GuildAcceptType.Private)
			m_SearchParams.acceptType = GuildAcceptType.Public;
		else
			m_SearchParams.acceptType++;
		
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_SearchParams.acceptType);
	}

	private void OnSelectCountryButton(GameObject buttonObj)
	{

		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildSelectCountry")) as GameObject;

		obj.transform.SetParent(m_AdvSearchObj.transform);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		UI_GuildSelectCountry guildSelectCountry = obj.GetComponent<UI_GuildSelectCountry>();
		// The picker reports the chosen id through OnSelectCountryListItemButton, which stores it
		// and refreshes the label.
		guildSelectCountry.m_OnSelect = OnSelectCountryListItemButton;
		guildSelectCountry.Open();
	}


	private void OnSelectCountryListItemButton(int countryId)
	{
		m_SearchParams.country = countryId;
		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_SearchParams.country);
	}
	
	/// <summary>
	/// Checks rank min, rank max, level min and level max in that order. The first field that is
	/// not an integer shows an OK dialog and stops without calling m_OnSearch. TryParse writes
	/// straight into the shared params, and a failed parse stores 0, so with min rank 5 and an
	/// empty max rank the object holds minRank 5 and maxRank 0 when the dialog appears.
	/// </summary>
	private void OnAdvancedSearchButton(GameObject buttonObj)
	{
		//ランク上限はnullのため先に空かチェック
		if (!int.TryParse(m_MinRankLabel.text, out m_SearchParams.minRank))
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_NEED_RANK_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>
			{
			}, false);
			
			return;
		}
		
		if (!int.TryParse(m_MaxRankLabel.text, out m_SearchParams.maxRank))
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_NEED_RANK_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>
			{
			}, false);
			
			return;
		}
		
		if (!int.TryParse(m_MinLevelLabel.text, out m_SearchParams.minLevel))
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_GUILD_LEVEL_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>
			{
			}, false);
			
			return;
		}
		
		if (!int.TryParse(m_MaxLevelLabel.text, out m_SearchParams.maxLevel))
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_GUILD_LEVEL_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>
			{
			}, false);
			
			return;
		}

		// The toggle state is copied again here so isActive matches the screen when the search is
		// sent.
		if(m_ToggleActive.IsValid == false)
		{
			m_SearchParams.isActive = 0;
		}
		else
		{
			m_SearchParams.isActive = 1;
		}

		m_OnSearch(m_SearchParams);
	}

	private void OnResetButton(GameObject buttonObj)
	{

		// Restores the defaults (levels and ranks 1 to 100, inactive, Public, country 0) and
		// reuses Open to refresh every label and input.
		m_SearchParams.minLevel = 1;
		m_SearchParams.maxLevel = 100;
		m_SearchParams.minRank = 1;
		m_SearchParams.maxRank = 100;
		m_SearchParams.isActive = 0;
		m_SearchParams.acceptType = GuildInfoModel.GuildAcceptType.Public;
		m_SearchParams.country = 0;

		Open(m_SearchParams);
	}

	private void OnBackButton()
	{

		m_OnClose();
	}

	public void Close()
	{
	}
}
