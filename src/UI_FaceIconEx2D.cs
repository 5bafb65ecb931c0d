/*
 * Renders the same portrait icon with ex2D sprites and raw mesh renderers instead of NGUI widgets,
 * overriding the base setters. Awake gives the character and frame renderers to CharaIconManager
 * for shared materials and caches their mesh filters. Setup then hands the textures and those
 * filters to the manager, keyed by charaId. Because of this, Awake must run before any setter is
 * called. Tint is applied through vertex colours, not a material colour.
 */
using System;
using Generic = System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 2Dオブジェ
/// </summary>
public class UI_FaceIconEx2D : UI_FaceIcon
{
	[SerializeField]
	protected exSprite exBg = null;

	[SerializeField]
	protected exSprite exKiraBG = null;
	[SerializeField]
	protected MeshRenderer exFrame = null;
	[SerializeField]
	protected MeshRenderer exFrame2 = null;
	[SerializeField]
	protected MeshRenderer exChara = null;

	[SerializeField]
	protected exSprite exWingObj = null;
	[SerializeField]
	protected exSprite exWingObj2 = null;

	//メッシュデータを事前にカシュしておく
	private MeshFilter exCharaMeshFilter = null;
	private MeshFilter exFrameMeshFilter1 = null;
	private MeshFilter exFrameMeshFilter2 = null;

	/// <summary>
	/// One entry per vertex of the character mesh, sized once in Awake and refilled on every tint.
	/// </summary>
	private Color[] meshColors;

	private void Awake()
	{
		Singleton<CharaIconManager>.I.SetSharedMaterial(this.exChara, this.exFrame, this.exFrame2);
		exCharaMeshFilter = this.exChara.gameObject.GetComponent<MeshFilter>();
		exFrameMeshFilter1 = this.exFrame.gameObject.GetComponent<MeshFilter>();

		if (exFrame2 != null)
		{
			exFrameMeshFilter2 = this.exFrame2.gameObject.GetComponent<MeshFilter>();
		}

		// Assumes the character mesh keeps the same vertex count afterwards, since the array is
		// never resized.
		this.meshColors = new Color[exCharaMeshFilter.mesh.vertices.Length];
    }

    public override void Setup(Texture2D chara, Texture2D mask, int charaId = -1)
	{
        // If either texture is null the call does nothing, and the previous textures and cached
        // fields stay as they were.
        if (chara == null || mask == null)
        {
            return;
        }
		Singleton<CharaIconManager>.I.SetCharaTexture(charaId, chara, mask, exCharaMeshFilter, exFrameMeshFilter1, exFrameMeshFilter2);
		this.charaTex = chara;
		this.maskTex = mask;
	}

	/// <summary>
	/// The final state matches the base class: a wing for evolution 1 only, frame below 2, and
	/// frame2 with wingObj2 from 2 up.
	/// </summary>
	public override void SetEvol(int evolNum)
	{
		if (this.exWingObj != null)
		{
			this.exWingObj.gameObject.SetActive(evolNum > 0);
		}
		if (this.exFrame != null)
		{
			this.exFrame.gameObject.SetActive(evolNum < 2);
		}
		if (this.exFrame2 != null)
		{
			this.exFrame2.gameObject.SetActive(evolNum >= 2);
		}
		if (this.exWingObj != null)
		{
			this.exWingObj.gameObject.SetActive(evolNum == 1);
		}
		if (this.exWingObj2 != null)
		{
			this.exWingObj2.gameObject.SetActive(evolNum >= 2);
		}
	}

	public override void SetRare(int rare)
	{
		bool kiraFlg = rare >= 5;
		if (this.exKiraBG != null)
		{
			this.exKiraBG.gameObject.SetActive(kiraFlg);
			// The running check stops repeated SetRare calls from stacking several alpha loops on
			// one object.
			if (kiraFlg && !iTween.IsRunningByName(this.gameObject, "charaIconRareKiraAnimation"))
			{
				// The tween drives the alpha through this callback, keeping the sprite's colour
				// channels and changing only a.
				Action<float> moveVal = (v) =>
				{
					Color c = exKiraBG.color;
					c.a = v;
					exKiraBG.color = c;
				};

				iTween.ValueTo
				(
					this.gameObject,
					iTween.Hash
					(
						"name", "charaIconRareKiraAnimation",
						"from", 0,
						"to", 0.5f,
						"time", 0.5f,
						"looptype", iTween.LoopType.pingPong,
						"onupdate", moveVal
					)
				);
			}
		}
	}

	public override void SetBG(Refer.WeaponType weapon)
	{
		switch (weapon)
		{
			case Refer.WeaponType.Axe:
				// The sprite is looked up by name in its current atlas, and Commit applies the
				// change to the mesh. Unlisted weapon types leave the sprite as it was.
				this.exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_axe"), false);
				this.exBg.Commit();
				break;
			case Refer.WeaponType.Bow:
				this.exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_bow"), false);
				this.exBg.Commit();
				break;
			case Refer.WeaponType.Glove:
				this.exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_glv"), false);
				this.exBg.Commit();
				break;
			case Refer.WeaponType.Rod:
				this.exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_rod"), false);
				this.exBg.Commit();
				break;
			case Refer.WeaponType.Spear:
				this.exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_lnc"), false);
				this.exBg.Commit();
				break;
			case Refer.WeaponType.Sword:
				this.exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_swd"), false);
				this.exBg.Commit();
				break;
			case Refer.WeaponType.DoubleSword:
				this.exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_wswd"), false);
				this.exBg.Commit();
				break;
			case Refer.WeaponType.RiderLance:
				this.exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_ride"), false);
				this.exBg.Commit();
				break;
		}
	}

	public override void SetCharaColor(Color color)
	{
		if (this.exChara != null)
		{
			// Every vertex gets the same colour. The array is assigned to mesh.colors so the mesh
			// takes up the new values.
			for (int i = 0; i < this.meshColors.Length; ++i)
			{
				this.meshColors[i] = color;
			}
			this.exCharaMeshFilter.mesh.colors = this.meshColors;
		}
	}
}
