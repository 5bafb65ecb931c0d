using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// A new player's tutorial: the step comes from the server with the player's status and decides where the start
// leads; the server keeps it, so a player that stops resumes at the same step.
public class TutorialTests : ScreenTest
{
	static bool InDreamQuest() => Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.GoToInGame;

	// Tap to start registers the player at CreateUser: the start-up download gives way to the dream, which takes the
	// weapon types' default weapons and goes into the dream quest. The player's taps clear its stages, and the quest's
	// complete brings the next step, Quest1st, and the result leads on through the intro into the first quest. Started again, the device's player resumes there: the same tap leads
	// into the dream again (Quest1st is still the dream's step), without registering anew.
	[Fact]
	public void ANewPlayerClearsTheDreamAndResumesAtTheNextStepOnTheNextStart()
	{
		UI_Title title = OutGameTests.OpenTitle();
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		// The start-up download ends with its dialog, whose OK goes on.
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Dream>() != null));
		Assert.Equal(Tutorial.Step.CreateUser, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		Assert.True(OutGameTests.RunUntil(InDreamQuest));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/tutorialsteplog") && line.Contains("\"step\":35"));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/defaultweapon"));

		Assert.True(OutGameTests.RunUntil(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying));
		// Each stage's monster falls to normal attacks, the player standing in front of it; the player walks into the
		// warp box to the next stage.
		for (int taps = 0; taps < 200 && !(StageManager.I.StateContext.CurrentState is StageManagerStateResult); taps++)
		{
			Monster monster = UnityEngine.Object.FindObjectsOfType<Monster>().FirstOrDefault(m => !m.IsDead());
			if (monster == null && !Singleton<InGameManager>.I.IsLastStage() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying)
			{
				FieldTests.WalkIntoTheWarp();
			}
			else if (monster != null && Singleton<CharacterManager>.I.myChara != null)
			{
				Singleton<CharacterManager>.I.myChara.transform.position = monster.transform.position - monster.transform.forward;
				Singleton<CharacterManager>.I.myChara.transform.rotation = monster.transform.rotation;
			}
			InputFeed.PressMouse(new Vector3(400, 300, 0));
			EngineLoop.RunFrame();
			InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
			EngineLoop.Run(30);
		}
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Result>() != null));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/complete"));
		Assert.Equal(Tutorial.Step.Quest1st, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		// The result's next and OK lead on to the intro (its prologue and cut scene, logged once as step 45) and
		// into the first quest.
		UI_Result result = UnityEngine.Object.FindObjectOfType<UI_Result>();
		EngineLoop.Run(60);
		Assert.True(UICamera.Click(result.transform.Find("Button Player Next").gameObject));
		EngineLoop.Run(30);
		Assert.True(UICamera.Click(result.transform.Find("Reward Dialog/Content/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Intro));
		// The first quest opens with the game's first talk (logged as steps 55 and 65): its first line shows, a tap on
		// the window brings the next, and Skip ends it.
		UI_Talk talk = null;
		Assert.True(QuestTests.RunLongUntil(() => Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.CommonUI != null && (talk = Singleton<UIManager>.I.CommonUI.Talk) != null && talk.gameObject.activeInHierarchy && TalkLines(talk).LastOrDefault() == "Talk 1"));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/tutorialsteplog") && line.Contains("\"step\":55"));
		for (int taps = 0; taps < 5 && TalkLines(talk).LastOrDefault() != "Talk 2"; taps++)
		{
			Assert.True(UICamera.Click(talk.transform.Find("Sprite Window BG").gameObject));
			EngineLoop.Run(30);
		}
		Assert.Equal(new[] { "Talk 1", "Talk 2" }, TalkLines(talk));
		Assert.True(UICamera.Click(talk.transform.Find("Button Skip Talk").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying));
		Assert.False(talk.gameObject.activeSelf);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/tutorialsteplog") && line.Contains("\"step\":65"));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":1,"));
		Assert.Single(server.Requests, line => line.StartsWith("ajax/user/tutorialsteplog") && line.Contains("\"step\":45"));

		// Started again, as ScreenTest's end does.
		EngineLoop.Reset();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		title = OutGameTests.OpenTitle();
		Assert.True(Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameFirstQuestTutorial());
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Dream>() != null));
		Assert.Single(server.Requests, line => line.StartsWith("ajax/user/regist"));
	}

	// The lines of a talk's rows, as far as they are shown.
	internal static string[] TalkLines(UI_Talk talk) => talk.transform.Find("Talk List").GetComponentsInChildren<UI_TalkListItem>()
		.Select(item => item.LabelMessage.text.Replace("[FFFFFF]", "")).ToArray();

	// Complete as the server leaves it: the soul board's end and the guild opened.
	const int AfterTheTutorial = (int)Tutorial.Step.Complete | 1 << 10 | 1 << 14;

	// The flags that the soul board's tutorial at UnitEnhance leaves on the device.
	static readonly string[] SoulBoardRead = { "unit_soulboard_start", "unit_soulboard_learn_start", "unit_soulboard_end", "unit_soulboard_learn_end" };

	// The device's player, its state in the server's file set by edit, taps to start. The device has been in the area
	// before, where it answered the graphics question, and holds the tutorial flags given.
	static UI_Area StartAt(Action<JsonNode> edit, params string[] deviceFlags)
	{
		var device = new GlobalDataManager.CommonSaveData { isGraphicsRecommended = true };
		foreach (string flag in deviceFlags)
		{
			device.read.SetTutorial(flag);
		}
		SaveData.SetData(SaveData.Key.CommonSaveData, device);
		UI_Title title = OutGameTests.OpenTitleOf(edit);
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		UI_Area area = null;
		Assert.True(OutGameTests.RunUntil(() => (area = UnityEngine.Object.FindObjectOfType<UI_Area>()) != null
			&& !area.transform.Find("m_OverAll").gameObject.activeSelf && !Singleton<OutGameManager>.I.IsChangingScene()));
		return area;
	}

	// A tutorial talk comes, and taps on it turn its pages to its end.
	static void ReadTheTalk()
	{
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_SimpleTalk>() != null));
		for (int taps = 0; taps < 12 && UnityEngine.Object.FindObjectOfType<UI_SimpleTalk>() != null; taps++)
		{
			Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_SimpleTalk>().transform.Find("BG Collider").gameObject));
			EngineLoop.Run(10);
		}
	}

	// The quest tutorial's fingers lead to the location, its first quest, the first helper and the deck's challenge;
	// the player's taps clear the quest to its result.
	static UI_Result PlayTheTutorialsQuest(UI_Area area)
	{
		Assert.True(Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial());
		OpenTheHelpers(area);
		return ChallengeWith(area, area.m_FriendInfo.m_FriendListItems[0]);
	}

	// Taps on the location and its first quest open the quest's helpers.
	static void OpenTheHelpers(UI_Area area)
	{
		GameObject overAll = area.transform.Find("m_OverAll").gameObject;
		// The map's last location, which the quest tutorial's finger points at, once the map stands.
		Assert.True(OutGameTests.RunUntil(() => !overAll.activeSelf));
		Assert.True(UICamera.Click(area.GetComponentsInChildren<UI_AreaLocation>().Last().transform.Find("Sprite").gameObject));
		Assert.True(OutGameTests.RunUntil(() => area.m_LocationInfo.m_QuestListItems.Count > 0 && !overAll.activeSelf));
		Assert.True(UICamera.Click(area.m_LocationInfo.m_QuestListItems[0].transform.Find("Button BG").gameObject));
		Assert.True(OutGameTests.RunUntil(() => area.m_FriendInfo.m_FriendListItems.Count > 0 && !overAll.activeSelf));
	}

	// The helper and the deck's challenge start the quest, which the player's taps clear to its result.
	static UI_Result ChallengeWith(UI_Area area, UI_FriendListItem helper)
	{
		GameObject overAll = area.transform.Find("m_OverAll").gameObject;
		Assert.True(UICamera.Click(helper.transform.Find("Button BG").gameObject));
		Assert.True(OutGameTests.RunUntil(() => area.m_DeckInfo.m_DeckListItems.Count > 0 && !overAll.activeSelf));
		Assert.True(UICamera.Click(area.transform.Find("Deck/Button (btn_challenge) Deck").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying));
		return QuestTests.KillTheMonsterToTheResult();
	}

	// At UnitEnhance the quest tutorial leads to a quest, which brings the player's first rune; back in the area the
	// inn's button, which the tutorial had shut, wears the inn tutorial's finger, which opens it, and leads to the inn's soul board talk and its finger on the
	// soul board button, the tree's talk to its start gem, and the node it opens, learned with the quest's souls,
	// brings Quest3rd: back from the tree the finger points at the quests again.
	[Fact]
	public void TheRuneMetInTheUnitEnhanceStepsQuestLeadsThroughTheInnsSoulBoardToTheThirdQuest()
	{
		UI_Area area = StartAt(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.UnitEnhance;
			user["clearedQuests"] = new JsonArray(1, 2);
		});
		QuestTests.LeaveTheResult(PlayTheTutorialsQuest(area));
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		GameObject innButton = menu.transform.Find("Button (btn_bottom_deck)").gameObject;
		Assert.True(OutGameTests.RunUntil(() => innButton.transform.Find("UI_Finger(Clone)") != null && innButton.GetComponent<UIButton>().isEnabled));
		Assert.True(UICamera.Click(innButton));
		ReadTheTalk();
		UI_Inn inn = UnityEngine.Object.FindObjectOfType<UI_Inn>();
		GameObject soulBoard = inn.GetComponentInChildren<UI_UnitBar>().m_ButtonSoulBoard.gameObject;
		Assert.NotNull(soulBoard.transform.Find("UI_Finger(Clone)"));
		UI_UnitEnhanceTree tree = EnhanceTests.OpenTree(inn);
		ReadTheTalk();
		Assert.True(UICamera.Click(tree.m_StartItem));
		Assert.True(OutGameTests.RunUntil(() => tree.m_Menu.m_UI_UnitEnhanceDetail != null));
		Assert.True(UICamera.Click(tree.m_Menu.m_UI_UnitEnhanceDetail.transform.Find("Button Normal").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep == Tutorial.Step.Quest3rd));
		ReadTheTalk();
		Assert.True(UICamera.Click(tree.m_Menu.m_ButtonBack));
		Assert.True(OutGameTests.RunUntil(() => menu.transform.Find("Button (btn_bottom_quest)/UI_Finger(Clone)") != null));
	}

	// At the Town step, area 1 cleared by the quests before, the quest tutorial goes on: its quest brings World, and
	// back from its result the area's clear talk takes the player to the town, which appears with the talk and goes
	// back to the area. The town's appearance is the last stage: the next start finds the tutorial Complete, with the
	// soul board's end and the guild opened, the town's own tutorial still to come.
	[Fact]
	public void TheTownStepsQuestLeadsThroughTheTownToComplete()
	{
		UI_Area area = StartAt(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.Town;
			user["clearedQuests"] = new JsonArray(1, 2);
		});
		UI_Result result = PlayTheTutorialsQuest(area);
		Assert.Equal(Tutorial.Step.World, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);

		Assert.True(UICamera.Click(result.transform.Find("Button Player Next").gameObject));
		EngineLoop.Run(30);
		Assert.True(UICamera.Click(result.transform.Find("Reward Dialog/Content/Button OK").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => UnityEngine.Object.FindObjectOfType<TownManager>() != null));
		// Back in the area, a finger points at the world map's button.
		Assert.True(QuestTests.RunLongUntil(() => Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear")
			&& UnityEngine.Object.FindObjectOfType<UI_Area>()?.transform.Find("Map/Buttons/Button (btn_back) Map/UI_Finger(Clone)") != null));

		EngineLoop.Reset();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		OutGameTests.Boot();
		Tutorial tutorial = null;
		Assert.True(OutGameTests.RunUntil(() => (tutorial = Singleton<GlobalDataManager>.I.m_Tutorial).step > (int)Tutorial.Step.Complete));
		Assert.False(tutorial.IsTutorial());
		Assert.Equal(Tutorial.Step.Complete, (Tutorial.Step)(tutorial.step & 0xff));
		Assert.True(tutorial.IsSoulBoradEnd() && tutorial.IsEnableGuild());
		Assert.False(tutorial.IsTownEnd() || tutorial.IsGuildEnd());
		Assert.True(tutorial.IsTownBuildStartTutorial());
	}

	// After the tutorial the town's own tutorial points at the shop; the gold mine built there and finished ends it: the
	// status carries the town's end, and the town's last tutorial talk is read by taps.
	[Fact]
	public void TheFirstBuildingFinishedAfterTheTutorialEndsTheTownsTutorial()
	{
		StartAt(user =>
		{
			user["userStatus"]["tutorial"]["step"] = AfterTheTutorial;
			user["userStatus"]["gold"] = 1000;
		});
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button (btn_bottom_simcity)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.State.CurrentState is TownStateIdle));
		TownManager town = Singleton<TownManager>.I;
		Tutorial tutorial = Singleton<GlobalDataManager>.I.m_Tutorial;
		Assert.True(tutorial.IsTownBuildStartTutorial());
		Assert.True(OutGameTests.RunUntil(() => town.TownPanel.transform.Find("MainMenu/Button Shop/UI_Finger(Clone)") != null));

		TownTests.Tap(town, "MainMenu/Button Shop");
		TownTests.Tap(town, "MainMenu/ShopMenu/List/Panel/" + (int)Building.Type.GoldMine + "/Button Build");
		Building mine = town.GetTargetBuilding();
		TownTests.Tap(town, "BuildingMoveMenu/Buttons/Button Decide");
		Assert.True(OutGameTests.RunUntil(() => mine.Info != null && mine.Info.ubId > 0));
		System.Threading.Thread.Sleep(mine.GetBuildingInfo().time * 1000);
		// Finished, the gold mine wears the tutorial's finger.
		Assert.True(OutGameTests.RunUntil(() => mine.transform.Find("UI_Finger3D(Clone)") != null));
		Assert.False(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownEnd());
		TownTests.TapField(mine);
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Tutorial.IsTownEnd() && common.IsOpenDialog()));
		// The completion's dialog closed, the talk's pages are tapped through.
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		ReadTheTalk();
		Assert.True(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_complete"));
	}

	// After the tutorial the guild opens with its own tutorial: a talk in the area, read by taps, points at the guild
	// button; the guild made there ends it, which the next start's status carries.
	[Fact]
	public void TheGuildMadeAfterTheTutorialEndsTheGuildsTutorial()
	{
		StartAt(user =>
		{
			user["userStatus"]["tutorial"]["step"] = AfterTheTutorial;
			user["userStatus"]["crystal"] = 50;
		});
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		ReadTheTalk();
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		Assert.True(OutGameTests.RunUntil(() => menu.GuildButton.transform.Find("UI_Finger(Clone)") != null));
		Assert.True(UICamera.Click(menu.GuildButton));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_NewGuild>() != null));
		UI_NewGuild newGuild = UnityEngine.Object.FindObjectOfType<UI_NewGuild>();
		Assert.True(UICamera.Click(newGuild.transform.Find("Button Tab Create").gameObject));
		newGuild.transform.Find("Create/Input Name").GetComponent<UIInput>().value = "Knights";
		Assert.True(UICamera.Click(newGuild.transform.Find("Create/Button Create").gameObject));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/guild/create"))));

		EngineLoop.Reset();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		OutGameTests.Boot();
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Tutorial.step > (int)Tutorial.Step.Complete));
		Assert.True(Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd());
	}

	// The tutorial weapon draw's result points at its back button and disables every other button; back leaves the
	// result and gives the buttons back.
	[Fact]
	public void LeavingTheTutorialWeaponResultGivesTheButtonsBack()
	{
		UI_Gacha gacha = GachaTests.OpenGacha();
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(UICamera.Click(gacha.transform.Find("Button Tab Weapon").gameObject));
		UI_GachaWeaponCrystal tutorial = gacha.GetComponentsInChildren<UI_GachaWeaponCrystal>().Single(c => c.WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL);
		Assert.True(UICamera.Click(tutorial.transform.Find("Button Exec").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		common.CloseDialog(Dialog.Result.Yes);
		UIButton tab = gacha.transform.Find("Button Tab Chara").GetComponent<UIButton>();
		Assert.True(OutGameTests.RunUntil(() => !tab.isEnabled));

		UI_GachaWeaponResult result = gacha.GetComponentInChildren<UI_GachaWeaponResult>();
		Assert.True(UICamera.Click(result.m_ButtonBack.gameObject));
		EngineLoop.Run(2);
		Assert.True(result == null);
		Assert.True(tab.isEnabled);
		Assert.True(UICamera.Click(tab.gameObject));
	}

	// At GachaWeapon the area's talk points at the gacha, which opens on the weapon tab with the finger on the tutorial
	// draw; the drawn weapon's result talks of equipping it and points at back, which brings WeaponEquip, and the menu's
	// finger leads to the inn and its unit's weapon change, whose list's finger points at the drawn weapon. That chosen,
	// the finger on the decide, whose tap brings WeaponEnhance: back at the inn's top the finger points at the weapon shop.
	[Fact]
	public void TheWeaponDrawnAtTheGachaWeaponStepIsEquippedAtTheInnToTheWeaponEnhanceStep()
	{
		StartAt(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.GachaWeapon;
			user["clearedQuests"] = new JsonArray(1, 2);
		}, SoulBoardRead);
		ReadTheTalk();
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		GameObject gachaButton = menu.transform.Find("Button (btn_bottom_gacha)").gameObject;
		Assert.NotNull(gachaButton.transform.Find("UI_Finger(Clone)"));
		Assert.True(UICamera.Click(gachaButton));
		Assert.True(OutGameTests.RunUntil(() => !Singleton<OutGameManager>.I.IsChangingScene() && UnityEngine.Object.FindObjectOfType<UI_Gacha>()?.GetComponentsInChildren<UI_GachaWeaponCrystal>().Length > 0));
		UI_Gacha gacha = UnityEngine.Object.FindObjectOfType<UI_Gacha>();
		GameObject exec = gacha.GetComponentsInChildren<UI_GachaWeaponCrystal>().Single(c => c.WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL).transform.Find("Button Exec").gameObject;
		Assert.NotNull(exec.transform.Find("UI_Finger(Clone)"));
		Assert.True(UICamera.Click(exec));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		ReadTheTalk();
		UI_GachaWeaponResult result = gacha.GetComponentInChildren<UI_GachaWeaponResult>();
		Assert.NotNull(result.m_ButtonBack.transform.Find("UI_Finger(Clone)"));
		Assert.Equal(Tutorial.Step.WeaponEquip, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		WeaponModel.Param drawn = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Last();
		Assert.True(UICamera.Click(result.m_ButtonBack.gameObject));

		GameObject innButton = menu.transform.Find("Button (btn_bottom_deck)").gameObject;
		Assert.True(OutGameTests.RunUntil(() => innButton.transform.Find("UI_Finger(Clone)") != null));
		Assert.True(UICamera.Click(innButton));
		Assert.True(OutGameTests.RunUntil(() => Singleton<OutGameManager>.I.Inn != null && InnTests.InnState(Singleton<OutGameManager>.I.Inn) == UI_Inn.State.InnTop));
		UI_Inn inn = Singleton<OutGameManager>.I.Inn;
		GameObject weaponChange = inn.GetComponentInChildren<UI_UnitBar>().m_ButtonChangeWeapon.gameObject;
		Assert.True(OutGameTests.RunUntil(() => weaponChange.transform.Find("UI_Finger(Clone)") != null));
		Assert.True(UICamera.Click(weaponChange));
		UI_WeaponEditList list = null;
		UI_WeaponEditListItem pointed = null;
		Assert.True(OutGameTests.RunUntil(() => (list = inn.GetComponentsInChildren<UI_WeaponEditList>().SingleOrDefault(l => l.mMode == UI_WeaponEditList.MODE.EQUIPMENT)) != null
			&& (pointed = list.GetComponentsInChildren<UI_WeaponEditListItem>().SingleOrDefault(i => i.transform.Find("UI_Finger(Clone)") != null)) != null
			&& pointed.m_TextureImage.gameObject.activeSelf));
		Assert.True(UICamera.Click(pointed.transform.Find("Button").gameObject));
		GameObject decide = list.transform.Find("Button Decide").gameObject;
		Assert.NotNull(decide.transform.Find("UI_Finger(Clone)"));
		Assert.True(UICamera.Click(decide));
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep == Tutorial.Step.WeaponEnhance
			&& inn.MenuInnTop.ButtonWeapon.transform.Find("UI_Finger(Clone)") != null));
		Assert.Equal(drawn.uwId, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Weapon.uwId);
	}

	// At WeaponEnhance, with the stock the equip step leaves (the tutorial draw's sword on the leader) and the soul
	// board's talks read on the device, the inn's button leads to the enhance talk and fingers on the weapon shop, its
	// enhance, the equipped sword and OK; the free enhance brings Quest5th, and the talk after it hands on to the quest
	// tutorial's fingers. The fifth quest's clear brings GachaChara: back in the area its talk
	// points at the gacha.
	[Fact]
	public void TheWeaponEnhanceStepLeadsThroughTheFifthQuestToTheCharacterGacha()
	{
		StartAt(OutGameTests.WithTheDrawnSword(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.WeaponEnhance;
			user["clearedQuests"] = new JsonArray(1);
		}), SoulBoardRead);
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		Assert.True(UICamera.Click(menu.transform.Find("Button (btn_bottom_deck)").gameObject));
		ReadTheTalk();
		UI_Inn inn = Singleton<OutGameManager>.I.Inn;
		Assert.NotNull(inn.MenuInnTop.ButtonWeapon.transform.Find("UI_Finger(Clone)"));
		Assert.True(UICamera.Click(inn.MenuInnTop.ButtonWeapon.gameObject));
		GameObject enhance = inn.MenuWeaponTop.ButtonEnhance.gameObject;
		Assert.True(OutGameTests.RunUntil(() => enhance.transform.Find("UI_Finger(Clone)") != null));
		Assert.True(UICamera.Click(enhance));
		UI_WeaponEditList list = null;
		UI_WeaponEditListItem equipped = null;
		Assert.True(OutGameTests.RunUntil(() => (list = inn.GetComponentInChildren<UI_WeaponEditList>()) != null
			&& (equipped = list.GetComponentsInChildren<UI_WeaponEditListItem>().SingleOrDefault(item => item.transform.Find("UI_Finger(Clone)") != null)) != null
			&& equipped.m_TextureImage.gameObject.activeSelf));
		Assert.Equal("1", equipped.m_Weapon.uwId);
		Assert.True(UICamera.Click(equipped.transform.Find("Button").gameObject));
		GameObject decide = list.transform.Find("Button Decide").gameObject;
		Assert.True(OutGameTests.RunUntil(() => decide.transform.Find("UI_Finger(Clone)") != null));
		Assert.True(UICamera.Click(decide));
		UI_WeaponEnhanceDetail detail = null;
		Assert.True(OutGameTests.RunUntil(() => (detail = list.GetComponentInChildren<UI_WeaponEnhanceDetail>()) != null));
		GameObject ok = detail.transform.Find("Button OK").gameObject;
		Assert.True(OutGameTests.RunUntil(() => ok.transform.Find("UI_Finger(Clone)") != null));
		Assert.True(UICamera.Click(ok));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep == Tutorial.Step.Quest5th));
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Weapon.level);
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_WeaponEnhanceResult>() != null));
		EngineLoop.Run(2);
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_WeaponEnhanceResult>().transform.Find("Button Close").gameObject));
		ReadTheTalk();
		GameObject questButton = menu.transform.Find("Button (btn_bottom_quest)").gameObject;
		Assert.True(OutGameTests.RunUntil(() => questButton.transform.Find("UI_Finger(Clone)") != null));
		Assert.True(UICamera.Click(questButton));
		Assert.True(QuestTests.RunLongUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
		UI_Area area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		Assert.True(OutGameTests.RunUntil(() => !area.transform.Find("m_OverAll").gameObject.activeSelf));
		UI_Result result = PlayTheTutorialsQuest(area);
		Assert.Equal(Tutorial.Step.GachaChara, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		QuestTests.LeaveTheResult(result);
		ReadTheTalk();
		Assert.True(OutGameTests.RunUntil(() => Singleton<OutGameManager>.I.Menu.transform.Find("Button (btn_bottom_gacha)/UI_Finger(Clone)") != null));
	}

	// At GachaChara the area's talk and the menu's finger lead to the gacha, whose finger points at the tutorial draw;
	// the drawn character joins the hand and its result brings DeckEdit. Back from it the finger leads to the inn, on a
	// device that has been through the soul board tutorial, whose deck edit shows the hand; its Decide sends it and
	// brings DeckSelect, with the finger on the quests.
	[Fact]
	public void TheCharacterDrawnAtGachaCharaIsSentWithTheHandFromTheInnsDeckEditToDeckSelect()
	{
		StartAt(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.GachaChara;
			user["clearedQuests"] = new JsonArray(1, 2);
		}, SoulBoardRead);
		ReadTheTalk();
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		GameObject gachaButton = menu.transform.Find("Button (btn_bottom_gacha)").gameObject;
		Assert.NotNull(gachaButton.transform.Find("UI_Finger(Clone)"));
		Assert.True(UICamera.Click(gachaButton));
		UI_GachaCharaCrystal tutorial = null;
		Assert.True(OutGameTests.RunUntil(() => (tutorial = UnityEngine.Object.FindObjectsOfType<UI_GachaCharaCrystal>().FirstOrDefault(c => c.transform.Find("Button Exec/UI_Finger(Clone)") != null)) != null));
		Assert.Equal(GachaMaster.GACHA_INDEX.TUTORIAL, tutorial.m_GachaMaster.Id);
		Assert.True(UICamera.Click(tutorial.transform.Find("Button Exec").gameObject));
		UI_GachaCharaResult result = null;
		Assert.True(OutGameTests.RunUntil(() => (result = UnityEngine.Object.FindObjectOfType<UI_GachaCharaResult>())?.transform.Find("Button Back/UI_Finger(Clone)") != null));
		Assert.Equal(Tutorial.Step.DeckEdit, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		CardModel.Param drawn = Singleton<GlobalDataManager>.I.m_Player.stockCards.Last();
		Assert.True(UICamera.Click(result.transform.Find("Button Back").gameObject));

		GameObject innButton = menu.transform.Find("Button (btn_bottom_deck)").gameObject;
		Assert.True(OutGameTests.RunUntil(() => innButton.transform.Find("UI_Finger(Clone)") != null && innButton.GetComponent<UIButton>().isEnabled));
		Assert.True(UICamera.Click(innButton));
		UI_Inn inn = null;
		Assert.True(OutGameTests.RunUntil(() => (inn = Singleton<OutGameManager>.I.Inn) != null && InnTests.InnState(inn) == UI_Inn.State.InnTop));
		Assert.Null(UnityEngine.Object.FindObjectOfType<UI_SimpleTalk>());
		Assert.True(UICamera.Click(inn.MenuInnTop.ButtonDeckEdit.gameObject));
		UI_UnitEditList list = inn.GetComponentsInChildren<UI_UnitEditList>(true)[0];
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.InnCardEdit && list.SelectUnitListItems[1].gameObject.activeInHierarchy));
		Assert.Equal(drawn.ucId, list.SelectUnitListItems[1].m_Unit.ucId);
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep == Tutorial.Step.DeckSelect
			&& menu.transform.Find("Button (btn_bottom_quest)/UI_Finger(Clone)") != null));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/updatedeck") && line.Contains("\"ueid1\":\"" + drawn.ucId + "\""));
	}

	// At Quest2nd the quest tutorial's fingers lead to area 1's quest not yet cleared, the second, with the NPC as its
	// helper; its clear brings UnitEnhance. Back in the area, the rune not yet met, the quest tutorial's finger points
	// at the location again.
	[Fact]
	public void TheQuestClearedAtQuest2ndLeadsBackToTheAreaAtUnitEnhance()
	{
		UI_Area area = StartAt(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.Quest2nd;
			user["clearedQuests"] = new JsonArray(1);
		});
		QuestTests.LeaveTheResult(PlayTheTutorialsQuest(area));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":2,"));
		Assert.Equal(Tutorial.Step.UnitEnhance, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		Assert.True(OutGameTests.RunUntil(() => area.GetComponentInChildren<UI_AreaLocation>()?.transform.Find("UI_Finger(Clone)") != null));
	}

	// After the tutorial, in a guild whose tutorial has ended, the guild quest's tutorial talks at the helpers of the
	// guild quest (quest 7, in area 2) and points at a helper; the quest cleared ends it, which the next start's status
	// carries.
	[Fact]
	public void TheGuildQuestClearedInAGuildEndsTheGuildQuestsTutorial()
	{
		UI_Area area = WorldTests.OpenAreaTwo(OutGameTests.EnterArea(OutGameTests.OpenTitleOf(user =>
		{
			user["userStatus"]["tutorial"]["step"] = AfterTheTutorial | 1 << 13;
			user["userStatus"]["isJoinGuild"] = true;
		})));
		Assert.False(Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd());
		OpenTheHelpers(area);
		ReadTheTalk();
		UI_FriendListItem helper = area.m_FriendInfo.m_FriendListItems[1];
		Assert.NotNull(helper.transform.Find("UI_Finger(Clone)"));
		QuestTests.LeaveTheResult(ChallengeWith(area, helper));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":7,"));

		EngineLoop.Reset();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		OutGameTests.Boot();
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Tutorial.step > (int)Tutorial.Step.Complete));
		Assert.True(Singleton<GlobalDataManager>.I.m_Player.status.isJoinGuild);
		Assert.True(Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd());
	}

	// At DeckSelect, with the gacha's character in the deck, the area's map walks the player on to area 1's next
	// location, where the quest tutorial's fingers lead to a quest whose clear brings Quest6th and the new ally; back in
	// the area her party join plays and her talk is read by taps over the finger, and the sixth quest, led the same
	// way, brings Town: back in the area its finger points at area 1's one location again.
	[Fact]
	public void TheDeckSelectAndSixthQuestsLeadToTheTownStep()
	{
		UI_Area area = StartAt(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.DeckSelect;
			user["clearedQuests"] = new JsonArray(2);
			JsonNode drawn = user["cards"][0].DeepClone();
			drawn["ucId"] = "2";
			drawn["cId"] = 10200100;
			drawn["modelId"] = 10200100;
			drawn["heroFlag"] = 0;
			user["cards"].AsArray().Add(drawn);
			user["decks"][0]["units"].AsArray().Add(new JsonObject { ["ueId"] = "2", ["ucId"] = "2", ["uwId"] = "0", ["uaId"] = "0", ["order"] = 1 });
		});
		Transform walker = area.transform.Find("Map/3D Root/Character Adjust");
		Assert.True(OutGameTests.RunUntil(() => area.GetComponentsInChildren<UI_AreaLocation>().Length == 2
			&& Vector3.Distance(walker.localPosition, area.GetComponentsInChildren<UI_AreaLocation>()[1].transform.localPosition) < 100f));
		QuestTests.LeaveTheResult(PlayTheTutorialsQuest(area));
		Assert.Equal(Tutorial.Step.Quest6th, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.stockCards, card => card.cId == 20600000);
		ReadTheTalk();
		QuestTests.LeaveTheResult(PlayTheTutorialsQuest(UnityEngine.Object.FindObjectOfType<UI_Area>()));
		Assert.Equal(Tutorial.Step.Town, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_AreaLocation>()?.transform.Find("UI_Finger(Clone)") != null));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_AreaLocation>());
	}
}
