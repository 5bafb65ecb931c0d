/*
 * Fills one town-mission row from a TownMissionModel.Param. Open hides all three MissionNote
 * backgrounds, then shows the achieved, cleared or normal one in that order of priority. It writes
 * that note's labels and parents a freshly instantiated mission icon under that note's
 * placeholder. Only the normal state shows progress, the NEW mark and the jump button. For Sum
 * missions the present string is parsed into RewardItems, which OnButtonReward shows in a dialog;
 * clear and jump taps go to the callbacks given to Open.
 */
#region using

using System;
using UnityEngine;
using System.Collections.Generic;

#endregion

public class UI_TownMissionListItem : MonoBehaviour
{
    [SerializeField]
    MissionNote m_mnNormal;
    [SerializeField]
    MissionNote m_mnCleared;
    [SerializeField]
    MissionNote m_mnAchieved;

    [SerializeField]
    GameObject	m_SpriteNew;
	[SerializeField]
    BoxCollider m_NormalSumRewardcollider;

	[SerializeField]
    public UISlider m_SliderProgless;
	
    public TownMissionModel.Param m_TownMission = null;
	/// <summary>
	/// Filled by setPresent only for Sum missions; entries are appended, and OnButtonReward passes
	/// the list as is.
	/// </summary>
	public List<GlobalDataManager.Item> RewardItems = new List<GlobalDataManager.Item>();
    Action<UI_TownMissionListItem> m_OnButtonClear = null;
    Action<int, int> m_OnJump = null;

    /// <summary>
    /// Copied from the mission; 0 means the row has no jump destination.
    /// </summary>
    int m_JumpType = 0;
    int m_JumpTarget = 0;
    UI_TownMissionIcon m_TownMissionIcon = null;

    public void Open(TownMissionModel.Param mission, Action<UI_TownMissionListItem> onButtonClear, Action<int, int> onJump = null)
    {
        m_TownMission = mission;
        m_OnButtonClear = onButtonClear;
        m_OnJump = onJump;
	
        m_JumpType = mission.jumpType;
        m_JumpTarget = mission.jumpTarget;

		// 街ミッションアイコンの作成
        GameObject spriteMissionIcon = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
		
		// Every state's background is hidden first so only the one chosen below is visible.
		if (m_mnNormal.m_SpriteBG != null)
		{
			m_mnNormal.m_SpriteBG.SetActive(false);
		}
		
		if (m_mnCleared.m_SpriteBG != null)
		{
			m_mnCleared.m_SpriteBG.SetActive(false);
		}
		if (m_mnAchieved.m_SpriteBG != null)
		{	
			m_mnAchieved.m_SpriteBG.SetActive(false);
		}
		
		m_SpriteNew.SetActive(false);


        // Achieved is checked before cleared, so a mission flagged both is shown as achieved.
        if (m_TownMission.IsAchieved)
        {
			if (m_mnAchieved.m_SpriteBG != null)
			{
				m_mnAchieved.m_SpriteBG.SetActive(true);
			}
			if (m_mnAchieved.m_LabelTitle != null)
			{
            	m_mnAchieved.m_LabelTitle.text = m_TownMission.name;
			}
			if (m_mnAchieved.m_LabelTimeInfo != null)
			{
            	m_mnAchieved.m_LabelTimeInfo.text = m_TownMission.timeInfo;
			}
			
			if (m_mnAchieved.m_LabelStatus != null)
			{
            	m_mnAchieved.m_LabelStatus.text = m_TownMission.status;
			}
			
			spriteMissionIcon.transform.parent = m_mnAchieved.m_PlaceTownMissionIcon.transform;
        }
        else if (m_TownMission.IsCleared)
        {
			if (m_mnCleared.m_SpriteBG != null)
			{
            	m_mnCleared.m_SpriteBG.SetActive(true);
			}
			if (m_mnCleared.m_LabelTitle != null)
			{
            	m_mnCleared.m_LabelTitle.text = m_TownMission.name;
			}
			if (m_mnCleared.m_LabelTimeInfo != null)
			{
            	m_mnCleared.m_LabelTimeInfo.text = m_TownMission.timeInfo;
			}
			if (m_mnCleared.m_LabelStatus != null)
			{
            	m_mnCleared.m_LabelStatus.text = m_TownMission.status;
			}
            spriteMissionIcon.transform.parent = m_mnCleared.m_PlaceTownMissionIcon.transform;
        }
        else
        {
			if (m_mnNormal.m_SpriteBG != null)
			{
				m_mnNormal.m_SpriteBG.SetActive(true);
			}
			if (m_mnNormal.m_LabelTitle != null)
			{
            	m_mnNormal.m_LabelTitle.text = m_TownMission.name;
			}
			if (m_mnNormal.m_LabelTimeInfo != null)
			{
            	m_mnNormal.m_LabelTimeInfo.text = m_TownMission.timeInfo;
			}
			if (m_mnNormal.m_LabelStatus != null)
			{
            	m_mnNormal.m_LabelStatus.text = m_TownMission.status;
			}
            spriteMissionIcon.transform.parent = m_mnNormal.m_PlaceTownMissionIcon.transform;
			
			
			// プログレスをオープンしたときに反映させる。
			m_SliderProgless.value = (float)m_TownMission.Progression;

            if (m_TownMission.IsNew)
            {
                m_SpriteNew.SetActive(true);
            }


            // With no jump type the normal button is hidden, matching OnButtonNormal, which
            // ignores taps when m_JumpType is 0.
            if (m_JumpType == 0)
            {
                m_mnNormal.m_Button.SetActive(false);
            }
        }
		
        // Assigning transform.parent keeps the world position, so local position and scale are
        // reset to line the icon up with its placeholder.
        spriteMissionIcon.transform.localPosition = Vector3.zero;
        spriteMissionIcon.transform.localScale = Vector3.one;
        m_TownMissionIcon = spriteMissionIcon.GetComponent<UI_TownMissionIcon>();
        m_TownMissionIcon.SetTownMission(m_TownMission as IPresentItemInfo);
		
		// 特別ミッションの場合【トレジャープレゼント】
		if( mission.type == (int)TownMissionModel.Param.TypeIndex.Sum)
		{
			// トレジャープレゼントの中身を取得
			setPresent();
			// コライダースイッチオン
			m_NormalSumRewardcollider.enabled = true;
		}
    }
	
