/*
 * The character icons of the battle share one material for the character and one for the frame,
 * so that they are drawn together. SetSharedMaterial gives an icon's renderers those materials;
 * SetCharaTexture puts a character's picture and mask on its icon.
 */
using UnityEngine;

public class CharaIconManager : Singleton<CharaIconManager>
{
	[SerializeField]
	private Material m_CharaMaterial;
	[SerializeField]
	private Material m_FrameMaterial;

	public void SetSharedMaterial(MeshRenderer chara, MeshRenderer frame, MeshRenderer frame2)
	{
		chara.sharedMaterial = m_CharaMaterial;
		frame.sharedMaterial = m_FrameMaterial;
		if (frame2 != null)
		{
			frame2.sharedMaterial = m_FrameMaterial;
		}
	}

	/// <summary>
	/// The icon's renderer shows chara through mask. charaId names the character the picture is
	/// kept for; the frame meshes keep their own pictures.
	/// </summary>
	public void SetCharaTexture(int charaId, Texture2D chara, Texture2D mask, MeshFilter charaMesh, MeshFilter frameMesh1, MeshFilter frameMesh2)
	{
		MeshRenderer renderer = charaMesh.GetComponent<MeshRenderer>();
		renderer.material.SetTexture("_MainTex", chara);
		renderer.material.SetTexture("_MaskTex", mask);
	}
}
