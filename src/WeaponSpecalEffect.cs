/*
 * Holds a weapon special-effect record with an id, name, list of float values, description and
 * integer effect type, kept in a private param field.
 */
using System.Collections.Generic;

public class WeaponSpecalEffect : BaseModel
{
	public class Param
	{
		public int id;
		public string name = string.Empty;
		public List<float> values = new List<float>();
		public string description = string.Empty;
		public int effect_type;
		public Param()
		{
		}
	}
	private WeaponSpecalEffect.Param param;

}
