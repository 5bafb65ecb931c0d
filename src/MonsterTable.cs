/*
 * Rebuilds a static table of monster stats, keyed by monster id, from the monsters of one
 * generated quest. Setup empties the table, then copies each quest monster's same-named public
 * fields or properties into a new Data by reflection. It then sets the four values whose source
 * names differ and collects the skill slots. Readers see the table only after Setup, and each call
 * replaces it wholesale.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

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
			// Each field takes the monster's field or property of its name; the four below are named otherwise.
			foreach (FieldInfo field in typeof(Data).GetFields())
			{
				// A public field of the same name wins over a property; a name found in neither
				// leaves the Data default, and a value of another type makes SetValue throw.
				FieldInfo sourceField = typeof(QuestGenerateModel.Monster).GetField(field.Name);
				PropertyInfo sourceProperty = typeof(QuestGenerateModel.Monster).GetProperty(field.Name);
				if (sourceField != null)
				{
					field.SetValue(data, sourceField.GetValue(monster));
				}
				else if (sourceProperty != null)
				{
					field.SetValue(data, sourceProperty.GetValue(monster, null));
				}
			}
			// These are set after the loop, so they always come from their own source members.
			data.monsterId = monster.id;
			data.monsterName = monster.name;
			data.sensorRadius = monster.range;
			data.sensorAngle = monster.angle;
			int[] skillIds = { monster.skillId1, monster.skillId2, monster.skillId3, monster.skillId4, monster.skillId5, monster.skillId6,
				monster.skillId7, monster.skillId8, monster.skillId9, monster.skillId10, monster.skillId11, monster.skillId12 };
			// Zero slots are skipped, so slots 101, 0, 205 give skills [101, 205].
			foreach (int skillId in skillIds)
			{
				if (skillId != 0)
				{
					data.skills.Add(skillId);
				}
			}
			// A repeated monster id keeps the last monster's data.
			Datas[data.monsterId] = data;
		}
	}
}
