/*
 * Plays the departure cut scene for an exploration. Setup stores the exploration and starts an
 * asynchronous load of the single scene prefab plus each hand unit's model and departure motion.
 * The motion is chosen by slot index, and onCompleteSetUp fires once the load finishes. Play then
 * runs PlayCutScene, which must wait for that callback because it reads m_Assets. PlayCutScene
 * spawns the scene and the units, waits a fixed 5.5 s, destroys them, closes the mask and calls
 * onClose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ExploreCutSceneDeparture : MonoBehaviour
{
    UserExploreModel.Param m_userExplore = new UserExploreModel.Param();
    
    AssetsModel m_Assets;
    System.Action m_OnClose;
    
    /// <summary>
    /// This path is both the first load request and the key into m_Assets.results.
    /// </summary>
    static string m_CutScenePath = "OutGame/Explore/Explore_Departure.prefab";
    
    int m_CutSkipCount = 0;
    
    GameObject m_Cut_Obj;
    List<GameObject> m_CutPlayerList = new List<GameObject>();
    
    // ========================================================================
    
    // 準備
	public void Setup(UserExploreModel.Param userExplore, System.Action onCompleteSetUp, System.Action onClose)
	{
		m_OnClose = onClose;
		m_userExplore = userExplore;
        
        Util.GCCollect();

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
        StartCoroutine(PlayCutScene());
    }
    
    // --------------------------------------
    
    void SetUpPlayers(UnitModel.Param unit, int index)
    {
        int cardId = unit.Card.modelId;
        
        // The model uses JobStyleScene.None, which matches the model path requested in LoadAssets.
        GameObject prefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(cardId, CardModel.Param.JobStyleScene.None) as GameObject;
        GameObject plyr = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		
        m_CutPlayerList.Add(plyr);
        
        // Every figure sits at the scene's local origin under m_Cut_Obj, so destroying m_Cut_Obj
        // removes the figures too. Any placement difference must come from the per-slot motion.
        plyr.transform.parent = m_Cut_Obj.transform;
        plyr.transform.localPosition = Vector3.zero;
        plyr.transform.localScale = Vector3.one;

        // The clip name depends only on the slot, not on the unit's card, so all units in the same
        // slot play the same motion.
        string motionName = GetMotionName(index);

        Animation anim = plyr.GetComponent<Animation>();
        anim.Stop();
        // The clip is added under the name it is then played by, after anim.Stop() has halted any
        // clip already playing.
        anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(motionName), motionName);
        anim.cullingType = AnimationCullingType.AlwaysAnimate;
        
        anim.Play(motionName);
    }
    
    // 再生
    IEnumerator PlayCutScene()
    {
        m_Cut_Obj = Instantiate(m_Assets.results[m_CutScenePath].asset) as GameObject;

        // Each hand unit is paired with its zero-based slot index, which picks its motion.
        foreach (var rc in m_userExplore.deck.HandUnits.Select((v, i) => new { v, i }))
        {
            SetUpPlayers(rc.v, rc.i);
        }

        // The three waits add up to a fixed 5.5 s, with no check of screen orientation.
        yield return new WaitForSeconds(4.0f);
        
        yield return new WaitForSeconds(1.0f);
        
        yield return new WaitForSeconds(0.5f);
        
        Destroy(m_Cut_Obj);
        
        Singleton<MaskManager>.I.Close(true);
        
        Close();
    }
    
    // --------------------------------------

    string GetMotionName(int slotIndex)
    {
        // The motion type is offset by the slot. For example, slot 0 gives 14 and slot 2 gives 16.
        int motionType = 14 + slotIndex;
        return Motion.GetAnimationNameByCommon(motionType, 0, 0, CardModel.Param.JobStyleScene.None);
    }
    
    void LoadAssets(System.Action onComplete)
    {
        List<string> requestList = new List<string>();

        requestList.Add(m_CutScenePath);

        var deck = m_userExplore.deck.HandUnits;
        foreach (var rc in deck.Select((v, i) => new { v, i }))
        {
            requestList.Add(CardModel.Param.GetModelPath(rc.v.Card.modelId, CardModel.Param.JobStyleScene.None));
            // The motion asset is also chosen by slot index, so load order follows hand order.
            requestList.Add(rc.v.Card.GetMotionPathExploreDepature(rc.i));
        }

        Singleton<ResourceManager>.I.LoadAsyncRequest(requestList, this, (AssetsModel retAssets) =>
        {
            // The assets are stored before the callback, so Play can run as soon as onComplete
            // fires.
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
        // Only the button named "Button (BG)" is handled, and it just increments the counter.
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
