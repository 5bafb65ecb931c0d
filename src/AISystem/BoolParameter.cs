/*
 * A named bool that AIRuntimeController.SetBool writes and transition conditions read.
 */
namespace AISystem
{
	[System.Serializable]
	public class BoolParameter : NamedParameter
	{
		public bool Value;
	}
}
