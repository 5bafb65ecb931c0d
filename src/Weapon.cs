using UnityEngine;

/// <summary>
/// 装備中の武器. Holds the weapon's parameters and its model (two models for gloves and double
/// swords, one per hand) with their trails.
/// </summary>
public class Weapon
{
	public Refer.WeaponType type = Refer.WeaponType.None;
	public int weaponId;
	public WeaponModel.Param param;
	public Character user;
	public GameObject model;
	public GameObject model2;
	public Renderer renderer;
	public Renderer renderer2;
	public GraphicsManager.ShaderType shaderType1 = GraphicsManager.ShaderType.Default;
	public GraphicsManager.ShaderType shaderType2 = GraphicsManager.ShaderType.Default;

	private TrailRenderer[] trails = new TrailRenderer[0];

	public Refer.ElementType Element
	{
		get { return (param != null) ? (Refer.ElementType)param.elem : Refer.ElementType.None; }
	}

	public int ElementAttack
	{
		get { return (param != null) ? param.elemAtk : 0; }
	}

	/// <summary>
	/// 遠距離武器 (bows and rods).
	/// </summary>
	public bool IsFar
	{
		get { return type == Refer.WeaponType.Bow || type == Refer.WeaponType.Rod; }
	}

	public void SetupParameter(WeaponModel.Param sourceParam)
	{
		param = sourceParam;
		weaponId = sourceParam.wId;
		type = sourceParam.WeaponType;
		SetupModel(weaponId);
	}

	/// <summary>
	/// 武器モデルの作成. Two-handed kinds get a second model for the left hand.
	/// </summary>
	public void SetupModel(int id)
	{
		CleanupModel();
		weaponId = id;
		model = CreateModel("Weapon/Prefabs/wep_" + id.ToString("00000000"));
		renderer = (model != null) ? model.GetComponentInChildren<Renderer>() : null;
		Refer.WeaponType modelType = (Refer.WeaponType)(id / 10000 % 10);
		if (modelType == Refer.WeaponType.Glove || modelType == Refer.WeaponType.DoubleSword)
		{
			model2 = CreateModel("Weapon/Prefabs/wep_" + id.ToString("00000000") + "_L");
			renderer2 = (model2 != null) ? model2.GetComponentInChildren<Renderer>() : null;
		}
		trails = new TrailRenderer[0];
		if (model != null)
		{
			trails = model.GetComponentsInChildren<TrailRenderer>();
		}
		SetTrailActive(false);
	}

	private GameObject CreateModel(string path)
	{
		Object prefab = Resources.Load(path);
		return (prefab != null) ? Object.Instantiate(prefab) as GameObject : null;
	}

	public void CleanupModel()
	{
		if (model != null)
		{
			Object.Destroy(model);
		}
		if (model2 != null)
		{
			Object.Destroy(model2);
		}
		model = null;
		model2 = null;
		renderer = null;
		renderer2 = null;
		trails = new TrailRenderer[0];
	}

	public void SetTrailActive(bool isActive)
	{
		foreach (TrailRenderer trail in trails)
		{
			if (trail != null)
			{
				trail.enabled = isActive;
			}
		}
	}

	/// <summary>
	/// 軌跡の更新. A trail that is shown follows its model; nothing else is kept per frame.
	/// </summary>
	public void UpdateTrail()
	{
		foreach (TrailRenderer trail in trails)
		{
			if (trail != null && trail.enabled && model != null && model.activeInHierarchy == false)
			{
				trail.enabled = false;
			}
		}
	}
}
