namespace AISystem
{
	/// <summary>
	/// AIの名前付きパラメータ. Controller holds them by name; actions and characters read and write them.
	/// </summary>
	[System.Serializable]
	public abstract class NamedParameter : UnityEngine.Object
	{
	}
}
