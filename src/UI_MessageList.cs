/*
 * Builds a vertical chat list. For each chat entry it creates one message item prefab under a
 * parent object and stacks the item directly below the one before it. Each item's background
 * height is recorded so that later items can be offset from earlier ones.
 */
using System;
using System.Collections.Generic;
using Chat;

public class UI_MessageList : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_MessageListItemParent;

	/// <summary>
	/// Background height of each created item, at the same index as the item in m_MessageList.
	/// </summary>
	private System.Collections.Generic.List<int> m_height = new System.Collections.Generic.List<int>();

	private System.Collections.Generic.List<UnityEngine.GameObject> m_MessageList = new System.Collections.Generic.List<UnityEngine.GameObject>();

	public UI_MessageList()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void MessageListItemCreate(Chat.ChatModel chatModel)
	{
		if (chatModel.param == null)
		{
			chatModel.param = new Chat.ChatModel.Param();
		}
		if (chatModel.param.chatInfo == null)
		{
			chatModel.param.chatInfo = new System.Collections.Generic.List<Chat.ChatInfo>();
		}
		for (int i = 0; i < chatModel.param.chatInfo.Count; i++)
		{
			UnityEngine.GameObject itemObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_MessageListItem"));
			itemObject.transform.parent = this.m_MessageListItemParent.transform;
			itemObject.name = i.ToString();
			itemObject.transform.localScale = UnityEngine.Vector3.one;
			itemObject.transform.localPosition = UnityEngine.Vector3.zero;
			this.m_MessageList.Add(itemObject);
			UI_MessageListItem messageListItem = itemObject.GetComponent<UI_MessageListItem>();
			messageListItem.SetUp(chatModel.param.chatInfo[i]);
			int height = messageListItem.ChatBgSprite.height;
			this.m_height.Add(height);
			if (i != 0)
			{
                // Each item is placed at the previous item's y minus the previous item's height.
                // With heights 120 then 80, items land at y 0, -120 and -200.
                itemObject.transform.localPosition = itemObject.transform.localPosition + new UnityEngine.Vector3(0f, (float)(-this.m_height[i - 1]) + this.m_MessageList[i - 1].transform.localPosition.y, 0f);
			}
		}
	}
}
