/*
 * Holds the race killer master data. result lists target groups, each pairing a groupId with race
 * and ratio entries, and Param.path holds the request path.
 */
using System.Collections.Generic;

public class RaceKillerMasterModel : BaseModel
{
	public class Param
	{
		public List<TargetGroup> groups = new List<TargetGroup>();
		public Param() { }
		public static string path = "ajax/racekiller/master";
	}

	public Param result = new Param();

	public class TargetGroup
	{
		public int groupId;
		public List<RaceParam> raceParams = new List<RaceParam>();
	}

	public class RaceParam
	{
		public int race;
		public int ratio;
	}
}
