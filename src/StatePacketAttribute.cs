using System;

/// <summary>
/// Pairs a state packet class with the state it carries and the converter between the two.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class StatePacketAttribute : Attribute
{
	public Type StateType { get; private set; }

	public Type ConverterType { get; private set; }

	public StatePacketAttribute(Type stateType, Type converterType)
	{
		StateType = stateType;
		ConverterType = converterType;
	}
}
