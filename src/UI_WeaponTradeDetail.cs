/*
 * Shows a trade result: a spinning 3D model of the prize weapon, with name labels and icons for
 * the cost weapons. Open slides the info panel and model holder into place and stores the prize,
 * which sets the name label. It then starts an asynchronous model load and fills the material
 * slots. The loaded model, plus a second model for double swords, is placed using per-weapon-type
 * transforms from the static tables. These models are destroyed whenever the component is disabled
 * or destroyed. Button presses go to the owner through m_OnButton, and this class never closes
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_WeaponTradeDetail : MonoBehaviour
{
	/// <summary>
	/// One cost-weapon slot wired in the inspector; LoadMaterials fills slots by list position.
	/// </summary>
	[System.Serializable]
	class TradeMaterialInfo
	{
		[SerializeField]
		public UILabel m_LabelName;
		[SerializeField]
		public GameObject m_IconRoot;
		[SerializeField]
		public UI_WeaponEditListItem m_Icon;
	}

	/// <summary>
	/// Local positions for the main model, indexed by weapon type minus one, so the type's integer
	/// value must lie from 1 to 8.
	/// </summary>
	static Vector3[] WeaponPositionTable = new Vector3[]{
														new Vector3(-80.0f, -40.0f, 0.0f),
														new Vector3(0.0f, 120.0f, 0.0f),
														new Vector3(-30.0f,  20.0f, 0.0f),
														new Vector3(-110.0f, -20.0f, 0.0f),
														new Vector3(0.0f,    0.0f, 0.0f),
														new Vector3(0.0f, 0.0f, 0.0f),
														new Vector3(-70.0f, 120.0f, -20.0f),
														new Vector3(-110.0f, -50.0f, 0.0f)
		};
	static Vector3[] WeaponScaleTable = new Vector3[]{
														new Vector3(400.0f, 400.0f, 400.0f),
														new Vector3(750.0f, 750.0f, 750.0f),
														new Vector3(250.0f, 250.0f, 250.0f),
														new Vector3(250.0f, 250.0f, 250.0f),
														new Vector3(440.0f, 440.0f, 440.0f),
														new Vector3(400.0f, 400.0f, 400.0f),
														new Vector3(500.0f, 500.0f, 500.0f),
														new Vector3(250.0f, 250.0f, 250.0f)
		};
	/// <summary>
	/// In each entry the right-hand y-axis turn acts first and the x-axis tilt after it, as with
	/// any quaternion product.
	/// </summary>
	static Quaternion[] WeaponRotationTable = new Quaternion[]{
														Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(60.0f, Vector3.up),
														Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(-50.0f, Vector3.up),
														Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(60.0f, Vector3.up),
														Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(50.0f, Vector3.up),
														Quaternion.AngleAxis( 90.0f, Vector3.right) * Quaternion.AngleAxis(120.0f, Vector3.up),
														Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(40.0f, Vector3.up),
														Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(-42.0f, Vector3.up),
														Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(50.0f, Vector3.up)
		};

	/// <summary>
	/// Same indexing for the second model, which is created only for DoubleSword.
	/// </summary>
	static Vector3[] SubWeaponPositionTable = new Vector3[]{
														new Vector3(0.0f, 0.0f, 0.0f),
														new Vector3(0.0f, 0.0f, 0.0f),
														new Vector3(0.0f, 0.0f, 0.0f),
														new Vector3(0.0f, 0.0f, 0.0f),
														new Vector3(0.0f, 0.0f, 0.0f),
														new Vector3(0.0f, 0.0f, 0.0f),
														new Vector3(70.0f, 120.0f, 20.0f),
														new Vector3(0.0f, 0.0f, 0.0f)
		};
	static Vector3[] SubWeaponScaleTable = new Vector3[]{
														new Vector3(1.0f, 1.0f, 1.0f),
														new Vector3(1.0f, 1.0f, 1.0f),
														new Vector3(1.0f, 1.0f, 1.0f),
														new Vector3(1.0f, 1.0f, 1.0f),
														new Vector3(1.0f, 1.0f, 1.0f),
														new Vector3(1.0f, 1.0f, 1.0f),
														new Vector3(500.0f, 500.0f, 500.0f),
														new Vector3(1.0f, 1.0f, 1.0f)
		};
	static Quaternion[] SubWeaponRotationTable = new Quaternion[]{
														Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis(0.0f, Vector3.up),
														Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis(0.0f, Vector3.up),
														Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis(0.0f, Vector3.up),
														Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis(0.0f, Vector3.up),
														Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis(0.0f, Vector3.up),
														Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis(0.0f, Vector3.up),
														Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(42.0f, Vector3.up),
														Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis(0.0f, Vector3.up)
		};


	public WeaponModel.Param m_Weapon
	{
		get { return _m_Weapon; }
		// Setting the weapon also writes its name into the label, so the value must not be null.
		set
		{
			_m_Weapon = value;
			m_LabelName.text = _m_Weapon.name;
		}
	}

	public enum Type
	{
		Enhance = 0,
		Evolve,

		Trade,
	}
	public Type m_Type = Type.Trade;

	private WeaponModel.Param _m_Weapon;
	private GameObject m_WeaponObject;

	private GameObject m_WeaponObjectSub;

	private List<WeaponModel.Param> m_WeaponsCost = new List<WeaponModel.Param>();

	/// <summary>
	/// Path of the model currently shown; a request for the same path skips loading. Cleared on
	/// disable and destroy so the next Open loads again.
	/// </summary>
	private string m_LastPathMain = string.Empty;

	private string m_LastPathSub = string.Empty;

	/// <summary>
	/// Destroys the spawned models and forgets their paths, so opening the same weapon after
	/// re-enabling loads it again.
	/// </summary>
	void OnDisable()
	{
		if (m_WeaponObject != null)
		{
			GameObject.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null)
		{
			GameObject.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}

		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
	}

	void OnDestroy()
	{
		if (m_WeaponObject != null)
		{
			GameObject.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null)
		{
			GameObject.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}

		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
	}

	/// <summary>
	/// Returns early and keeps any old model when there is no weapon or no model path, or when a
	/// double sword has no sub path.
	/// </summary>
	private void LoadWeaponObject()
	{
		if (m_Weapon == null) {
			return;
		}
		string pathMain = WeaponModel.GetModelPath(m_Weapon.weaponId);
		if (pathMain == null) {
			return;
		}
		// Only a new path triggers a load; opening the same weapon again keeps the existing model.
		if (m_LastPathMain != pathMain) {
			List<string> paths = new List<string>();
			paths.Add(pathMain);
			string pathSub = null;
			switch (m_Weapon.WeaponType)
			{
			case Refer.WeaponType.DoubleSword:
				pathSub= WeaponModel.GetModelPath(m_Weapon.weaponId, true);
				if (pathSub == null) {
					return;
				}
				paths.Add(pathSub);
				break;
			}

			// Old models are removed before the request so nothing stale shows while loading.
			if (m_WeaponObject != null)
			{
				GameObject.Destroy(m_WeaponObject);
				m_WeaponObject = null;
			}
			if (m_WeaponObjectSub != null)
			{
				GameObject.Destroy(m_WeaponObjectSub);
				m_WeaponObjectSub = null;
			}
			// The callback may come after another Open, so it keeps the type of the weapon it loads.
			Refer.WeaponType weaponType = m_Weapon.WeaponType;
			Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) => {
				// A destroyed component compares equal to null under Unity's overloaded equality,
				// so a late callback then does nothing.
				if (this != null) {
				if (assets.Error != App.Network.Error.None) {
					return;
				}

				// Cleared again because another request may have completed meanwhile and spawned
				// its own model.
				if (m_WeaponObject != null) {
					GameObject.Destroy(m_WeaponObject);
					m_WeaponObject = null;
				}
				if (m_WeaponObjectSub != null) {
					GameObject.Destroy(m_WeaponObjectSub);
					m_WeaponObjectSub = null;
				}
				if (m_WeaponObjectParent == null) {
					return;
				}
				//武器メイン情報
				UnityEngine.Object obj = assets.results[pathMain].asset;
				// A missing asset leaves no model and m_LastPathMain unchanged, so the next Open
				// with this path retries.
				if (obj == null) {
					return;
				}
				m_WeaponObject = Instantiate(obj) as GameObject;
				m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
				Util.SetLayerInChildren(m_WeaponObject.transform, "SystemGUI");

				// Example: a weapon type with value 1 reads entry 0, which gives position (-80,
				// -40, 0) and scale 400.
				m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)weaponType-1];
				m_WeaponObject.transform.localScale = WeaponScaleTable[(int)weaponType-1];
				m_WeaponObject.transform.localRotation = WeaponRotationTable[(int)weaponType-1];

				// Recorded only after the model exists, so a failed load is retried on the next
				// Open.
				m_LastPathMain = pathMain;

				//サブ武器情報
					switch (weaponType)
					{
					case Refer.WeaponType.DoubleSword:
						UnityEngine.Object objSub = assets.results[pathSub].asset;
						if (objSub == null) {
							return;
						}
						m_WeaponObjectSub = Instantiate(objSub) as GameObject;
						m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
						Util.SetLayerInChildren(m_WeaponObjectSub.transform, "SystemGUI");

						m_WeaponObjectSub.transform.localPosition = SubWeaponPositionTable[(int)weaponType-1];
						m_WeaponObjectSub.transform.localScale = SubWeaponScaleTable[(int)weaponType-1];
						m_WeaponObjectSub.transform.localRotation = SubWeaponRotationTable[(int)weaponType-1];
						break;
					}

					// For types other than DoubleSword, pathSub is still null here.
					m_LastPathSub = pathSub;
				}
			}, true, false, true);
		}
	}

	private void LoadMaterials()
	{
		// Fills slots only when the cost list and the slot list have equal length; otherwise they
		// keep their earlier contents.
		if (m_WeaponsCost.Count == m_TradeMaterialInfos.Count)
		{
			// Select pairs each slot with its index so the matching cost weapon can be read.
			foreach(var elm in m_TradeMaterialInfos.Select((v, i) => new { v, i }))
			{
				var info = m_WeaponsCost[elm.i];
				elm.v.m_LabelName.text = info.name;
				var icon = elm.v.m_Icon;
				if (icon != null)
				{
					icon.Open(info, true);
					icon.SetEquiped(false, null);
					icon.LoadWeaponObject();
				}
			}
		}
	}

	public void Open(WeaponModel.Param weaponPrize, List<WeaponModel.Param> weaponsCost)
	{
		{
			float time = 0.5f;
			float delay = 0.0f;
			// iTween.MoveFrom starts the object at the offset and moves it back to its current
			// local position. Here the panel rises from 420 units below over 0.5 seconds.
			Vector3 offset = m_PlaceInfo.transform.localPosition + (Vector3.down * 420.0f);
			iTween.MoveFrom(m_PlaceInfo.gameObject, iTween.Hash("position", offset, "time", time, "delay", delay, "islocal", true));
		}
		{
			float time = 0.5f;
			float delay = 0.0f;
			// The model holder slides in from 640 units to the right at the same time.
			Vector3 offset = m_WeaponObjectParent.transform.localPosition + (Vector3.right * 640.0f);
			iTween.MoveFrom(m_WeaponObjectParent.gameObject, iTween.Hash("position", offset, "time", time, "delay", delay, "islocal", true));
		}
		m_Weapon = weaponPrize;
		// The model appears later through the load callback, while the material slots are filled
		// right away.
		LoadWeaponObject();

		if (m_WeaponsCost == null) {
			m_WeaponsCost = new List<WeaponModel.Param>();
		}
		m_WeaponsCost.Clear();
		// The caller's list is copied into this one, so later changes to it do not alter the
		// slots.
		m_WeaponsCost.AddRange(weaponsCost);
		LoadMaterials();
	}

	void Update()
	{
		if (m_Weapon == null || m_WeaponObject == null)
		{
			return;
		}

		// Turns the holder, not the model, about y by 40 degrees per unit of the 3D delta time,
		// and only while a model exists.
		float rot = 40.0f * Singleton<TimeManager>.I.DeltaTime3D;
		m_WeaponObjectParent.transform.Rotate(0.0f, rot, 0.0f);
	}

	[SerializeField]
	private List<TradeMaterialInfo> m_TradeMaterialInfos;

	[SerializeField]
	private GameObject m_WeaponObjectParent;
	[SerializeField]
	private GameObject m_WeaponEvolveObjectParent;

	[SerializeField]
	private GameObject m_PlaceInfo;

	[SerializeField]
	private UIButton m_ButtonOK;
	[SerializeField]
	private UIButton m_ButtonOKDisable;
	[SerializeField]
	private UIButton m_ButtonBack;
	[SerializeField]
	private UILabel m_LabelName;

	/// <summary>
	/// Receives this instance with true for OK or OK Disable, and false for Back.
	/// </summary>
	public Action<UI_WeaponTradeDetail, bool> m_OnButton;

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		// The disabled-looking OK button still reports true; the receiver decides what that means.
		case "Button OK Disable":
		case "Button OK":
			if (m_OnButton != null)
				m_OnButton(this, true);
			break;
		case "Button Back":
			if (m_OnButton != null)
				m_OnButton(this, false);
			break;
		}
	}
}
