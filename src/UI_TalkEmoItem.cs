/*
 * Shows one emotion icon for a talk emotion type by hiding every icon in m_EmoIcons and then
 * showing the one at the mapped index. It also moves itself to a preset position for each talk
 * character type, and points its exSprite components at the system GUI camera on Start.
 */
using UnityEngine;
using System.Collections.Generic;
using App;

public class UI_TalkEmoItem : MonoBehaviour
{
	[SerializeField]
	private List<GameObject>	m_EmoIcons;

	[SerializeField]
	private Vector3 m_RootInitPosition;

	[SerializeField]
	private Vector3 m_RootCatoraInitPosition;

	[SerializeField]
	private List<exSprite>	m_RequireCameraComponents;

	/// <summary>
	/// These values index m_EmoIcons, so the list order must follow this enum. Emote uses indices
	/// up to WORRRY (10).
	/// </summary>
	private enum EmoIconsID{
		ANGRY = 0,
		EXCLAMATION01,
		EXCLAMATION02,
		EXCLAMATION03,
		HEART,
		NOTE,
		NOTICE,
		QUESTION,
		SURPRISE,
		SWEAT,
		WORRRY,
		MAX
	};

	/// <summary>
	/// Types with no case leave every icon hidden. Some types map to differently named icons; for
	/// example SAD shows WORRRY, and SURPRISE shows EXCLAMATION01.
	/// </summary>
	public void Emote( UI_Talk.EmoType emoType )
	{
		m_EmoIcons.ForEach( (GameObject obj) => {
			obj.SetActive( false );
		});

		switch( emoType )
		{
		case UI_Talk.EmoType.ANGRY:
			m_EmoIcons[(int)EmoIconsID.ANGRY].SetActive(true);
			break;
		case UI_Talk.EmoType.ATTENTION:
			m_EmoIcons[(int)EmoIconsID.NOTICE].SetActive(true);
			break;
		case UI_Talk.EmoType.IMPACT:
			m_EmoIcons[(int)EmoIconsID.SURPRISE].SetActive(true);
			break;
		case UI_Talk.EmoType.JOY:
			m_EmoIcons[(int)EmoIconsID.NOTE].SetActive(true);
			break;
		case UI_Talk.EmoType.LOVE:
			m_EmoIcons[(int)EmoIconsID.HEART].SetActive(true);
			break;
		case UI_Talk.EmoType.QUESTION:
			m_EmoIcons[(int)EmoIconsID.QUESTION].SetActive(true);
			break;
		case UI_Talk.EmoType.SAD:
			m_EmoIcons[(int)EmoIconsID.WORRRY].SetActive(true);
			break;
		case UI_Talk.EmoType.SURPRISE:
			m_EmoIcons[(int)EmoIconsID.EXCLAMATION01].SetActive(true);
			break;
		case UI_Talk.EmoType.SWEAT:
			m_EmoIcons[(int)EmoIconsID.SWEAT].SetActive(true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Character types other than NORMAL and CATORA leave the position as it is.
	/// </summary>
	public void SetPositionByCharaType( UI_Talk.TalkCharaType charaType )
	{
		switch( charaType ) {
		case UI_Talk.TalkCharaType.NORMAL:
			this.transform.localPosition = m_RootInitPosition;
			break;
		case UI_Talk.TalkCharaType.CATORA:
			this.transform.localPosition = m_RootCatoraInitPosition;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// A null list is skipped. Being public, this can be run again after Start.
	/// </summary>
	public void SetupRequireCameraComponents()
	{
		if( m_RequireCameraComponents != null )
		{
			m_RequireCameraComponents.ForEach( (exSprite esp) => {
				esp.renderCamera = Singleton<UIManager>.I.SystemGUICamera.camera;
			});
		}
	}

	private void Start()
	{
		this.SetupRequireCameraComponents();
	}

	private void Update()
	{
	
	}
}
