/*
 * Tests the menus through taps and reads of the scene. The shared MenuSteps helpers report player
 * one's menu group, window titles and named objects, and click immediate-mode buttons by their
 * text. MenuTests cover startup services and navigation, MenuOptionsTests the sound toggles and
 * the Yes/No windows that guard clearing saved data, and MenuLevelSelectTests the level lists,
 * medals, locked slots and page wrapping.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Steps the menu and flow tests share: a tap that returns the menu group it leads to, texts,
/// medals and the immediate-mode windows and buttons of the last frame.
/// </summary>
public static class MenuSteps
{
	public static MenuGroupName Group()
	{
		// Only guiManagers[0], the first player's manager, is read.
		return Global.guiManagers[0].GetCurrentMenuGroupName();
	}

	public static MenuGroupName Tap(string name)
	{
		ExampleHost.Run("tap " + name);
		return Group();
	}

	public static string[] Windows()
	{
		// Titles come in draw order; an empty array means no window was drawn in the last frame.
		return GUI.lastFrameControls.Where(c => c.kind == "Window").Select(c => c.text).ToArray();
	}

	/// <summary>
	/// Clicks the middle of the immediate-mode button drawn with that text in the last frame, then
	/// runs a frame so that the controls drawn after the click are the last frame's.
	/// </summary>
	public static void ClickGui(string text)
	{
		Rect r = GUI.lastFrameControls.First(c => c.kind == "Button" && c.text == text).rect;
		// GUI rects count y from the top but clicks count from the bottom, so y is flipped: a
		// 40-high button at y 100 on a 768-high screen is clicked at 648.
		ExampleHost.Run("click " + (r.x + r.width / 2) + " " + (UnityEngine.Screen.height - r.y - r.height / 2));
		ExampleHost.Run("frames 1");
	}

	public static bool Shown(string name)
	{
		return Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Any(go => go.name == name);
	}
}

public class MenuTests : GameTest
{
	[Fact]
	public void StartUpKeepsTheGlobalServicesAndPlaysTheTitleMusic()
	{
		Run("frames 1");
		Assert.Same(Global.scene.clipTitle, Global.music.audio.clip);
		Run("seconds 5");
		Assert.True(Global.music.audio.isPlaying);
		Assert.Single(Object.FindObjectsOfType(typeof(Global)));
		// Each service is asserted truthy, which for a UnityEngine.Object means present and not
		// destroyed.
		Object[] services = { Global.prefabs, Global.screenFader, Global.timer, Global.scene, Global.sfx, Global.hacks, Global.music, Global.robobase, Global.database };
		Assert.All(services, s => Assert.True(s));
		Assert.Equal("Global", Global.database.transform.parent.name);
	}

	[Fact]
	public void TapsMoveBetweenTitleOptionsLevelSelectsAndSandbox()
	{
		Run("seconds 5");
		Assert.Equal(MenuGroupName.Options, MenuSteps.Tap("Options"));
		Assert.Equal(MenuGroupName.Title, MenuSteps.Tap("Back"));
		// Each selector opens its own group, and Close brings the title group back.
		foreach (var (button, group) in new[] { ("Challenges", MenuGroupName.ChallengeSelect), ("Battle", MenuGroupName.BattleSelect), ("Coop", MenuGroupName.CoopSelect) })
		{
			Assert.Equal(group, MenuSteps.Tap(button));
			Assert.Equal(MenuGroupName.Title, MenuSteps.Tap("Close"));
		}
		// Logo in the options loads the second title level; Begin returns to the first.
		Run("tap Options", "tap Logo");
		Assert.Equal("Title 2", Application.loadedLevelName);
		Assert.Equal(MenuGroupName.Title, MenuSteps.Group());
		Run("tap Begin", "seconds 1");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(MenuGroupName.Title, MenuSteps.Group());
		Run("tap Sandbox", "seconds 1");
		Assert.Equal("Sandbox", Application.loadedLevelName);
		Assert.Equal(MenuGroupName.ChallengeIntro, MenuSteps.Group());
	}
}

public class MenuOptionsTests : GameTest
{
	[Fact]
	public void OptionsToggleMusicAndSoundsAndClearBehindYesNoWindows()
	{
		// A saved best time of 12.5 for Challenge1 gives ClearProgress something to clear.
		PlayerPrefs.SetString("ChallengeData_v0", "Challenge1|1|12.5;");
		Run("seconds 5", "tap Options", "tap ToggleMusic");
		Assert.Equal(0f, Global.music.audio.volume);
		Run("tap ToggleMusic", "tap ToggleSounds");
		Assert.Equal(1f, Global.music.audio.volume);
		Assert.False(Global.sfx.IsOn());
		// With sounds off, the SFX pickupOrb object is expected gone, and back once sounds are on
		// again.
		Assert.False(MenuSteps.Shown("SFX pickupOrb"));
		Run("tap ToggleSounds");
		Assert.True(Global.sfx.IsOn());
		Assert.True(MenuSteps.Shown("SFX pickupOrb"));

		Run("tap ClearProgress");
		Assert.Equal(new[] { "Clear Progress" }, MenuSteps.Windows());
		MenuSteps.ClickGui("No");
		Assert.Empty(MenuSteps.Windows());
		Assert.True(Global.database.challengeDatas[0].hasBestTime);
		Run("tap ClearProgress");
		MenuSteps.ClickGui("Yes");
		Assert.False(Global.database.challengeDatas[0].hasBestTime);
		// Clearing rewrites every challenge with flag 0 and time 0, while EraseAll leaves the key
		// empty.
		Assert.Equal("Challenge1|0|0;Challenge2|0|0;", PlayerPrefs.GetString("ChallengeData_v0"));

		Run("tap EraseAll");
		Assert.Equal(new[] { "Clear All Data" }, MenuSteps.Windows());
		MenuSteps.ClickGui("Yes");
		Assert.Empty(MenuSteps.Windows());
		Assert.Equal("", PlayerPrefs.GetString("ChallengeData_v0"));
	}

	[Fact]
	public void AnOpenWindowBlocksTheOtherWindowAndTheOptionsUntilClosed()
	{
		// With Clear Progress open, the other window, both toggles and Logo are expected to do
		// nothing, yet Back still leaves and closes the window.
		Run("seconds 5", "tap Options", "tap ClearProgress", "tap EraseAll", "tap ToggleMusic", "tap ToggleSounds", "tap Logo");
		Assert.Equal(new[] { "Clear Progress" }, MenuSteps.Windows());
		Assert.Equal(1f, Global.music.audio.volume);
		Assert.True(Global.sfx.IsOn());
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(MenuGroupName.Title, MenuSteps.Tap("Back"));
		Assert.Empty(MenuSteps.Windows());
		Run("tap Options", "tap EraseAll", "tap ClearProgress");
		Assert.Equal(new[] { "Clear All Data" }, MenuSteps.Windows());
		MenuSteps.ClickGui("No");
		Assert.Empty(MenuSteps.Windows());
		Run("tap ToggleMusic");
		Assert.Equal(0f, Global.music.audio.volume);
	}
}

public class MenuLevelSelectTests : GameTest
{
	static string Text(string name)
	{
		return Named(name).GetComponent<TextMesh>().text;
	}

	static string Medal(string level)
	{
		// ?. gives null when the medal cube has no material.
		return Named(level).GetComponentInChildren<Medal>().cube.renderer.sharedMaterial?.name;
	}

	[Fact]
	public void LevelSelectListsTheDatabaseAndLoadsTheChosenLevel()
	{
		PlayerPrefs.SetString("ChallengeData_v0", "Challenge1|1|12.5;");
		Run("seconds 5", "tap Challenges");
		Assert.Equal("First\n Steps", Text("Level0"));
		Assert.Equal("MedalSilver", Medal("Level0"));
		Assert.Equal("Orb Hunt", Text("Level1"));
		Assert.Equal("MedalDisabled", Medal("Level1"));
		// The locked second slot has its collider off and there is no third slot; tapping the
		// locked slot loads nothing.
		Assert.False(Named("Level1").GetComponent<SphereCollider>().enabled);
		Assert.False(MenuSteps.Shown("Level2"));
		Run("tap Level1", "seconds 1");
		Assert.Equal("Title", Application.loadedLevelName);
		Run("tap Level0", "frames 10");
		Assert.Equal("Title", Application.loadedLevelName);
		// Ten frames after choosing, the level is still Title with the fader showing; the load
		// comes by one second.
		Assert.True(Global.screenFader.plane.enabled);
		Run("seconds 1");
		Assert.Equal("Challenge1", Application.loadedLevelName);
		Assert.Equal(MenuGroupName.ChallengeIntro, MenuSteps.Group());
	}

	[Fact]
	public void ThePaidVersionUnlocksTheOtherSlots()
	{
		Find<Global>().gameVersion = GameVersion.Paid;
		Run("seconds 5", "tap Battle");
		Assert.Equal(new[] { "Deathmatch", "Orb Race", "Push Off" }, new[] { "Level0", "Level1", "Level2" }.Select(Text));
		Assert.False(MenuSteps.Shown("TextObject"));
		Run("tap Level2", "seconds 1");
		Assert.Equal("BattlePushOff", Application.loadedLevelName);
	}

	/// <summary>
	/// Limits are strict: 9.99 is gold but 10 is silver, 19.99 is silver but 20 is bronze, and no
	/// saved data gives no medal.
	/// </summary>
	[Theory]
	[InlineData("", "MedalNone")]
	[InlineData("Challenge1|1|9.99;", "MedalGold")]
	[InlineData("Challenge1|1|10;", "MedalSilver")]
	[InlineData("Challenge1|1|19.99;", "MedalSilver")]
	[InlineData("Challenge1|1|20;", "MedalBronze")]
	public void MedalsFollowTheBestTimeByStrictLimits(string saved, string medal)
	{
		PlayerPrefs.SetString("ChallengeData_v0", saved);
		Run("seconds 5", "tap Challenges");
		Assert.Equal(medal, Medal("Level0"));
	}

	[Fact]
	public void ShowcasePagesWrapBothWaysAndEachListKeepsItsPage()
	{
		Global global = Find<Global>();
		global.gameVersion = GameVersion.Paid;
		// Nine levels fill page 0's eight slots and leave one on page 1, so PageLeft from page 0
		// wraps to page 1 and PageRight from there wraps to page 0.
		global.showcaseLevels = Enumerable.Repeat("Challenge1", 8).Append("Challenge2").ToArray();
		Run("seconds 5", "tap Challenges", "tap PageLeft");
		Assert.Equal("Orb Hunt", Text("Level0"));
		Assert.False(MenuSteps.Shown("Level1"));
		Assert.Equal(1, PlayerPrefs.GetInt("Challenge:pageNumber"));
		Run("tap PageRight");
		Assert.Equal("First\n Steps", Text("Level7"));
		Assert.Equal(0, PlayerPrefs.GetInt("Challenge:pageNumber"));
		// Each list keeps its own page: Challenges is left on page 1 while Battle opens on page 0.
		Run("tap PageRight", "tap Close", "tap Battle");
		Assert.Equal("Deathmatch", Text("Level0"));
		Run("tap Close", "tap Challenges");
		Assert.Equal("Orb Hunt", Text("Level0"));
		Assert.Equal(0, PlayerPrefs.GetInt("Battle:pageNumber"));
	}
}
