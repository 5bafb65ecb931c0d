/*
 * The game's scene flow. The boot objects (this manager and the other managers that live for the
 * whole run) stay; a scene is the set of root objects that its scene file would place, built from
 * their prefabs when the scene is entered and destroyed when it is left. ChangeOutGame goes to an
 * out-game screen: through the running OutGameManager when the out-game scene is up, otherwise by
 * entering the out-game scene with that screen as its first one. The Go* calls are the jumps from
 * missions and the board: they leave their request in GlobalDataManager.m_Environment (or the common
 * save data), which the target screen reads when it opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneManager : Singleton<SceneManager>
{
	/// <summary>
	/// シーン
	/// </summary>
	public enum Scene
	{
		None = 0,
		OPModel,		// オープニング
		OutGame,		// アウトゲーム
		InGame,			// インゲーム
	}

	/// <summary>
	/// The root objects of each scene, by prefab path, in the order they are created. The in-game
	/// manager builds the other in-game managers itself.
	/// </summary>
	private static readonly Dictionary<Scene, string[]> SceneRoots = new Dictionary<Scene, string[]>()
	{
		{ Scene.OutGame, new string[] { "Common/Prefabs/UIManager", "Common/Prefabs/TransitionManager", "Common/Prefabs/CameraManager", "Common/Prefabs/PathFindingManager", "Common/Prefabs/CharacterManager", "OutGameManager" } },
		{ Scene.InGame, new string[] { "InGameManager" } },
	};

	/// <summary>
	/// The scene that was left by the last change.
	/// </summary>
	public static Scene OldScene = Scene.None;

	/// <summary>
	/// シーン変更. The change happens at the end of the frame, as a scene load does: the current
	/// scene's objects are destroyed and the new scene's objects are created. Of several requests
	/// in one frame, the last one is loaded.
	/// </summary>
	public static void ChangeScene(Scene scene)
	{
		SceneManager manager = Singleton<SceneManager>.I;
		bool isPending = manager.m_NextScene != Scene.None;
		manager.m_NextScene = scene;
		if (!isPending)
		{
			manager.StartCoroutine(manager.ChangeScene_Impl());
		}
	}

	private IEnumerator ChangeScene_Impl()
	{
		yield return new WaitForEndOfFrame();

		Scene scene = m_NextScene;
		m_NextScene = Scene.None;
		OldScene = m_CurrentScene;
		m_CurrentScene = scene;

		foreach (GameObject obj in m_SceneObjects)
		{
			if (obj != null)
			{
				Destroy(obj);
			}
		}
		m_SceneObjects.Clear();

		// The old objects go at the end of this frame; the new scene starts on the next one.
		yield return null;

		string[] roots;
		if (SceneRoots.TryGetValue(scene, out roots))
		{
			foreach (string root in roots)
			{
				GameObject obj = Instantiate(Resources.Load(root)) as GameObject;
				obj.name = root.Substring(root.LastIndexOf('/') + 1);
				m_SceneObjects.Add(obj);
			}
		}
	}

	/// <summary>
	/// アウトゲームのシーンへ
	/// </summary>
	public static void ChangeOutGame(OutGameManager.Scene scene)
	{
		if (Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.ChangeScene(scene);
			return;
		}

		// The out-game scene opens on its default screen.
		OutGameManager.m_DefaultScene = scene;
		ChangeScene(Scene.OutGame);
	}

	public static void GoTown()
	{
		ChangeOutGame(OutGameManager.Scene.Town);
	}

	public static void GoGacha()
	{
		ChangeOutGame(OutGameManager.Scene.Gacha);
	}

	/// <summary>
	/// The gacha screen holds both gachas; it opens on its own first page.
	/// </summary>
	public static void GoWeaponGacha()
	{
		ChangeOutGame(OutGameManager.Scene.Gacha);
	}

	/// <summary>
	/// クエストへ. difficulty is 0 normal, 1 hard, 2 nightmare; areaId is the area to open.
	/// </summary>
	public static void GoQuest(int difficulty, int areaId)
	{
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode = false;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue = difficulty;
		if (areaId > 0)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = areaId;
		}
		ChangeOutGame(OutGameManager.Scene.Area);
	}

	public static void GoEventQuest()
	{
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode = true;
		ChangeOutGame(OutGameManager.Scene.Area);
	}

	public static void GoCoop2(int difficulty)
	{
		Singleton<GlobalDataManager>.I.m_Environment.autoOpenCoop2 = true;
		Singleton<GlobalDataManager>.I.m_Environment.coopDifficulty = difficulty;
		ChangeOutGame(OutGameManager.Scene.Portal);
	}

	public static void GoCoop4(int difficulty)
	{
		Singleton<GlobalDataManager>.I.m_Environment.autoOpenCoop4 = true;
		Singleton<GlobalDataManager>.I.m_Environment.coopDifficulty = difficulty;
		ChangeOutGame(OutGameManager.Scene.Portal);
	}

	/// <summary>
	/// 一人で二人用クエストへ. The area screen opens at the quest's location and creates the room in
	/// the given lobby.
	/// </summary>
	public static void GoSingle2p(bool isHard, int areaId, int locationId, int questId, int lobbyId)
	{
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode = false;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue = isHard ? 1 : 0;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = areaId;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = locationId;
		Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId = lobbyId;
		Singleton<GlobalDataManager>.I.m_Environment.Single2PQuestId = questId;
		ChangeOutGame(OutGameManager.Scene.Area);
	}

	public static void GoInn()
	{
		ChangeOutGame(OutGameManager.Scene.Inn);
	}

	public static void GoInnParty()
	{
		ChangeOutGame(OutGameManager.Scene.Inn);
	}

	public static void GoInnLeaderSoul()
	{
		Singleton<GlobalDataManager>.I.m_Environment.autoOpenInnLeaderSoul = true;
		ChangeOutGame(OutGameManager.Scene.Inn);
	}

	public static void GoSmith()
	{
		GoSmith(false, false, false);
	}

	public static void GoSmithEnhance()
	{
		GoSmith(true, false, false);
	}

	public static void GoSmithUpgrade()
	{
		GoSmith(false, true, false);
	}

	public static void GoSmithChange()
	{
		GoSmith(false, false, true);
	}

	private static void GoSmith(bool enhance, bool upgrade, bool change)
	{
		Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShop = true;
		Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopEnhance = enhance;
		Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopUpgrade = upgrade;
		Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopChange = change;
		ChangeOutGame(OutGameManager.Scene.Inn);
	}

	/// <summary>
	/// 言語一覧を取得して選択画面を開く. onSelect receives the chosen language id.
	/// </summary>
	public void GetLanguageList(System.Action<int> onSelect)
	{
		Singleton<NetworkManager>.I.Request<LanguageListSendParam, LanguageListModel>(LanguageListModel.URL, new LanguageListSendParam(),
			(LanguageListModel ret) =>
			{
				if (ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
					return;
				}
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SelectLanguage")) as GameObject;
				obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
				obj.transform.localScale = Vector3.one;
				UI_SelectLanguage selectLanguage = obj.GetComponent<UI_SelectLanguage>();
				selectLanguage.Init(ret.result.languages, false, onSelect);
				selectLanguage.Open();
			});
	}

	private Scene m_CurrentScene = Scene.None;
	private Scene m_NextScene = Scene.None;
	private List<GameObject> m_SceneObjects = new List<GameObject>();
}
