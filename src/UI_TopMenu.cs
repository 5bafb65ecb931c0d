/*
 * Drives the top status bar: Refresh copies the player's name, rank, experience progress, currency
 * totals and badge counts from the GlobalDataManager player singleton into the UI widgets, and
 * runs on every enable. Each frame, Update advances two live displays: the boost indicator and the
 * rest-bonus counter. The boost indicator shows one active boost at a time, and showBoostType is
 * the shared cursor between SearchBoostType, ShiftBoostType, SetupBoostIndicator and the
 * ChangeBoostType coroutine. Every changeBoostTime seconds, or when the BoostStatus button is
 * pressed, the cursor moves to the next valid boost with a fade-out/fade-in of the type sprite.
 */
using UnityEngine;
using System.Collections;
using Refer;
using System;
using Message;

public class UI_TopMenu : MonoBehaviour 
{
	/// <summary>
	/// Type1 has five categories, including Love, while Type2 and Type3 have four each; only the
	/// Type1 values take part in the indicator's rotation and lookups.
	/// </summary>
	private enum BoostType : int
	{
		None = 0,
		Type1_Exp = 1,
		Type1_Money = 2,
		Type1_Soul = 3,
		Type1_Rune = 4,
		Type1_Love = 5,
		Type2_Exp = 6,
		Type2_Mpney = 7,
		Type2_Soul = 8,
		Type2_Rune = 9,
		Type3_Exp = 10,
		Type3_Money = 11,
		Type3_Soul = 12,
		Type3_Rune = 13,
	}

	[SerializeField]private UIController.UIBadge	m_BadgeMenu;
	[SerializeField]private UIController.UIBadge	m_BadgeFriend;
	[SerializeField]private UIController.UIBadge	m_BadgeAchievement;
	[SerializeField]private UIController.UIBadge	m_BadgeChat;

	[SerializeField]private UILabel m_LabelRankValue;
	[SerializeField]private UILabel m_LabelName;
	[SerializeField]private UILabel m_LabelRankName;
	[SerializeField]private UISlider m_SliderExp;

	[SerializeField]private UILabel m_LabelGold;
	[SerializeField]private UILabel m_LabelSoul;
	[SerializeField]private UILabel m_LabelCrystal;

	//ブーストインジケータ
	[SerializeField]private GameObject m_ObjectBoost;

	[SerializeField]private UITexture m_TextureBoostIcon;
	[SerializeField]private UISprite  m_SpriteBoostType;
	[SerializeField]private UISprite  m_SpriteBoostRatio;

	[SerializeField]private UISlider m_SliderBoostTime;
	[SerializeField]private UILabel  m_LabelBoostTime;

	[SerializeField]private UILabel m_LabelRestItems;
	[SerializeField]private UILabel m_LabelMaxRest;
	[SerializeField]private UILabel m_LabelRestDivider;
	[SerializeField]private UILabel m_LabelRestTimer;
	[SerializeField]private UISprite m_SpriteRestRefill;

	/// <summary>
	/// Set back to None by StopBoostTimer, together with showBoostType.
	/// </summary>
	Refer.BoostCategory nowBoostCategory = Refer.BoostCategory.None;
	/// <summary>
	/// Boost currently shown by the indicator; None means nothing is selected and the indicator is
	/// hidden.
	/// </summary>
	BoostType			showBoostType = BoostType.None;

	float hideBoostEaseTime = 0.2f;
	float showBoostEaseTime = 0.2f;

	/// <summary>
	/// Naming the fade tweens lets RequestChangeBoostType cancel an in-flight fade with
	/// iTween.StopByName before it shifts the type itself.
	/// </summary>
	string hideBooseEaseName = "tweenHideBoostInfo";
	string showBoostEaseName = "tweenShowBoostInfo";

	/// <summary>
	/// Seconds left before the next automatic rotation; UpdateBoostTimer counts it down by
	/// TimeManager's DeltaTime3D.
	/// </summary>
	float waitBoostTime;

