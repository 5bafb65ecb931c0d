/*
 * Answers, from one integer step, which game features and which guided sequences apply to the
 * player. Values 0 to 229 are read as an ordered position in the Step enum, and the gating methods
 * compare CurrentStep against thresholds there; IsTutorial, used by many checks, is true only in
 * that range. Other methods test single high bits of the same integer as completion flags. Several
 * checks also read the save data, player and account held by the GlobalDataManager singleton, so
 * their results can change even when step does not.
 */
using System;

[Serializable]
public class Tutorial
{
	/// <summary>
	/// The numbers, not the names, carry the order. Several names share a value (LocationSelect,
	/// QuestSelect, HelperSelect, Quest2nd and NeedSave are all 30), so they are one and the same
	/// step once stored in step, and a switch can list only one of them.
	/// </summary>
	public enum Step : int
	{
	
		CreateUser = 0,					// ユーザー作成

		QuestDream = 10,				// ドリームクエスト
	
		Quest1st = 10,					// 1回目クエスト
									
		LocationSelect = 30,			// クエストマップ
		QuestSelect =             30,	// クエストセレクト
		HelperSelect = 			 30,	// クエストヘルパーセレクト
		Quest2nd = 30,					// 2回目クエスト
 		NeedSave = 30,                  // ここに来たら保存する
		/// <summary>
		/// These sit between other steps by value (1 to 4 fall between CreateUser and QuestDream,
		/// 35 to 65 between 30 and UnitEnhance), so the &lt; and &lt;= gates treat them as
		/// positions in that order.
		/// </summary>
		SpecialPointBulkDownloadStart = 1,       // マスターアップデートDL
		SpecialPointBulkDownloadEnd = 2,       // マスターアップデートDLここまで
		SpecialPointInitFirstDatasStart = 3,
		SpecialPointInitFirstDatasEnd = 4,
		SpecialPointDreamMovie = 35,    // チュートリアル始まり
		SpecialPointKyleMovie = 45,     // カイル到着
		SpecialPointKyleTalkStart = 55, // カイルとの会話チュートリアル開始
		SpecialPointKyleTalkEnd = 65,   // カイルとの会話チュートリアルヱンド
		UnitEnhance = 80,               // ユニット強化


		Quest3rd = 100,					// 3回目クエスト
								
		Quest4th = 120,					// 4回目クエスト
		GachaWeapon = 120,				// ガチャ武器

		WeaponEquip = 130,				// 武器装着
		WeaponEnhance = 140,			// 武器強化
									
		Quest5th = 150,				// 5回目クエスト
 		GachaChara = 155,				// ガチャキャラ
		DeckEdit = 160,					// デッキ編成

		Portal = 165,					// 宿屋解説
		DeckSelect = 165,				// デッキセレクト
	
		AirisFirstMeet = 170,			// エアリスファーストミーティング
		Quest6th = 170,					// 6回目クエスト
	
		Town = 190,
		TownBuildStart = 200,
		TownBuildWait = 210,
		World = 220,					// 会話シーケンス
	
		/// <summary>
		/// IsTutorial is true only strictly below this value, so at 230 the IsTutorial-guarded
		/// gates fall through to their default result.
		/// </summary>
		Complete = 230,					// 終了

		//
		// Not Tutorial
		//
		NotTutorial = -1,
	};
	private const int TUTORIAL_WEAPON_COMPO_START 	= 258;	// 武器合成開始
	private const int TUTORIAL_CHANGE_DECK_START 	= 260;	// デッキ変更開始
	/// <summary>
	/// Single-bit masks kept in the upper bits of step. At 512 and above they lie beyond the
	/// ordinal range, so a positive value carrying any of them makes IsTutorial false.
	/// </summary>
	private const int TUTORIAL_TOWN_END         = 1 << 9; // 町チュートリアル終了
	private const int TUTORIAL_BOOST_END        = 1 << 15; // ブーストチュートリアル終了
	private const int TUTORIAL_GUILD_END        = 1 << 13; // ギルドチュートリアル終了
	private const int TUTORIAL_GUILD_ENABLE     = 1 << 14; // ギルドチュートリアル開始
	private const int TUTORIAL_GUILD_QUEST_END  = 1 << 16; // ギルドクエストをやったか
	private const int TUTORIAL_LEARN_SKILL_END 	= 1 << 10;	// 強化完了メッセージチュートリアル終了
	private const int TUTORIAL_WEAPON_COMPO_END 	= 1 << 11;	// 武器合成終了
	private const int TUTORIAL_CHANGE_DECK_END 		= 1 << 12;	// デッキ変更終了

