/*
 * Added to a model made from a loaded asset. Reading a renderer's material makes the renderer its own
 * copy, which nothing else frees: when the model goes, each renderer gets its first materials back,
 * and the copies made since are destroyed with it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialDisposer : MonoBehaviour
{
	private Dictionary<Renderer, Material[]> m_Materials = new Dictionary<Renderer, Material[]>();

	void Awake()
	{
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			m_Materials[renderer] = renderer.sharedMaterials;
		}
	}

	void OnDestroy()
	{
		foreach (KeyValuePair<Renderer, Material[]> pair in m_Materials)
		{
			if (pair.Key == null)
			{
				continue;
			}
			List<Material> originals = new List<Material>(pair.Value);
			foreach (Material material in pair.Key.sharedMaterials)
			{
				if (material != null && !originals.Contains(material))
				{
					Destroy(material);
				}
			}
			pair.Key.sharedMaterials = pair.Value;
		}
		m_Materials.Clear();
	}
}
