// Part of the Unity engine stand-in: renders the mesh of the object's MeshFilter (draws nothing).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
