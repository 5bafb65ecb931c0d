/*
 * A named float that an AI controller holds and finds by name.
 */
namespace AISystem
{
	[System.Serializable]
	public class FloatParameter : NamedParameter
	{
		public float Value;
	}
}