    /////////////////////////////////////////////////////////////////////
	// Private Method												   //
    /////////////////////////////////////////////////////////////////////

	// サーバから取得したデータをGlobalDataManager.ItemのListに代入
	void setPresent()
	{
		// 「：」区切りで分割したトレジャープレゼントの内容をstringで取得
		var giftdata = m_TownMission.present.Split(':');
		
		// Counts records so the first one can be skipped.
		int cnt = 0;
		
		foreach(string strings in giftdata)
		{
			// 最初のレコードはトレジャーボックスアイコンを表す数字なのに無視する
			if(cnt++ == 0)
			{
				continue;
			}
			
			GlobalDataManager.Item gift = new GlobalDataManager.Item();
			// Each remaining record needs at least four comma-separated fields: 0 is type, 1 is
			// count, 3 is id, and 2 is not read. Example: "1,50,0,7" gives type 1, num 50, id 7.
			var ar = strings.Split(',');
			gift.type = String2Int(ar[0]);
			gift.num = String2Int(ar[1]);
			gift.id = String2Int(ar[3]);
			RewardItems.Add(gift);
		}
	}
	
    /////////////////////////////////////////////////////////////////////
    // UI events                                                       //
    /////////////////////////////////////////////////////////////////////

    void OnButtonNormal()
    {
        // Jumps only from the normal state, and only when a destination and a callback exist.
        if (!m_TownMission.IsAchieved && 
		    !m_TownMission.IsCleared &&
            m_mnNormal.m_Button != null && 
            m_JumpType != 0 &&
            m_OnJump != null)
        {
			// 飛び先へ
            m_OnJump(m_JumpType, m_JumpTarget);
        }
    }

    void OnButtonClear(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            // Only taps on the clear-state background are forwarded; other button names are
            // ignored.
            case "Sprite BG (Clear)":
                if (m_OnButtonClear != null)
                {
                   m_OnButtonClear(this);
					
                }
                break;
        }
    }

    // 文字列を int に変換
    int String2Int(string str)
    {
        int retNum;

        // Text that does not parse, such as an empty field, becomes 0.
        if ( int.TryParse(str, out retNum) )
        {
            return retNum;
        }

        return 0;
    }

    void OnButtonReward()
    {
        string title = string.Empty;

        // Num picks the chest title: 1 bronze, 2 silver, 3 gold; any other value leaves the title
        // empty.
        switch (m_TownMission.Num)
        {
            case 1: title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_BRONZE);break;
            case 2: title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_SILVER);break;
            case 3: title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_GOLD);break;
        }

        Singleton<UIManager>.I.CommonUI.OpenItemsDialog(Dialog.Type.OK, title, string.Empty, RewardItems, null);
    }

    #region Nested

    /// <summary>
    /// Serializable so each state's widgets can be assigned as a group in the inspector; Open
    /// null-checks the background and labels before using them.
    /// </summary>
    [System.Serializable]
    class MissionNote
    {
        public GameObject m_SpriteBG;
        public UILabel m_LabelTitle;
        public UILabel m_LabelStatus;
        public UILabel m_LabelTimeInfo;
        public GameObject m_PlaceTownMissionIcon;
        public GameObject m_Button;
    }

    #endregion
}
