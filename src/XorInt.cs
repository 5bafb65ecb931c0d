/*
 * An int kept in memory XOR-ed with a random mask, so the plain value never sits in a field as is.
 * It reads and writes as a plain int through the implicit conversions and value.
 */
using System;

[Serializable]
public struct XorInt
{
	private static readonly Random s_Random = new Random();

	private int m_Mask;
	private int m_Value;

	public XorInt(int value)
	{
		m_Mask = s_Random.Next(int.MinValue, int.MaxValue);
		m_Value = value ^ m_Mask;
	}

	public int value
	{
		get { return m_Value ^ m_Mask; }
		set { this = new XorInt(value); }
	}

	public static implicit operator XorInt(int value)
	{
		return new XorInt(value);
	}

	public static implicit operator int(XorInt value)
	{
		return value.value;
	}

	public override string ToString()
	{
		return value.ToString();
	}
}
