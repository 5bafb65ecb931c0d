using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 順番に呼ばれるアクション: a method name and the type of each of its arguments ("int",
/// "float", "bool", "string", "Vector3" or "EffectId").
/// </summary>
[System.Serializable]
public class OrderingAction
{
	public const string EffectIdType = "EffectId";

	public string name = string.Empty;
	public List<string> Args = new List<string>();

	/// <summary>
	/// The text of argument index as a value of its type; a Vector3 is written "x,y,z".
	/// </summary>
	public object Parse(int index, string text)
	{
		string type = Args[index];
		text = text ?? string.Empty;
		switch (type)
		{
		case "int":
		case EffectIdType:
			int intValue;
			int.TryParse(text, out intValue);
			return intValue;
		case "float":
			float floatValue;
			float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatValue);
			return floatValue;
		case "bool":
			return text == "1" || text.ToLower() == "true";
		case "Vector3":
			string[] parts = text.Split(',');
			Vector3 vector = Vector3.zero;
			for (int i = 0; i < 3 && i < parts.Length; ++i)
			{
				float part;
				float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out part);
				vector[i] = part;
			}
			return vector;
		default:
			return text;
		}
	}
}
