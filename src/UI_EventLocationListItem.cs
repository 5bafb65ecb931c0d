/*
 * Shows one event location as a list entry: its name, date text and a banner image that loads
 * asynchronously, plus one set of quest progress badges. Open must be called first, because it
 * stores the location and the callback that a click later passes it to. Open then hides the labels
 * and the header until the banner arrives, and resets the badges. SetQuestStatus can be called
 * again at any time to swap badges. The ResourceManager load is registered with this component as
 * owner, so OnDestroy can release everything the entry requested.
 */
using UnityEngine;
using Generic = System.Collections.Generic;

public class UI_EventLocationListItem : MonoBehaviour
{
	[SerializeField]
	public UILabel m_LabelName;
	[SerializeField]
	public UILabel m_LabelDate;
	[SerializeField]
	public UITexture m_TextureHeader;
	[SerializeField]
	private BoxCollider m_BoxcolliderButton;
	[SerializeField]
	private UISprite m_SpriteNewBG;
	[SerializeField]
	private UISpriteAnimation m_SpriteNewShine;
	[SerializeField]
	private UISprite m_SpriteCleared;
	[SerializeField]
	private UISprite m_SpriteClearedQuestion;
	[SerializeField]
	private UISprite m_SpriteComplete;

	/// <summary>
	/// Set by Open, returned through EventLocation, and passed back to the click callback.
	/// </summary>
	private LocationEventModel.Param m_EventLocation;
	private System.Action<LocationEventModel.Param> m_OnButton;

	public LocationEventModel.Param EventLocation { get { return m_EventLocation; } }

	public void Open(LocationEventModel.Param eventLocation, System.Action<LocationEventModel.Param> onButton)
	{
		m_EventLocation = eventLocation;
		m_OnButton = onButton;

		// Without a callback the collider is switched off, so the entry cannot be pressed.
		if (m_OnButton == null)
		{
			m_BoxcolliderButton.enabled = false;
		}

		m_LabelName.text = m_EventLocation.name;
		m_LabelDate.text = m_EventLocation.limitTimeInfo;

		// The text is set now but kept hidden, so the entry does not show half-filled before its
		// banner is ready.
		m_LabelName.gameObject.SetActive(false);
		m_LabelDate.gameObject.SetActive(false);
		m_TextureHeader.gameObject.SetActive(false);

		Singleton<ResourceManager>.I.LoadAsyncRequest(	m_EventLocation.GetBannerImgPath(),
														this,
														(AssetModel asset) =>
														{
															// The entry may be destroyed before the load
															// finishes, and Unity's null check catches a
															// destroyed texture widget.
															if(m_TextureHeader != null)
															{
																m_TextureHeader.mainTexture = asset.asset as Texture2D;
															}
															if(m_TextureHeader != null)
															{
																m_TextureHeader.gameObject.SetActive(true);
															}
															// The name, the date and the header come back here.
															m_LabelName.gameObject.SetActive(true);
															m_LabelDate.gameObject.SetActive(true);
														},
														true,
														false,
														true);

		//とりあえずMissionが絡むFunctionはNormal扱い
		SetQuestStatus(QuestModel.Param.Status.Normal, false);
	}

	/// <summary>
	/// Exactly one badge state is shown at a time. New shows the background and the shine and
	/// starts the bounce. ClearedHalfway shows the question badge. ClearedComplete shows Complete
	/// when subMissionComplete is true and Cleared otherwise. Any other status, such as the Normal
	/// that Open passes, hides all five sprites.
	/// </summary>
	public void SetQuestStatus(QuestModel.Param.Status questStatus, bool subMissionComplete)
	{
		switch(questStatus)
		{
			case QuestModel.Param.Status.New:
				m_SpriteNewBG.gameObject.SetActive(true);
				m_SpriteNewShine.gameObject.SetActive(true);
				m_SpriteCleared.gameObject.SetActive(false);
				m_SpriteClearedQuestion.gameObject.SetActive(false);
				m_SpriteComplete.gameObject.SetActive(false);
				NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
				break;
			case QuestModel.Param.Status.ClearedHalfway:
				m_SpriteNewBG.gameObject.SetActive(false);
				m_SpriteNewShine.gameObject.SetActive(false);
				m_SpriteCleared.gameObject.SetActive(false);
				m_SpriteClearedQuestion.gameObject.SetActive(true);
				m_SpriteComplete.gameObject.SetActive(false);
				break;
			case QuestModel.Param.Status.ClearedComplete:
				m_SpriteNewBG.gameObject.SetActive(false);
				m_SpriteNewShine.gameObject.SetActive(false);
				m_SpriteClearedQuestion.gameObject.SetActive(false);
				if(subMissionComplete)
				{
					m_SpriteCleared.gameObject.SetActive(false);
					m_SpriteComplete.gameObject.SetActive(true);
				}
				else
				{
					m_SpriteCleared.gameObject.SetActive(true);
					m_SpriteComplete.gameObject.SetActive(false);
				}
				break;
			default:
				m_SpriteNewBG.gameObject.SetActive(false);
				m_SpriteNewShine.gameObject.SetActive(false);
				m_SpriteCleared.gameObject.SetActive(false);
				m_SpriteClearedQuestion.gameObject.SetActive(false);
				m_SpriteComplete.gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Loops without end. The badge starts squashed at (1.25, 0.5, 1) and springs to scale 1 over
	/// 0.75 s. Then the shine animation is reset. After a 1.75 s delay it snaps back to the
	/// squashed scale in 0.01 s and calls itself again, so one cycle takes about 2.51 s.
	/// </summary>
	public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		// Stops any running tween with this name first, so calling SetQuestStatus(New) again does
		// not stack a second loop on the same object.
		iTween.StopByName(obj, "NewAnimation");

		Vector3 startScale = new Vector3(1.25f, 0.5f, 1f);


		System.Action completeAction = delegate ()
		{
			spriteAnimation.Reset();

			System.Action loopAction = () =>
			{
				NewAnimation(obj, spriteAnimation);
			};

			iTween.ScaleTo
			(
				obj,
				iTween.Hash
				(
					"name", "NewAnimation",
					"scale", startScale,
					"islocal", true,
					"time", 0.01f,
					"delay", 1.75f,
					"oncomplete", loopAction
				)
			);
		};

		obj.transform.localScale = startScale;

		iTween.ScaleTo
		(
			obj,
			iTween.Hash
			(
				"name", "NewAnimation",
				"scale", Vector3.one,
				"islocal", true,
				"time", 0.75f,
				"easetype", iTween.EaseType.easeOutElastic,
				"oncomplete", completeAction
			)
		);
	}

	private void OnButton(GameObject buttonObj)
	{
		if (m_OnButton != null)
		{
			m_OnButton(m_EventLocation);
		}
	}

	private void OnDestroy()
	{
		// Skipped when the manager is already gone, for example during shutdown.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
