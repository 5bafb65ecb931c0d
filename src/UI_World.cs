using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 世界地図
/// The World scene: asks for the world list, takes the current world as the area screen does
/// (lastWorldId, else the first), and shows one button for each area of the current area's map page,
/// opened areas only. A tap makes that area the current one and goes to the area screen.
/// </summary>
public class UI_World : UIController
{
	[SerializeField]
	private UIGrid m_Grid;
	// 1エリアのひな形: its UILabel shows the name, its UIButtonMessage reports the click.
	[SerializeField]
	private GameObject m_ItemTemplate;

	public override void Open(Action<bool> onComplete)
	{
		Singleton<SoundManager>.I.Play(Singleton<OutGameManager>.I.getSoundMngIdxMapBGM(), true);
		m_ItemTemplate.SetActive(false);

		Singleton<NetworkManager>.I.Request<WorldListModel>(WorldListModel.URL, (ret) =>
		{
			if (ret.Error != App.Network.Error.SUCCESS)
			{
				onComplete(false);
				return;
			}
			var worlds = ret.result.worlds;
			var currentWorld = worlds.FirstOrDefault(w => w.id == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId) ?? worlds[0];
			Singleton<GlobalDataManager>.I.m_CurrentWorld = currentWorld;
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = currentWorld.id;

			foreach (AreaModel.Param area in currentWorld.areas)
			{
				if (area.AreaStatus >= AreaModel.Param.Status.Maintenance || !Singleton<OutGameManager>.I.isAreaInCurrentWorldMapPage(area.areaId))
				{
					continue;
				}
				GameObject item = Instantiate(m_ItemTemplate) as GameObject;
				item.name = area.areaId.ToString();
				item.transform.parent = m_Grid.transform;
				item.transform.localScale = Vector3.one;
				item.SetActive(true);
				item.GetComponentInChildren<UILabel>().text = area.name;
				UIButtonMessage buttonMessage = item.GetComponent<UIButtonMessage>();
				buttonMessage.target = this.gameObject;
				buttonMessage.functionName = "OnClickArea";
			}
			m_Grid.Reposition();
			base.Open(onComplete);
		}, string.Empty);
	}

	public override void Close()
	{
		gameObject.SetActive(false);
		base.Close();
	}

	void OnClickArea(GameObject item)
	{
		AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find(a => a.areaId == int.Parse(item.name));
		Singleton<GlobalDataManager>.I.m_CurrentArea = area;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = area.areaId;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
	}
}
