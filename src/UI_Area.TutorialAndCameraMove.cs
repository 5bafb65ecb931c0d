/*
 * Drives the area screen's tutorial hints, dialogues and map motion. Tutorial methods check the
 * global tutorial state and place pointing fingers or a one-off simple talk, replacing any finger
 * or talk they stored before. The camera zoom methods share m_hasCompletedZoom, so only one zoom
 * runs at a time, and each zoom tweens the 3D camera and horizon to near or far values that the
 * current area's cameraAngle can override. Other helpers pan the map root to a location, walk the
 * map character along the chain of previous locations, keep deck page arrows in step with the
 * centred deck, and hide this screen while a reward character or cut scene plays from a talk, then
 * resume the talk.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using Message;

/// <summary>
/// エリアトップ画面のUIスクリプト
/// </summary>
public partial class UI_Area : UIController
{
    /// <summary>
    /// フレンドお喋り イベント関数 ( チュートリアル )
    /// </summary>
	private void TutorialFriendTalkEvent()
	{
		// Runs only during the helper-select tutorial and only until the "quest_helper" flag is
		// saved, so the two-page talk appears once; the flag is written in the close callback, so
		// closing the talk is what stops it from showing again.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsHelperSelectTutorial() == true)
		{
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("quest_helper") == false)
			{
				// CreateSimpleTalk destroys any earlier talk first, so m_SimpleTalk holds at most
				// one instance.
				UI_SimpleTalk talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();

				UI_SimpleTalk.PageInfo page0 = new UI_SimpleTalk.PageInfo();
				page0.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_TALK_AREA_HELPER_0);
				page0.SetCharacter(10400010);
				info.m_PageInfos.Add(page0);
				
				UI_SimpleTalk.PageInfo page1 = new UI_SimpleTalk.PageInfo();
				page1.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_TALK_AREA_HELPER_1);
				page1.SetCharacter(10400010);
				info.m_PageInfos.Add(page1);
	
				talk.Open(info, () =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("quest_helper");
					DestroySimpleTalk();
				});
			}
		}
	}
	
    /// <summary>
    /// デッキお喋り イベント関数 ( チュートリアル )
    /// </summary>
	private void TutorialDeckTalkEvent()
	{
	}
	
	
    /// <summary>
    /// マップ指示 ( チュートリアル )
    /// </summary>
	private void TutorialMapFinger()
	{
		// Places one finger on the last entry of m_AreaLocations; with no locations nothing is
		// created.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() == true) // チュートリアルの場合
		{
			if (0 < m_AreaLocations.Count) // ネストが表示されている場合
			{
				UI_AreaLocation last = m_AreaLocations[m_AreaLocations.Count - 1];
				
				UI_Finger finger = CreateFinger(last.gameObject, true, true);
				// Both pages above use the same character id and only the body text differs.
				finger.transform.localScale = 0.5f * Vector3.one; // <== しょうがない調整
				// Texture-mode locations get the finger lifted 100 units up; other locations get
				// no offset.
				finger.m_ConstOffset = ((last.IsTextureMode == true) ? (100f) : (0f)) * Vector3.up; // <== しょうがない調整
				
				// The finger is made to face the map's 3D camera and put on its own layer.
				finger.SetBillBoardCamera(m_MapInfo.m_3DCamera);
				finger.gameObject.layer = LayerMask.NameToLayer("TutorialFinger"); // 指示者用レイヤー
			}
		}
	}
	
    /// <summary>
    /// ネスト指示 && 戻る指示 ( チュートリアル )
    /// </summary>
	private void TutorialLocationFinger()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() == true) // チュートリアルの場合
		{
			// 前回の追跡オブジェクトを特殊消去
			if (m_FingerObjLocation != null) { Destroy(m_FingerObjLocation); m_FingerObjLocation = null; }
			
			if (0 < m_LocationInfo.m_QuestListItems.Count) // クエストアイテムが存在している場合
			{
				// On the last location the finger points at the first quest item; on any other
				// location it points at the back button. With no quest items no finger is made.
				if (m_CurrentLocationNo == m_AreaLocations.Count - 1) // 最後のネストの場合
				{
					m_FingerObjLocation = CreateFinger(m_LocationInfo.m_QuestListItems[0].gameObject, true, false);
				}
				else
				{
					m_FingerObjLocation = CreateFinger(m_LocationInfo.m_BtnBack.gameObject, true, true);
				}
			}
		}
	}
	
    /// <summary>
    /// 友達指示 && 戻る指示 ( チュートリアル )
    /// </summary>
	private void TutorialFriendFinger()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() == true) // チュートリアルの場合
		{
			// 前回の追跡オブジェクトを特殊消去
			if (m_FingerObjFriend != null) { Destroy(m_FingerObjFriend); m_FingerObjFriend = null; }
			
			if (0 < m_FriendInfo.m_FriendListItems.Count) // フレンドアイテムが存在している場合
			{
				// Collects the quests whose locationId matches the current global location.
				var questQuery = (from q in m_LocationInfo.m_Quests where q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId select q);
				var locationQuests = questQuery.ToList();
				// The && means locationQuests[0] is read only on the last location; there it needs
				// at least one matching quest, or the indexer throws. The finger goes to the first
				// friend only when the current quest is that first matching quest; otherwise it
				// goes to the back button.
				if (m_CurrentLocationNo == m_AreaLocations.Count - 1 && Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == locationQuests[0].questId) // 最後のネストかつ最後のクエストの場合
				{
					m_FingerObjFriend = CreateFinger(m_FriendInfo.m_FriendListItems[0].gameObject, true, true);
				}
				else
				{
					m_FingerObjFriend = CreateFinger(m_FriendInfo.m_BtnBack.gameObject, true, true);
				}
			}
		}
	}
	
    /// <summary>
    /// デッキ指示 && 戻る指示 ( チュートリアル )
    /// </summary>
	private void TutorialDeckFinger()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() == true) // チュートリアルの場合
		{
			// 前回の追跡オブジェクトを特殊消去
			if (m_FingerObjDeck != null) { Destroy(m_FingerObjDeck); m_FingerObjDeck = null; }
			
			// Same quest filter and test as the friend finger, but it runs even when lists are
			// empty, so on the last location a current location with no matching quest makes
			// locationQuests[0] throw.
			var questQuery = (from q in m_LocationInfo.m_Quests where q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId select q);
			var locationQuests = questQuery.ToList();
			if (m_CurrentLocationNo == m_AreaLocations.Count - 1 && Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == locationQuests[0].questId) // 最後のネストかつ最後のクエストの場合
			{
				// Points at the deck OK button when the tutorial should go on, otherwise at the
				// deck back button.
				m_FingerObjDeck = CreateFinger(m_DeckInfo.m_ButtonOK.gameObject, true, true);
			}
			else
			{
				m_FingerObjDeck = CreateFinger(m_DeckInfo.m_BtnBack.gameObject, true, true);
			}
		}
	}
	
	
    /// <summary>
    /// 会話生成
    /// </summary>
    /// <param name="parent"></param>
    /// <returns></returns>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        // Destroys any earlier talk first, so only one talk object is live and m_SimpleTalk always
        // refers to the newest one.
        DestroySimpleTalk();

        // Loads the prefab from Resources, parents it under the given object and resets its local
        // scale to one.
        GameObject simpleTalkObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        simpleTalkObject.transform.parent = parent.transform;
        simpleTalkObject.transform.localScale = Vector3.one;
        m_SimpleTalk = simpleTalkObject.GetComponent<UI_SimpleTalk>();

        return m_SimpleTalk;
    }

    /// <summary>
    /// 会話破棄
    /// </summary>
    private void DestroySimpleTalk()
    {
        // Safe to call repeatedly: after the first call m_SimpleTalk is null and nothing else
        // happens.
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// クエスト表示モード変更ボタンのイベント
    /// </summary>
    /// <param name="modeIndex"></param>
    /// <returns></returns>
    private int ChangeQuestViewMode(int modeIndex)
    {
        // Reduces any index to two modes, e.g. 3 gives mode 1 and 4 gives mode 0; a negative index
        // keeps its sign, so -1 gives -1.
        UI_QuestListItem.ViewMode mode = (UI_QuestListItem.ViewMode)(modeIndex % 2);

        foreach (UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
        {
            // Applies the same mode to every quest item and returns the reduced value so the
            // caller can store it.
            item.ChangeViewMode(mode);
        }

        return (int)mode;
    }

    /// <summary>
    /// ピンチされた時に呼ぶイベント
    /// </summary>
    /// <param name="info"></param>
    void OnPinch(PinchInfo info)
    {
        // A positive magnitude past the threshold zooms out and a negative one past minus the
        // threshold zooms in; values inside the band do nothing.
        float magnitude = info.magnitude;
        if (magnitude > m_MapInfo.m_PinchThreshold)
        {
            MapOutAnimation();
        }
        else if (magnitude < -m_MapInfo.m_PinchThreshold)
        {
            MapInAnimation();
        }
    }

    /// <summary>
    /// 初回のアニメに備えてアニメさせる前の位置に瞬間的に移動する
    /// </summary>
    private void SetupMapInAnimationFirst()
    {
        // Marks that the first zoom-in is still due, then snaps the camera to z -1000 with no
        // rotation and raises the horizon to y 128, so MapInAnimationFirst starts from this pose.
        m_doesNeedMapInAnimation = true;
        var position = m_MapInfo.m_3DCamera.transform.localPosition;
        var adjustedPosition = new Vector3(position.x, 0, -1000f);
        var adjustedRotation = Quaternion.Euler(Vector3.zero);
        var horizonPosition = m_MapInfo.m_Holizon.transform.localPosition;
        var adjustedHorizonPosition = new Vector3(horizonPosition.x, 128f, m_MapInfo.m_Holizon.transform.localPosition.z);
        m_MapInfo.m_3DCamera.transform.localPosition = adjustedPosition;
        m_MapInfo.m_3DCamera.transform.localRotation = adjustedRotation;
        m_MapInfo.m_Holizon.transform.localPosition = adjustedHorizonPosition;
    }

    /// <summary>
    /// 初回のみのカメラズームインアニメーション
    /// </summary>
    /// <param name="sec"></param>
    /// <param name="delay"></param>
    private void MapInAnimationFirst(float sec = 3, float delay = 0, Action onComplete = null)
    {
        // The flag set by SetupMapInAnimationFirst makes this zoom happen once; later calls only
        // run onComplete at once.
        if (m_doesNeedMapInAnimation)
        {
            m_doesNeedMapInAnimation = false;
            // If a zoom is already running, MapInAnimation returns at once and neither starts a
            // tween nor calls onComplete, though the flag is already cleared.
            MapInAnimation(sec, delay, iTween.EaseType.easeInOutSine, onComplete);
        }
        else
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    /// <summary>
    /// カメラズームインアニメーション
    /// </summary>
    /// <param name="sec"></param>
    /// <param name="delay"></param>
    /// <param name="easetype"></param>
    private void MapInAnimation(float sec = 1, float delay = 0, iTween.EaseType easetype = iTween.EaseType.linear, Action onComplete = null)
    {
        // m_hasCompletedZoom works as a lock: a zoom-in or zoom-out requested while another is in
        // flight is dropped.
        if (!m_hasCompletedZoom)
        {
            return;
        }
        m_hasCompletedZoom = false;

        // The lock is released only when the camera move tween completes, after the caller's
        // callback runs.
        Action wrappedOnComplete = () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
            m_hasCompletedZoom = true;
        };
       
        float DEFAULT_POS_X_NEAR = -450f;
        float DEFAULT_POS_Y_NEAR = -400f;
        float DEFAULT_POS_Z_NEAR = -45f;

        float DEFAULT_POS_X_NEAR2 = -250f;
        float DEFAULT_POS_Y_NEAR2 = -520f;
        float DEFAULT_POS_Z_NEAR2 = 340f;

        // Fallback pose when the area has no cameraAngle: position x 0, y -250 and z -520 with an
        // x angle of 340 in a specified area, otherwise y -450 and z -400 with an x angle of -45.
        var IsSpecifyArea = m_MapInfo.IsSpecifyArea;
        float NearCameraPosX = 0;
        float NearCameraPosY = IsSpecifyArea ? DEFAULT_POS_X_NEAR2 : DEFAULT_POS_X_NEAR;
        float NearCameraPosZ = IsSpecifyArea ? DEFAULT_POS_Y_NEAR2 : DEFAULT_POS_Y_NEAR;

        float NearCameraAngleX = IsSpecifyArea ? DEFAULT_POS_Z_NEAR2 : DEFAULT_POS_Z_NEAR;
        float NearCameraAngleY = 0;
        float NearCameraAngleZ = 0;

        // When the area defines cameraAngle, its nearCamera position and rotation replace all six
        // fallback values.
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle != null)
        {
            Vector3 nearCameraPos = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.nearCamera.pos;
            Vector3 nearCameraRot = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.nearCamera.rot;

            NearCameraPosX = nearCameraPos.x;
            NearCameraPosY = nearCameraPos.y;
            NearCameraPosZ = nearCameraPos.z;

            NearCameraAngleX = nearCameraRot.x;
            NearCameraAngleY = nearCameraRot.y;
            NearCameraAngleZ = nearCameraRot.z;
        }

        // Move and rotate share time, delay and easing so they finish together; only the move
        // carries the completion callback.
        iTween.MoveTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash("x", NearCameraPosX, "y", NearCameraPosY, "z", NearCameraPosZ, "islocal", true, "easetype", easetype, "delay", delay, "time", sec, "oncomplete", wrappedOnComplete));
        // The rotation calls OnUpdateCameraMove on this object every step, so sunlight follows the
        // camera tilt during the zoom.
        iTween.RotateTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash("x", NearCameraAngleX, "y", NearCameraAngleY, "z", NearCameraAngleZ, "islocal", true, "easetype", easetype, "delay", delay, "time", sec, "onupdate", "OnUpdateCameraMove", "onupdatetarget", gameObject));
        // The horizon drops to y 0 while zooming in; zooming out raises it to 256.
        iTween.MoveTo(m_MapInfo.m_Holizon.gameObject, iTween.Hash("y", 0, "islocal", true, "easetype", easetype, "delay", delay, "time", sec));
    }
    /// <summary>
    /// カメラズームアウトアニメーション
    /// </summary>
    /// <param name="sec"></param>
    /// <param name="delay"></param>
    /// <param name="easetype"></param>
    private void MapOutAnimation(float sec = 1, float delay = 0, iTween.EaseType easetype = iTween.EaseType.linear)
    {
        // Far fallback is the camera at z -800 with zero rotation, used when the area has no
        // cameraAngle.
        float DEFAULT_POS_X_FAR = 0;
        float DEFAULT_POS_Y_FAR = 0;
        float DEFAULT_POS_Z_FAR = -800f;

        float FarCameraPosX = DEFAULT_POS_X_FAR;
        float FarCameraPosY = DEFAULT_POS_Y_FAR;
        float FarCameraPosZ = DEFAULT_POS_Z_FAR;

        float FarCameraAngleX = 0;
        float FarCameraAngleY = 0;
        float FarCameraAngleZ = 0;

        // Same lock as MapInAnimation; here it is checked after the fallback values are set, and
        // an early return skips the tweens.
        if (!m_hasCompletedZoom)
        {
            return;
        }
        m_hasCompletedZoom = false;

        Action onComplete = () =>
        {
            m_hasCompletedZoom = true;
        };

        // The area's distantCamera position and rotation replace the fallback when cameraAngle
        // exists.
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle != null)
        {
            Vector3 farCameraPos = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.distantCamera.pos;
            Vector3 farCameraRot = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.distantCamera.rot;

            FarCameraPosX = farCameraPos.x;
            FarCameraPosY = farCameraPos.y;
            FarCameraPosZ = farCameraPos.z;

            FarCameraAngleX = farCameraRot.x;
            FarCameraAngleY = farCameraRot.y;
            FarCameraAngleZ = farCameraRot.z;
        }

        // Only this move tween clears the lock on completion.
        iTween.MoveTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash("x", FarCameraPosX, "y", FarCameraPosY, "z", FarCameraPosZ, "islocal", true, "easetype", easetype, "delay", delay, "time", sec, "oncomplete", onComplete));
        iTween.RotateTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash("x", FarCameraAngleX, "y", FarCameraAngleY, "z", FarCameraAngleZ, "islocal", true, "easetype", easetype, "delay", delay, "time", sec, "onupdate", "OnUpdateCameraMove", "onupdatetarget", gameObject));
        iTween.MoveTo(m_MapInfo.m_Holizon.gameObject, iTween.Hash("y", 256, "islocal", true, "easetype", easetype, "delay", delay, "time", sec));
    }

    /// <summary>
    /// ロケーション画像の読み込み完了待機
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitLocationTextureLoad(Action onComplete)
    {
        // Checks once per frame end until the location texture is assigned; if it never is, the
        // coroutine never reaches onComplete.
        while (m_LocationInfo.m_TextureImage.mainTexture == null)
        {
            yield return new WaitForEndOfFrame();
        }
        onComplete();
    }

    /// <summary>
    /// 1フレーム待機
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitOneFrame(Action onComplete)
    {
        // Waits one frame end and then runs the callback; onComplete must not be null.
        yield return new WaitForEndOfFrame();
        onComplete();
    }

    /// <summary>
    /// 現在のロケーションタブへマップを移動する
    /// </summary>
    private void MoveCameraToCurrentLocation(Action onComplete)
    {
        // m_CurrentLocationNo must be a valid index into m_AreaLocations.
        StartCoroutine(MoveCameraToPosition(m_AreaLocations[m_CurrentLocationNo].transform.localPosition, onComplete));
    }

    /// <summary>
    /// 特定の位置へマップを移動する
    /// </summary>
    /// <returns></returns>
    IEnumerator MoveCameraToPosition(Vector3 pos, Action onComplete = null)
    {
        // The root moves opposite the target so the location ends at m_Ofs; e.g. pos (300,100,0)
        // with m_Ofs (100,0,0) gives tpos (-200,-100,0).
        Vector3 tpos = (pos - m_Ofs)*-1f;

        iTween.MoveTo(m_MapInfo.m_3DRoot.gameObject, iTween.Hash("position", tpos, "islocal", true, "time", m_CameraTime, "delay", m_CameraDelay, "onupdate", (Action<float>)((rate) =>
        {
            // The clip offset is set to the negated root position on each step and at the end, so
            // the clip region stays on the same screen area while the root slides.
            m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
        }), "oncomplete", (Action)(() =>
        {
            m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
        })));

        // The callback waits on elapsed time, not on the tween's own completion.
        yield return new WaitForSeconds(m_CameraTime + m_CameraDelay);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// カメラの向きに応じて太陽光の角度を払う
    /// </summary>
    private void OnUpdateCameraMove()
    {
        // Without a sunlight object the camera tween still runs; only the light update is skipped.
        if (m_Sunlight == null) return;

        // DeltaAngle turns the camera's x tilt into a signed angle, e.g. 340 becomes -20, giving
        // alpha 20/45 ≈ 0.44; 45 degrees either way gives 1, and larger tilts are not clamped
        // here.
        var AngleDelta = Mathf.DeltaAngle(0, m_MapInfo.m_3DCamera.transform.localRotation.eulerAngles.x);
        m_Sunlight.GetComponent<Sunlight>().alpha = (Mathf.Abs(AngleDelta) / 45);
    }

    /// <summary>
    /// ロケーション間の経路を取得するテスト
    /// </summary>
    /// <returns></returns>
    private IList GetLocationPath(int startNo, int endNo)
    {
        // Maps each locationId to its index so prevLocationId links can be followed; two locations
        // with the same locationId make Dictionary.Add throw.
        List<int> startList = new List<int>();
        List<int> endList = new List<int>();
        Dictionary<int, int> idxLocationList = new Dictionary<int, int>();

        foreach (var item in m_AreaLocations.Select((v, i) => new { v, i }))
        {
            if (item.v.m_Location == null)
            {
                continue;
            }
            idxLocationList.Add(item.v.m_Location.locationId, item.i);
        }

        int targetIndex = startNo;

        // Walks back from startNo along prevLocationId, recording indices, and stops at a missing
        // location, an unknown previous id, or after startNo + 1 steps.
        for (int i = 0; i <= startNo; i++)
        {
            startList.Add(targetIndex);
            if (m_AreaLocations[targetIndex].m_Location == null)
            {
                break;
            }
            int prevId = m_AreaLocations[targetIndex].m_Location.prevLocationId;
            if (idxLocationList.ContainsKey(prevId))
            {
                targetIndex = idxLocationList[prevId];
            }
            else
            {
                break;
            }
        }

        // The same backward walk from endNo; reversing it below puts the chain root first.
        targetIndex = endNo;

        for (int i = 0; i <= endNo; i++)
        {
            endList.Add(targetIndex);
            if (m_AreaLocations[targetIndex].m_Location == null)
            {
                break;
            }
            int prevId = m_AreaLocations[targetIndex].m_Location.prevLocationId;
            if (idxLocationList.ContainsKey(prevId))
            {
                targetIndex = idxLocationList[prevId];
            }
            else
            {
                break;
            }
        }

        endList.Reverse();
        int startIndex = startList.Count - 1;
        int endIndex = 0;

        // Finds the first start-chain entry that also lies on the end chain; with no shared entry
        // the defaults join the whole start chain to the whole reversed end chain.
        foreach (int locationIndex in startList)
        {
            if (endList.Contains(locationIndex))
            {
                startIndex = startList.IndexOf(locationIndex);
                endIndex = endList.IndexOf(locationIndex);
                break;
            }
        }
        // Example: start chain 3,2,0 and reversed end chain 0,1,4 meet at 0 (startIndex=2, endIndex=0). That gives
        // 3,2,0,0,1,4, and Distinct drops the repeat to give 3,2,0,1,4.
        return startList.GetRange(0, startIndex + 1).Concat(endList.GetRange(endIndex, endList.Count - endIndex)).Distinct().ToList();
    }

    /// <summary>
    /// キャラの移動のテスト
    /// </summary>
    /// <returns></returns>
    private void WalkCharacter(int startNo, int endNo)
    {
        // Nothing moves when start and end are equal.
        if (startNo == endNo) { return; }
        m_MapInfo.m_TweenPath.nodes = new List<Vector3>();
        // A negative start means there is no previous location: the path is the end position
        // twice, so the character goes straight to the end.
        if (startNo < 0)
        {
            m_MapInfo.m_TweenPath.nodes.Add(m_AreaLocations[endNo].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
            m_MapInfo.m_TweenPath.nodes.Add(m_AreaLocations[endNo].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
        }
        else
        {
            // Only the start and end nodes get m_TestCharaPosAdjust; locations passed on the way
            // keep their raw positions.
            List<int> nos = (List<int>)GetLocationPath(startNo, endNo);
            foreach (int i in nos)
            {
                Vector3 pos = m_AreaLocations[i].transform.localPosition;
                if (i == startNo || i == endNo)
                {
                    pos += m_MapInfo.m_TestCharaPosAdjust;
                }
                m_MapInfo.m_TweenPath.nodes.Add(pos);
            }
        }

		Vector3 oldPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;
        // The move reads its nodes from the path named "Path" and runs at a constant speed with
        // linear easing, starting from the character's current position rather than jumping to the
        // path.
        iTween.MoveTo(m_MapInfo.m_CharacterAdjust.gameObject, iTween.Hash("path", iTweenPath.GetPath("Path"), "speed", m_TestCharaWalkSpeed, "islocal", true, "movetopath", false, "easetype", iTween.EaseType.linear, "onstart", (Action)(() =>
        {
			// Switches the character to its run motion when the walk begins.
			Motion.CrossFadeRun(m_MapInfo.m_Character.animation, (int)m_MapInfo.m_Character.unit.Card.motionType, m_MapInfo.m_Character.EquipWeapon.type, m_MapInfo.m_Character.jobStyleScene, ref m_MapInfo.m_Character.currentAnimationName);
        }), "onupdate", (Action)(() =>
        {
			// Turns each step's movement into a facing; steps with no movement are skipped so the
			// last facing stays.
			Vector3 delta = (m_MapInfo.m_CharacterAdjust.transform.localPosition - oldPosition);
			if (0 >= delta.sqrMagnitude) return;

			float atan2 = (Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);
			// Moving up (delta 0,1) gives atan2 90 and angleZ 0; moving right (1,0) gives angleZ
			// -90. The turn about the down axis is combined with the fixed m_CharaSlant tilt about
			// the right axis.
			float angleZ = atan2 - 90f;
	 		m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(angleZ, Vector3.down);

			oldPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;
        }), "oncomplete", (Action)(() =>
        {
			// On arrival the character turns to 180 degrees with the same slant and changes to the
			// idle motion.
			float angleZ = 180f;
			m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(angleZ, Vector3.down);
			
		    Motion.CrossFadeIdleForInn(0, m_MapInfo.m_Character.animation, (int)m_MapInfo.m_Character.unit.Card.motionType, m_MapInfo.m_Character.EquipWeapon.type, m_MapInfo.m_Character.jobStyleScene, ref m_MapInfo.m_Character.currentAnimationName);
        })));
    }

    /// <summary>
    /// デッキ内容を選択した時のイベント
    /// </summary>
    /// <param name="centeredObject"></param>
    private void OnCenterOfChild(GameObject centeredObject)
    {
        // Only centred objects named like "UI_DeckListItem3" count; the suffix parsed from the
        // name becomes the deck number, and any name without a numeric suffix is ignored.
        if (centeredObject.name.Contains("UI_DeckListItem"))
        {
            string pageText = centeredObject.name.Replace("UI_DeckListItem", string.Empty);
            int no = 0;
            if (int.TryParse(pageText, out no))
            {
                m_DeckInfo.m_CurrentDeckNo = no;

                // The named loop is stopped before it may restart, so repeated centring never
                // stacks arrow tweens.
                iTween.StopByName(m_DeckInfo.m_SpriteArrowL.gameObject, "ArrowLAnimation");
                // The left arrow is hidden on the first deck and bobs 10 units to the left in a
                // 2-second loop otherwise.
                if (no <= 0)
                {
                    m_DeckInfo.m_SpriteArrowL.gameObject.SetActive(false);
                }
                else
                {
                    m_DeckInfo.m_SpriteArrowL.gameObject.SetActive(true);
                    iTween.MoveTo(m_DeckInfo.m_SpriteArrowL.gameObject, iTween.Hash("name", "ArrowLAnimation", "path", new Vector3[2] { new Vector3(-10f, 0), Vector3.zero }, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
                }

                iTween.StopByName(m_DeckInfo.m_SpriteArrowR.gameObject, "ArrowRAnimation");
                // With 5 page icons the right arrow hides at deck 4 and beyond; otherwise it bobs
                // 10 units to the right.
                if (no >= m_DeckInfo.m_SpritePageIcons.Count - 1)
                {

                    m_DeckInfo.m_SpriteArrowR.gameObject.SetActive(false);
                }
                else
                {
                    m_DeckInfo.m_SpriteArrowR.gameObject.SetActive(true);
                    iTween.MoveTo(m_DeckInfo.m_SpriteArrowR.gameObject, iTween.Hash("name", "ArrowRAnimation", "path", new Vector3[2] { new Vector3(10f, 0), Vector3.zero }, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
                }

                foreach (var item in m_DeckInfo.m_SpritePageIcons.Select((v, i) => new { v, i }))
                {
                    // Exactly one page icon, the one at the centred deck number, gets the "on"
                    // sprite.
                    item.v.spriteName = ((item.i == no) ? "quest_deck_on" : "quest_deck_off");
                }

                // Updates the quest restriction display for the newly centred deck.
                m_DeckInfo.SetQuestRestricted(no);
            }
        }
    }

    /// <summary>
    /// ユーザー名入力
    /// </summary>
    private void InputUserName() 
	{
    }

    private void OpenRewardChara(UI_Talk.OpenRewardCharaRequest request)
    {
        // Value
        UnitModel.Param unitModel = new UnitModel.Param();
        // The reward character is shown from the requested card with no weapon.
        unitModel.Card = request.card;
        unitModel.Weapon = null;
        string message = request.message;

        // Instantiate
        GameObject rewardCharaObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_AreaRewardChara")) as GameObject;
        // The reward view is parented to the system GUI root with reset position, scale and
        // rotation.
        rewardCharaObj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        rewardCharaObj.transform.localPosition = Vector3.zero;
        rewardCharaObj.transform.localScale = Vector3.one;
        rewardCharaObj.transform.localRotation = Quaternion.identity;
        UI_AreaRewardChara rewardChara = rewardCharaObj.GetComponent<UI_AreaRewardChara>();

        UI_Talk m_Talk = request.talk;

        // Without a talk to resume, the method stops before opening the reward view.
        if (m_Talk == null)
        {
            return;
        }

        // The talk, background, place label and both menus are hidden so the reward view stands
        // alone; the close callback below shows them again.
        m_Talk.gameObject.SetActive(false);

        m_CommonBG.SetActive(false);
        m_PlaceLocation.SetActive(false);
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // Open
        rewardChara.Open(unitModel, message, () =>
        {
            // Destroy
            Destroy(rewardCharaObj);

            // On close the reward view is destroyed, the same elements are restored, and the talk
            // moves to its next line.
            m_CommonBG.SetActive(true);
            m_PlaceLocation.SetActive(true);
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            m_Talk.gameObject.SetActive(true);

            // Next
            m_Talk.Next();
        });
    }

    private void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
    {
        // BGM.None stops the music; any other value starts that track.
        if (request.bgmIndex == SoundManager.BGM.None)
        {
            Singleton<SoundManager>.I.StopBGM();
        }
        else
        {
            Singleton<SoundManager>.I.Play(request.bgmIndex, true, null, false);
        }

        string pathCutScene = request.pathCutScene;

        UI_Talk m_Talk = request.talk;

        // With no talk the method stops after the BGM change, before the cameras are turned off.
        if (m_Talk == null)
        {
            return;
        }

        m_Talk.gameObject.SetActive(false);

        // Both UI cameras are off for the cut scene and come back in the completion callback.
        Singleton<UIManager>.I.UICamera.gameObject.SetActive(false);
        Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(false);

        Singleton<SoundManager>.I.Play(request.seIndex, true, 0f);

        UnityEngine.Object cutScenePrefab = Singleton<ResourceManager>.I.Load(pathCutScene);
        GameObject cutSceneObject = GameObject.Instantiate(cutScenePrefab) as GameObject;
        // The cut scene is spawned from the loaded resource, played, and moved 2000 units down;
        // the sleep timeout is switched off while it plays.
        Singleton<CutSceneManager>.I.Play(cutSceneObject, null, true);
        cutSceneObject.transform.localPosition = Vector3.down * 2000f;
        Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false);
        // This completion handler stops the looping sound effect, restores the cameras, reattaches
        // and replays the map character's animation, re-enables sleep with a 30-second value,
        // unloads the cut scene resource and resumes the talk.
        Singleton<CutSceneManager>.I.onComplete = () =>
        {
            Singleton<SoundManager>.I.StopSELoop();

            Singleton<UIManager>.I.UICamera.gameObject.SetActive(true);
            Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(true);


            Singleton<CharacterManager>.I.AttachPlayerAnimationArea(m_MapInfo.m_Character);
			m_MapInfo.m_Character.PlayCurrentMotion();

            Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30f);
            Singleton<ResourceManager>.I.Unload(pathCutScene, this);

            m_Talk.gameObject.SetActive(true);
            // 次へ
            m_Talk.Next();
        };
    }
}
