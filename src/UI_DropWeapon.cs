/*
 * Displays a dropped weapon. Start matches the drop camera's aspect to its render texture. Open
 * takes ownership of the given weapon object and destroys any previous one. It places the new
 * object at the locator with an identity local transform and the locator's layer, then fills in
 * the name, rarity stars and element icon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_DropWeapon : MonoBehaviour
{
	[SerializeField]
	UILabel m_LabelWeaponName;

	[SerializeField]
	List<UISprite> m_Starts;

	[SerializeField]
	UISprite m_SpriteTypeIcon;

	[SerializeField]
	Camera m_DropWeaponCamera;

	[SerializeField]
	UITexture m_DropWeaponRenderTexture;

	[SerializeField]
	Transform m_WeaponLocator;

	GameObject	m_WeaponObject;
	WeaponModel.Param m_WeaponModel;

	void Start()
	{
		m_DropWeaponCamera.aspect = m_DropWeaponRenderTexture.aspectRatio;
	}

	public void Open( WeaponModel.Param weaponModel, GameObject weaponObject )
	{
		if( m_WeaponObject != null )
		{
			GameObject.Destroy( m_WeaponObject );
		}
		m_WeaponObject = weaponObject;
		m_WeaponObject.transform.parent = m_WeaponLocator;
		m_WeaponObject.transform.localPosition = Vector3.zero;
		m_WeaponObject.transform.localScale = Vector3.one;
		m_WeaponObject.transform.localRotation = Quaternion.identity;
		// The layer is applied to every child as well as the root.
		GameObjectHelper.SetLayerRecursively( m_WeaponObject, m_WeaponLocator.gameObject.layer );

		m_WeaponModel = weaponModel;

		// 名前、星、属性
		m_LabelWeaponName.text = m_WeaponModel.name;

		foreach( var e in m_Starts.Select( ( v, i ) => new { v, i } ) )
		{
			e.v.spriteName = m_WeaponModel.GetRarityStarSpriteName();
			// Only stars with an index below the rarity are shown. For example, rarity 3 with five
			// star sprites leaves the first three visible.
			e.v.gameObject.SetActive( e.i < m_WeaponModel.rarity );
		}

		m_SpriteTypeIcon.spriteName = m_WeaponModel.GetSpriteElmName();
	}
}
