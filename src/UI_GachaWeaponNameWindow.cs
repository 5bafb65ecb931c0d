/*
 * Fills a weapon name window with the name, rarity stars and a type icon, then scales the label
 * and icon in over half a second.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ガチャの武器名ウィンドウ.
/// </summary>
public class UI_GachaWeaponNameWindow : MonoBehaviour
{
	[SerializeField]
	private UILabel labelName;
    [SerializeField]
    private UISprite weapon;

    [SerializeField]
    private List<UISprite> stars = new List<UISprite>();

	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		labelName.text = weapon.name;

        // The first rar stars are shown, and every star uses the sprite for that rarity: rar 4
        // shows stars 0 to 3 with "icn_raritystar_04".
        foreach (var item in stars.Select((v, i) => new { v, i }))
        {
            item.v.gameObject.SetActive(item.i < weapon.rar);
            item.v.spriteName = string.Format("icn_raritystar_{0:D2}", weapon.rar);
        }


        // Uses the same type digit as the crystal item: the ten-thousands digit of wId.
        var type = (Refer.WeaponType)((weapon.wId / 10000) % 10);
        this.weapon.spriteName = WeaponModel.Param.GetSpriteElmName(type);

		// The label starts flattened to zero height and the icon at five times its size; both
		// tween to normal scale.
		labelName.transform.localScale = new Vector3 (1, 0, 1);
		iTween.ScaleTo(labelName.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));

		this.weapon.transform.localScale = Vector3.one * 5;
		iTween.ScaleTo(this.weapon.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));


	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Flattens the label back to zero height over half a second.
	/// </summary>
	public void Close()
	{
		iTween.ScaleTo(labelName.gameObject, iTween.Hash("scale", new Vector3 (1, 0, 1), "time", 0.5f));
	}
}
