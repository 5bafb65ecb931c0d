using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 探索の依頼者コメント
/// Shows how well the deck suits the explore as up to five notes, from the deck's explore points,
/// with the requester and the recommendation text.
/// </summary>
public class UI_ExploreComment : MonoBehaviour
{
	// 音符1つ分の探索ポイント
	private const float OnpuPoint = 100f;
	private const int OnpuMax = 5;

	[SerializeField]
	private List<UISprite> m_OnpuList;
	[SerializeField]
	private UILabel m_LabelRequester;
	[SerializeField]
	private UILabel m_LabelComment;

	/// <summary>
	/// 音符の数. One note for every OnpuPoint points, at most OnpuMax.
	/// </summary>
	public static int GetOnpuNum(float explorePointSum)
	{
		return Mathf.Clamp((int)(explorePointSum / OnpuPoint), 0, OnpuMax);
	}

	public void UpdateComment(ExploreModel.Param explore, UserExploreModel.Param userExplore)
	{
		bool isShow = explore != null;
		m_LabelRequester.text = isShow ? explore.requester : string.Empty;
		m_LabelComment.text = isShow ? explore.recoText : string.Empty;

		int onpuNum = 0;
		if (isShow && userExplore != null)
		{
			var units = userExplore.deck.units.Where(u => u != null && u.Card != null);
			onpuNum = GetOnpuNum(UI_Explore.GetExplorePointSum(units, explore));
		}
		for (int i = 0; i < m_OnpuList.Count; i++)
		{
			m_OnpuList[i].gameObject.SetActive(i < onpuNum);
		}
	}
}
