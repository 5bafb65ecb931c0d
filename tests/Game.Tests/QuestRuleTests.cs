using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Area 3's quests, reached through the world map, each with a rule of its quest data: a time attack, a tower, a
// retry, an adventure skill, a handicap and a lot objective.
public class QuestRuleTests : ScreenTest
{
	// Area 3's quest at that place of its list (0: the time attack, ... 5: the lot objective), started by taps.
	static void StartAreaThreeQuest(int index)
	{
		QuestTests.StartQuest(WorldTests.OpenWorldArea(OutGameTests.OpenArea(), 2), index);
	}

	static StageManagerStateBase Stage
	{
		get { return Singleton<StageManager>.IsValid() ? Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateBase : null; }
	}

	// The digit sprites' atlas elements are battle_font_0..9, so a digit shows the element of its number.
	static int Digit(UI_InGameTimeAttackRemainTimeNum num)
	{
		return num.transform.GetComponent<exSprite>().index;
	}

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
	}

	// The timer counts down from the quest's 30 seconds; the monster killed in time clears it, and the result's
	// time-attack window shows the time left and the gold it paid, 10 a whole second left.
	[Fact]
	public void ATimeAttackShowsItsTimerAndAClearInTimePaysForTheTimeLeft()
	{
		StartAreaThreeQuest(0);
		EngineLoop.Run(60);
		var timer = Object.FindObjectOfType<UI_InGameTimeAttackRemainTime>();
		var digits = Field<List<UI_InGameTimeAttackRemainTimeNum>>(timer, "m_timeNums");
		int seconds = (int)Singleton<InGameManager>.I.QuestGameRestTime;
		Assert.InRange(seconds, 20, 29);
		Assert.Equal(new[] { 0, 0, seconds / 10, seconds % 10 }, digits.Take(4).Select(Digit));

		UI_Result result = QuestTests.KillTheMonsterToTheResult();
		Transform window = result.transform.Find("Window Time Attack");
		Assert.True(QuestTests.RunLongUntil(() => window.Find("Button Time Attack Next").gameObject.activeInHierarchy));
		string complete = server.Requests.Single(line => line.StartsWith("ajax/quest/complete"));
		Assert.Contains("\"questGameType\":1", complete);
		int restTime = int.Parse(complete.Split("\"restTime\":")[1].Split(',')[0]);
		Assert.Equal(string.Format("{0:00}:{1:00}.{2:00}", restTime / 60000, restTime / 1000 % 60, restTime % 1000 / 10), window.Find("Place Time/Label Time").GetComponent<UILabel>().text);
		// The picked-up gold (10) and the time attack's.
		Assert.Equal((10 + restTime / 1000 * 10).ToString(), window.Find("Place Gold/Label Gold Add").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(window.Find("Button Time Attack Next").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => result.transform.Find("Button Player Next").gameObject.activeInHierarchy));
		QuestTests.LeaveTheResult(result);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// At 0 the quest fails and retires; the defeat dialog's Blacksmith button leads to the inn's weapons.
	[Fact]
	public void ATimeAttackFailsAtZeroIntoTheDefeatDialog()
	{
		StartAreaThreeQuest(0);
		Assert.True(QuestTests.RunLongUntil(() => Stage is StageManagerStateStageFail));
		Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/quest/retire"))));
		UI_DefeatedDialog dialog = Singleton<UIManager>.I.CommonUI.DefeatedDialog;
		Assert.True(QuestTests.RunLongUntil(() => dialog.gameObject.activeSelf));
		Assert.True(UICamera.Click(dialog.transform.Find("Button Blacksmith").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Object.FindObjectOfType<UI_Inn>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
		EngineLoop.Run(30);
		Assert.Equal(UI_Inn.State.WeaponTop, InnTests.InnState(Object.FindObjectOfType<UI_Inn>()));
	}

	// Each stage is a floor of the tower: the remaining time and the floor reached of the total show, the second
	// floor's caption names it, and the result's tower window its floors and reward.
	[Fact]
	public void ATowerShowsItsFloorsAndItsResultItsRewards()
	{
		StartAreaThreeQuest(1);
		EngineLoop.Run(30);
		var remain = Object.FindObjectOfType<UI_InGameTowerAttackRemain>();
		Assert.Equal(1, Digit(Field<List<UI_InGameTimeAttackRemainTimeNum>>(remain, "m_nowFloorNums")[0]));
		Assert.Equal(2, Digit(Field<List<UI_InGameTimeAttackRemainTimeNum>>(remain, "m_totalFloorNums")[0]));
		// 1:59 and some left of its 120 seconds.
		Assert.Equal(1, Digit(Field<List<UI_InGameTimeAttackRemainTimeNum>>(remain, "m_timeNums")[1]));
		// Told of 12 floors, the corner shows the total's tens digit left of its ones digit, and so does the caption.
		Singleton<InGameManager>.I.TowerAttackFloorLevelTotal = 12;
		EngineLoop.RunFrame();
		var total = Field<List<UI_InGameTimeAttackRemainTimeNum>>(remain, "m_totalFloorNums");
		Assert.Equal(new[] { 2, 1 }, total.Select(Digit));
		Assert.True(total[1].transform.localPosition.x < total[0].transform.localPosition.x);

		QuestTests.StrikeTheLiveMonsters(0);
		FieldTests.WalkIntoTheWarp();
		Assert.Equal(2, Singleton<InGameManager>.I.TowerAttackFloorLevel);
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_InGameStageCaption>() != null));
		Assert.Equal("Floor 2", Object.FindObjectOfType<UI_InGameStageCaption>().transform.Find("Root/Label Caption").GetComponent<UILabel>().text);
		total = Field<List<UI_InGameTimeAttackRemainTimeNum>>(Object.FindObjectOfType<UI_InGameStageCaption>(), "m_totalFloorNums");
		Assert.Equal(new[] { 2, 1 }, total.Select(Digit));
		Assert.True(total[1].transform.localPosition.x < total[0].transform.localPosition.x);

		QuestTests.StrikeTheLiveMonsters(0);
		Assert.True(QuestTests.RunLongUntil(() => Object.FindObjectOfType<UI_ResultTowerAttack>() != null));
		Transform tower = Object.FindObjectOfType<UI_ResultTowerAttack>().transform;
		EngineLoop.Run(30);
		Assert.Equal("2/2", tower.Find("Label Floor").GetComponent<UILabel>().text);
		Assert.Equal("A", tower.Find("Label Grade").GetComponent<UILabel>().text);
		Assert.Equal("200", tower.Find("Label Money").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(tower.Find("Button OK").gameObject));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The pause menu's Retry stays off for the quest's blank time (3 seconds of real time), then asks and starts the
	// quest again.
	[Fact]
	public void ARetryQuestsPauseOffersRetryAfterItsWait()
	{
		StartAreaThreeQuest(2);
		Assert.True(UICamera.Click(Object.FindObjectOfType<UI_InGame>().transform.Find("Button Pause").gameObject));
		Transform retry = Object.FindObjectOfType<UI_InGamePauseMenu>().transform.Find("Button Retry");
		Assert.False(retry.GetComponent<UIButton>().isEnabled);
		Assert.True(QuestTests.RunLongUntil(() => retry.GetComponent<UIButton>().isEnabled));
		Assert.True(UICamera.Click(retry.gameObject));
		Assert.True(UICamera.Click(Singleton<UIManager>.I.CommonUI.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => Stage is StageManagerStatePlaying && server.Requests.Any(line => line.StartsWith("ajax/quest/generate") && line.Contains("\"retry\":true"))));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The adventure button fires the quest's adventure skill (2, free of SP).
	[Fact]
	public void AnAdventureQuestsButtonFiresItsSkill()
	{
		StartAreaThreeQuest(3);
		GameObject button = Object.FindObjectOfType<UI_InGame>().AdventureButtonoRoot;
		Assert.True(button.activeInHierarchy);
		Assert.True(UICamera.Click(button.transform.Find("BG").gameObject));
		Assert.Equal(1, (int)Singleton<InGameManager>.I.result.TotalUseActionSkillNum);
		Assert.IsType<PlayerStateAction>(Singleton<CharacterManager>.I.myChara.StateContext.CurrentState);
	}

	// The handicap starts the player at 50 HP of its 100 and bans the far-attack skill's slot (the cards' skill 1),
	// which the helper's AI then leaves.
	[Fact]
	public void AHandicapQuestBansWhatItNames()
	{
		StartAreaThreeQuest(4);
		Player player = (Player)Singleton<CharacterManager>.I.myChara;
		Assert.Equal(50, (int)player.Hp);
		Assert.Equal(100, (int)player.MaxHp);
		Assert.Equal(new[] { 0 }, player.HandicapBanSkillSlotList);
		Assert.True(((Player)Singleton<CharacterManager>.I.helper).IsBanSkillBySlotNo(0));
	}

	// The lot objective's quest opens with its message, and the pause menu names the objective as its purpose.
	[Fact]
	public void ALotObjectiveShowsInThePauseMenu()
	{
		StartAreaThreeQuest(5);
		Assert.True(OutGameTests.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog()));
		Transform message = Singleton<UIManager>.I.CommonUI.CurrentDialog.transform;
		Assert.Equal("Defeat the Monster!", message.Find("Anchor/Label Body").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(message.Find("Anchor/Button OK").gameObject));
		EngineLoop.Run(10);
		Assert.True(UICamera.Click(Object.FindObjectOfType<UI_InGame>().transform.Find("Button Pause").gameObject));
		Assert.Equal("Defeat the Monster", Object.FindObjectOfType<UI_InGamePauseMenu>().transform.Find("Label Mission Purpose").GetComponent<UILabel>().text);
	}
}
