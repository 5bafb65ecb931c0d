/*
 * Drives the tower-attack HUD: a remaining-time readout, a current-floor/total-floor counter and
 * red edge bars that warn when time runs low. Open or Setup instantiates one digit prefab per
 * timer anchor and two digits each for the current and total floor counts. Each frame, Update
 * hides the HUD while a dialog is open (outside co-op) or once the mission is finished. Otherwise
 * it positions the timer and floor groups, redraws them, and tints the digits. The tint comes from
 * values that callers push in through SetTime, AddTime, SubTime and SetFloor. Close destroys the
 * instantiated digits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_InGameTowerAttackRemain : MonoBehaviour
{
	public enum PushedButton
	{
		Close,
		Option,
		Retire,
	}
	
	[SerializeField]
	private GameObject rootObj;
	
	[SerializeField]
	public GameObject objTimerRoot;
	
	[SerializeField]
	public GameObject objTimerNumsRoot;
	
	[SerializeField]
	private List<GameObject> objTimerNums;

	[SerializeField]
	private exSprite spriteTimerNumColon;

	[SerializeField]
	private exSprite spriteTimerNumPeriod;

	[SerializeField]
	public GameObject objFloorRoot;
	
	[SerializeField]
	public GameObject objFloorNums;
	
	[SerializeField]
	private exSprite spriteFloorIcon;

	[SerializeField]
	private exSprite spriteFloorSlash;
	
	[SerializeField]
	private exSprite spriteFloorUnit;
	
	[SerializeField]
	private exSprite spriteWaveTop;

	[SerializeField]
	private exSprite spriteWaveLeft;

	[SerializeField]
	private exSprite spriteWaveRight;

	[SerializeField]
	private exSprite spriteWaveBottom;
	
	[HideInInspector]
	public System.Action onComplete = null;
	
	/// <summary>
	/// Seconds of remaining time below which the warning bars fade in and the digits turn red.
	/// </summary>
	private const float WarningTime = 5.0f;
	
	/// <summary>
	/// Remaining seconds as last passed to SetTime; this can go to zero or below.
	/// </summary>
	private float m_leastTime;
	/// <summary>
	/// Remaining time from the previous SetTime call, compared against m_leastTime to detect when
	/// the pulse animation should fire.
	/// </summary>
	private float m_prevRemainingTimeF;
	/// <summary>
	/// Seconds of green tint still owed after AddTime; it counts down by UI delta time.
	/// </summary>
	private float m_extendTimeAdd;
	/// <summary>
	/// Seconds of red tint still owed after SubTime.
	/// </summary>
	private float m_extendTimeSub;
	/// <summary>
	/// Green strength from 0 to 1; it ramps at 4 per second, so it goes from none to full in 0.25
	/// s.
	/// </summary>
	private float m_extendTimeGreenLevel;
	private float m_extendTimeRedLevel;
	
	Color numColor = new Color(1, 1, 1, 1);
	Color waveColor = new Color(1, 1, 1, 1);

	/// <summary>
	/// Target scale for the pulse tweens; nothing here changes it from 1.
	/// </summary>
	float m_timeBaseScale = 1.0f;

	Vector3 objTimerNums_pos = Vector3.zero;

	/// <summary>
	/// Timer digits, indexed as tens of minutes, minutes, tens of seconds, seconds, tenths and
	/// hundredths.
	/// </summary>
	private List<UI_InGameTimeAttackRemainTimeNum> m_timeNums = new List<UI_InGameTimeAttackRemainTimeNum>();

	/// <summary>
	/// Current floor number as last passed to SetFloor.
	/// </summary>
	private int m_leastFloor = 0;
	private List<UI_InGameTimeAttackRemainTimeNum> m_nowFloorNums = new List<UI_InGameTimeAttackRemainTimeNum>();

	/// <summary>
	/// Two digit slots for the total floor count, so at most two digits are shown.
	/// </summary>
	private List<UI_InGameTimeAttackRemainTimeNum> m_totalFloorNums = new List<UI_InGameTimeAttackRemainTimeNum>();
	
	/// <summary>
	/// Stores the callback and builds the digit objects; Setup does the actual work.
	/// </summary>
	public void Open( System.Action inOnComplete )
	{
		onComplete = inOnComplete;

		Setup();
	}
	
	/// <summary>
	/// Resets tint and time state, records the timer group's rest position and instantiates all
	/// digit objects.
	/// </summary>
	public void Setup()
	{
		numColor = new Color(1, 1, 1, 1);
		waveColor = new Color(1, 1, 1, 1);

		m_leastTime = 0.0f;
		m_prevRemainingTimeF = 0.0f;
		m_extendTimeAdd = 0.0f;
		m_extendTimeSub = 0.0f;
		m_extendTimeGreenLevel = 0f;
		m_extendTimeRedLevel = 0f;

		// Rest position that AddTime and SubTime restore after their tweens move the timer group.
		objTimerNums_pos = objTimerNumsRoot.transform.localPosition;

		m_timeNums.Clear();
		// One digit is made per anchor in objTimerNums; updateTimer draws only when exactly six
		// exist.
		foreach( GameObject obj in objTimerNums )
		{
			GameObject go = GameObject.Instantiate( Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum") ) as GameObject;
			go.transform.parent = obj.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			UI_InGameTimeAttackRemainTimeNum script = go.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
			script.Open(() => {
			});
			m_timeNums.Add( script );
		}

		m_leastFloor = 0;
		m_nowFloorNums.Clear();
		for( int i = 0; i < 2; i++ )
		{
			GameObject go = GameObject.Instantiate( Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum") ) as GameObject;
			go.transform.parent = objFloorNums.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			
			UI_InGameTimeAttackRemainTimeNum script = go.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
			script.Open(() => {
			});
			// Floor digits start hidden and are shown only when updateFloor gives them a value and
			// a position.
			script.gameObject.SetActive( false );

			m_nowFloorNums.Add( script );
		}

		m_totalFloorNums.Clear();
		for( int i = 0; i < 2; i++ )
		{
			GameObject go = GameObject.Instantiate( Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum") ) as GameObject;
			go.transform.parent = objFloorNums.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			
			UI_InGameTimeAttackRemainTimeNum script = go.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
			script.Open(() => {
			});
			script.gameObject.SetActive( false );

			m_totalFloorNums.Add( script );
		}

	}
		
	// エフェクトアップデート.
	void Update()
	{
		// スクリーンサイズの取得
		var pw = InGameManager.I.InGameUI.panelWidth;
		var ph = InGameManager.I.InGameUI.panelHeight;
		var isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		// ダイアログ開いていたら表示しない
		if(UIManager.I.CommonUI.CurrentDialog.IsEnable() && !isCoop) {
			// The visibility check runs first and returns early, so timer and tint state is not
			// advanced while the HUD is hidden.
			if(this.rootObj.gameObject.activeSelf)
				this.rootObj.gameObject.SetActive(false);
			return;
		}else {
			if(InGameManager.I.IsMissionFinished()) {
				if(this.rootObj.gameObject.activeSelf)
					this.rootObj.gameObject.SetActive(false);
				return;
			}
			else {
				if(!this.rootObj.gameObject.activeSelf)
					this.rootObj.gameObject.SetActive(true);
			}
		}

		// タワーの位置
		if( InGameManager.I.HasTowerAttackTimeLimit == false )
		{
			// Without a time limit the timer is hidden and the floor group is centred at x = 0.
			Vector3 pos = objFloorRoot.transform.localPosition;
			pos.x = 0f;
			objFloorRoot.transform.localPosition = pos;
		}
		else
		{
			// With a time limit, the timer and floor groups swap sides depending on the
			// friend-icon side setting: timer at -30 and floor at 115, or timer at 20 and floor at
			// -275.
			if( GlobalDataManager.I.m_Config.IsFriendIconLeft )
			{
				Vector3 pos = objTimerRoot.transform.localPosition;
				pos.x = -30;
				objTimerRoot.transform.localPosition = pos;

				Vector3 posFloor = objFloorRoot.transform.localPosition;
				posFloor.x = 115;
				objFloorRoot.transform.localPosition = posFloor;
			}
			else
			{
				Vector3 pos = objTimerRoot.transform.localPosition;
				pos.x = 20;
				objTimerRoot.transform.localPosition = pos;

				Vector3 posFloor = objFloorRoot.transform.localPosition;
				posFloor.x = -275;
				objFloorRoot.transform.localPosition = posFloor;
			}
		}

		// 時間表示
		if( InGameManager.I.HasTowerAttackTimeLimit )
		{
			updateTimer();
		}
		else
		{
			objTimerRoot.SetActive(false);
		}

		// 現在の階表示
		updateFloor();

		// ワーニング.
		float warningLv = -1f;
		// Both levels stay at -1 when there is no time limit or at least WarningTime seconds
		// remain, which keeps the bars hidden and the digits untinted.
		float warnHorLv = -1f;
		
		// At zero or below, alpha is 1 - t/5, which is 1 or more (t = -1 gives 1.2), and both
		// levels are pinned to 1.
		if( m_leastTime <= 0f && InGameManager.I.HasTowerAttackTimeLimit )
		{
			waveColor = new Color( 1f, 0f, 0f, 1f );
			waveColor.a = 1.0f - m_leastTime / WarningTime;
			
			warningLv = 1f;
			warnHorLv = 1f;
		}
		else if( m_leastTime < WarningTime && InGameManager.I.HasTowerAttackTimeLimit )
		{
			waveColor = new Color( 1f, 0f, 0f, 1f );
			waveColor.a = 1.0f - m_leastTime / WarningTime;
			
			// The level rises linearly as time runs out: with 2 s left it is 1 - 2/5 = 0.6, and
			// with 4 s left it is 0.2.
			warningLv = 1f - m_leastTime / WarningTime;
			warnHorLv = 1.0f - m_leastTime / WarningTime;
		}

		// 時間によるカラーチェンジ.
		numColor = new Color( 1f, 1f, 1f, 1f );
		// Only one tint applies per frame, in priority order green, then red, then warning. Green
		// removes red and blue, red removes green and blue, and the warning also removes green and
		// blue, so low time reads red.
		if( m_extendTimeGreenLevel > 0f )
		{
			numColor.r = numColor.b = 1f - m_extendTimeGreenLevel;
		}
		else if( m_extendTimeRedLevel  > 0f )
		{
			numColor.g = numColor.b = 1f - m_extendTimeRedLevel;
		}
		else if( warningLv  > 0f )
		{
			numColor.b = numColor.g = 1f - warningLv;
		}

		foreach( UI_InGameTimeAttackRemainTimeNum timeNum in m_timeNums )
		{
			timeNum.SetColor( numColor );
		}

		spriteTimerNumColon.color = numColor;
		spriteTimerNumPeriod.color = numColor;

		// The top and bottom bars take the panel width as their height, and the side bars take the
		// panel height. Bottom is placed at -panelHeight and the sides at plus or minus half the
		// panel width; the top bar keeps its prefab position.
		if( warnHorLv > 0f )
		{
			spriteWaveTop.gameObject.SetActive( true );
			spriteWaveLeft.gameObject.SetActive( true );
			spriteWaveRight.gameObject.SetActive( true );
			spriteWaveBottom.gameObject.SetActive( true );

			if( spriteWaveTop != null )
			{
				spriteWaveTop.height = (int)pw;
				spriteWaveTop.color = waveColor;
			}

			if( spriteWaveBottom != null )
			{
				spriteWaveBottom.height = (int)pw;
				Vector3 pos = spriteWaveBottom.transform.localPosition;
					pos.y = (ph * -1.0f);
				spriteWaveBottom.transform.localPosition = pos;

				spriteWaveBottom.color = waveColor;
			}

			if( spriteWaveLeft != null )
			{
				spriteWaveLeft.height = (int)ph;
				Vector3 pos = spriteWaveLeft.transform.localPosition;
				pos.x = (int)(pw * -0.5f);
				spriteWaveLeft.transform.localPosition = pos;

				spriteWaveLeft.color = waveColor;
			}

			if( spriteWaveRight != null )
			{
				spriteWaveRight.height = (int)ph;
				Vector3 pos = spriteWaveRight.transform.localPosition;
				pos.x = (int)(pw * 0.5f);
				spriteWaveRight.transform.localPosition = pos;

				spriteWaveRight.color = waveColor;
			}
		}
		else
		{
			spriteWaveTop.gameObject.SetActive( false );
			spriteWaveLeft.gameObject.SetActive( false );
			spriteWaveRight.gameObject.SetActive( false );
			spriteWaveBottom.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Lays out the current and total floor numbers right to left with their slash and unit
	/// sprites. Each number is handled in two passes: first it counts the digits, then it places
	/// them, and each pass advances offsetPos.x so the next element sits after the last digit.
	/// </summary>
	private void updateFloor()
	{
		// カラーチェンジ.
		Color NumColor = new Color( 1f, 1f, 1f, 1f );

		// 今の階数表示.
		int nowFloorNumNum = 0;

		int t = 0;

		Vector3 offsetPos = new Vector3( 0, 0, 0 );

		// The layout starts 30 units right of the floor icon.
		offsetPos.x +=(spriteFloorIcon.transform.localPosition.x + 30); 
		// フロア

		int leastFloor = m_leastFloor;

		{
			// Counts digits, capped at the two slots: 7 gives 1 digit (7, then 7/10 = 0 stops), 25
			// gives 2, and 0 gives 0.
			int v = 1;
			foreach( UI_InGameTimeAttackRemainTimeNum floorDigit in m_nowFloorNums )
			{	
				int t2 = leastFloor;
				if( nowFloorNumNum > 0 )
				{
					t2 = leastFloor / v;
				}
				
				if( t2 <= 0 )
				{
					break;
				}
				
				v*=10;
				nowFloorNumNum++;
			}
		}

		// A floor of 0 still shows a single "0" digit.
		if( nowFloorNumNum< 1 )
		{
			nowFloorNumNum = 1;
		}
		float spriteScale =  1.25f;
		float nowFloorBaseX = offsetPos.x;

		{
			int v = 1;
			foreach( UI_InGameTimeAttackRemainTimeNum floorDigit in m_nowFloorNums )
			{
				// Slot t holds the 10^t digit, so the ones digit is in slot 0. Values of 100 or
				// more show only the last two digits, and 123 appears as 23.
				if( nowFloorNumNum > t )
				{
					int l = leastFloor;
					if( t > 0 )
					{
						l /= v;
					}
					l %= 10;
					
					floorDigit.SetNum( l );
					floorDigit.gameObject.SetActive( true );

					floorDigit.SetColor( NumColor );
					floorDigit.transform.localScale = new Vector3( spriteScale, spriteScale, 1f );
					// x = base + 30 * (count - t). For two digits the ones digit sits at base + 60
					// and the tens digit at base + 30, so the number reads left to right.
					floorDigit.transform.localPosition = new Vector3( nowFloorBaseX + (30 * (nowFloorNumNum - t)), 3, 0);

					if( t == 0 )
					{
						// Slot 0 is the rightmost digit, so the slash goes 25 units past it.
						offsetPos.x = floorDigit.transform.localPosition.x+25;
					}
				}
				else
				{
					floorDigit.gameObject.SetActive( false );
				}
				v*=10;
				t++;
			}
		}

		// スラッシュの位置
		{
			Vector3 pos = spriteFloorSlash.transform.localPosition;
			spriteFloorSlash.transform.localPosition = new Vector3( offsetPos.x, pos.y, pos.z );
		}
		
		// A 10-unit gap after the slash before the smaller total-floor digits.
		offsetPos.x += 10;

		// 総階数表示.
		int totalFloorNumNum = 0;
		
		{
			int v = 1;

			// The total comes from InGameManager and is counted and placed the same way as the
			// current floor, with 20-unit spacing, half scale and a lower y.
			int totalFloorNum = InGameManager.I.TowerAttackFloorLevelTotal;

			foreach( UI_InGameTimeAttackRemainTimeNum floorDigit in m_totalFloorNums )
			{	
				int t2 = totalFloorNum;
				if( totalFloorNumNum > 0 )
				{
					t2 = totalFloorNum / v;
				}
				
				if( t2 <= 0 )
				{
					break;
				}
				
				v*=10;
				totalFloorNumNum++;
			}
		}
		
		if( totalFloorNumNum< 1 )
		{
			totalFloorNumNum = 1;
		}
		spriteScale =  0.5f;
		float totalFloorBaseX = offsetPos.x;
		
		t = 0;
		{
			int v = 1;

			int totalFloorNum = InGameManager.I.TowerAttackFloorLevelTotal;

			foreach( UI_InGameTimeAttackRemainTimeNum floorDigit in m_totalFloorNums )
			{
				if( totalFloorNumNum > t )
				{
					int l = totalFloorNum;
					if( t > 0 )
					{
						l /= v;
					}
					l %= 10;
					
					floorDigit.SetNum( l );
					floorDigit.gameObject.SetActive( true );
					
					floorDigit.SetColor( NumColor );
					floorDigit.transform.localScale = new Vector3( spriteScale, spriteScale, 1f );
					floorDigit.transform.localPosition = new Vector3( totalFloorBaseX + (20 * (totalFloorNumNum - t)), -12, 0);
					
					if( t == 0 )
					{
						// The unit sprite follows 10 units after the rightmost total digit.
						offsetPos.x = floorDigit.transform.localPosition.x + 10;
					}
				}
				else
				{
					floorDigit.gameObject.SetActive( false );
				}
				v*=10;
				t++;
			}
		}

		// ユニットの位置
		{
			Vector3 pos = spriteFloorUnit.transform.localPosition;
			spriteFloorUnit.transform.localPosition = new Vector3( offsetPos.x, pos.y, pos.z );
		}

	}

	// 時間表示.
	private void updateTimer()
	{
		// While a time bonus is still tinting the digits, the pulse is skipped so it does not
		// interrupt the AddTime tween.
		if( m_extendTimeAdd <= 0f )
		{
			// The pulse fires whenever the remaining time crosses a step boundary. At 3 s or less
			// the step is 0.2 s, because floor(t * 5) changes; between 3 and 5 s it is 1/3 s;
			// above 5 s it is each whole second. For example, going from 2.81 to 2.79 changes 14
			// to 13 and fires a 1.1x pulse.
			if( m_leastTime <= 3.0f )
			{
				if( (int)(m_prevRemainingTimeF*5.0f) != (int)(m_leastTime*5.0f) )
				{
					iTween.StopByName( objTimerNumsRoot, "RemainingScale" );
					objTimerNumsRoot.transform.localScale = (Vector3.one * m_timeBaseScale)*1.1f;
					iTween.ScaleTo(objTimerNumsRoot.gameObject, iTween.Hash("name", "RemainingScale", "scale", Vector3.one * m_timeBaseScale, "time", 0.5f ) );
				}
			}
			else if( m_leastTime <= 5.0f )
			{
				if( (int)(m_prevRemainingTimeF*3.0f) != (int)(m_leastTime*3.0f) )
				{
					iTween.StopByName( objTimerNumsRoot, "RemainingScale" );
					objTimerNumsRoot.transform.localScale = (Vector3.one * m_timeBaseScale)*1.05f;
					iTween.ScaleTo(objTimerNumsRoot.gameObject, iTween.Hash("name", "RemainingScale", "scale", Vector3.one * m_timeBaseScale, "time", 0.5f ) );
				}
			}
			else 
			{
				if( (int)(m_prevRemainingTimeF) != (int)(m_leastTime) )
				{
					iTween.StopByName( objTimerNumsRoot, "RemainingScale" );
					objTimerNumsRoot.transform.localScale = (Vector3.one * m_timeBaseScale)*1.05f;
					iTween.ScaleTo(objTimerNumsRoot.gameObject, iTween.Hash("name", "RemainingScale", "scale", Vector3.one * m_timeBaseScale, "time", 0.5f ) );
				}
			}
		}


		// 今は.
		if( m_timeNums.Count == 6 )
		{
			// For example, 83.47 s gives minute 1, second 23 and hundredths 47. Float rounding in
			// t * 100 can make the hundredths one lower.
			int minute = (int)(m_leastTime/60.0f);
			int second = (int)(m_leastTime) % 60;
			int milli = (int)(m_leastTime * 100.0f)%100;

			// The tens-of-minutes digit is hidden while fewer than 10 minutes remain.
			m_timeNums[0].gameObject.SetActive( minute / 10 > 0 );
			m_timeNums[0].SetNum( minute / 10 );
			m_timeNums[1].SetNum( minute % 10 );
			m_timeNums[2].SetNum( second / 10 );
			m_timeNums[3].SetNum( second % 10 );
			m_timeNums[4].SetNum( milli / 10 );
			m_timeNums[5].SetNum( milli % 10 );
		}

		// カラーチェンジ.
		if( m_extendTimeAdd > 0f )
		{
			// The green level climbs while bonus time is owed and then falls at the same rate.
			// After AddTime sets 1 s, the digits reach full green in 0.25 s, hold until the second
			// runs out, and fade over 0.25 s.
			m_extendTimeAdd -= 1.0f * TimeManager.I.DeltaTimeUI;
			m_extendTimeGreenLevel += 4f * TimeManager.I.DeltaTimeUI;
		}
		else
		{
			m_extendTimeAdd = 0f;
			m_extendTimeGreenLevel -= 4f * TimeManager.I.DeltaTimeUI;
		}
		
		if( m_extendTimeGreenLevel > 1f )
		{
			m_extendTimeGreenLevel = 1f;
		}
		if( m_extendTimeGreenLevel < 0f )
		{
			m_extendTimeGreenLevel = 0f;
		}
		
		// Red works the same way, using the 0.3 s that SubTime sets.
		if( m_extendTimeSub > 0f )
		{
			m_extendTimeSub -= 1.0f * TimeManager.I.DeltaTimeUI;
			m_extendTimeRedLevel += 4f * TimeManager.I.DeltaTimeUI;
		}
		else
		{
			m_extendTimeSub = 0f;
			m_extendTimeRedLevel -= 4f * TimeManager.I.DeltaTimeUI;
		}
		
		if( m_extendTimeRedLevel > 1f )
		{
			m_extendTimeRedLevel = 1f;
		}
		if( m_extendTimeRedLevel < 0f )
		{
			m_extendTimeRedLevel = 0f;
		}
	}

	/// <summary>
	/// Called by the owner each tick; the second value lets updateTimer detect boundary crossings.
	/// </summary>
	public void SetTime( float leastTime, float prevRemainingTime )
	{
		m_leastTime = leastTime;
		m_prevRemainingTimeF = prevRemainingTime;
	}

	/// <summary>
	/// Restarts a 1 s green tint and pops the timer. The scale is 1.1 + 0.1 * addTime, capped at 2,
	/// so addTime 5 gives 1.6 and anything from 9 up gives 2.
	/// </summary>
	public void AddTime( float addTime )
	{
		m_extendTimeAdd = 1.0f;
		
		// Stops every tween on the group, including pulses and shakes, so the new scale is not
		// overwritten; the group then eases back to scale 1 over 0.3 s.
		iTween.Stop(objTimerNumsRoot.gameObject);

		float additionalScale = 1.1f+addTime*0.1f;
		if( additionalScale > 2.0f )
		{
			additionalScale = 2.0f;
		}

		objTimerNumsRoot.transform.localScale = (Vector3.one)*additionalScale;
		objTimerNumsRoot.transform.localPosition = objTimerNums_pos;
		// 拡大
		iTween.ScaleTo(objTimerNumsRoot.gameObject, iTween.Hash(
			"name","iTweenAddTime",
			"scale", Vector3.one, 
			"time", 0.3f ,
			"easetype", iTween.EaseType.easeInOutBack,
			"oncomplete",(Action)(() => {objTimerNumsRoot.transform.localPosition = objTimerNums_pos; objTimerNumsRoot.transform.localScale = Vector3.one;})
			));
	}

	/// <summary>
	/// Starts 0.3 s of red tint and shakes the timer. The horizontal amplitude is 0.05 * subTime,
	/// capped at 0.2, so subTime 2 shakes 0.1 across and 0.05 up and down.
	/// </summary>
	public void SubTime( float subTime )
	{
		m_extendTimeSub = 0.3f;
		
		float subScale = subTime * 0.05f;
		if( subScale > 0.2f )
		{
			subScale = 0.2f;
		}

		iTween.Stop(objTimerNumsRoot.gameObject);
		
		// Scale and position are reset before the shake so it starts from the rest pose; the
		// completion callback restores them again.
		objTimerNumsRoot.transform.localScale = Vector3.one;
		objTimerNumsRoot.transform.localPosition = objTimerNums_pos;

		iTween.ShakePosition(objTimerNumsRoot.gameObject, iTween.Hash(
			"name","iTweenSubTime",
			"x", subScale, 
			"y", subScale * 0.5f, 
			"time", 0.2f,
			"oncomplete",(Action)(() => {objTimerNumsRoot.transform.localPosition = objTimerNums_pos; objTimerNumsRoot.transform.localScale = Vector3.one;}),
			"ignoretimescale", true
			));
	}

	public void SetFloor(int least)
	{
		m_leastFloor = least;
	}

	/// <summary>
	/// Destroys every instantiated digit and then calls the callback passed here, not the
	/// onComplete field stored by Open.
	/// </summary>
	public void Close( Action onComplete )
	{
		foreach( UI_InGameTimeAttackRemainTimeNum timeNum in m_timeNums )
		{
			GameObject.Destroy( timeNum.gameObject );
		}
		m_timeNums.Clear();

		foreach( UI_InGameTimeAttackRemainTimeNum floorDigit in m_nowFloorNums )
		{
			GameObject.Destroy( floorDigit.gameObject );
		}
		m_nowFloorNums.Clear();

		foreach( UI_InGameTimeAttackRemainTimeNum floorDigit in m_totalFloorNums )
		{
			GameObject.Destroy( floorDigit.gameObject );
		}
		m_totalFloorNums.Clear();

		if( onComplete != null )
		{
			onComplete();
		}
	}
}
