// Part of the NGUI stand-in: a widget showing a whole texture, or the part of it that uvRect names.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture m_Texture;
	[SerializeField] Material m_Material;
	[SerializeField] Shader m_Shader;
	[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return m_Texture; }
		set { m_Texture = value; }
	}

	public Material material
	{
		get { return m_Material; }
		set { m_Material = value; }
	}

	public Shader shader
	{
		get { return m_Shader; }
		set { m_Shader = value; }
	}

	public Rect uvRect
	{
		get { return m_Rect; }
		set { m_Rect = value; }
	}

	public float aspectRatio
	{
		get { return (float)width / height; }
	}

	// The size becomes that of the shown part of the texture.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (m_Texture == null) return;
		width = Mathf.RoundToInt(m_Texture.width * m_Rect.width);
		height = Mathf.RoundToInt(m_Texture.height * m_Rect.height);
	}
}
