/*
 * Declares only inspector references for a background sprite and three difficulty menu buttons,
 * plus an area parameter, a nightmare lock rank, a difficulty count and two height settings.
 */
using UnityEngine;

public class UI_AreaDifficultMenu : MonoBehaviour
{
	[SerializeField]
	private UISprite				m_SpriteBG;
	[SerializeField]
	private UI_AreaDifficultMenuButton	m_ButtonNormal;
	[SerializeField]
	private UI_AreaDifficultMenuButton	m_ButtonHard;
	[SerializeField]
	private UI_AreaDifficultMenuButton	m_ButtonNightmare;

    AreaModel.Param m_AreaParam;

    int m_rankNightmareLock;
    int m_DifficultyCount;

    [SerializeField]
    int height2Difficulty;
    [SerializeField]
    int height3Difficulty;

}
