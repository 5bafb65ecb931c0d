/*
 * A float kept in memory with its bits XOR-ed with a random mask, so the plain value never sits
 * in a field as is. It reads and writes as a plain float through the implicit conversions.
 */
using System;

[Serializable]
public struct XorFloat
{
	private static readonly Random s_Random = new Random();

	private int m_Mask;
	private int m_Value;

	public XorFloat(float value)
	{
		m_Mask = s_Random.Next(int.MinValue, int.MaxValue);
		m_Value = BitConverter.SingleToInt32Bits(value) ^ m_Mask;
	}

	public float value
	{
		get { return BitConverter.Int32BitsToSingle(m_Value ^ m_Mask); }
		set { this = new XorFloat(value); }
	}

	public static implicit operator XorFloat(float value)
	{
		return new XorFloat(value);
	}

	public static implicit operator float(XorFloat value)
	{
		return value.value;
	}

	public override string ToString()
	{
		return value.ToString();
	}
}
