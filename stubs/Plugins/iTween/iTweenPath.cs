// Stand-in for iTween's path component: a named list of nodes that iTweenPath.GetPath hands to iTween's "path".
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static readonly Dictionary<string, iTweenPath> s_Paths = new Dictionary<string, iTweenPath>();

	public string pathName = "Path";
	public List<Vector3> nodes = new List<Vector3>();

	void OnEnable()
	{
		s_Paths[pathName] = this;
	}

	void OnDisable()
	{
		if (s_Paths.TryGetValue(pathName, out iTweenPath path) && path == this) s_Paths.Remove(pathName);
	}

	public static Vector3[] GetPath(string requestedName)
	{
		return s_Paths.TryGetValue(requestedName, out iTweenPath path) && path != null ? path.nodes.ToArray() : null;
	}
}
