/*
 * Checks Menu-scene behaviour of MenuManager and GlobalManager: loading overlays, level buttons
 * and locks, the level panel, sound and music, sensitivity, game mode, rewards, wiping saved data,
 * URLs and quitting, and level buttons that load a game. OpenMenu starts the engine on the
 * registered Menu scene. Tests then set PlayerPrefs or slider values, call a manager method or
 * step a frame, and assert. Private fields are read through Layout.Get by name, so these strings
 * must follow any rename.
 */
using BraroLia;
using BraroLia.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void OpeningTheMenusLoadsSettingsAndKeepsTheOverlaysUpUntilTheCloudLoads()
	{
		Engine.Reset();
		GameObject cloud = null;
		// The Menu scene is re-added with a builder that deactivates Cloud after the layout is
		// built. This keeps both loading overlays up until Cloud is reactivated below.
		Engine.AddScene("Menu", () => { Layout.BuildMenu(); cloud = GameObject.Find("Cloud"); cloud.SetActive(false); });
		PlayerPrefs.SetFloat("%MONEY%", 250f);
		MenuManager menu = OpenMenu();
		var global = Find<GlobalManager>();

		Assert.True(menu.canvasLoading.activeSelf);
		Assert.True(Layout.Get<GameObject>(global, "loadingPanel").activeSelf);
		Assert.Equal(new[] { "LEVEL1", "LEVEL2", "LEVEL3" }, System.Array.ConvertAll(menu.levelButtons, b => b.title.TextKey));
		Assert.Equal("3", menu.levelButtons[2].textLevelNumber.text);
		// With no saved stars only level 1 is unlocked, the three levels fit in one column, and
		// the selected control type shows at alpha 1 against 0.25 for the other.
		Assert.False(menu.levelButtons[0].lockIcon.activeSelf);
		Assert.True(menu.levelButtons[1].lockIcon.activeSelf);
		Assert.Equal(1f, menu.soundSlider.value);
		Assert.Equal(1, menu.panelLevel.constraintCount);
		Assert.Equal(1f, menu.controlTypeImage[0].color.a);
		Assert.Equal(0.25f, menu.controlTypeImage[1].color.a);
		Assert.Equal("250", Layout.Get<Text>(global, "moneyText").text);
		Assert.Equal("MusicMenu", Layout.Get<AudioSource>(global, "source").clip.name);
		Assert.Equal(new[] { "LEVEL1", "LEVEL2", "LEVEL3" }, System.Array.ConvertAll(Layout.Get<LevelButton[]>(global, "levelButtons"), b => b.title.TextKey));

		// One frame after Cloud comes back, both overlays are hidden.
		cloud.SetActive(true);
		Engine.Step();
		Assert.False(menu.canvasLoading.activeSelf);
		Assert.False(Layout.Get<GameObject>(global, "loadingPanel").activeSelf);
	}

	[Fact]
	public void ALevelWithStarsUnlocksOnlyTheNextLockedLevel()
	{
		PlayerPrefs.SetInt("levelStars1", 3);
		PlayerPrefs.SetInt("levelStars2", -1);
		PlayerPrefs.SetInt("levelStars3", 2);
		// Three stars on level 1 turn level 2's -1 into 0 and unlock its button. Level 3's 2 is
		// left alone, and no key is created for a fourth level.
		MenuManager menu = OpenMenu();

		Assert.Equal(0, PlayerPrefs.GetInt("levelStars2"));
		Assert.Equal(2, PlayerPrefs.GetInt("levelStars3"));
		Assert.False(PlayerPrefs.HasKey("levelStars4"));
		Assert.True(menu.levelButtons[0].stars[2].activeSelf);
		Assert.False(menu.levelButtons[1].lockIcon.activeSelf);

		// With 0 stars on level 1, a reload leaves level 2 at -1, so unlocking the next level
		// needs stars.
		PlayerPrefs.SetInt("levelStars1", 0);
		PlayerPrefs.SetInt("levelStars2", -1);
		menu.PlayerPrefsLoad();
		Assert.Equal(-1, PlayerPrefs.GetInt("levelStars2"));
	}

	[Fact]
	public void TheLevelPanelIsLaidOutByLevelCount()
	{
		MenuManager menu = OpenMenu();
		// Six levels give two columns without swiping. Ten levels turn swiping on with a left
		// border of 236.4 and add buttons up to LEVEL10.
		menu.levelMax = 6;
		menu.PlayerPrefsLoad();
		Assert.Equal(2, menu.panelLevel.constraintCount);
		Assert.False(menu.panelLevelSwipe.enabled);

		menu.levelMax = 10;
		menu.PlayerPrefsLoad();
		Assert.True(menu.panelLevelSwipe.enabled);
		Assert.Equal(236.4f, menu.panelLevelSwipe.leftBorderX, 2);
		Assert.Equal("LEVEL10", menu.levelButtons[9].title.TextKey);
		Assert.Equal(10, menu.levelButtons[9].levelNumber);
	}

	[Fact]
	public void StartShowsTheLevelListAndAPickedLevelLoadsTheGame()
	{
		MenuManager menu = OpenMenu();
		menu.OnBtnStart();
		Assert.True(menu.popupLevels.activeSelf);
		Assert.False(menu.popupMainMenu.activeSelf);

		menu.OnBtnLevel(2);
		Engine.Step();
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.Equal(1, Count("Location2(Clone)"));

		// Back in the menu with levelMax 1, Start is expected to load level 1 directly rather than
		// show the list.
		SceneManager.LoadScene(0);
		Engine.Step();
		PlayerPrefs.SetInt("levelMax", 1);
		Find<MenuManager>().OnBtnStart();
		Engine.Step();
		Assert.Equal(1, Count("Location1(Clone)"));
	}

	[Fact]
	public void SoundAndMusicToggleAndMuteUnderTheThreshold()
	{
		MenuManager menu = OpenMenu();
		menu.soundSlider.value = 0.6f;
		menu.OnBtnSoundOnOff();
		Assert.False(menu.soundOn);
		Assert.Equal(0f, menu.soundSlider.value);
		Assert.Same(menu.soundDisabled, menu.imageSoundButton.sprite);
		menu.OnBtnSoundOnOff();
		Assert.Equal(0.6f, menu.soundSlider.value);
		menu.soundSlider.value = 0.04f;
		Engine.Step();
		menu.OnBtnSoundOnOff();
		Engine.Step();
		Assert.True(menu.soundOn);

		// Music at 0.04 counts as off and at 0.06 as on, so the mute threshold lies between those
		// values. The extra step shows that on holds.
		menu.musicSlider.value = 0.04f;
		Engine.Step();
		Assert.False(menu.musicOn);
		Assert.Same(menu.musicDisabled, menu.imageMusicButton.sprite);
		menu.musicSlider.value = 0.06f;
		Engine.Step();
		Assert.True(menu.musicOn);
		Engine.Step();
		Assert.True(menu.musicOn);

		// The Save methods store the slider values unchanged under sound and music.
		menu.soundSlider.value = 0.7f;
		menu.SaveSoundValue();
		menu.musicSlider.value = 0.3f;
		menu.SaveMusicValue();
		Assert.Equal(0.7f, PlayerPrefs.GetFloat("sound"));
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("music"));
	}

	[Fact]
	public void SensitivityMapsBetweenSliderAndRangeAndTheControlTypeIsStored()
	{
		MenuManager menu = OpenMenu();
		// A slider value of 0.5 saves 0.55, and a stored 0.82 loads as 0.8. Both fit sense = 0.1 +
		// 0.9 × slider.
		menu.senseSlider.value = 0.5f;
		menu.SaveSensitivityValue();
		Assert.Equal(0.55f, PlayerPrefs.GetFloat("sense"), 4);

		PlayerPrefs.SetFloat("sense", 0.82f);
		PlayerPrefs.SetInt("controlType", 1);
		menu.PlayerPrefsLoad();
		Assert.Equal(0.8f, menu.senseSlider.value, 4);
		Assert.Equal(1f, menu.controlTypeImage[1].color.a);
		Assert.Equal(0.25f, menu.controlTypeImage[0].color.a);
		Assert.Equal(1, PlayerPrefs.GetInt("controlType"));
	}

	[Fact]
	public void GameModeIsStoredAndTheMainMenuOpensTheShop()
	{
		MenuManager menu = OpenMenu();
		// OnSelectMode(false) stores survival mode as off, swaps the start panel for the shop and
		// logs the chosen mode.
		menu.SetGameMode(true);
		Assert.Equal(1, PlayerPrefs.GetInt("endlessmode"));

		var global = Find<GlobalManager>();
		global.OnSelectMode(false);
		Assert.Equal(0, PlayerPrefs.GetInt("endlessmode"));
		Assert.True(Layout.Get<GameObject>(global, "shopPanel").activeSelf);
		Assert.False(Layout.Get<GameObject>(global, "startPanel").activeSelf);
		Assert.True(Logged("Start Mode Missions"));
	}

	[Fact]
	public void RewardsAddMoneyAndNoMoneyOpensBothPopups()
	{
		MenuManager menu = OpenMenu();
		LANRIDORVariables.Instance.SaveVariable("%MONEY%", 100f);
		// GetReward adds the stored %REWARD% of 50 to money, and the cheat reward adds 500 (150 →
		// 650). GlobalManager's reward then shows 700.
		LANRIDORVariables.Instance.SaveVariable("%REWARD%", 50f);
		menu.GetReward();
		Assert.Equal(150f, PlayerPrefs.GetFloat("%MONEY%"));
		menu.GetCheatReward();
		Assert.Equal(650f, PlayerPrefs.GetFloat("%MONEY%"));

		var global = Find<GlobalManager>();
		global.GetReward();
		Assert.Equal("700", Layout.Get<Text>(global, "moneyText").text);

		// A single NO_MONEY event opens the no-money window in both managers.
		LANRIDOREventManager.TriggerEvent(LANRIDOREvent.NO_MONEY);
		Assert.True(menu.popupNoMoney.activeSelf);
		Assert.True(Layout.Get<GameObject>(global, "noMoneyWindow").activeSelf);
	}

	[Fact]
	public void ClearAllWipesEverythingAndReloadsTheMenuWithDefaults()
	{
		MenuManager menu = OpenMenu();
		PlayerPrefs.SetInt("levelStars1", 3);
		PlayerPrefs.SetInt("difficulty", 4);
		LANRIDORVariables.Instance.SaveVariable("%MONEY%", 500f);
		menu.ClearAll();
		Engine.Step();

		// The -1 default proves %MONEY% was rewritten as 0 rather than deleted. Sound is back at
		// 1, and a new MenuManager shows the scene was reloaded.
		Assert.Equal(0f, PlayerPrefs.GetFloat("%MONEY%", -1f));
		Assert.False(PlayerPrefs.HasKey("difficulty"));
		Assert.Equal(0, PlayerPrefs.GetInt("levelStars1"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("sound"));
		Assert.NotSame(menu, Find<MenuManager>());
	}

	[Fact]
	public void UrlsOpenAndTheGameQuits()
	{
		MenuManager menu = OpenMenu();
		menu.OpenGameUrl("https://example.org/menu");
		// The game's controller sits inactive inside gamePrefab, hence
		// GetComponentInChildren(true). Opening URLs and quitting show up as log lines.
		Layout.Get<GameObject>(Find<GlobalManager>(), "gamePrefab").GetComponentInChildren<GameController>(true).OpenGameURL("https://example.org/game");
		menu.OnBtnQuit();
		Assert.True(Logged("Application.OpenURL https://example.org/menu"));
		Assert.True(Logged("Application.OpenURL https://example.org/game"));
		Assert.True(Logged("Application.Quit"));

		// The log is cleared so that the Escape assertion cannot pass on the earlier quit.
		Engine.log.Clear();
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.True(Logged("Application.Quit"));
	}

	[Fact]
	public void ALevelButtonStartsTheGameAndAReturnWithStartImmediatelyStartsTheNext()
	{
		OpenMenu();
		var global = Find<GlobalManager>();
		GameObject.Find("Level3Button").GetComponent<Button>().onClick.Invoke();
		// Level 3 is locked, so its button leaves levelCurrent at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("levelCurrent"));

		PlayerPrefs.SetInt("levelStars2", 0);
		GameObject.Find("Level2Button").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(2, PlayerPrefs.GetInt("levelCurrent"));
		Assert.Equal("MusicGame", Layout.Get<AudioSource>(global, "source").clip.name);
		Assert.False(Layout.Get<GameObject>(global, "mainMenuPanel").activeSelf);
		// The game loads after a delay. There is no GameController yet, but one exists within 0.35
		// seconds, with the game music playing and the loading panel gone.
		Assert.Null(Find<GameController>());
		Wait(0.35f);
		Assert.NotNull(Find<GameController>());
		Assert.Equal(1, Count("Location2(Clone)"));
		Assert.False(Layout.Get<GameObject>(global, "loadingPanel").activeSelf);

		// LoadMenu(true) returns to the menu, which is expected to start the game again within
		// half a second and reset startImmidiatly to 0.
		Level.LoadMenu(true);
		Engine.Step();
		Assert.Null(Find<GameController>());
		Wait(0.5f);
		Assert.NotNull(Find<GameController>());
		Assert.Equal(0, PlayerPrefs.GetInt("startImmidiatly"));
	}
}
