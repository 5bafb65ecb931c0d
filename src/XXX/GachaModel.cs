/*
 * Decodes a list of gacha results, each holding a character's name, skill, evolution, rank, level,
 * HP, attack, type and id.
 */
using System.Collections.Generic;
using XXX;

namespace XXX
{
	public class GachaModel : BaseModel
	{
		public List<GachaInfo> gacha_info;
	}

	public class GachaInfo
	{
		public string chara_name;
		public string skill;
		public int evolution;
		public int rank;
		public int level;
		public int hp;
		public int attack;
		public int chara_type;
		public int chara_id;
	}
}
