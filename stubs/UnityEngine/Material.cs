// Part of the Unity engine stand-in: a material keeps its shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Shader shader;

		// A blank material, as a prefab's empty slot gets.
		internal Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
		}

		public Color color
		{
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		public Texture mainTexture
		{
			get => GetTexture("_MainTex");
			set => SetTexture("_MainTex", value);
		}

		/// <summary>
		/// True only for a name set on this material, or on the material it was copied from.
		/// Unity's HasProperty instead asks whether the shader declares the property, whether or
		/// not a value was set.
		/// </summary>
		public bool HasProperty(string propertyName) => m_Properties.ContainsKey(propertyName);

		public void SetColor(string propertyName, Color color) => m_Properties[propertyName] = color;
		public Color GetColor(string propertyName) => m_Properties.TryGetValue(propertyName, out object value) && value is Color color ? color : Color.white;

		public void SetFloat(string propertyName, float value) => m_Properties[propertyName] = value;
		public float GetFloat(string propertyName) => m_Properties.TryGetValue(propertyName, out object value) && value is float number ? number : 0f;

		public void SetVector(string propertyName, Vector4 vector) => m_Properties[propertyName] = vector;

		public void SetTexture(string propertyName, Texture texture) => m_Properties[propertyName] = texture;
		public Texture GetTexture(string propertyName) => m_Properties.TryGetValue(propertyName, out object value) ? value as Texture : null;

		public void SetTextureOffset(string propertyName, Vector2 offset) => m_Properties[propertyName + "_Offset"] = offset;
		public void SetTextureScale(string propertyName, Vector2 scale) => m_Properties[propertyName + "_Scale"] = scale;
	}
}
