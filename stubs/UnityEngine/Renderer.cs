// Part of the Unity engine stand-in: the base of the renderers; a renderer keeps its materials and draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;

		private Material[] m_SharedMaterials = new Material[0];
		private bool m_Instanced;

		public Material sharedMaterial
		{
			get => m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
			set => sharedMaterials = new[] { value };
		}

		public Material[] sharedMaterials
		{
			get => (Material[])m_SharedMaterials.Clone();
			set
			{
				m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
				m_Instanced = false;
			}
		}

		// The renderer's own copies of its materials, made on first use as the engine does; a renderer
		// without a material gets a blank one.
		public Material material
		{
			get
			{
				if (m_SharedMaterials.Length == 0 || m_SharedMaterials[0] == null)
				{
					if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
					m_SharedMaterials[0] = new Material((Shader)null) { name = name };
				}
				return materials[0];
			}
			set => sharedMaterial = value;
		}

		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					for (int i = 0; i < m_SharedMaterials.Length; i++)
					{
						if (m_SharedMaterials[i] != null) m_SharedMaterials[i] = new Material(m_SharedMaterials[i]) { name = m_SharedMaterials[i].name + " (Instance)" };
					}
					m_Instanced = true;
				}
				return (Material[])m_SharedMaterials.Clone();
			}
			set => sharedMaterials = value;
		}
	}
}
