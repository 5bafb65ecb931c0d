// Part of the Unity engine stand-in: holds the mesh an object shows.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh m_Mesh;

		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh();
				return m_Mesh;
			}
			set => m_Mesh = value;
		}
	}
}
