/*
 * Holds a world record with an id, a name and its areas, plus a static request path and helpers
 * that build area image paths from an area id.
 */
using System;
using System.Collections.Generic;

public class WorldModel : BaseModel
{
	[Serializable]
	public class Param
	{
		/// <summary>
		/// worldId reads and writes this same field, which stays -1 until set.
		/// </summary>
		public int id = -1;
		public string name = string.Empty;
		public List<AreaModel.Param> areas = new List<AreaModel.Param>();
		public Param()
		{
		}
		public int worldId
		{
			get { return this.id; }
			set { this.id = value; }
		}
	}
	public WorldModel.Param result;
	public static string URL = "ajax/area/list";
	
	public static string GetImageAreaPath(int areaId)
	{
		// D3 pads to three digits, e.g. area 7 gives World/area_007.png; ids above 999 print in
		// full.
		return string.Format("World/area_{0:D3}.png", areaId);
	}
	
	public static string GetImageAreaNamePath(int areaId)
	{
		return string.Format("World/areaname_{0:D3}.png", areaId);
	}
}
