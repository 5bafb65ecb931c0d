/*
 * Opens each screen reachable from the area's menu by taps, checks what it shows against the test
 * server, then closes it and waits two frames for it to be destroyed. OpenCommonMenu is the shared
 * entry for the option, item and language tests; the rest refill is opened from the area itself.
 * The last test sets options through every sub-menu, then resets the engine and boots again to
 * prove the config was saved. Each test ends by requiring an empty error log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The screens the menu opens over the area screen: the common menu's options, items and language, and the
// top's rest-bonus refill.
public class MenuTests : ScreenTest
{
	// The area screen with the menu's "Button Menu" tapped: the common menu stands open.
	UI_Menu OpenCommonMenu()
	{
		OutGameTests.OpenArea();
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		Assert.True(UICamera.Click(menu.transform.Find("Button Menu").gameObject));
		return menu;
	}

	[Fact]
	public void TheOptionsStopperSwitchTurnsOnThroughTheServerAndTheBackButtonCloses()
	{
		UI_Menu menu = OpenCommonMenu();
		ConfigModel.Param config = Singleton<GlobalDataManager>.I.m_Config;
		// Set before the option screen opens, so the screen already shows these two as on.
		config.isAlwaysRandomMatching = config.isLowMemoryMode = true;
		Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (Option) CommonMenu").gameObject));
		UI_Option option = UnityEngine.Object.FindObjectOfType<UI_Option>();
		// A new player's stopper is off: the OFF side is the selected one and cannot be pressed again. The matching
		// and the low memory mode, set on, show their ON sides selected.
		Assert.False(option.transform.Find("Button Stopper OFF").GetComponent<Collider>().enabled);
		Assert.False(option.transform.Find("Group Matching/Button Matching ON").GetComponent<Collider>().enabled);
		Assert.False(option.transform.Find("Sub Option Quality/Group Low Memory/BTN_LOWMEM_ON").GetComponent<Collider>().enabled);

		Assert.True(UICamera.Click(option.transform.Find("Button Stopper ON").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		// Waiting on IsStopperSet ties the check to the player's state, and the request log shows
		// the change went through the setstopper call.
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/setstopper"));
		// Once set, ON becomes the selected, untappable side and OFF can be tapped again.
		Assert.False(option.transform.Find("Button Stopper ON").GetComponent<Collider>().enabled);
		Assert.True(option.transform.Find("Button Stopper OFF").GetComponent<Collider>().enabled);

		Assert.True(UICamera.Click(option.transform.Find("Button Back").gameObject));
		// Two frames give the closed screen time to be destroyed; the == comparison uses Unity's
		// overloaded equality, which reports a destroyed object as null where Assert.Null would
		// not.
		EngineLoop.Run(2);
		Assert.True(option == null);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void TheItemsButtonListsThePlayersRunesAndTheBackButtonCloses()
	{
		UI_Menu menu = OpenCommonMenu();
		// Added before the Item tap so the list finds it in the stock; the Rune category group
		// places it in the rune tab.
		Singleton<GlobalDataManager>.I.m_Player.stockItems.Add(new ItemModel.Param { iId = 101, cId = 1, cName = "Fire Crystal", cGroup = (int)ItemModel.Param.CategoryGroup.Rune, num = 3 });
		Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (Item) CommonMenu").gameObject));
		UI_ItemList list = UnityEngine.Object.FindObjectOfType<UI_ItemList>();
		Transform rows = UnityEngine.Object.FindObjectOfType<UI_RuneTab>().transform.Find("Panel Item List");
		Assert.True(OutGameTests.RunUntil(() => rows.childCount > 0));

		// No item name is set, so the row's first label shows the category name; one row gives one
		// button and a page label of 1/1, read from the rows panel's parent.
		Assert.Equal("Fire Crystal", rows.GetChild(0).GetComponentInChildren<UILabel>().text);
		Assert.Single(rows.GetChild(0).GetComponentsInChildren<UI_ItemListItemButton>());
		Assert.Equal("1/1", rows.parent.Find("Label Page").GetComponent<UILabel>().text);

		Assert.True(UICamera.Click(list.transform.Find("Button Back").gameObject));
		EngineLoop.Run(2);
		Assert.True(list == null);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void TheLanguageButtonListsTheServersLanguagesAndKeepsTheChoice()
	{
		UI_Menu menu = OpenCommonMenu();
		// The menu shows the language button to a player whose language flag is set, from its next reset on.
		Singleton<GlobalDataManager>.I.m_Player.info.languageFlag = true;
		// CloseAll and a fresh tap on Button Menu rebuild the common menu, so the flag set above
		// takes effect.
		menu.CloseAll();
		Assert.True(UICamera.Click(menu.transform.Find("Button Menu").gameObject));
		Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (Language) CommonMenu").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_SelectLanguage>() != null));
		UI_SelectLanguage select = UnityEngine.Object.FindObjectOfType<UI_SelectLanguage>();

		// The server's one language, "1", gives the one button.
		Transform buttons = select.transform.Find("Buttons");
		Assert.Equal(1, buttons.childCount);
		Assert.Equal("1", buttons.GetChild(0).Find("Label").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(buttons.GetChild(0).gameObject));
		EngineLoop.Run(2);
		Assert.True(select == null);
		// Choosing the button sets both the current and the registered language id to 1.
		Assert.Equal(1, Singleton<GlobalDataManager>.I.PlayerLanguageId);
		Assert.Equal(1, Singleton<GlobalDataManager>.I.RegistPlayerLanguageId);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void TheRestRefillButtonShowsTheServersRefillsAndCloses()
	{
		OutGameTests.OpenArea();
		Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button Rest Refill").gameObject));
		UI_RestBonusRefill refill = UnityEngine.Object.FindObjectOfType<UI_RestBonusRefill>();
		Transform items = refill.transform.Find("Panel Item List");
		// Waits for exactly two rows, the two refills the test server offers.
		Assert.True(OutGameTests.RunUntil(() => items.childCount == 2));

		// The server's refills: 1 item for 1 crystal, 5 for 5.
		Assert.Equal("1", items.GetChild(0).Find("Label Price").GetComponent<UILabel>().text);
		Assert.Equal("5", items.GetChild(1).Find("Label Price").GetComponent<UILabel>().text);
		// With rows present the not-found label stays hidden, and the common UI's FrontalCollider
		// is off.
		Assert.False(refill.transform.Find("Label Not Found").gameObject.activeSelf);
		Assert.False(Singleton<UIManager>.I.CommonUI.FrontalCollider);

		Assert.True(UICamera.Click(refill.transform.Find("Button Close").gameObject));
		EngineLoop.Run(2);
		Assert.True(refill == null);
		Assert.Equal("", errors.ToString());
	}

	// Each sub-menu of the options opens by its button and closes by its back button; their sliders (a tap along the
	// bar, 100 wide), toggles and buttons set the config, which the low-memory switch's soft reset saves and the game
	// reads back when it starts again.
	[Fact]
	public void TheOptionsSubMenusSetTheConfigThatTheGameReadsBackWhenItStartsAgain()
	{
		UI_Menu menu = OpenCommonMenu();
		Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (Option) CommonMenu").gameObject));
		Transform option = UnityEngine.Object.FindObjectOfType<UI_Option>().transform;
		// Tap clicks an object found by its path under the option screen.
		void Tap(string path) => Assert.True(UICamera.Click(option.Find(path).gameObject));
		// Slide clicks a slider x units along its own x axis; the values read back at the end
		// follow 0.5 + x / 100, so −20 gives 0.3 and 40 gives 0.9.
		void Slide(string path, float x) => Assert.True(UICamera.Click(option.Find(path).gameObject, option.Find(path).TransformPoint(new Vector3(x, 0f, 0f))));
		// SubMenu requires that the button shows its sub-menu and the back button hides it again,
		// running the given taps in between.
		void SubMenu(string button, string menuName, string back, System.Action use)
		{
			Tap(button);
			Assert.True(option.Find(menuName).gameObject.activeSelf);
			use();
			Tap(menuName + "/" + back);
			Assert.False(option.Find(menuName).gameObject.activeSelf);
		}
		SubMenu("Button Sound", "Sub Option Sound", "Button Back Sound", () =>
		{
			Slide("Sub Option Sound/Slider BGM", -20f);
			Slide("Sub Option Sound/Slider SE", 40f);
			Slide("Sub Option Sound/Slider Voice", 10f);
			// Tapping the thumb itself leaves the voice at the 0.6 its slide set.
			Tap("Sub Option Sound/Slider Voice/Slider Voice Thumb");
		});
		SubMenu("Button Camera", "Sub Option Camera", "Button Back Camera", () =>
		{
			Slide("Sub Option Camera/Slider Camera Rotate", -50f);
			Slide("Sub Option Camera/Slider Camera Slide", 25f);
			Slide("Sub Option Camera/Slider Camera Default Distance", 50f);
			Tap("Sub Option Camera/Toggle CameraShake");
			Tap("Sub Option Camera/Toggle CameraAttackHitZoomIn");
			Tap("Sub Option Camera/Toggle CameraZoom");
			Assert.False(option.Find("Sub Option Camera/Toggle CameraZoom/On").gameObject.activeSelf);
		});
		SubMenu("Button Screen", "Sub Option Screen", "Button Back Screen", () =>
		{
			Tap("Sub Option Screen/Toggle Screen Skill CutIn");
			Tap("Sub Option Screen/Group Handedness/Button Handedness L");
		});
		SubMenu("Button Helper", "Sub Option Helper", "Button Helper Close", () => Tap("Sub Option Helper/Button NoHelper Location Down"));
		// Matching and quality are not closed through SubMenu, since the low-memory switch below
		// ends the screen with its soft reset.
		Tap("Group Matching/Button Matching ON");
		Tap("Button Quality");
		// −40 gives a quality FPS value of 0.1, and the frame rate is applied at once as 30.
		Slide("Sub Option Quality/Group Quality FPS/Slider Quality FPS", -40f);
		Assert.Equal(30, Application.targetFrameRate);
		Tap("Sub Option Quality/Group Low Memory/BTN_LOWMEM_ON");
		// The low-memory switch asks with Yes and then reports with OK; each wait needs that
		// button active in the current dialog before clicking it.
		foreach (string button in new[] { "Button Yes", "Button OK" })
		{
			UI_Common common = Singleton<UIManager>.I.CommonUI;
			Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() && common.CurrentDialog.transform.Find("Anchor/" + button).gameObject.activeInHierarchy));
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/" + button).gameObject));
		}
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode));

		// Reset and Boot start the game again, so every value checked below is read back from the
		// saved config, not the object edited above.
		EngineLoop.Reset();
		OutGameTests.Boot();
		ConfigModel.Param config = Singleton<GlobalDataManager>.I.m_Config;
		// Rounded to three places because slider values are floats: rotate −50 gives 0, slide 25
		// gives 0.75, distance 50 gives 1.
		Assert.Equal(new[] { 0.3f, 0.9f, 0.6f, 0f, 0.75f, 1f, 0.1f }, new[] { config.volumeBgm, config.volumeSe, config.volumeVoice, config.cameraRotate, config.cameraSlide, config.cameraDefaultDistanceRate, config.qualityFPS }.Select(value => (float)System.Math.Round(value, 3)));
		Assert.Equal(ConfigModel.Param.CameraShakeType.None, config.CameraShake);
		// Each toggle tapped once ends off, the cut-in being checked through
		// isValidSkillProduction; the shake toggle's single tap gives None.
		Assert.False(config.cameraZoom || config.cameraAttackHitZoomIn || config.isValidSkillProduction);
		Assert.Equal(ConfigModel.Param.HandednessType.L, config.handednessType);
		Assert.Equal(ConfigModel.Param.NoHelperLocation.Down, config.noHelperLocation);
		Assert.True(config.isAlwaysRandomMatching && config.isLowMemoryMode);
		Assert.Equal("", errors.ToString());
	}
}
