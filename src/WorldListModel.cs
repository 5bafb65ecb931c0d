/*
 * Pairs the world-list request path with a serializable result holding an empty-initialized list
 * of world entries.
 */
using System;
using System.Collections.Generic;

public class WorldListModel : BaseModel {

	public static string URL = "ajax/world/list";
		
	[Serializable]
	public class Param {
		public List<WorldModel.Param> worlds = new List<WorldModel.Param>();
	}

	public WorldListModel.Param @result = new WorldListModel.Param(); 
	public WorldListModel() {}
}
