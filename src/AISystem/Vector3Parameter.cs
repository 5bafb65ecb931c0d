/*
 * A named Vector3; being a struct, each runtime copy holds its own value.
 */
namespace AISystem
{
	[System.Serializable]
	public class Vector3Parameter : NamedParameter
	{
		public UnityEngine.Vector3 Value;
	}
}
