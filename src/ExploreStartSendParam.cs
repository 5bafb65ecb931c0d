/*
 * Builds the request that starts an explore: dn, the explore id, and four unit slots that SetUeids
 * fills from the hand units according to each unit's order.
 */
using System.Collections.Generic;


public class ExploreStartSendParam
{
	public int dn;
	public int exId;
	public string ueid0 = (-1).ToString();
	public string ueid1 = (-1).ToString();
	public string ueid2 = (-1).ToString();
	public string ueid3 = (-1).ToString();


	public void SetUeids(List<UnitModel.Param> handUnits)
	{
		foreach (var unit in handUnits)
		{
			// Orders outside 0 to 3 are skipped, and slots with no matching unit keep their
			// default of -1 as a string. If two units share an order, the later one in the list
			// wins.
			if (unit.order == 0)      { ueid0 = unit.ueId;}
			else if (unit.order == 1) { ueid1 = unit.ueId;}
			else if (unit.order == 2) { ueid2 = unit.ueId;}
			else if (unit.order == 3) { ueid3 = unit.ueId;}
		}//for
	}//SetUeids
}
