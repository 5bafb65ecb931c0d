/*
 * Fills in the gain section of a building confirm panel for one building level and stacks it on a
 * shared vertical cursor. Setup checks IsValid, finds the level below in the building's level
 * list, and picks one display by a fixed priority: deck cost, follow (with love when present),
 * weapon cap, production rate, or percentage stat boosts. The first four go through
 * SetupMaxStatus, which fills a single "before → after" row. The stat boosts go through
 * SetupWeaponStatus, which picks a one-, two- or three-row layout. GetHeight gives the vertical
 * space each case uses, so it and IsValid must keep the same branches as Setup.
 */
using UnityEngine;

public class UI_BuildingConfirmParam : MonoBehaviour {

	/// <summary>
	/// Chooses which rows SetupMaxStatus turns on; Setup never passes None.
	/// </summary>
	private enum MaxStatusType{
		None,
		Deck,
		Follow,
		FollowAndLove,
		Weapon,
		Production,
	}

	[System.Serializable]
	public class MaxStatus {
		public GameObject BaseObject;
		public GameObject DeckObject;
		public GameObject DeckNowObject;
		public GameObject DeckkUpObject;
		public UILabel DeckPrevValueLabel;
		public UILabel DeckNextValueLabel;
		public UILabel DeckNowValueLabel;

		public GameObject FollowObject;
		public GameObject FollowNowObject;
		public GameObject FollowUpObject;
		public UILabel FollowPrevValueLabel;
		public UILabel FollowNextValueLabel;
		public UILabel FollowNowValueLabel;

		public GameObject LoveObject;
		public GameObject LoveNowObject;
		public GameObject LoveUpObject;
		public UILabel LovePrevValueLabel;
		public UILabel LoveNextValueLabel;
		public UILabel LoveNowValueLabel;

		public GameObject WeaponObject;
		public GameObject WeaponNowObject;
		public GameObject WeaponUpObject;
		public UILabel WeaponPrevValueLabel;
		public UILabel WeaponNextValueLabel;
		public UILabel WeaponNowValueLabel;

		public GameObject ProductionObject;
		public GameObject ProductionNowObject;
		public GameObject ProductionUpObject;
		public UILabel ProductionPrevValueLabel;
		public UILabel ProductionNextValueLabel;
		public UILabel ProductionNowValueLabel;
	}

	[System.Serializable]
	public class WeaponStatus {
		public GameObject BaseObject;
		public GameObject Param1;
		public ParamObject Param1_1;
		public GameObject Param2;
		public ParamObject Param2_1;
		public ParamObject Param2_2;
		public GameObject Param3;
		public ParamObject Param3_1;
		public ParamObject Param3_2;
		public ParamObject Param3_3;

		[System.Serializable]
		public class ParamObject {
			public UILabel ParamNameLabel;
			public GameObject ParamNowObject;
			public GameObject ParamUpObject;
			public UILabel ParamPrevValueLabel;
			public UILabel ParamNextValueLabel;
			public UILabel ParamNowValueLabel;
		}
	}

	[SerializeField]
	private MaxStatus maxStatusObject = null;
	[SerializeField]
	private WeaponStatus weaponStatusObject = null;

	/// <summary>
	/// Returns true when this level has a gain the section can display. Production counts only when
	/// both the rate and its cap are positive; agiUp has no stat row, so it counts for nothing. Keep
	/// these checks in step with the branches in Setup and with GetHeight.
	/// </summary>
	public bool IsValid(BuildingModel.BuildingInfo info) {
		if (0 < info.costUp) {
			return true;
		}
		if (0 < info.followUp) {
			return true;
		}
		if (0 < info.weaponUp) {
			return true;
		}
		if (0f < info.addMoney && 0 < info.addMoneyMax || 0f < info.addSoul && 0 < info.addSoulMax) {
			return true;
		}
		if (0f < info.hitUp || 0f < info.defUp || 0f < info.atkUp || 0f < info.hpUp || 0f < info.spUp) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// posY is a running layout cursor shared by the confirm sections. This section is placed at
	/// posY, then posY is moved down by GetHeight so the next section starts below it.
	/// </summary>
	public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info) {
		// A section with nothing to show is deactivated and returns before posY changes, so it
		// takes no vertical space.
		if (false == IsValid (info)) {
			this.gameObject.SetActive (false);
			return;
		} else {
			this.gameObject.SetActive (true);
		}

		Refer.BuildingResourceType resourceType = (Refer.BuildingResourceType)data.resourceType;

		// prevInfo stays null when the list has no entry one level lower, for example when info is
		// the first level. The helpers then show only the new value.
		int prevLevel = info.bLevel - 1; 
		BuildingModel.BuildingInfo prevInfo = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == prevLevel);
	
