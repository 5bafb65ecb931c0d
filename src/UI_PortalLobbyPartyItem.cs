/*
 * Adds party member icons to the lobby player entry. After the base setup it takes every unit
 * after the first from the client's UnitParams and rebuilds the icons only when that list changed.
 * A change means a different length, or any UcId that differs at the same position from the last
 * list shown. Each icon is a UI_UnitListItem from the prefab, placed in the matching
 * partySubMembers slot.
 */
using UnityEngine;
using System.Linq;

public class UI_PortalLobbyPartyItem : UI_PortalLobbyPlayerItem
{
	#region serialize member
	[SerializeField]
	private GameObject[] partySubMembers;
	#endregion serialize member

	private UI_UnitListItem[] subMembers;
	private UnitModel.Param[] prevMembers;

	public override void Setup(CoopManager.ClientInfo info)
	{
		base.Setup(info);

		UnitModel.Param[] members = info.UnitParams.Skip(1).ToArray();

		// The first call, or any change in length, skips the check and rebuilds. For example, a
		// previous list of A,B and a new one of A,C rebuilds, while A,B again returns early.
		if(members != null && prevMembers != null && members.Length == prevMembers.Length)
		{
			//更新不要判定.
			bool isChange = false;
			for (int i=0; i < members.Length; i++)
			{
				if(members[i].UcId != prevMembers[i].UcId)
				{
					isChange = true;
					break;
				}
			}
			if(!isChange)
			{
				return ;
			}
		}

		ShowSubMembers(members);
		prevMembers = members;
	}

	private void ShowSubMembers(UnitModel.Param[] units)
	{
		if(subMembers != null)
		{
			foreach(var unit in subMembers)
			{
				// Old icons are destroyed before new ones are made, so a slot never holds two.
				Destroy(unit.gameObject);
			}
		}

		subMembers = new UI_UnitListItem[units.Length];
		for (int i = 0; i < units.Length; i++)
		{
			// partySubMembers needs at least as many slots as there are members, since icon i goes
			// into slot i.
			var member = GenerateIcon(units[i], partySubMembers[i].transform);
			subMembers[i] = member;
		}
	}

	private UI_UnitListItem GenerateIcon(UnitModel.Param unit, Transform parent)
	{
		GameObject itemObj = (Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject);
		//transform
		itemObj.transform.parent = parent;
		// Icons are drawn at three quarters size and centred on their slot.
		itemObj.transform.localScale = Vector3.one * 0.75f;
		itemObj.transform.localPosition = Vector3.zero;
		//setup ui info
		UI_UnitListItem item = itemObj.GetComponent<UI_UnitListItem>();
		item.Open(
			unit, UI_UnitListItem.ParamShowType.None, false, false, 0
		);
		return item;
	}
}
