using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// ステート同期Packetの基底. The StatePacket attributes on the packet classes tell which state each
/// one carries and which converter turns the one into the other.
/// </summary>
public class Coop_Model_StatePacket : Coop_Model_Base
{
	private static Dictionary<Type, IStatePacketConverter> s_ConverterByState;

	private static Dictionary<Type, IStatePacketConverter> s_ConverterByPacket;

	private static void SetupConverters()
	{
		if (s_ConverterByState != null)
		{
			return;
		}
		s_ConverterByState = new Dictionary<Type, IStatePacketConverter>();
		s_ConverterByPacket = new Dictionary<Type, IStatePacketConverter>();
		foreach (Type type in typeof(Coop_Model_StatePacket).Assembly.GetTypes())
		{
			StatePacketAttribute attribute = type.GetCustomAttribute<StatePacketAttribute>(false);
			if (attribute == null)
			{
				continue;
			}
			IStatePacketConverter converter = (IStatePacketConverter)Activator.CreateInstance(attribute.ConverterType);
			s_ConverterByState[attribute.StateType] = converter;
			s_ConverterByPacket[type] = converter;
		}
	}

	/// <summary>
	/// The packet for the state; null when no packet carries the state's type.
	/// </summary>
	public static Coop_Model_StatePacket ToPacket(IState state)
	{
		SetupConverters();
		IStatePacketConverter converter;
		if (state == null || !s_ConverterByState.TryGetValue(state.GetType(), out converter))
		{
			return null;
		}
		return converter.ToPacket(state);
	}

	/// <summary>
	/// The state this packet carries, built on the receiving side; null when the packet has no converter.
	/// </summary>
	public IState ToState()
	{
		SetupConverters();
		IStatePacketConverter converter;
		if (!s_ConverterByPacket.TryGetValue(GetType(), out converter))
		{
			return null;
		}
		return converter.ToState(this);
	}
}
