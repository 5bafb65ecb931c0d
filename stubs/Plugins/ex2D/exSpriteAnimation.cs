// Stand-in for ex2D's sprite animation player: Play starts the named animation and its time runs on with Time.
using UnityEngine;

public class exSpriteAnimation : MonoBehaviour
{
	string m_PlayingName;
	float m_PlayingTime;

	public void Play(string name)
	{
		m_PlayingName = name;
		m_PlayingTime = 0f;
	}

	void Update()
	{
		if (m_PlayingName != null) m_PlayingTime += Time.deltaTime;
	}
}
