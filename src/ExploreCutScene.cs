/*
 * Plays the exploration result cut scene. Setup stores the finished exploration's reward and deck,
 * and picks one of three scene prefabs from the quest flag and the rank. It then asynchronously
 * loads the scene, the environment background, and each hand unit's model, weapon models and
 * result motion. When the load finishes it calls onCompleteSetUp. Play must come after that,
 * because PlayCutScene reads the loaded m_Assets by the same paths. PlayCutScene spawns the scene,
 * background and units, waits a fixed time, destroys them, closes the mask and calls onClose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ExploreCutScene : MonoBehaviour
{
    /// <summary>
    /// The values start at 1, so plain is 1 and steampunk is 7. Both envPathMap and envBGMMap are
    /// keyed by these members.
    /// </summary>
    public enum EnvType
    {
        plain = 1,	//平原
        mountain,	//山岳
        ruin,		//遺跡
        castle,		//城
        wain,		//和
        magicruin,	//魔法遺跡
        steampunk,	//蒸気
    }

    System.Action m_OnClose;
    /// <summary>
    /// These defaults are replaced by the models passed to Setup.
    /// </summary>
    ExploreCompleteModel.ExploreReward m_RetReward = new ExploreCompleteModel.ExploreReward();
    UserExploreModel.Param m_userExplore = new UserExploreModel.Param();

    ExploreCompleteModel.Rank m_Rank;
    AssetsModel m_Assets;
    /// <summary>
    /// These paths serve both as load requests and as keys into m_Assets.results.
    /// </summary>
    static string m_CutScene_Monster  = "OutGame/Explore/Explore_monster.prefab";
    static string m_CutScene_Success  = "OutGame/Explore/Explore_success.prefab";
    static string m_CutScene_Fail     = "OutGame/Explore/Explore_failure.prefab";

    string m_CutScenePath;
    // 環境画像
    static Dictionary<EnvType, string> envPathMap = new Dictionary<EnvType, string>()
    {
        { EnvType.plain, 		 "OutGame/Explore/Explore_bg_Plain.prefab"   },
        { EnvType.mountain,    	 "OutGame/Explore/Explore_bg_Mountain.prefab"   },
        { EnvType.ruin,     	 "OutGame/Explore/Explore_bg_Ruin.prefab"   },
        { EnvType.castle,		 "OutGame/Explore/Explore_bg_Castle.prefab"   },
        { EnvType.wain,			 "OutGame/Explore/Explore_bg_wain.prefab"   },
        { EnvType.magicruin, 	 "OutGame/Explore/Explore_bg_MagicRuin.prefab"   },
        { EnvType.steampunk,	 "OutGame/Explore/Explore_bg_SteamPunk.prefab"   },
    };

    // 環境ごとのBGM
    static Dictionary<EnvType, SoundManager.BGM> envBGMMap = new Dictionary<EnvType, SoundManager.BGM>()
    {
        { EnvType.plain,     	SoundManager.BGM.Stg_Grass_D   		},
        { EnvType.mountain,    	SoundManager.BGM.Stg_Mountain_D		},
        { EnvType.ruin,     	SoundManager.BGM.Stg_Ruin_D		    },
        { EnvType.castle,		SoundManager.BGM.Stg_Castle_D		},
        { EnvType.wain,			SoundManager.BGM.Stg_Japan_D		},
        { EnvType.magicruin,	SoundManager.BGM.Music13			},
        { EnvType.steampunk,	SoundManager.BGM.Stg_Factory_D		},
    };

    int m_CutSkipCount = 0;
    
    /// <summary>
    /// These are local offsets under the cut scene object for hand slots 0 to 3.
    /// </summary>
    static Vector3[] initialPosition =
    {
        new Vector3(0,0,    0),
        new Vector3(-1,0,-0.3f),
        new Vector3(0.85f,0,-0.9f),
        new Vector3(-0.35f,0,-1.7f)
    };
    
    GameObject m_Cut01_Obj;
    GameObject m_BgObj;
    List<GameObject> m_CutPlayerList = new List<GameObject>();
    EnvType m_EnvType = EnvType.plain;

    // ========================================================================

    // 準備
	public void Setup(ExploreCompleteModel.Param compModel, UserExploreModel.Param userExplore, System.Action onCompleteSetUp, System.Action onClose)
	{
        // The environment key must be in envPathMap, because LoadAssets and PlayCutScene index the
        // map directly.
        m_OnClose = onClose;
        m_userExplore = userExplore;
        m_RetReward = compModel.retReward;

        // The rank arrives as a number in the reward and is cast to the enum here.
        m_Rank    = (ExploreCompleteModel.Rank)m_RetReward.rank;
        m_EnvType = m_RetReward.QuestEnvType;

        // The path must be set before LoadAssets runs, since the path is the first load request.
        m_CutScenePath = GetCutScenePath();

        Util.GCCollect();

        // Setup only stores state and starts loading. The caller learns the load is done through
        // onCompleteSetUp.
        LoadAssets(() =>
        {
            if (onCompleteSetUp != null)
            {
                onCompleteSetUp();
            }
        });
	}

    // 再生
    public void Play()
    {
        // Calling Play before the setup callback fires would index a null m_Assets.
        StartCoroutine(PlayCutScene());
    }

    // --------------------------------------

    void SetUpCut01Players(UnitModel.Param unit, int index)
    {
        int cardId = unit.Card.modelId;
        
        // Models are loaded with the InGame job style, which matches the model paths requested in
        // LoadAssets.
        GameObject prefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(cardId, CardModel.Param.JobStyleScene.InGame) as GameObject;
        GameObject plyr = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        m_CutPlayerList.Add(plyr);
        // Each figure is parented under the cut scene, so destroying m_Cut01_Obj also removes
        // every figure.
        plyr.transform.parent = m_Cut01_Obj.transform;
        // A slot index of 4 or more falls back to initialPosition[0]. For example, the fifth unit
        // (index 4) stands at the origin, overlapping slot 0.
        plyr.transform.localPosition = initialPosition.Length <= index ? initialPosition[0] : initialPosition[index];
        plyr.transform.localScale = Vector3.one;
        
        Player playerComponent = plyr.AddComponent<Player>();
        playerComponent.SetupParameterFromUnitModel(unit);
        playerComponent.ShowWeapon();
        // The shadow is set up and then hidden. The CharacterController is turned off so the
        // figure stays where it was placed.
        playerComponent.SetupShadow(0.0f);
        playerComponent.ShadowRoot.SetActive(false);
        playerComponent.characterController.enabled = false;
        
        string motionName = GetMotionName(unit);
        
        Animation anim = plyr.GetComponent<Animation>();
        anim.Stop();
        // The clip is registered under the same name it is played by, and that name comes from
        // GetMotionName.
        anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(motionName), motionName);
        // AlwaysAnimate keeps the clip running even when the figure's renderers are off screen.
        anim.cullingType = AnimationCullingType.AlwaysAnimate;
        
        anim.Play(motionName);
    }

    // 再生
    IEnumerator PlayCutScene()
    {
        m_Cut01_Obj = Instantiate(m_Assets.results[m_CutScenePath].asset) as GameObject;
        m_BgObj = Instantiate(m_Assets.results[envPathMap[m_EnvType]].asset) as GameObject;

        // The Select call pairs each hand unit with its zero-based slot, which then chooses its
        // position.
        foreach (var rc in m_userExplore.deck.HandUnits.Select((v, i) => new { v, i }))
        {
            SetUpCut01Players(rc.v, rc.i);
        }
        
        // The first wait is 4 s in portrait and 5 s otherwise. With the two waits after it, the
        // scene lasts 5.5 s or 6.5 s in total.
        if (ScreenOrientationManager.Instance.IsPortrait())
        {
            yield return new WaitForSeconds(4.0f);
        }
        else
        {
            yield return new WaitForSeconds(5.0f);
        }
        
        yield return new WaitForSeconds(1.0f);
        
        yield return new WaitForSeconds(0.5f);
        
        Destroy(m_Cut01_Obj);
        Destroy(m_BgObj);
        
        // The mask closes before onClose runs, so the next screen opens after it.
        Singleton<MaskManager>.I.Close(true);
        
        Close();
    }

    // --------------------------------------

    string GetCutScenePath()
    {
        // A quest outranks the rank, so a quest result shows the monster scene even on success; a
        // great success shows the success scene.
        // GetMotionPath and GetMotionName test in the same order, so the loaded clip and the
        // played clip name agree.
        if (m_RetReward.HasQuest)
        {
            return m_CutScene_Monster;
        }
        if (m_Rank == ExploreCompleteModel.Rank.Success || m_Rank == ExploreCompleteModel.Rank.GrateSuccess)
        {
            return m_CutScene_Success;
        }
        return m_CutScene_Fail;
    }

    /// <summary>
    /// GetMotionPath picks the motion asset LoadAssets requests. GetMotionName picks the clip name
    /// SetUpCut01Players plays, using the same index for each case.
    /// </summary>
    string GetMotionPath(UnitModel.Param unit)
    {
        if (m_RetReward.HasQuest)
        {
            return unit.Card.GetMotionPathExplore(5);
        }
        if (m_Rank == ExploreCompleteModel.Rank.Success || m_Rank == ExploreCompleteModel.Rank.GrateSuccess)
        {
            return unit.Card.GetMotionPathExplore(6);
        }
        return unit.Card.GetMotionPathExplore(7);
    }

    string GetMotionName(UnitModel.Param unit)
    {
        // The unit's motion type and weapon type go into the name, so units with different weapons
        // get different clips.
        int motionTypeIndex = (int)unit.Card.motionType;
        int weaponTypeIndex = (int)unit.Card.WeaponType;

        if (m_RetReward.HasQuest)
        {
            return Motion.GetAnimationNameByType(5, motionTypeIndex, weaponTypeIndex, CardModel.Param.JobStyleScene.None);
        }
        if (m_Rank == ExploreCompleteModel.Rank.Success || m_Rank == ExploreCompleteModel.Rank.GrateSuccess)
        {
            return Motion.GetAnimationNameByType(6, motionTypeIndex, weaponTypeIndex, CardModel.Param.JobStyleScene.None);
        }
        return Motion.GetAnimationNameByType(7, motionTypeIndex, weaponTypeIndex, CardModel.Param.JobStyleScene.None);
    }

    void LoadAssets(System.Action onComplete)
    {
        // Each unit adds its model, one weapon model and one motion. DoubleSword units add a
        // second weapon model as well.
        List<string> requestList = new List<string>();

        requestList.Add(m_CutScenePath);
        requestList.Add(envPathMap[m_EnvType]);

        foreach (UnitModel.Param unit in m_userExplore.deck.HandUnits)
        {
            requestList.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.InGame));

            requestList.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
            if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword)
            {
                // The true flag requests the DoubleSword's other weapon model.
                requestList.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
            }

            requestList.Add(GetMotionPath(unit));
        }

        // The reply is stored before onComplete runs, so callers can use m_Assets as soon as they
        // are notified.
        Singleton<ResourceManager>.I.LoadAsyncRequest(requestList, this, (AssetsModel retAssets) =>
        {
            m_Assets = retAssets;

			if (onComplete != null)
			{
				onComplete();
			}
		});
    }

    // --------------------------------------

	public void OnButton(GameObject buttonObj)
	{
        // The button is matched by its GameObject name. Any other button is ignored.
        switch (buttonObj.name)
		{
            case "Button (BG)":
                m_CutSkipCount++;
                break;
        }
    }

    // --------------------------------------

    // 終了
    private void Close()
    {
        // 閉じて次の画面に遷移
        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }
}
