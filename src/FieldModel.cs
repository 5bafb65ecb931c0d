using UnityEngine;

/// <summary>
/// フィールドモデル. The ground of a stage: it carries the attribute table of the stage's map chip
/// (AssetModel.FieldTable), one colour a square metre, that tells what the ground does where a
/// character stands (slippery, poison, ...). A line of the table is one row along x, its cells are
/// RRGGBBAA in hex, separated by commas; the first line is the row at z = 0 of the field's origin.
/// </summary>
public class FieldModel : MonoBehaviour
{
	private Color32[][] attributes = new Color32[0][];

	public void Setup(TextAsset table)
	{
		if (table == null || string.IsNullOrEmpty(table.text))
		{
			attributes = new Color32[0][];
			return;
		}
		string[] lines = table.text.Replace("\r", string.Empty).Split('\n');
		attributes = new Color32[lines.Length][];
		for (int z = 0; z < lines.Length; ++z)
		{
			string[] cells = lines[z].Split(',');
			attributes[z] = new Color32[cells.Length];
			for (int x = 0; x < cells.Length; ++x)
			{
				uint value;
				if (uint.TryParse(cells[x].Trim(), System.Globalization.NumberStyles.HexNumber, null, out value))
				{
					attributes[z][x] = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
				}
			}
		}
	}

	/// <summary>
	/// 地面の属性. Outside the table the ground has no attribute (all zero).
	/// </summary>
	public Color32 GetAttributeColor(float x, float z)
	{
		Vector3 local = transform.InverseTransformPoint(new Vector3(x, 0f, z));
		int row = Mathf.FloorToInt(local.z);
		int column = Mathf.FloorToInt(local.x);
		if (row < 0 || row >= attributes.Length || column < 0 || column >= attributes[row].Length)
		{
			return new Color32(0, 0, 0, 0);
		}
		return attributes[row][column];
	}
}