		// Both panels are hidden first, so a component reused for another building does not keep
		// the panel from its last call.
		maxStatusObject.BaseObject.SetActive (false);
		weaponStatusObject.BaseObject.SetActive (false);

		// Only the first matching gain is shown, even if a level raises several values. For
		// example, costUp 2 with weaponUp 1 shows only the deck row.
		if (0 < info.costUp) {
			SetupMaxStatus (MaxStatusType.Deck, prevInfo, info, resourceType);
		} else if (0 < info.followUp) {
			if (0 < info.loveUp) {
				SetupMaxStatus (MaxStatusType.FollowAndLove, prevInfo, info, resourceType);
			} else {
				SetupMaxStatus (MaxStatusType.Follow, prevInfo, info, resourceType);
			}
		} else if (0 < info.weaponUp) {
			SetupMaxStatus (MaxStatusType.Weapon, prevInfo, info, resourceType);
		} else if (0f < info.addMoney && 0 < info.addMoneyMax || 0f < info.addSoul && 0 < info.addSoulMax) {
			SetupMaxStatus (MaxStatusType.Production, prevInfo, info, resourceType);
		} else if (0f < info.hitUp || 0f < info.defUp || 0f < info.atkUp || 0f < info.hpUp || 0f < info.spUp) {
			SetupWeaponStatus (prevInfo, info);
		}

		Vector3 pos = this.transform.localPosition;
		pos.y = posY;
		this.transform.localPosition = pos;

