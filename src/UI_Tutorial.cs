/*
 * Plays a tutorial. A title fades in, waits and fades out through three named iTween values; then
 * each page's body text is typed out character by character, with an optional image. m_State tells
 * OnButton whether a press skips title stages or, in the body, first finishes the typing and then
 * turns the page, and m_OnComplete runs after the last page. Images load asynchronously, and
 * m_LastPath both skips repeated requests for the same file and drops late results for a replaced
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_Tutorial : MonoBehaviour
{
	[Serializable]
	public class OpenInfo
	{
		public string m_Title = string.Empty;

		public List<UI_Tutorial.PageInfo> m_PageInfos = new List<UI_Tutorial.PageInfo>();
	}

	public enum State
	{
		Title,
		Body
	}

	[Serializable]
	public class PageInfo
	{
		public string m_Image = string.Empty;

		public string m_Body = string.Empty;

		/// <summary>
		/// Body window position used when a page does not set its own.
		/// </summary>
		public Vector2 m_WindowPos = new Vector2(0f, -460f);
	}

	[SerializeField]
	private UISprite m_SpriteTitleBG;

	[SerializeField]
	private UILabel m_LabelTitle;

	[SerializeField]
	private UISprite m_SpriteBodyBG;

	[SerializeField]
	private UILabel m_LabelBody;

	[SerializeField]
	private UISprite m_SpriteBodyNext;

	[SerializeField]
	private UITexture m_TextureImage;

	public UI_Tutorial.OpenInfo m_OpenInfo;

	private string m_LastPath = string.Empty;

	private Action m_OnComplete;

	private UI_Tutorial.State m_State;

	/// <summary>
	/// Passed to iTween as "speed" rather than "time", so the typing takes longer for longer
	/// bodies.
	/// </summary>
	public float m_TestBodySpeed = 20f;

	private int m_Page;

	private string m_Body;

	public void Open(UI_Tutorial.OpenInfo openInfo, Action onComplete)
	{
		this.m_OpenInfo = openInfo;
		this.m_OnComplete = onComplete;
		// The title tweens drive only the alpha of the title background.
		Action<float> onTitleUpdate = delegate(float v)
		{
			Color color = this.m_SpriteTitleBG.color;
			color.a = v;
			this.m_SpriteTitleBG.color = color;
		};
		Action onTitleOutComplete = delegate
		{
			onTitleUpdate(0f);
			this.m_State = UI_Tutorial.State.Body;
			this.OpenPage(0);
		};
		Action onTitleWaitComplete = delegate
		{
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"name",
				"out",
				"from",
				1,
				"to",
				0,
				"time",
				0.75f,
				"onupdate",
				onTitleUpdate,
				"oncomplete",
				onTitleOutComplete
			}));
		};
		// The title runs as a chain: "in" over 0.75 s, then "wait" over 5 s, then "out" over 0.75
		// s, whose completion switches to Body and opens page 0.
		Action onTitleInComplete = delegate
		{
			onTitleUpdate(1f);
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"name",
				"wait",
				"from",
				0,
				"to",
				1,
				"time",
				5f,
				"onupdate",
				"dummy",
				"oncomplete",
				onTitleWaitComplete
			}));
		};
		this.m_LabelTitle.text = openInfo.m_Title;
		onTitleUpdate(0f);
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"name",
			"in",
			"from",
			0,
			"to",
			1,
			"time",
			0.75f,
			"onupdate",
			onTitleUpdate,
			"oncomplete",
			onTitleInComplete
		}));
		this.m_SpriteBodyBG.gameObject.SetActive(false);
		this.m_TextureImage.gameObject.SetActive(false);
		// The first page's image is requested during the title so it can load early; OpenPage(0)
		// asks for the same path again and returns at once.
		if (openInfo.m_PageInfos.Count > 0)
		{
			this.RequestImage(openInfo.m_PageInfos[0].m_Image);
		}
		this.m_State = UI_Tutorial.State.Title;
	}

	public void OpenPage(int page)
	{
		this.m_Page = page;
		if (this.m_Page < this.m_OpenInfo.m_PageInfos.Count)
		{
			UI_Tutorial.PageInfo pageInfo = this.m_OpenInfo.m_PageInfos[this.m_Page];
			this.m_SpriteBodyBG.gameObject.SetActive(true);
			this.m_SpriteBodyBG.transform.localPosition = pageInfo.m_WindowPos;
			this.m_Body = pageInfo.m_Body;
			Action<float> onBodyUpdate = delegate(float v)
			{
				// The tween value is truncated to a character count, so 7.8 shows the first 7
				// characters; the next marker appears only when the whole body is visible.
				int revealedCount = (int)v;
				this.m_LabelBody.text = this.m_Body.Substring(0, revealedCount);
				this.m_SpriteBodyNext.gameObject.SetActive(revealedCount >= this.m_Body.Length);
			};
			Action onBodyComplete = delegate
			{
				// Forces the full text in case the last update stopped short of the length.
				onBodyUpdate((float)this.m_Body.Length);
			};
			onBodyUpdate(0f);
			// Stops a typing tween left over from the previous page so it cannot overwrite the new
			// body.
			iTween.StopByName(base.gameObject, "body");
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"name",
				"body",
				"from",
				0,
				"to",
				this.m_Body.Length,
				"speed",
				this.m_TestBodySpeed,
				"onupdate",
				onBodyUpdate,
				"oncomplete",
				onBodyComplete
			}));
			this.m_TextureImage.gameObject.SetActive(!string.IsNullOrEmpty(pageInfo.m_Image));
			this.RequestImage(pageInfo.m_Image);
		}
		else if (this.m_OnComplete != null)
		{
			// Reached when the page index passes the last page, including right after the title
			// when OpenInfo has no pages.
			this.m_OnComplete();
		}
	}

	public void RequestImage(string fileName)
	{
		string path = string.Format("Tutorial/{0}.png", fileName);
		// A repeat request for the same path returns without touching the texture; an empty
		// fileName clears and hides the image but loads nothing.
		if (this.m_LastPath == path)
		{
			return;
		}
		this.m_LastPath = path;
		this.m_TextureImage.mainTexture = null;
		this.m_TextureImage.gameObject.SetActive(false);
		if (string.IsNullOrEmpty(fileName))
		{
			return;
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset)
		{
			// The result is dropped if another path was requested in the meantime.
			if (this.m_TextureImage != null && this.m_LastPath == path)
			{
				this.m_TextureImage.mainTexture = (asset.asset as Texture2D);
				this.m_TextureImage.gameObject.SetActive(true);
			}
		}, true, false, true);
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (this.m_State)
		{
		// A press acts on the first of "in", "wait" and "out" found running, so it moves the title
		// along one stage.
		case UI_Tutorial.State.Title:
			if (iTween.IsRunningByName(base.gameObject, "in"))
			{
				iTween.StopAndCompleteByName(base.gameObject, "in");
			}
			else if (iTween.IsRunningByName(base.gameObject, "wait"))
			{
				iTween.StopAndCompleteByName(base.gameObject, "wait");
			}
			else if (iTween.IsRunningByName(base.gameObject, "out"))
			{
				iTween.StopAndCompleteByName(base.gameObject, "out");
			}
			break;
		case UI_Tutorial.State.Body:
			// In the body, one press finishes the typing and the next turns the page; turning past
			// the last page runs m_OnComplete.
			if (iTween.IsRunningByName(base.gameObject, "body"))
			{
				iTween.StopAndCompleteByName(base.gameObject, "body");
			}
			else
			{
				this.OpenPage(this.m_Page + 1);
			}
			break;
		}
	}
}
