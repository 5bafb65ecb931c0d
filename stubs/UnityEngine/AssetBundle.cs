// Part of the Unity engine stand-in: a downloaded bundle of assets; there is no art, so a bundle holds nothing.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		public Object Load(string name) => null;

		public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
	}
}
