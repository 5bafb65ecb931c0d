/*
 * Runs the daily login bonus display through a coroutine started by Open. Every frame it keeps the
 * scene light direction aligned with the 3D camera, and it destroys the objects it created on
 * Close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class UI_DailyBonus : MonoBehaviour
{
	[SerializeField]
	private GameObject objectRoot;

	[SerializeField]
	private List<GameObject> dailyObjectRoots;

	[SerializeField]
	private Animation dailyAnimation;

	[SerializeField]
	private Animation cameraAnimation;

	[SerializeField]
	private Camera camera3D;

	private List<GameObject> dailyObjects = new List<GameObject>();

	private GameObject dailyLogoObject;

	public void Open(DailyBonusModel.Param info, Action onComplete)
	{
		StartCoroutine(OpenImp(info, onComplete));
	}

	/// <summary>
	/// Puts the model of each bonus item on its root (one root a bonus, in order; runes and the
	/// other kinds have no model of their own), plays the camera and the bonus animation, then
	/// waits for a tap before closing.
	/// </summary>
	IEnumerator OpenImp(DailyBonusModel.Param info, Action onComplete)
	{
		objectRoot.SetActive(true);
		List<DailyBonusModel.LoginBonusInfo> bonusList = info.loginBonus.bonusList;
		for (int i = 0; i < bonusList.Count && i < dailyObjectRoots.Count; i++)
		{
			if (bonusList[i].type != (int)LoginStampModel.LoginStampInfo.TypeIndex.Item || IsItemRune(bonusList[i]))
			{
				continue;
			}
			GameObject asset = Singleton<ResourceManager>.I.Load(ItemModel.GetModelPath(bonusList[i].iId)) as GameObject;
			if (asset == null)
			{
				continue;
			}
			GameObject item = Instantiate(asset) as GameObject;
			item.transform.parent = dailyObjectRoots[i].transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localRotation = Quaternion.identity;
			item.transform.localScale = Vector3.one;
			GameObjectHelper.SetLayerRecursively(item, dailyObjectRoots[i].layer);
			dailyObjects.Add(item);
		}

		cameraAnimation.Play();
		dailyAnimation.Play();
		while (dailyAnimation.isPlaying)
		{
			yield return null;
		}

		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		Close();
		if (onComplete != null)
		{
			onComplete();
		}
	}

	void Update()
	{
		if (null != camera3D)
		{
			// The fixed direction is rotated by the camera's rotation, so the lighting turns with
			// the camera; the resulting Vector4 has w = 0.
			Vector3 v = new Vector3(-0.45f, 0.25f, -1.0f);
			v = camera3D.transform.rotation * v;
			Singleton<GraphicsManager>.I.lightDirection = new Vector4(v.x, v.y, v.z);
		}
	}

	private bool IsItemRune(DailyBonusModel.LoginBonusInfo info)
	{
		if (info.type != 8)
		{
			return false;
		}

		bool isRune = false;
		// Only type 8 entries are checked, using the digit in the hundred-thousands place: an iId
		// of 1234567 gives 12 % 10 = 2, which counts as a rune.
		switch (info.iId / 100000 % 10)
		{
			case 1:
				isRune = true;
				break;
			case 2:
				isRune = true;
				break;
		}

		return isRune;
	}

	public void Close()
	{
		foreach (GameObject item in dailyObjects)
		{
			Destroy(item);
		}
		dailyObjects.Clear();
	}
}
