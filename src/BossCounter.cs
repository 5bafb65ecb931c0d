/*
 * Each frame counts living enemies whose stage data marks them as boss and writes the count to
 * label. A null enemy list leaves the text unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossCounter : MonoBehaviour
{
	[SerializeField] UILabel label;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		int count = 0;

		List<Character> list = Singleton<CharacterManager>.I.GetEnemies();
		if (list == null) return;

		foreach (var character in list)
		{
			if (!character.stageEnemyData.data.IsBoss()) continue;
			if (character.IsDead()) continue;
			count++;
		}

		label.text = count.ToString();
	}
}