	public int GUILD_TUTO_QUEST_ID = 7;
	public const int TOWN_ENABLE_RANK = 1;
	public const int GUILD_ENABLE_RANK = 1;
	public const int COOP_ENABLE_RANK = 1;

	/// <summary>
	/// Starts at -1, which IsTutorial treats as outside the tutorial. Because -1 has every bit set,
	/// the flag checks such as IsTownEnd and IsGuildEnd return true for it.
	/// </summary>
	public int step = (int)Step.NotTutorial;

	public Step CurrentStep
	{
		get
		{
			return (Step)this.step;
		}
	}

	public bool IsEnableQuest()  // チュートリアル初期から使える
	{
			return true;
	}

	
	/// <summary>
	/// Town, inn and portal stay closed for the whole tutorial and open once step leaves the 0 to
	/// 229 range.
	/// </summary>
	public bool IsEnableTown()
	{
		if ( IsTutorial() ) 
		{
			return false;
		}
		return true;
	}

	public bool IsEnableInn() 
	{
		if ( IsTutorial() ) 
		{
			return false;
		}
		return true;
	}


	public bool IsEnablePortal()
	{
		if ( IsTutorial() ) 
		{
			return false;
		}
		return true;
	}

	public bool IsEnableGacha()
	{
		if ( IsTutorial() == true ) 
		{
			// Together these reduce to step below 120, so the gacha opens at Quest4th/GachaWeapon
			// (120): 100 gives false and 120 gives true.
			if ( ( CurrentStep <= Step.Quest4th )
				 && ( CurrentStep != Step.Quest4th ) ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableShop()
	{
		return true;
	}

	public bool IsEnableWorld()
	{
		// 攻略チュートリアル中は使えない
		if ( IsTutorial() == true ) 
		{
			if ( (int)CurrentStep < (int)Step.World ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableQuestGenerate()
	{
		// 攻略チュートリアル中は使えない
		if ( IsTutorial() == true ) 
		{
			// Quest generation is blocked while any of these guided sequences is active, not by a
			// step threshold.
			if ( IsTownBuildWaitTutorial() 	||
				 IsGachaTutorial() 			||
				 IsSoulBoardTutorial() ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableInnDeckEdit()
	{
		if ( IsTutorial() == true ) 
		{
			if ( (int)CurrentStep < (int)Step.DeckEdit ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableInnLeaderChange()
	{
		if ( IsTutorial() == true ) 
		{
			// Closed through WeaponEnhance (140) inclusive, so it first opens at the next step
			// value, 150.
			if ( CurrentStep <= Step.WeaponEnhance ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableInnUnitEnhance()
	{
		if ( IsTutorial() == true ) {
			if ( CurrentStep < Step.UnitEnhance ) {
				return false;
			}
			// At exactly UnitEnhance (80) the save data decides, and enhancement opens only after
			// the rune meeting is recorded. Later steps skip this check.
			if ( CurrentStep == Step.UnitEnhance ) {
				if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() == false) {
					return false;
				}
			}
		}
		return true;
	}

	public bool IsEnableInnCardTrade()
	{
		if ( IsTutorial() == true ) 
		{
			if ( CurrentStep < Step.DeckSelect ) 
			{
				return false;
			}
		}
		// Even outside the tutorial the result comes from the player's own flag, so passing the
		// step gate alone does not open card trade.
		return Singleton<GlobalDataManager>.I.m_Player.IsEnableCardTrade;
	}

	public bool IsEnableSellRune()
	{
		if ( IsTutorial() == true ) {
			if ( CurrentStep <= Step.UnitEnhance ) {
				return false;
			}
		}
		return true;
	}

	public bool IsEnableSellWeapon()
	{
		if ( IsTutorial() == true ) 
		{
			if ( CurrentStep <= Step.WeaponEnhance ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableInnWeaponChange()
	{
		if ( IsTutorial() == true ) 
		{
			if ( CurrentStep < Step.WeaponEquip ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableInnWeaponShop()
	{
		if ( IsTutorial() == true ) {
			// Opens at WeaponEnhance (140) itself, whereas evolve and trade need a step above 140.
			if ( CurrentStep < Step.WeaponEnhance ) {
				return false;
			}
		}
		return true;
	}

	public bool IsEnableInnWeaponEnhance()
	{
		if ( IsTutorial() == true ) {
			if ( CurrentStep < Step.WeaponEnhance ) {
				return false;
			}
		}
		return true;
	}

	public bool IsEnableInnWeaponEvolve()
	{
		if ( IsTutorial() == true ) 
		{
			if ( CurrentStep <= Step.WeaponEnhance ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableInnWeaponSell()
	{
		return true;
	}

	public bool IsEnableInnWeaponTrade()
	{
		if ( IsTutorial() == true ) 
		{
			if ( CurrentStep <= Step.WeaponEnhance ) 
			{
				return false;
			}
		}
		return Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponTrade;
	}

	public bool IsEnableGachaChara()
	{
		if ( IsTutorial() == true ) {
			if( CurrentStep < Step.GachaChara ) {
				return false;
			}
		}
		return true;
	}

	public bool IsEnableGachaWeapon()
	{
		if ( IsTutorial() == true ) {
			if ( CurrentStep < Step.GachaWeapon ) {
				return false;
			}
		}
		return true;
	}
	
	
	
	public bool IsEnableTownBuild()
	{
		// チュートリアル中は使えない
		if ( IsTutorial() == true ) 
		{
			if ( CurrentStep < Step.Town ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsEnableTownWalk()
	{
		// 攻略チュートリアル中は使えない
		if ( IsTutorial() == true ) 
		{
			// Inclusive of TownBuildWait (210), so walking opens at World (220).
			if ( (int)CurrentStep <= (int)Step.TownBuildWait ) 
			{
				return false;
			}
		}
		return true;
	}

	public bool IsTutorial()
	{
		// True only for 0 to 229. The values -1 and 230, and any value carrying a flag bit, count
		// as outside; for example 512 fails the upper bound.
		if ((int)CurrentStep > (int)Step.NotTutorial // NotTutorialより上
		   && CurrentStep < Step.Complete ) 
		{
			return true;
		}
		return false;
	}

	public bool IsTownTutorial()
	{
		if ( IsTutorial() == false ) 
		{
			return false;
		}
		if ( ( IsTownAppear() ) 
		    || ( IsTownBuildStartTutorial() )  
		    || ( IsTownBuildWaitTutorial() )
		    ) 
		{
			return true;
		}
		return false;
	}

	public bool IsSoulBoardTutorial()
	{
		if ( IsTutorial() == false ) 
		{
			return false;
		}
		// True only at step 80 after the rune meeting, and before the save data records the
		// soul_board_intro tutorial.
		if ( (IsUnitEnahnaceTutorial()) &&
		     (IsUnitEnahnaceTutorialIntroEnd() == false ) )
		{
			return true;
		}
		return false;
	}


	public bool IsGachaTutorial()
	{
		if ( IsTutorial() == false ) 
		{
			return false;
		}
		if ( (IsGachaCharaExecTutorial()) || (IsGachaWeaponTutorial()) )
		{
			return true;
		}
		return false;
	}

	public bool IsQuestTutorial()
	{
		if ( IsTutorial() == false ) 
		{
			return false;
		}
		bool ret = false;
		// Each case stands for every name sharing its value: LocationSelect covers all of step 30,
		// Portal covers DeckSelect (165), and AirisFirstMeet covers Quest6th (170). Steps not
		// listed stay false.
		switch(CurrentStep) 
		{
		case Step.LocationSelect:
		case Step.Quest3rd:
		case Step.Quest5th:
		case Step.Portal:
		case Step.AirisFirstMeet:
				ret = true;
			break;
		case Step.UnitEnhance:
			// At step 80 this is the inverse of IsInnTutorial: quest guidance applies until the
			// rune meeting is recorded, and inn guidance applies after it.
			if ( true == Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() ) {
				ret = false;
			}else {
				ret = true;
			}
			break;
		// 120 is also GachaWeapon, and IsGachaWeaponTutorial is true there.
		case Step.Quest4th : 
			ret = false;
			break;
		case Step.Town :
			// At Town (190), quest guidance lasts until the location talk talk_area_01_clear is
			// recorded.
			if ( false == Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear") )
			{
				ret = true;
			}
			break;
		}
		return ret;
	}

	public bool IsInnTutorial()
	{
		if ( IsTutorial() == false ) 
		{
			return false;
		}
		bool ret = false;
		switch(CurrentStep) 
		{
		case Step.WeaponEquip:
		case Step.WeaponEnhance:
		case Step.DeckEdit:
			ret = true;
			break;
		case Step.UnitEnhance :
			if ( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() ) {
				ret = true;
			}
			break;
		}
		return ret;
	}

	public bool IsPortalTutorial()
	{
		return false;
	}

	public bool IsNameInputEnd()
	{
		// Depends only on the player's name, not on step: any name other than this literal counts
		// as entered.
		if ( Singleton<GlobalDataManager>.I.m_Player.info.name != "/brarovik_wcat" ) 
		{
			return true;
		}
		return false;
	}

	public bool IsBoostEnd()
	{
		// Bit test on step. For example, 33000 includes 32768, so this is true, while every
		// ordinal step from 0 to 230 lacks the bit.
		if ( ( step & TUTORIAL_BOOST_END ) == TUTORIAL_BOOST_END ) 
		{
			return true;
		}
		return false;
	}


	public bool IsTownEnd()
	{
		if ( ( step & TUTORIAL_TOWN_END ) == TUTORIAL_TOWN_END ) 
		{
			return true;
		}
		return false;
	}

	public bool IsGuildEnd()
	{
		if ( ( step & TUTORIAL_GUILD_END ) == TUTORIAL_GUILD_END ) 
		{
			return true;
		}
		return false;
	}

	public bool IsEnableGuild()
	{
		if ( ( step & TUTORIAL_GUILD_ENABLE ) == TUTORIAL_GUILD_ENABLE ) 
		{
			return true;
		}
		return false;
	}



	public bool IsGuildQuestEnd()
	{
		if ( ( step & TUTORIAL_GUILD_QUEST_END ) == TUTORIAL_GUILD_QUEST_END ) 
		{
			return true;
		}
		// Also true for a player who has not joined a guild, regardless of step.
		if ( Singleton<GlobalDataManager>.I.m_Player.status.isJoinGuild == false )
		{
			return true;
		}
		return false;

	}




	public bool IsSoulBoradEnd()
	{
		// Tests the same bit as IsSkillEnd.
		if(( step & TUTORIAL_LEARN_SKILL_END ) == TUTORIAL_LEARN_SKILL_END)
		{
			return true;
		}
		return false;
	}



	public bool IsSkillEnd()
	{
		if(( step & TUTORIAL_LEARN_SKILL_END ) == TUTORIAL_LEARN_SKILL_END)
		{
			return true;
		}
		return false;
	}



	public bool IsLocationSelectTutorial()
	{
		if ( IsTutorial() == true && CurrentStep == Step.LocationSelect ) 
		{
			return true;
		}
		return false;
	}

	
	public bool IsGachaCharaExecTutorial()
	{
		if ( IsTutorial() == true && CurrentStep == Step.GachaChara ) 
		{
			return true;
		}
		return false;
	}



	public bool IsDeckEditTutorial()
	{
		return false;
	}



	public bool IsGoToPortalTutorial()
	{
		if ( IsTutorial() == true && CurrentStep == Step.Portal) 
		{
			return true;
		}
		return false;
	}

	public bool IsQuestSelectTutorial()
	{
		// True only at step 30, the same condition as the location, friend and helper select
		// checks.
		if ( IsTutorial() == true && (CurrentStep == Step.LocationSelect||CurrentStep == Step.LocationSelect) ) 
		{
			return true;
		}
		return false;
	}

	public bool IsFriendSelectTutorial()
	{
		if ( IsTutorial() == true && CurrentStep == Step.LocationSelect ) 
		{
			return true;
		}
		return false;
	}

	public bool IsHelperSelectTutorial()
	{
		if ( IsTutorial() == true && CurrentStep == Step.LocationSelect ) 
		{
			return true;
		}
		return false;
	}


	
	public bool IsDeckSelectTutorial()
	{
		if ( IsTutorial() == true ) 
		{
			// Half-open range [160, 170): DeckEdit (160) and Portal/DeckSelect (165) match, but
			// AirisFirstMeet (170) does not.
			if ( (int)Step.DeckEdit <= (int)CurrentStep && (int)CurrentStep < (int)Step.DeckEdit + 10 ) {
				return true;
			}
		}
		return false;
	}

	


	
	public bool IsUnitEnahnaceTutorial()
	{
		if ( IsTutorial() == true ) 
		{
			if ( (CurrentStep == Step.UnitEnhance) && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() )
				return true;
		}
		return false;
	}

	
	public bool IsUnitEnahnaceTutorialIntroEnd()
	{
		if ( IsTutorial() == true ) 
		{
			// Checks the save data for the soul_board_intro entry; IsSoulBoardTutorial uses its
			// negation.
			if ( (CurrentStep == Step.UnitEnhance) && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("soul_board_intro") )
				return true;
		}
		return false;
	}
	

	public bool IsUnitEnahnaceTutorialEnd()
	{
		if ( IsTutorial() == true ) 
		{
			// Reported as ended at Quest3rd (100), the next step value after UnitEnhance (80).
			if ( CurrentStep == Step.Quest3rd ) 
			{
				return true;
			}
		}
		return false;
	}

	public bool IsWalkPlayer2ndQuestTutorial()
	{
		if ( IsTutorial() == true ) 
		{
			if ( CurrentStep == Step.Quest5th ) 
			{
				return true;
			}
		}
		return false;
	}

	
	public bool IsWalkPlayer6thQuestTutorial()
	{
		if ( IsTutorial() == true ) 
		{
			if ( CurrentStep == Step.AirisFirstMeet ) 
			{
				return true;
			}
		}
		return false;
	}


	public bool IsGachaWeaponTutorial()
	{
		// 120 is shared by Quest4th and GachaWeapon. IsGachaTutorial, and through it
		// IsEnableQuestGenerate, build on this check.
		if (IsTutorial() == true && CurrentStep == Step.Quest4th)  // Quest4th
		{
			return true;
		}
		return false;
	}

	public bool IsWeaponEquipTutorial()
	{
		if (IsTutorial() == true && CurrentStep == Step.WeaponEquip )  // WeaponEquip
		{
			return true;
		}
		return false;
	}

	public bool IsWeaponEnhanceTutorial()
	{
		if (IsTutorial() == true && CurrentStep == Step.WeaponEnhance)  // WeaponEnhance
		{
			return true;
		}
		return false;
	}

	public bool IsWeaponEnhanceTutorialEnd()
	{
		if ( IsTutorial() == true ) 
		{
			// Strictly above 140, so for example 150 (Quest5th) gives true.
			if ( (int)CurrentStep > (int)Step.WeaponEnhance ) 
			{
				return true;
			}
		}
		return false;
	}

	
	public bool IsAirisFirstMeet()
	{
		if ( IsTutorial () == true && CurrentStep == Step.AirisFirstMeet ) 
		{
			return true;
		}
		return false;
	}

	public bool IsTownAppear()
	{
		// Step 220 before talk_area_01_clear is recorded. IsGoToWorldTutorial covers the same step
		// after it, so at 220 exactly one of the two holds.
		if ( IsTutorial() == true && CurrentStep == Step.World &&  false == Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear") ) 
		{
			return true;
		}
		return false;
	}

	public bool IsTownBuildStartTutorial()
	{
		// There is no step test here. IsEnableTown is false during the tutorial, and step -1
		// carries the town-end bit, so this holds for values such as 230 (230 & 512 = 0) until the
		// save data records town_build_start. The position and complete checks below follow the
		// same pattern.
		if ( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_start") == false 
		    && IsEnableTown()
		    && IsTownEnd()==false
		    ) 
		{
			return true;
		}
		return false;
	}

	public bool IsTownBuildPositionTutorial()
	{
		if ( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_position") == false 
		    && IsEnableTown()
		    && IsTownEnd()==false
		    ) 
		{
			return true;
		}
		return false;
	}


	public bool IsTownBuildWaitTutorial()
	{
		if ( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_complete") == false 
		    && IsEnableTown()
		    && IsTownEnd()==false
		    ) 
		{
			return true;
		}
		return false;
	}


	public bool IsGoToWorldTutorial()
	{
		bool isComplete = true;
		if ( IsTutorial() == true && CurrentStep == Step.World ) 
		{
			if ( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear") == isComplete ) {
				return true;
			}
		}
		return false;
	}

	public bool IsQuestDream()
	{
		// Also true whenever the account token is null or empty, even outside the tutorial. Inside
		// it, steps 0 to 10 qualify, such as CreateUser (0) and QuestDream (10), but not 30.
		if ( ( IsTutorial() == true && (int)CurrentStep <= (int)Step.QuestDream) || 
		     (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token)==true)) 
		{
			return true;
		}
		return false;
	}

	public bool IsCreateUser()
	{
		if ( IsTutorial() == true && CurrentStep == Step.CreateUser ) {
			return true;
		}
		return false;
	}


	public bool IsInGameFirstQuestTutorial()
	{
		if ( IsTutorial() == true && CurrentStep == Step.QuestDream ) {
			return true;
		}
		return false;
	}
	
	public bool IsInGameCharaChangeTutorial()
	{
		if ( IsTutorial() == true && CurrentStep == Step.Portal ) {
			return true;
		}
		return false;
	}



	public bool IsQuest1stCleared()
	{
		// True outside the tutorial, including steps -1 and 230, and inside it from any step above
		// 10. SpecialPoint values 1 to 4 therefore still count as not cleared.
		if ( IsTutorial() == false || 
		     (IsTutorial() && (int)CurrentStep > (int)Step.Quest1st) 
		    ) 
		{
			return true;
		}
		return false;
	}

	
	public bool IsResetUserGoToWorldTutorial()
	{
		// Needs both the manager's reset-user flag and the step-220 talk condition of
		// IsGoToWorldTutorial.
		if ( Singleton<GlobalDataManager>.I.m_IsResetUser && IsGoToWorldTutorial() == true ) 
		{
			return true;
		}
		return false;
	}

	
	public bool IsResetUserTownAppear()
	{
		if ( Singleton<GlobalDataManager>.I.m_IsResetUser && IsTownAppear() == true ) {
			return true;
		}
		return false;
	}
}
