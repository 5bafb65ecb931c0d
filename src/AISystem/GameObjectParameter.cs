/*
 * A named GameObject; CreateRuntime copies the reference, not the object itself.
 */
namespace AISystem
{
	[System.Serializable]
	public class GameObjectParameter : NamedParameter
	{
		public UnityEngine.GameObject Value;
	}
}