	/// <summary>
	/// Rotation interval shared by every instance, because the field is static.
	/// </summary>
	static float changeBoostTime = 5.0f;

	void OnEnable()
	{
		this.Refresh();
	}

	void Update()
	{
		this.UpdateBoostTimer();
		this.UpdateRestBonus();
	}

	public void Refresh()
	{
		// Until the player has set a name, the name shows as "???"; the gift and chat badge counts
		// below are also forced to 0.
		m_LabelName.text		= 
			Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName ? 
				Singleton<GlobalDataManager>.I.m_Player.info.name : "???";
		m_LabelRankName.text	= Singleton<GlobalDataManager>.I.m_Player.status.bpName;
		m_SliderExp.value		= Singleton<GlobalDataManager>.I.m_Player.status.ExpProgress01;
		m_LabelGold.text		= Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");		// important:カンマ区切りへ
		m_LabelSoul.text		= Singleton<GlobalDataManager>.I.m_Player.status.soul.ToString("#,0");		// important:カンマ区切りへ
		m_LabelCrystal.text		= Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");	// important:カンマ区切りへ
		
		var giftCount	= Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName ? Singleton<GlobalDataManager>.I.m_Player.status.presentNum : 0;
		var chatCount	= Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName ? Singleton<GlobalDataManager>.I.m_Player.status.noReadNum : 0;
		m_BadgeMenu.SetNum( giftCount );
		m_BadgeFriend.SetNum( chatCount );
		m_BadgeAchievement.SetNum( Singleton<GlobalDataManager>.I.m_Player.badgeStatus.achievementCount.getAllCount() );
		m_BadgeChat.SetNum( Singleton<GlobalDataManager>.I.m_Player.badgeStatus.chatUnreadCount.getAllCount() );

		// Runs the same per-frame updates right away, so the boost and rest widgets are correct on
		// the first visible frame and not one frame late.
		this.UpdateBoostTimer();
		this.UpdateRestBonus();
		this.RefreshBrigadeLv();
	}

	public void RefreshBrigadeLv()
	{
		int lv = Singleton<GlobalDataManager>.I.m_Player.status.level;
		m_LabelRankValue.text	= lv.ToString();
	}

	/// <summary>
	/// Manual rotation: stops the automatic coroutine and both named fades, so two shifts cannot
	/// overlap, then moves on one boost.
	/// </summary>
	void RequestChangeBoostType()
	{
		this.StopCoroutine("ChangeBoostType");

		iTween.StopByName(m_SpriteBoostType.gameObject, this.showBoostEaseName);
		iTween.StopByName(m_SpriteBoostType.gameObject, this.hideBooseEaseName);

		this.ShiftBoostType();

		if(showBoostType == BoostType.None)
		{
			this.StopBoostTimer();
		}
		else
		{
			// A cancelled fade can leave the sprite partly transparent, so alpha is forced back to
			// fully visible.
			m_SpriteBoostType.alpha = 1.0f;
			this.SearchBoostType();
			this.SetupBoostIndicator();
		}
	}

