/*
 * Each frame, once StageManager exists, shows how many switches GetInvalidFlagSwitchObject
 * returns. A null list keeps the previous text.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagCounter : MonoBehaviour
{
	[SerializeField] UILabel label;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (!Singleton<StageManager>.IsValid()) return;

		List<FlagSwitch> invalidFlagSwitches = Singleton<StageManager>.I.GetInvalidFlagSwitchObject();
		if (invalidFlagSwitches == null) return;

		label.text = invalidFlagSwitches.Count.ToString();
	}
}
