/*
 * A named string; each runtime copy of the controller keeps its own.
 */
namespace AISystem
{
	[System.Serializable]
	public class StringParameter : NamedParameter
	{
		public string Value;
	}
}