		// For example, with posY 0 and a follow-plus-love level, the section sits at y 0 and the
		// cursor moves to -100.
		posY -= GetHeight (data, info);
	}

	/// <summary>
	/// Enables the max-status panel and exactly one of its rows (two for FollowAndLove). It fills
	/// the labels from the player's current status plus the difference between the two levels.
	/// </summary>
	private void SetupMaxStatus(MaxStatusType status, BuildingModel.BuildingInfo prevInfo, BuildingModel.BuildingInfo nextInfo, Refer.BuildingResourceType resourceType = Refer.BuildingResourceType.None) {
		maxStatusObject.BaseObject.SetActive (true);

		// Every row is switched off before the chosen one is switched on, so only the rows for
		// this status stay visible.
		maxStatusObject.DeckObject.SetActive (false);
		maxStatusObject.FollowObject.SetActive (false);
		maxStatusObject.LoveObject.SetActive (false);
		maxStatusObject.WeaponObject.SetActive (false);
		maxStatusObject.ProductionObject.SetActive (false);

		switch (status) {
		case MaxStatusType.Deck:
		{
			maxStatusObject.DeckObject.SetActive (true);

			// nowData is the player's current maximum, which already includes the previous level's
			// costUp. Only the difference between the two levels is added to it.
			int nowData = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;

			// With no previous level, the gain is shown against "(+0)" and the next value is
			// always given the highlight colour.
			if (null == prevInfo) {
				maxStatusObject.DeckNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);

				maxStatusObject.DeckNowObject.SetActive (false);
				maxStatusObject.DeckkUpObject.SetActive (true);

				maxStatusObject.DeckNowValueLabel.text = nextInfo.defUp.ToString();
				maxStatusObject.DeckPrevValueLabel.text = nowData.ToString() + "(+0)";
				maxStatusObject.DeckNextValueLabel.text = (nowData + nextInfo.costUp).ToString() + "(+" + nextInfo.costUp.ToString() + ")";
			} else {
				maxStatusObject.DeckNowObject.SetActive (false);
				maxStatusObject.DeckkUpObject.SetActive (true);

				// For example, maxCost 50, previous costUp 5 and next costUp 8 gives "50(+5)" on
				// the left and "53(+8)" on the right. The right label is highlighted because 5 <
				// 8.
				maxStatusObject.DeckPrevValueLabel.text = nowData.ToString() + "(+" + prevInfo.costUp.ToString() + ")";
				maxStatusObject.DeckNextValueLabel.text = (nowData + (nextInfo.costUp - prevInfo.costUp)).ToString() + "(+" + nextInfo.costUp.ToString() + ")";

				// The next label gets the highlight colour only on a strict increase; an equal or
				// lower value gets the plain brown colour.
				if (prevInfo.costUp < nextInfo.costUp) {
					maxStatusObject.DeckNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				} else {
					maxStatusObject.DeckNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
			}
		}
			break;
		case MaxStatusType.Follow:
		case MaxStatusType.FollowAndLove:
		{
			maxStatusObject.FollowObject.SetActive (true);

			int nowData = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow;

			if (null == prevInfo) {
				maxStatusObject.FollowNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);

				maxStatusObject.FollowNowObject.SetActive (false);
				maxStatusObject.FollowUpObject.SetActive (true);

				maxStatusObject.FollowPrevValueLabel.text = nowData.ToString() + "(+0)";
				maxStatusObject.FollowNextValueLabel.text = (nowData + nextInfo.followUp).ToString() + "(+" + nextInfo.followUp.ToString() + ")";
			} else {
				maxStatusObject.FollowNowObject.SetActive (false);
				maxStatusObject.FollowUpObject.SetActive (true);

				// Same rule as the deck row, using maxFollow and followUp. For example, maxFollow
				// 20, previous 3, next 5 gives "20(+3)" and "22(+5)".
				maxStatusObject.FollowPrevValueLabel.text = nowData.ToString() + "(+" + prevInfo.followUp.ToString() + ")";
				maxStatusObject.FollowNextValueLabel.text = (nowData + (nextInfo.followUp - prevInfo.followUp)).ToString() + "(+" + nextInfo.followUp.ToString() + ")";

				if (prevInfo.followUp < nextInfo.followUp) {
					maxStatusObject.FollowNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				} else {
					maxStatusObject.FollowNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
			}

			// With love shown, the follow row is moved to y -5 and the love row to y -55 so both
			// fit. GetHeight returns 100 for this case instead of 45.
			if (status == MaxStatusType.FollowAndLove) {
				maxStatusObject.LoveObject.SetActive (true);

				Vector3 pos = maxStatusObject.FollowObject.transform.localPosition;
				pos.y = -5;
				maxStatusObject.FollowObject.transform.localPosition = pos;

				pos = maxStatusObject.LoveObject.transform.localPosition;
				pos.y = -55;
				maxStatusObject.LoveObject.transform.localPosition = pos;
					
				int next = nextInfo.loveUp;
				// A missing previous level counts as 0 love. For example, next loveUp 2 then shows
				// "0" → "2" in the highlight colour.
				int prev = (null == prevInfo) ? 0 : prevInfo.loveUp;

				// An unchanged love value shows only the single Now label, with no arrow row.
				if (next == prev) {
					maxStatusObject.LoveNowObject.SetActive (true);
					maxStatusObject.LoveUpObject.SetActive (false);

					maxStatusObject.LoveNowValueLabel.text = next.ToString();
				} else {
					maxStatusObject.LoveNowObject.SetActive (false);
					maxStatusObject.LoveUpObject.SetActive (true);

					maxStatusObject.LovePrevValueLabel.text = prev.ToString();
					maxStatusObject.LoveNextValueLabel.text = next.ToString();

					if (prev < next) {
						maxStatusObject.LoveNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					} else {
						maxStatusObject.LoveNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
					}
				}
			}
		}
			break;
		case MaxStatusType.Weapon:
		{
			maxStatusObject.WeaponObject.SetActive (true);

			// Same rule as the deck row, using maxWeapon and weaponUp.
			int nowData = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon;

			if (null == prevInfo) {
				maxStatusObject.WeaponNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);

				maxStatusObject.WeaponNowObject.SetActive (false);
				maxStatusObject.WeaponUpObject.SetActive (true);

				maxStatusObject.WeaponPrevValueLabel.text = nowData.ToString() + "(+0)";
				maxStatusObject.WeaponNextValueLabel.text = (nowData + nextInfo.weaponUp).ToString() + "(+" + nextInfo.weaponUp.ToString() + ")";
			} else {
				maxStatusObject.WeaponNowObject.SetActive (false);
				maxStatusObject.WeaponUpObject.SetActive (true);

				maxStatusObject.WeaponPrevValueLabel.text = nowData.ToString() + "(+" + prevInfo.weaponUp.ToString() + ")";
				maxStatusObject.WeaponNextValueLabel.text = (nowData + (nextInfo.weaponUp - prevInfo.weaponUp)).ToString() + "(+" + nextInfo.weaponUp.ToString() + ")";

				if (prevInfo.weaponUp < nextInfo.weaponUp) {
					maxStatusObject.WeaponNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				} else {
					maxStatusObject.WeaponNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
			}
		}
			break;
		case MaxStatusType.Production:
		{
			maxStatusObject.ProductionObject.SetActive (true);

			// With no previous level, only the new production rate is shown, with two decimals.
			// For example, addMoney 1.5 shows "1.50".
			if (null == prevInfo) {
				maxStatusObject.ProductionNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);

				maxStatusObject.ProductionNowObject.SetActive (true);
				maxStatusObject.ProductionUpObject.SetActive (false);

				// Soul buildings read addSoul; every other resource type reads addMoney.
				if (resourceType == Refer.BuildingResourceType.Soul) {
					maxStatusObject.ProductionNowValueLabel.text = nextInfo.addSoul.ToString("F2");
				} else {
					maxStatusObject.ProductionNowValueLabel.text = nextInfo.addMoney.ToString("F2");
				}
			} else {
				maxStatusObject.ProductionNowObject.SetActive (false);
				maxStatusObject.ProductionUpObject.SetActive (true);

				// isUp is true only on a strict increase. For example, addMoney 1.50 → 1.75 gets
				// the highlight colour, while 1.50 → 1.50 gets the plain colour.
				bool isUp = true;
				if (resourceType == Refer.BuildingResourceType.Soul) {
					maxStatusObject.ProductionPrevValueLabel.text = prevInfo.addSoul.ToString("F2");
					maxStatusObject.ProductionNextValueLabel.text = nextInfo.addSoul.ToString("F2");
					isUp = prevInfo.addSoul < nextInfo.addSoul;
				} else {
					maxStatusObject.ProductionPrevValueLabel.text = prevInfo.addMoney.ToString("F2");
					maxStatusObject.ProductionNextValueLabel.text = nextInfo.addMoney.ToString("F2");
					isUp = prevInfo.addMoney < nextInfo.addMoney;
				}

				maxStatusObject.ProductionNextValueLabel.color = isUp ? new Color(0.001f, 0.69f, 0.98f) : new Color(0.26f, 0.18f, 0.01f);
			}
		}
			break;
		}
	}

	/// <summary>
	/// Fills up to three stat rows with percentage boosts, each compared against the previous
	/// level.
	/// </summary>
	private void SetupWeaponStatus(BuildingModel.BuildingInfo prevInfo, BuildingModel.BuildingInfo nextInfo) {
		weaponStatusObject.BaseObject.SetActive (true);

		// Counts the positive boosts, which picks the layout below.
		int paramCount = 0;
		if (0f < nextInfo.atkUp) {
			paramCount++;
		}
		if (0f < nextInfo.defUp) {
			paramCount++;
		}
		if (0f < nextInfo.hitUp) {
			paramCount++;
		}
		if (0f < nextInfo.hpUp) {
			paramCount++;
		}
		if (0f < nextInfo.spUp) {
			paramCount++;
		}

		WeaponStatus.ParamObject[] paramObject = new WeaponStatus.ParamObject[3];
		// Four or five positive boosts still use the three-row layout. The fill order atk, def,
		// hit, hp, sp then decides which rows appear. For example, with all five positive, hp and
		// sp are not shown.
		if (3 <= paramCount) { 
			weaponStatusObject.Param1.SetActive (false);
			weaponStatusObject.Param2.SetActive (false);
			weaponStatusObject.Param3.SetActive (true);
			paramObject [0] = weaponStatusObject.Param3_1;
			paramObject [1] = weaponStatusObject.Param3_2;
			paramObject [2] = weaponStatusObject.Param3_3;
		} else if (2 == paramCount) {
			weaponStatusObject.Param1.SetActive (false);
			weaponStatusObject.Param2.SetActive (true);
			weaponStatusObject.Param3.SetActive (false);
			paramObject [0] = weaponStatusObject.Param2_1;
			paramObject [1] = weaponStatusObject.Param2_2;
			// Unused slots are null, so the per-stat blocks skip them instead of writing to a
			// hidden layout.
			paramObject [2] = null;
		} else {
			weaponStatusObject.Param1.SetActive (true);
			weaponStatusObject.Param2.SetActive (false);
			weaponStatusObject.Param3.SetActive (false);
			paramObject [0] = weaponStatusObject.Param1_1;
			paramObject [1] = null;
			paramObject [2] = null;
		}

		// paramIndex moves to the next slot only after a stat is placed. For example, with def, hp
		// and sp positive, DEF goes to Param3_1, HP to Param3_2 and SP to Param3_3.
		int paramIndex = 0;
		if (paramObject.Length > paramIndex) {
			if (0f < nextInfo.atkUp && paramObject[paramIndex] != null) {
				paramObject [paramIndex].ParamNameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_ATK);

				bool isValueEqual = false;
				// An exact float match with the previous level counts as unchanged. The stat is
				// then shown as one "+X%" value instead of a before/after pair.
				if (null != prevInfo && nextInfo.atkUp == prevInfo.atkUp) {
					isValueEqual = true;
				}

				if (null == prevInfo || isValueEqual) {
					paramObject [paramIndex].ParamNowObject.SetActive (true);
					paramObject [paramIndex].ParamUpObject.SetActive (false);

					paramObject [paramIndex].ParamNowValueLabel.text = "+" + nextInfo.atkUp.ToString () + "%";
				} else {
					paramObject [paramIndex].ParamNowObject.SetActive (false);
					paramObject [paramIndex].ParamUpObject.SetActive (true);

					paramObject [paramIndex].ParamPrevValueLabel.text = "+" + prevInfo.atkUp.ToString () + "%";
					// SetAddValue writes the next value and colours it by comparing it with the
					// previous one.
					SetAddValue (paramObject [paramIndex].ParamNextValueLabel, nextInfo.atkUp, prevInfo.atkUp);
				}

				paramIndex++;
			}
		}
		if (paramObject.Length > paramIndex) {
			if (0f < nextInfo.defUp && paramObject[paramIndex] != null) {
				paramObject [paramIndex].ParamNameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_DEF);

				bool isValueEqual = false;
				if (null != prevInfo && nextInfo.defUp == prevInfo.defUp) {
					isValueEqual = true;
				}

				if (null == prevInfo || isValueEqual) {
					paramObject [paramIndex].ParamNowObject.SetActive (true);
					paramObject [paramIndex].ParamUpObject.SetActive (false);

					paramObject [paramIndex].ParamNowValueLabel.text = "+" + nextInfo.defUp.ToString () + "%";
				} else {
					paramObject [paramIndex].ParamNowObject.SetActive (false);
					paramObject [paramIndex].ParamUpObject.SetActive (true);

					paramObject [paramIndex].ParamPrevValueLabel.text = "+" + prevInfo.defUp.ToString () + "%";
					SetAddValue (paramObject [paramIndex].ParamNextValueLabel, nextInfo.defUp, prevInfo.defUp);
				}

				paramIndex++;
			}
		}
		if (paramObject.Length > paramIndex) {
			if (0f < nextInfo.hitUp && paramObject[paramIndex] != null) {
				// The hit boost is labelled with the critical message.
				paramObject [paramIndex].ParamNameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRITICAL);

				bool isValueEqual = false;
				if (null != prevInfo && nextInfo.hitUp == prevInfo.hitUp) {
					isValueEqual = true;
				}

				if (null == prevInfo || isValueEqual) {
					if (paramObject [paramIndex] != null) {
						paramObject [paramIndex].ParamNowObject.SetActive (true);
						paramObject [paramIndex].ParamUpObject.SetActive (false);

						paramObject [paramIndex].ParamNowValueLabel.text = "+" + nextInfo.hitUp.ToString () + "%";
					}
				} else {
					if (paramObject [paramIndex] != null) {
						paramObject [paramIndex].ParamNowObject.SetActive (false);
						paramObject [paramIndex].ParamUpObject.SetActive (true);

						paramObject [paramIndex].ParamPrevValueLabel.text = "+" + prevInfo.hitUp.ToString () + "%";
						SetAddValue (paramObject [paramIndex].ParamNextValueLabel, nextInfo.hitUp, prevInfo.hitUp);
					}
				}

				paramIndex++;
			}
		}
		if (paramObject.Length > paramIndex) {
			if (0f < nextInfo.hpUp && paramObject[paramIndex] != null) {
				paramObject [paramIndex].ParamNameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HP);

				bool isValueEqual = false;
				if (null != prevInfo && nextInfo.hpUp == prevInfo.hpUp) {
					isValueEqual = true;
				}

				if (null == prevInfo || isValueEqual) {
					if (paramObject [paramIndex] != null) {
						paramObject [paramIndex].ParamNowObject.SetActive (true);
						paramObject [paramIndex].ParamUpObject.SetActive (false);

						paramObject [paramIndex].ParamNowValueLabel.text = "+" + nextInfo.hpUp.ToString () + "%";
					}
				} else {
					if (paramObject [paramIndex] != null) {
						paramObject [paramIndex].ParamNowObject.SetActive (false);
						paramObject [paramIndex].ParamUpObject.SetActive (true);

						paramObject [paramIndex].ParamPrevValueLabel.text = "+" + prevInfo.hpUp.ToString () + "%";
						SetAddValue (paramObject [paramIndex].ParamNextValueLabel, nextInfo.hpUp, prevInfo.hpUp);
					}
				}

				paramIndex++;
			}
		}
		if (paramObject.Length > paramIndex) {
			if (0f < nextInfo.spUp && paramObject[paramIndex] != null) {
				paramObject [paramIndex].ParamNameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_SP);

				bool isValueEqual = false;
				if (null != prevInfo && nextInfo.spUp == prevInfo.spUp) {
					isValueEqual = true;
				}

				if (null == prevInfo || isValueEqual) {
					if (paramObject [paramIndex] != null) {
						paramObject [paramIndex].ParamNowObject.SetActive (true);
						paramObject [paramIndex].ParamUpObject.SetActive (false);

						paramObject [paramIndex].ParamNowValueLabel.text = "+" + nextInfo.spUp.ToString () + "%";
					}
				} else {
					if (paramObject [paramIndex] != null) {
						paramObject [paramIndex].ParamNowObject.SetActive (false);
						paramObject [paramIndex].ParamUpObject.SetActive (true);

						paramObject [paramIndex].ParamPrevValueLabel.text = "+" + prevInfo.spUp.ToString () + "%";
						SetAddValue (paramObject [paramIndex].ParamNextValueLabel, nextInfo.spUp, prevInfo.spUp);
					}
				}

				paramIndex++;
			}
		}
	}

	/// <summary>
	/// Writes value as "+value%" and colours the label. Negative values are red. Values that are
	/// positive and above decisionValue get the highlight colour. Anything else gets the plain
	/// brown. For example, 10 against 5 is highlighted, while 5 against 10 or 5 against 5 is plain.
	/// </summary>
	public void SetAddValue(UILabel label, float value, float decisionValue) {
		// A null label is ignored, so callers may pass an unassigned label.
		if (null == label) {
			return;
		}

		label.text = string.Empty;
		if (0f > value) {
			label.color = Color.red;
		} else if(0f < value && value > decisionValue) {
			label.color = new Color (0.001f, 0.69f, 0.98f);
		} else {
			label.color = new Color (0.26f, 0.18f, 0.01f);
		}
		label.text += "+" + value.ToString () + "%";
	}

	/// <summary>
	/// Returns the vertical space Setup reserves, using the same priority as Setup.
	/// </summary>
	public int GetHeight(BuildingModel.Param data, BuildingModel.BuildingInfo info) {
		// The follow-plus-love case needs two rows (100). It only applies when costUp is not
		// positive, because a deck gain takes priority in Setup.
		if (0 >= info.costUp && 0 < info.followUp && 0 < info.loveUp) {
			return 100;
		}
		// Any single-row max-status display uses 45.
		if (0 < info.costUp || 0 < info.followUp || 0 < info.weaponUp || (0f < info.addMoney && 0 < info.addMoneyMax || 0f < info.addSoul && 0 < info.addSoulMax)) {
			return 45;
		}
		// The stat-boost panel uses 85, whichever of its three layouts is shown.
		if (0f < info.hitUp || 0f < info.defUp || 0f < info.atkUp || 0f < info.hpUp || 0f < info.spUp) {
			return 85;
		}
		// Nothing to show uses 0, matching an inactive section.
		return 0;
	}
}
