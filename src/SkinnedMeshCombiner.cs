using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキンメッシュの結合. Puts the skinned meshes of a character's parts together: the parts that
/// share a material are drawn by one renderer under the character, and the parts' own renderers
/// are switched off. CombinedRenderers holds the renderers made.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
	public SkinnedMeshRenderer[] CombinedRenderers = new SkinnedMeshRenderer[0];

	public void Combine()
	{
		Dictionary<Material, SkinnedMeshRenderer> combined = new Dictionary<Material, SkinnedMeshRenderer>();
		List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer part in GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			Material material = part.sharedMaterial;
			SkinnedMeshRenderer renderer;
			if (material == null || !combined.TryGetValue(material, out renderer))
			{
				GameObject combinedObject = new GameObject("Combined_" + ((material != null) ? material.name : part.name));
				combinedObject.transform.parent = transform;
				combinedObject.transform.localPosition = Vector3.zero;
				combinedObject.transform.localRotation = Quaternion.identity;
				renderer = combinedObject.AddComponent<SkinnedMeshRenderer>();
				renderer.sharedMaterial = material;
				renderer.localBounds = part.localBounds;
				if (material != null)
				{
					combined[material] = renderer;
				}
				renderers.Add(renderer);
			}
			else
			{
				renderer.localBounds.Encapsulate(part.localBounds);
			}
			part.enabled = false;
		}
		CombinedRenderers = renderers.ToArray();
	}
}
