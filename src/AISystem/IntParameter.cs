/*
 * A named int that an AI controller holds and finds by name.
 */
namespace AISystem
{
	[System.Serializable]
	public class IntParameter : NamedParameter
	{
		public int Value;
	}
}