	/// <summary>
	/// Starting from the current cursor, walks the cycle Exp, Money, Soul, Rune, Love, Exp until it
	/// finds a boost whose ValidateWithDateTime is true. Each skip resets waitBoostTime so the new
	/// boost gets a full interval. If nothing is boosted at all, the cursor becomes None. Type2 and
	/// Type3 values match no case and are left unchanged.
	/// </summary>
	void SearchBoostType()
	{
		if(!Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.IsBoosted())
		{
			showBoostType = BoostType.None;
		}
		else
		{
			switch (this.showBoostType)
			{
			// With no current selection the search begins at Exp and then re-checks it through the
			// recursive call.
			case BoostType.None:
				this.showBoostType = BoostType.Type1_Exp;
				waitBoostTime = changeBoostTime;
				this.SearchBoostType();
				break;

			case BoostType.Type1_Exp:
				// Empty branch: the current boost is still valid, so the cursor stays put.
				if(Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.exp.ValidateWithDateTime()){}
				else
				{
					this.showBoostType = BoostType.Type1_Money;
					waitBoostTime = changeBoostTime;
					this.SearchBoostType();
				}
				break;

			case BoostType.Type1_Money:
				if(Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.money.ValidateWithDateTime()){}
				else
				{
					this.showBoostType = BoostType.Type1_Soul;
					waitBoostTime = changeBoostTime;
					this.SearchBoostType();
				}
				break;

			case BoostType.Type1_Soul:
				if(Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.soul.ValidateWithDateTime()){}
				else
				{
					this.showBoostType = BoostType.Type1_Rune;
					waitBoostTime = changeBoostTime;
					this.SearchBoostType();
				}
				break;

			case BoostType.Type1_Rune:
				if(Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.rune.ValidateWithDateTime()){}
				else
				{
					this.showBoostType = BoostType.Type1_Love;
					waitBoostTime = changeBoostTime;
					this.SearchBoostType();
				}
				break;

			case BoostType.Type1_Love:
				if(Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.love.ValidateWithDateTime()){}
				else
				{
					this.showBoostType = BoostType.Type1_Exp;
					waitBoostTime = changeBoostTime;
					this.SearchBoostType();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Hides the whole indicator and clears both selection fields; the next UpdateBoostTimer that
	/// finds an active boost starts the search again from Exp.
	/// </summary>
	void StopBoostTimer()
	{
		this.StopCoroutine("ChangeBoostType");

		m_ObjectBoost.SetActive(false);
		showBoostType = BoostType.None;
		nowBoostCategory = Refer.BoostCategory.None;
	}

	/// <summary>
	/// Per-frame driver. It hides the indicator when no boost is active, picks a boost when none is
	/// selected, and redraws the remaining time every frame. When the countdown runs out it starts
	/// the fade coroutine and resets the countdown at once, so the coroutine is started only once
	/// per interval.
	/// </summary>
	void UpdateBoostTimer()
	{
		if(!Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.IsBoosted())
		{
			StopBoostTimer();
		}
		else
		{
			if(showBoostType == BoostType.None)
			{
				this.SearchBoostType();

				if(showBoostType == BoostType.None)
				{
					StopBoostTimer();
					return;
				}
			}

			m_ObjectBoost.SetActive(true);
			this.SetupBoostIndicator();

			// Uses TimeManager's 3D delta, not Time.deltaTime, so the rotation speed follows that
			// manager's clock.
			waitBoostTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if(waitBoostTime <= 0.0f)
			{
				this.StartCoroutine("ChangeBoostType");
				waitBoostTime = changeBoostTime;
			}
		}
	}

	/// <summary>
	/// Maps the cursor to its BoostElement and draws the time-left slider, the label and the
	/// sprites; any value outside the five Type1 cases hides the indicator.
	/// </summary>
	void SetupBoostIndicator()
	{
		UserStatusModel.BoostElement boostElement = null;

		switch (this.showBoostType)
		{
		case BoostType.Type1_Exp :
			boostElement = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.exp;
			break;
		case BoostType.Type1_Love :
			boostElement = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.love;
			break;
		case BoostType.Type1_Money :
			boostElement = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.money;
			break;
		case BoostType.Type1_Rune :
			boostElement = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.rune;
			break;
		case BoostType.Type1_Soul :
			boostElement = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.soul;
			break;
		default: 
			this.StopBoostTimer();
			return;
		}

		TimeSpan timeSpan;
		
		// Remaining time is measured against UTC now, so BoostEndDate is compared as UTC ticks.
		timeSpan = new TimeSpan(boostElement.BoostEndDate.Ticks - DateTime.UtcNow.Ticks);

		if(timeSpan.Ticks <= 0L)
		{
			StopBoostTimer();
		}
		else
		{
			// The slider is scaled to one hour: 30 minutes left gives 1800/3600 = 0.5, and
			// anything over an hour is clamped to a full bar.
			var maxSecond = (float)60 * (float)60f;	//1時間で固定。
			m_SliderBoostTime.value = Mathf.Clamp01((float)timeSpan.TotalSeconds / maxSecond);

			// Only the largest non-zero unit is shown: 1 day 3 hours shows "1" plus the day word,
			// and 2 minutes 40 seconds shows "2" plus the minute word.
			if(0 < timeSpan.Days)
				m_LabelBoostTime.text = timeSpan.Days.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY);
			else if(0 < timeSpan.Hours)
				m_LabelBoostTime.text = timeSpan.Hours.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_HOUR);
			else if(0 < timeSpan.Minutes)
				m_LabelBoostTime.text = timeSpan.Minutes.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_MINUTE);
			else m_LabelBoostTime.text = timeSpan.Seconds.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND);

			m_SpriteBoostType.spriteName 	= GetBoostTypeSpriteName(showBoostType);
			// The multiplier sprite is picked from the element's integer boostRatio.
			m_SpriteBoostRatio.spriteName	= GetBoostRatioSpriteName(boostElement.boostRatio);
		}
	}

