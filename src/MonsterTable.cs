using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// モンスターテーブル. Built from the monsters of the generated quest; skills holds the nonzero
/// skill ids in slot order.
/// </summary>
public class MonsterTable
{
	public class Data
	{
		public int monsterId;
		public string monsterName;
		public int fireBlock;
		public int waterBlock;
		public int thunderBlock;
		public int darkBlock;
		public int lightBlock;
		public int slashBlock;
		public int beatBlock;
		public int stabBlock;
		public int magicBlock;
		public float sensorRadius;
		public float sensorAngle;
		public float speed;
		public int knockBack1;
		public int knockBack2;
		public int knockBack3;
		public int faint;
		public int flame;
		public int slow;
		public int shock;
		public int poison;
		public int dark;
		public int freeze;
		public int sleep;
		public int modelId;
		public float height;
		public int shaderType;
		public int skillBlock;
		public int race;
		public int race2;
		public int race3;
		public List<int> skills = new List<int>();
	}

	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	public static void Setup(QuestGenerateModel.Param quest)
	{
		Datas.Clear();
		foreach (QuestGenerateModel.Monster monster in quest.monsters)
		{
			Data data = new Data();
			data.monsterId = monster.id;
			data.monsterName = monster.name;
			data.fireBlock = monster.fireBlock;
			data.waterBlock = monster.waterBlock;
			data.thunderBlock = monster.thunderBlock;
			data.darkBlock = monster.darkBlock;
			data.lightBlock = monster.lightBlock;
			data.slashBlock = monster.slashBlock;
			data.beatBlock = monster.beatBlock;
			data.stabBlock = monster.stabBlock;
			data.magicBlock = monster.magicBlock;
			data.sensorRadius = monster.range;
			data.sensorAngle = monster.angle;
			data.speed = monster.speed;
			data.knockBack1 = monster.knockBack1;
			data.knockBack2 = monster.knockBack2;
			data.knockBack3 = monster.knockBack3;
			data.faint = monster.faint;
			data.flame = monster.flame;
			data.slow = monster.slow;
			data.shock = monster.shock;
			data.poison = monster.poison;
			data.dark = monster.dark;
			data.freeze = monster.freeze;
			data.sleep = monster.sleep;
			data.modelId = monster.modelId;
			data.height = monster.height;
			data.shaderType = monster.shaderType;
			data.skillBlock = monster.skillBlock;
			data.race = monster.race;
			data.race2 = monster.race2;
			data.race3 = monster.race3;
			int[] skillIds = { monster.skillId1, monster.skillId2, monster.skillId3, monster.skillId4, monster.skillId5, monster.skillId6,
				monster.skillId7, monster.skillId8, monster.skillId9, monster.skillId10, monster.skillId11, monster.skillId12 };
			foreach (int skillId in skillIds)
			{
				if (skillId != 0)
				{
					data.skills.Add(skillId);
				}
			}
			Datas[data.monsterId] = data;
		}
	}
}
