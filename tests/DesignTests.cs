/*
 * Saving and loading robot designs. Strings written to PlayerPrefs before entering a challenge
 * decide what the robot loads, and the Save, Load and debug panels are worked through taps, typing
 * and immediate-mode clicks. Designs are version-prefixed, ';'-ended records of '|' fields, built
 * here from the Core and Wheel records.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DesignTests : BuildKit
{
	const string Core = "7|0|0|0|0|0|0|0|0|-1|-1|1|;";
	const string Wheel = "2|0.375|0|0|0|0|270|0|1|0|2|1|;";

	static string Wheels(int n)
	{
		// Version 5, the core, then n wheel records whose ninth and eleventh fields count 1..n and
		// 2..n+1; Wheels(2) holds three parts.
		return "5;" + Core + string.Concat(Enumerable.Range(1, n).Select(i => "2|0.375|0|0|0|0|270|0|" + i + "|0|" + (i + 1) + "|1|;"));
	}

	static string Label(int entry)
	{
		return Named("Entry" + entry).GetComponent<TextMesh>().text;
	}

	[Fact]
	public void BackSavesTheDesignUnderItsLevelKeyAndEnteringAgainLoadsIt()
	{
		Challenge();
		Place(0, Bot.GetCorePart(), 2);
		string design = Bot.SaveToString();
		Run("tap Back", "seconds 2");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(design, PlayerPrefs.GetString(Key1));
		Run("tap Challenges", "tap Level0", "seconds 2");
		Assert.Equal(design, Bot.SaveToString());
		Assert.Same(Bot.GetCorePart().GetConnectorByID(2), Parts[1].connectTo);
	}

	/// <summary>
	/// Version 5 loads. A last field of 0 instead of 1 makes the wheel uneditable and hides Load.
	/// Version 4 records, one field shorter, still load, while version 6 and an empty string fall
	/// back to the lone core.
	/// </summary>
	[Theory]
	[InlineData("5;" + Core + Wheel, 2, false)]
	[InlineData("5;" + Core + "2|0.375|0|0|0|0|270|0|1|0|2|0|;", 2, true)]
	[InlineData("4;7|0|0|0|0|0|0|0|0|-1|-1|;2|0.375|0|0|0|0|270|0|1|0|2|;", 2, false)]
	[InlineData("6;" + Core + Wheel, 1, false)]
	[InlineData("", 1, false)]
	public void SavedDesignsLoadByVersionAndOthersFallBackToTheDefault(string design, int parts, bool locked)
	{
		PlayerPrefs.SetString(Key1, design);
		Challenge();
		Assert.Equal(parts, Parts.Length);
		Assert.Equal(locked, Bot.HasUneditableParts());
		Assert.Equal(!locked, Screen().Contains("Load: Load"));
		Assert.Equal(parts == 2 ? "3/4" : "4/4", Named("Part0").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void LinksToPartsLaterInTheStringAreRestored()
	{
		// The light's record comes before the girder it hangs from, yet its link to that girder's
		// connector 1 is restored.
		PlayerPrefs.SetString(Key1, "5;" + Core + "3|0|0|0.85|90|0|0|0|2|1|1|1|;9|0|0|0.5|90|0|0|0|1|0|4|1|;");
		Challenge();
		Part light = Parts.Single(p => p.name == Part.Name.Light);
		Part girder = Parts.Single(p => p.name == Part.Name.Girder2x1);
		Assert.Same(girder.GetConnectorByID(1), light.connectTo);
		Assert.Equal(1, light.GetStepsToPart(Bot.GetCorePart()));
	}

	[Fact]
	public void SaveUnderATypedNameThenLoadItWithAnUndoStep()
	{
		Challenge();
		Place(0, Bot.GetCorePart(), 2);
		// Typing X after the default name saves RobotNameX, appended to the ';'-ended name list.
		Run("tap Save", "type X", "key Return");
		Assert.Equal(MenuGroupName.Builder, Global.guiManagers[0].GetCurrentMenuGroupName());
		Assert.Equal("RobotNameX;", PlayerPrefs.GetString("RobobaseNameList"));
		Run("tap Reset", "tap Load");
		Assert.Equal("RobotNameX", Label(0));
		Run("tap Entry0");
		Assert.Equal(2, Parts.Length);
		// Tapping Load again closes the menu and keeps the loaded design; the load was a single
		// undo step.
		Run("tap Load");
		Assert.Equal(MenuGroupName.Builder, Global.guiManagers[0].GetCurrentMenuGroupName());
		Assert.Equal(2, Parts.Length);
		Run("tap Undo");
		Assert.Single(Parts);
	}

	[Fact]
	public void TheNameFieldTakesLettersShiftSpaceAndBackspaceUpTo14AndIgnoresAnEmptyName()
	{
		Challenge();
		Run("tap Save");
		// Nine backspaces empty the nine-letter default, and Return on an empty name stays in the
		// save menu.
		for (int i = 0; i < 9; i++)
		{
			Run("key Backspace");
		}
		Run("key Return", "frames 1");
		Assert.Equal(MenuGroupName.RobobaseSave, Global.guiManagers[0].GetCurrentMenuGroupName());
		// Seventeen characters are capped at 14, "aB cdefghijklm"; Space adds nothing at the cap,
		// and Backspace drops the m.
		Run("type aB cdefghijklmnop", "key Space", "key Backspace");
		Assert.Equal("aB cdefghijkl", Find<TextField>().GetText());
		Run("tap Save");
		Assert.Equal("aB cdefghijkl;", PlayerPrefs.GetString("RobobaseNameList"));
		Assert.Equal(MenuGroupName.Builder, Global.guiManagers[0].GetCurrentMenuGroupName());
	}

	[Fact]
	public void TheLoadMenuScrollsMarksDesignsBeyondTheLimitsRefusesThemAndCloseRestores()
	{
		PlayerPrefs.SetString("RobobaseNameList", "Five;Two;A;B;C;D;Gun;");
		PlayerPrefs.SetString("ROBOT:robobase:Five", Wheels(5));
		PlayerPrefs.SetString("ROBOT:robobase:Two", Wheels(2));
		PlayerPrefs.SetString("ROBOT:robobase:Gun", "5;" + Core + "16|0|0.375|0|0|0|0|0|1|0|1|1|;");
		Challenge();
		Run("tap Load");
		// Five rows show seven names. Five has more wheels than the tray's four, so it is marked
		// [x] and refused.
		Assert.Equal(new[] { "Five [x]", "Two", "A", "B", "C" }, Enumerable.Range(0, 5).Select(Label));
		Run("tap Entry0");
		Assert.Single(Parts);
		// Scrolling stops at offset 2, so three Downs put Gun in row 4, and one Up shows Two
		// first.
		Run("tap Down", "tap Down", "tap Down");
		Assert.Equal("Gun [x]", Label(4));
		Run("tap Up");
		Assert.Equal("Two", Label(0));
		Run("tap Entry0");
		Assert.Equal(3, Parts.Length);
		Run("tap Close");
		Assert.Single(Parts);
		Assert.Equal(MenuGroupName.Builder, Global.guiManagers[0].GetCurrentMenuGroupName());
	}

	[Theory]
	[InlineData("5;", 4)]
	[InlineData("6;", 1)]
	public void APastedDesignStringLoadsFromTheTextBoxUnlessItsVersionIsRefused(string version, int parts)
	{
		Challenge();
		Run("tap Load");
		ClickGui("");
		// Clicking the empty-text control focuses the text box. The string is Wheels(3) with its
		// version swapped: the core and three wheels.
		Host.SetInputString(version + Wheels(3).Substring(2));
		Run("frames 1");
		ClickGui("Load");
		Assert.Equal(parts, Parts.Length);
		Assert.NotNull(Bot.GetCorePart());
	}

	[Fact]
	public void TheDebugRobobasePanelSavesAndLoadsThroughTheImmediateGui()
	{
		PlayerPrefs.SetString("RobobaseNameList", "Five;");
		PlayerPrefs.SetString("ROBOT:robobase:Five", Wheels(5));
		Challenge();
		Place(0, Bot.GetCorePart(), 2);
		Run("tap Menu", "tap Save");
		ClickGui("Save to Robobase");
		Assert.Equal("Five;Test;", PlayerPrefs.GetString("RobobaseNameList"));
		Run("tap Close", "tap Undo", "tap Save");
		ClickGui("Five [x]");
		Assert.Single(Parts);
		ClickGui("Test");
		Assert.Equal(2, Parts.Length);
	}
}