	/// <summary>
	/// Shown only when the items, max and timer labels are all assigned. The timer is drawn as
	/// mm:ss from restBonusSecondsUntilNext, and the refill sprite and the divider/max labels are
	/// swapped depending on whether any items remain.
	/// </summary>
	void UpdateRestBonus()
	{
		// @note restbonus
		if (m_LabelRestItems != null && m_LabelMaxRest != null && m_LabelRestTimer != null)
		{
			int restItems = Singleton<GlobalDataManager>.I.m_Player.status.restBonusCurrentItems;
			m_LabelRestItems.text = restItems.ToString();
			m_LabelMaxRest.text = Singleton<GlobalDataManager>.I.m_Player.status.restBonusMaxItem.ToString();

			int restBonusSecondsUntilNext = Singleton<GlobalDataManager>.I.m_Player.status.restBonusSecondsUntilNext;
			int minutes = restBonusSecondsUntilNext / 60;
			int seconds = restBonusSecondsUntilNext % 60;

			// Zero-pads each part below 10: 125 seconds gives 2 and 5, so the text is "02:05";
			// minutes are not capped, so 6000 seconds gives "100:00".
			m_LabelRestTimer.text = (minutes >= 10 ? string.Empty : "0") + minutes
									+ ":" + (seconds >= 10 ? string.Empty : "0") + seconds;
			
			if( m_SpriteRestRefill != null && m_LabelRestDivider != null )
			{
				// With items left, the "current / max" form is shown; at zero items the refill
				// sprite replaces the divider and max.
				if( restItems > 0 )
				{
					m_SpriteRestRefill.gameObject.SetActive(false);
					m_LabelRestDivider.gameObject.SetActive(true);
					m_LabelMaxRest.gameObject.SetActive(true);
				}
				else
				{
					m_SpriteRestRefill.gameObject.SetActive(true);
					m_LabelRestDivider.gameObject.SetActive(false);
					m_LabelMaxRest.gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Builds "txt_boost_" plus a category suffix, so Money gives "txt_boost_gold"; None and the
	/// Type2/Type3 values add no suffix, which gives "txt_boost_".
	/// </summary>
	string GetBoostTypeSpriteName(BoostType boostType)
	{
		string specName = string.Empty;
		switch (boostType)
		{ 
		case BoostType.Type1_Exp :
			specName = "exp";
			break; 
		case BoostType.Type1_Love :
			specName = "love";
			break;
		case BoostType.Type1_Money:
			specName = "gold";
			break;
		case BoostType.Type1_Rune :
			specName = "rune";
			break;
		case BoostType.Type1_Soul :
			specName = "soul";
			break;
		case BoostType.None :
			break; 
		}

		return string.Format("txt_boost_{0}", specName);
	}

	/// <summary>
	/// A ratio of 2 gives "txt_boost_mul_2".
	/// </summary>
	string GetBoostRatioSpriteName(int ratio)
	{
		return string.Format("txt_boost_mul_{0}", ratio);
	}

	/// <summary>
	/// Fades the type sprite out over hideBoostEaseTime, shifts the boost while it is invisible,
	/// then fades it back in over showBoostEaseTime.
	/// </summary>
	IEnumerator ChangeBoostType()
	{
		iTween.ValueTo(m_SpriteBoostType.gameObject,
		               iTween.Hash(
			"name", 	hideBooseEaseName,
			"from", 	1.0f,
			"to", 		0.0f,
			"time", 	hideBoostEaseTime, 
			"onupdate", 
			(Action<float>)((v) => 
			                {
				m_SpriteBoostType.alpha = v;
			}
			)
			));
		        
		// The wait matches the fade-out duration, so the sprite swap in ShiftBoostType happens at
		// alpha 0.
		yield return new WaitForSeconds(hideBoostEaseTime);
		this.ShiftBoostType();

		iTween.ValueTo(m_SpriteBoostType.gameObject,
		               iTween.Hash(
			"name", 	showBoostEaseName,
			"from", 	0.0f,
			"to", 		1.0f,
			"time", 	showBoostEaseTime, 
			"onupdate", 
			(Action<float>)((v) => 
			                {
				m_SpriteBoostType.alpha = v;
			}
			)
			));
	}

	/// <summary>
	/// Fixed Type1 cycle that ends with Love wrapping to Exp; None and the Type2/Type3 values give
	/// None.
	/// </summary>
	BoostType GetNextBoostType(BoostType boostType)
	{
		BoostType nextType = BoostType.None;
		switch (boostType)
		{
		case BoostType.None :
			break;
		case BoostType.Type1_Exp :
			nextType = BoostType.Type1_Money;
			break;
		case BoostType.Type1_Money :
			nextType = BoostType.Type1_Soul; 
			break;

		case BoostType.Type1_Soul :
			nextType = BoostType.Type1_Rune;
			break;

		case BoostType.Type1_Rune :
			nextType = BoostType.Type1_Love;
			break;

		case BoostType.Type1_Love :
			nextType = BoostType.Type1_Exp;
			break;
		}
		
		return nextType;
	}

	/// <summary>
	/// Steps once with GetNextBoostType, then SearchBoostType skips forward past boosts that are no
	/// longer valid before the indicator is redrawn.
	/// </summary>
	void ShiftBoostType()
	{
		BoostType nextType = this.GetNextBoostType(showBoostType);

		this.showBoostType = nextType;
		this.SearchBoostType();
		this.SetupBoostIndicator();
	}

	/// <summary>
	/// Type1 and Type2 share the "2" sprites and Type3 uses the "3" sprites; Love and None fall
	/// through to an empty string.
	/// </summary>
	private string GetBoostTextSpriteName(BoostType type)
	{
		string spriteName = string.Empty;
		switch ( type )
		{
			case BoostType.Type1_Exp:
			case BoostType.Type2_Exp:
				spriteName = "txt_Boost_exp2"; break;
			case BoostType.Type3_Exp:
				spriteName = "txt_Boost_exp3"; break;
					
			case BoostType.Type1_Money:
			case BoostType.Type2_Mpney:
				spriteName = "txt_Boost_gold2"; break;
			case BoostType.Type3_Money:
				spriteName = "txt_Boost_gold3"; break;
					
			case BoostType.Type1_Soul:
			case BoostType.Type2_Soul:
				spriteName = "txt_Boost_soul2"; break;
			case BoostType.Type3_Soul:
				spriteName = "txt_Boost_soul3"; break;
					
			case BoostType.Type1_Rune:
			case BoostType.Type2_Rune:
				spriteName = "txt_Boost_rune2"; break;
			case BoostType.Type3_Rune:
				spriteName = "txt_Boost_rune3"; break;
		}
		
		return spriteName;
	}

	/// <summary>
	/// Dispatches on the pressed GameObject's name; names other than BoostStatus are ignored.
	/// </summary>
	public void OnButton( GameObject obj )
	{
		string eventName = obj.name;

		switch (eventName)
		{
		case "BoostStatus" :
			this.RequestChangeBoostType();
			break;
		}
	}
}
