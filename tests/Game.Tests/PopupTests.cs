/*
 * Plays the visual novel through the Player process and checks its printed screens for each popup.
 * The popups covered are the side menu, the save and load panels, the backlog, options, credits,
 * the tap challenge with its game over, and stacked popups that block clicks beneath them. Each
 * test builds one script of waits, clicks by object name, keys, mouse buttons, slider moves and
 * screen dumps, runs it with PlayerRun.Run, and reads the dumps back in order through Screens.
 * Tests whose saves or settings must outlast a run pass the same data folder to a second run.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static PlayerRun;

/// <summary>
/// The popups (issue 6) played through Player as a player would: side menu, save, load, backlog,
/// options, credits, the tap challenge and game over, and the popup stack (issue 4).
/// </summary>
public class PopupTests
{
	/// <summary>
	/// From a fresh data folder: the menu, Start, the ghost intro, then chapter 1's first line typed.
	/// </summary>
	const string NewGame = "wait 2.5\nclick StartButton\nwait 7\n";

	/// <summary>
	/// Skip mode runs chapter 1 up to the tap challenge (past the checkpoint), which it opens.
	/// </summary>
	const string ToTapChallenge = NewGame + "click SkipButton\nwait 6\n";


	[Fact]
	public void SideMenuOpensByEscapeRightClickOrButtonAndQuitReturnsToAWorkingStartScreen()
	{
		// The screen indexes follow the script. 0 is after Escape, 1 after Resume, 2 and 3 after
		// the two right clicks, 4 with auto on, 5 after Escape, 6 with the quit question open, 7
		// back at the start menu and 8 after starting again.
		string output = PlayerRun.Run(NewGame
			+ "click ClickArea\nwait 0.3\nkey Escape\nwait 0.1\nscreen\nclick ClickArea\nclick Resume\nwait 0.1\nscreen\n"
			+ "mouse 1\nwait 0.1\nscreen\nmouse 1\nwait 0.1\nscreen\n"
			+ "click AutoButton\nwait 0.1\nscreen\nkey Escape\nwait 0.1\nscreen\nclick Resume\n"
			+ "click MenuButton\nwait 0.1\nclick Quit\nwait 0.1\nscreen\nclick Yes\nwait 3\nscreen\nclick StartButton\nwait 7\nscreen\n");
		string[] screens = Screens(output);

		// Escape opens it and finishes the sentence being typed; the story below takes no clicks.
		Assert.Contains("button SideBarCanvas(Clone)/Panel/Resume", screens[0]);
		Assert.Contains("text StoryCanvas/TextBox/Text: A pale light flickers in an upper window, then goes dark.", screens[0]);
		// The ClickArea click right after Escape is the one refused, because the side menu lies
		// over the story.
		Assert.Contains("click refused: StoryCanvas/ClickArea is covered by SideBarCanvas(Clone)", output);
		Assert.DoesNotContain("SideBarCanvas", screens[1]);
		Assert.Contains("SideBarCanvas", screens[2]);
		Assert.DoesNotContain("SideBarCanvas", screens[3]);

		// Opening it stops auto mode.
		Assert.Contains("AutoHighlight", screens[4]);
		Assert.Contains("SideBarCanvas", screens[5]);
		Assert.DoesNotContain("AutoHighlight", screens[5]);

		Assert.Contains("text ConfirmationCanvas(Clone)/Panel/Question: Return to main menu? You will lose all unsaved progress.", screens[6]);
		// From limits the search to output after the Yes click, so the scene line from the first
		// start does not count.
		Assert.Contains("scene: StartScene", From(output, "click Yes"));
		// The trailing newline checks that nothing, such as "disabled", follows the button name.
		Assert.Contains("button MenuCanvas/StartButton\n", screens[7]);
		Assert.Contains("button MenuCanvas/LoadButton\n", screens[7]);
		Assert.Contains("button MenuCanvas/OptionsButton\n", screens[7]);
		// The story's rain loop does not follow the player back to the menu.
		Assert.Contains("sound stop RainLoop", From(output, "click Yes"));
		// The start menu's dump lists the playing audio sources, and none may still hold the rain
		// clip.
		Assert.DoesNotContain("clip=RainLoop", screens[7]);
		Assert.Contains("scene: VNScene", From(output, "click StartButton"));
		Assert.Contains("text StoryCanvas/TextBox/Text: Rain drums on the old mansion", screens[8]);
	}

	[Fact]
	public void SavePanelPagesSlotsZeroToSeventyNineAndASaveShowsItsTitleDateAndScreenshot()
	{
		string dir = PlayerRun.NewDataDir();
		// The script opens Save and presses Previous on page 1 (screen 0), jumps to page 10 (1),
		// presses Next there (2) and Previous (3). It then saves in the eighth slot of page 10 (4)
		// and reopens that page (5).
		string output = PlayerRun.Run(NewGame
			+ "key Escape\nclick Save\nwait 0.1\nclick Previous\nscreen\nclick Page10\nscreen\nclick Next\nscreen\nclick Previous\nscreen\n"
			+ "click Page10\nclick SaveLoadButton(Clone)[8]\nwait 0.1\nscreen\nkey Escape\nclick Save\nclick Page10\nwait 0.1\nscreen\n", dir);
		string[] screens = Screens(output);

		Assert.Contains("text SaveLoadCanvas(Clone)/TitleSave: SAVE GAME", screens[0]);
		Assert.DoesNotContain("TitleLoad", screens[0]);
		// A fresh data folder has no saves, so all eight slots on the page show Empty.
		Assert.Equal(8, screens[0].Split('\n').Count(l => l.StartsWith("text SaveLoadCanvas(Clone)/Content/SaveLoadButton(Clone)") && l.EndsWith("/None: Empty")));
		// Alpha 0.4 marks a page arrow that cannot move further, and alpha 1 marks one that can.
		Assert.Contains("image SaveLoadCanvas(Clone)/Previous sprite=none alpha=0.4", screens[0]);
		Assert.Contains("image SaveLoadCanvas(Clone)/Next sprite=none alpha=1", screens[0]);
		// Previous on page 1 and Next on page 10 stay put.
		Assert.Contains("image SaveLoadCanvas(Clone)/Pages/Page1 ", screens[0]);
		foreach (string screen in new[] { screens[1], screens[2] })
		{
			Assert.Contains("image SaveLoadCanvas(Clone)/Pages/Page10 ", screen);
			Assert.Contains("image SaveLoadCanvas(Clone)/Previous sprite=none alpha=1", screen);
			Assert.Contains("image SaveLoadCanvas(Clone)/Next sprite=none alpha=0.4", screen);
		}
		Assert.Contains("image SaveLoadCanvas(Clone)/Pages/Page9 ", screens[3]);

		// The last slot of page 10 is slot 79; saving closes the menu for the screenshot.
		Assert.Contains("analytics: Save {79: }", output);
		Assert.DoesNotContain("SaveLoadCanvas", screens[4]);
		Assert.DoesNotContain("SideBarCanvas", screens[4]);
		// The save file is named by slot number inside the data folder's State folder.
		Assert.True(File.Exists(Path.Combine(dir, "State", "game_state79")));
		string slot = "SaveLoadCanvas(Clone)/Content/SaveLoadButton(Clone)[8]";
		Assert.Contains("image " + slot + " sprite=SlotSaved alpha=1", screens[5]);
		Assert.Contains("text " + slot + "/Title: The Invitation", screens[5]);
		Assert.Matches("text " + Regex.Escape(slot) + @"/Date: .*\d\d:\d\d:\d\d", screens[5]);
		// The screenshot was written and found: an image, not "none".
		Assert.Matches(Regex.Escape("image " + slot + "/ScreenShot sprite=") + "[^n]", screens[5]);
		Assert.DoesNotContain(slot + "/None", screens[5]);
	}

	[Fact]
	public void SaveOntoAUsedSlotAsksFirstAndOnlyYesOverwritesIt()
	{
		string dir = PlayerRun.NewDataDir();
		// The first run saves in slot [1] at the first line and advances one line. It then tries
		// slot [1] again and cancels the overwrite question.
		string[] asked = Screens(PlayerRun.Run(NewGame + "key Escape\nclick Save\nclick SaveLoadButton(Clone)[1]\nwait 0.1\n"
			+ "click ClickArea\nwait 3\nkey Escape\nclick Save\nclick SaveLoadButton(Clone)[1]\nwait 0.1\nscreen\nclick Cancel\nwait 0.1\nscreen\n", dir));
		Assert.Contains("text ConfirmationCanvas(Clone)/Panel/Question: Are you sure you want to overwrite this save file?", asked[0]);
		Assert.DoesNotContain("ConfirmationCanvas", asked[1]);
		Assert.Contains("text SaveLoadCanvas(Clone)/TitleSave: SAVE GAME", asked[1]);

		// The second run uses the same folder. It loads slot [1] (screen 0), advances and
		// overwrites with Yes (1), then loads the slot again (2).
		string output = PlayerRun.Run("wait 2.5\nclick LoadButton\nclick SaveLoadButton(Clone)[1]\nwait 2\nscreen\n"
			+ "click ClickArea\nwait 3\nkey Escape\nclick Save\nclick SaveLoadButton(Clone)[1]\nclick Yes\nwait 0.1\nscreen\n"
			+ "key Escape\nclick Load\nclick SaveLoadButton(Clone)[1]\nwait 2\nscreen\n", dir);
		string[] screens = Screens(output);

		// Cancel kept the first save: loading it shows the first line.
		Assert.Contains("text StoryCanvas/TextBox/Text: Rain drums on the old mansion", screens[0]);
		Assert.DoesNotContain("SaveLoadCanvas", screens[1]);
		// Only the Yes press put the later line into slot [1].
		Assert.Contains("text StoryCanvas/TextBox/Text: A pale light flickers", screens[2]);
	}

	[Fact]
	public void LoadRestoresChapterLineBackgroundCharactersTextPortraitQuestionVariablesAndSound()
	{
		string dir = PlayerRun.NewDataDir();
		// The first run makes three saves. Slot [1] is at chapter 1's first line. Slot [3] is at
		// the open question, reached by skipping, winning the tap challenge with ZPresses and
		// clicking on. Slot [2] is in chapter 2 after the first choice.
		PlayerRun.Run(NewGame + "key Escape\nclick Save\nclick SaveLoadButton(Clone)[1]\nwait 0.1\n"
			+ "click SkipButton\nwait 6\n" + ZPresses + "wait 2\nclick ClickArea\nwait 1\nclick ClickArea\nwait 3.5\n"
			+ "click ClickArea\nwait 1\nclick ClickArea\nwait 1\nclick ClickArea\nwait 1\nclick ClickArea\nwait 1\nclick ClickArea\nwait 1\nclick ClickArea\nwait 1\n"
			+ "key Escape\nclick Save\nclick SaveLoadButton(Clone)[3]\nwait 0.1\nclick Choice(Clone)[1]\nwait 3\n"
			+ "key Escape\nclick Save\nclick SaveLoadButton(Clone)[2]\nwait 0.1\n", dir);
		// The second run loads [2] (screens 0 and 1, one click apart), then [3] (2) and [1] (3)
		// through the side menu.
		string output = PlayerRun.Run("wait 2.5\nclick LoadButton\nclick SaveLoadButton(Clone)[2]\nwait 2\nscreen\nclick ClickArea\nwait 2\nscreen\n"
			+ "key Escape\nclick Load\nclick SaveLoadButton(Clone)[3]\nwait 2\nscreen\nkey Escape\nclick Load\nclick SaveLoadButton(Clone)[1]\nwait 2\nscreen\n", dir);
		string[] screens = Screens(output);

		// Chapter 2 after the choice: background, both characters, speaker, portrait, text and BGM.
		Assert.Contains("scene: VNScene", From(output, "click SaveLoadButton(Clone)[2]"));
		foreach (string line in new[] { "sprite Attic(Clone) sprite=Attic alpha=1", "spine Rebecca(Clone) anim=", "spine Ashton(Clone) anim=",
			"text StoryCanvas/TextBox/NameTag: REBECCA", "image StoryCanvas/TextBox/Portrait sprite=Pale alpha=1",
			"text StoryCanvas/TextBox/Text: Then sit with me. My story begins with a letter, just like yours.", "audio Service clip=GhostTheme volume=0.75 loop" })
			Assert.Contains(line, screens[0]);
		// The next line is the one saved, and the choice's variable (trust=2) picks the branch.
		Assert.Contains("text StoryCanvas/TextBox/Text: You may call me Becca.", screens[1]);

		// From the side menu: the open question comes back with its choices.
		Assert.Contains("text StoryCanvas/TextBox/Text: Will you stay and listen to the ghosts?", screens[2]);
		Assert.Contains("button QuestionCanvas(Clone)/Choices/Choice(Clone)[1]", screens[2]);
		Assert.Contains("text QuestionCanvas(Clone)/Choices/Choice(Clone)[2]/Text: Run down the stairs", screens[2]);

		// Chapter 1's first line, with its BGM and looping rain, and no question left over.
		Assert.Contains("text StoryCanvas/TextBox/Text: Rain drums on the old mansion at the end of Hollow Lane.", screens[3]);
		Assert.Contains("sprite Mansion(Clone) sprite=Mansion alpha=1", screens[3]);
		Assert.Contains("audio Service clip=MansionTheme volume=0.75 loop", screens[3]);
		Assert.Contains("audio Service clip=RainLoop volume=0.75 loop", screens[3]);
		// Loading slot [1] must close the question popup left open by slot [3] and stop chapter
		// 2's music.
		Assert.DoesNotContain("QuestionCanvas", screens[3]);
		Assert.DoesNotContain("GhostTheme", screens[3]);
	}

	[Fact]
	public void LoadOfASlotWithNoFileIsRefusedAndNothingChanges()
	{
		// A fresh folder has no saves, so slot [4] is empty both in the start screen's Load panel
		// and in the side menu's.
		string output = PlayerRun.Run("wait 2.5\nclick LoadButton\nclick SaveLoadButton(Clone)[4]\nwait 1\nscreen\nclick Close\nwait 0.1\nscreen\n"
			+ "click StartButton\nwait 7\nkey Escape\nclick Load\nclick SaveLoadButton(Clone)[4]\nwait 1\nscreen\n");
		string[] screens = Screens(output);

		// The analytics event still fires, with the zero-based number 3 for button [4].
		Assert.Contains("analytics: Load {3: }", output);
		// Only the Start click enters the story, so exactly one VNScene line appears and the empty
		// loads change no scene.
		Assert.Single(output.Split('\n'), l => l.StartsWith("scene: VNScene"));
		Assert.Contains("text SaveLoadCanvas(Clone)/TitleLoad: LOAD GAME", screens[0]);
		// While the Load panel is open, the start menu's buttons are reported as disabled.
		Assert.Contains("button MenuCanvas/StartButton disabled", screens[0]);
		Assert.Contains("button MenuCanvas/StartButton\n", screens[1]);
		Assert.DoesNotContain("disabled", screens[1]);
		Assert.Contains("text SaveLoadCanvas(Clone)/TitleLoad: LOAD GAME", screens[2]);
		Assert.Contains("text StoryCanvas/TextBox/Text: Rain drums on the old mansion", screens[2]);
	}

	[Fact]
	public void BacklogListsTheChapterLinesWithTagsAndClosesByButtonEscapeOrRightClick()
	{
		// Five clicks with waits move through the first lines so the backlog has entries. The
		// backlog is then closed by Close, by Escape and by right click in turn.
		string output = PlayerRun.Run(NewGame
			+ "click ClickArea\nwait 1.5\nclick ClickArea\nwait 1.5\nclick ClickArea\nwait 1.5\nclick ClickArea\nwait 1.5\nclick ClickArea\nwait 3\n"
			+ "click BacklogButton\nwait 0.1\nscreen\nclick Close\nwait 0.1\nscreen\nclick BacklogButton\nwait 0.1\nkey Escape\nwait 0.1\nscreen\n"
			+ "click BacklogButton\nwait 0.1\nmouse 1\nwait 0.1\nscreen\n");
		string[] screens = Screens(output);
		string entry = "text BacklogCanvas(Clone)/Panel/BacklogText(Clone)";

		// Each word keeps its trailing space, speaker lines take the form "Name : text", and
		// rich-text tags are kept.
		Assert.Contains(entry + "[1]: Rain drums on the old mansion at the end of Hollow Lane. \n", screens[0]);
		Assert.Contains(entry + "[3]: Isabella : Aunt Rose said this house has been <b>empty </b>for years. \n", screens[0]);
		Assert.Contains(entry + "[4]: Rose : Empty houses are the <b><i>best </i></b>kind, Isabella. \n", screens[0]);
		// Only the numbered clones show text; no object named plain BacklogText does.
		Assert.DoesNotContain("BacklogText:", screens[0]);
		// Escape and right click close it and do not open the side menu.
		foreach (string screen in screens.Skip(1))
		{
			Assert.DoesNotContain("BacklogCanvas", screen);
			Assert.DoesNotContain("SideBarCanvas", screen);
		}
	}

	[Fact]
	public void OptionsShowTheSavedSettingsPreviewVolumesAndSaveStoresThemForTheTypewriter()
	{
		string dir = PlayerRun.NewDataDir();
		// Screens: 0 opened, 1 after the BGM slider move, 2 after Save, 3 reopened, 4 after
		// Default, 5 in the story.
		string output = PlayerRun.Run("wait 2.5\nclick OptionsButton\nwait 0.1\nscreen\nslider BGMVolume 0.2\nscreen\n"
			+ "slider TextSpeed 0\nslider SoundVolume 0.5\nclick Windowed\nclick Save\nwait 0.1\nscreen\nclick OptionsButton\nwait 0.1\nscreen\n"
			+ "click Default\nscreen\nclick Close\nclick StartButton\nwait 7\nscreen\n", dir);
		string[] screens = Screens(output);
		string panel = "OptionsCanvas(Clone)/Panel/";

		// These are the values on a fresh folder: text speed 0.9, music 0.75, full screen.
		Assert.Contains("slider " + panel + "TextSpeed value=0.9", screens[0]);
		Assert.Contains("slider " + panel + "BGMVolume value=0.75", screens[0]);
		Assert.Contains("toggle " + panel + "FullScreen on", screens[0]);
		// Moving the slider changes the menu theme's volume at once, before Save.
		Assert.Contains("audio Service clip=LetterMainTheme volume=0.2 loop", screens[1]);
		Assert.DoesNotContain("OptionsCanvas", screens[2]);
		// The trailing newline makes value=0 exact rather than a prefix of 0.x.
		Assert.Contains("slider " + panel + "TextSpeed value=0\n", screens[3]);
		Assert.Contains("slider " + panel + "BGMVolume value=0.2", screens[3]);
		Assert.Contains("slider " + panel + "SoundVolume value=0.5", screens[3]);
		Assert.Contains("toggle " + panel + "Windowed on", screens[3]);
		// Default only resets the panel. The file read below still holds the saved values, because
		// Close follows without Save.
		Assert.Contains("slider " + panel + "TextSpeed value=0.9", screens[4]);
		Assert.Contains("slider " + panel + "BGMVolume value=0.75", screens[4]);
		Assert.Contains("toggle " + panel + "FullScreen off", screens[4]);

		// The slowest speed (TextSpeedValue 1.2) types the first line only part way in the time
		// the default speed finishes it.
		Assert.Contains("text StoryCanvas/TextBox/Text: Rain drums", screens[5]);
		Assert.DoesNotContain("Hollow Lane", screens[5]);
		// PlayerPrefs are stored in the data folder as key, tab, value lines.
		string prefs = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt"));
		Assert.Contains("TextSpeedValue\t1.2", prefs);
		Assert.Contains("BGMVolume\t0.2", prefs);
	}

	[Fact]
	public void OptionsCloseAndEscapeRestoreTheSavedVolumes()
	{
		// A change is previewed and then dropped twice, once by Close and once by Escape. The last
		// screen shows the slider reloaded at the saved 0.75.
		string output = PlayerRun.Run("wait 2.5\nclick OptionsButton\nwait 0.1\nslider BGMVolume 0.3\nclick Close\nwait 0.1\nscreen\n"
			+ "click OptionsButton\nwait 0.1\nslider BGMVolume 0.1\nkey Escape\nwait 0.1\nscreen\nclick OptionsButton\nwait 0.1\nscreen\n");
		string[] screens = Screens(output);

		Assert.Contains("audio Service clip=LetterMainTheme volume=0.75 loop", screens[0]);
		Assert.Contains("audio Service clip=LetterMainTheme volume=0.75 loop", screens[1]);
		Assert.DoesNotContain("OptionsCanvas", screens[1]);
		Assert.Contains("slider OptionsCanvas(Clone)/Panel/BGMVolume value=0.75", screens[2]);
	}

	[Fact]
	public void CreditsOpenFromTheStartScreenAndClose()
	{
		// The Start click while the credits are open is refused, so the run stays on the start
		// screen.
		string output = PlayerRun.Run("wait 2.5\nclick CreditsButton\nwait 0.1\nscreen\nclick StartButton\nclick Close\nwait 0.1\nscreen\n");
		string[] screens = Screens(output);

		Assert.Contains("text CreditsCanvas(Clone)/Title: CREDITS", screens[0]);
		Assert.Contains("click refused: MenuCanvas/StartButton is covered by CreditsCanvas(Clone)", output);
		Assert.DoesNotContain("CreditsCanvas", screens[1]);
		Assert.Contains("button MenuCanvas/StartButton\n", screens[1]);
	}

	[Fact]
	public void TapChallengeSetsItsVariableAndGameOverContinuesFromTheCheckpointOrQuits()
	{
		// In the won run, Escape is pressed at the challenge (screen 0), then eight Z presses fill
		// the bar (1).
		string won = PlayerRun.Run(ToTapChallenge + "key Escape\nscreen\n" + ZPresses + "wait 3\nscreen\n");
		string[] screens = Screens(won);
		// No side menu over the challenge.
		Assert.DoesNotContain("SideBarCanvas", screens[0]);
		Assert.Contains("image QuicktimeEventOne(Clone)/ProgressBar sprite=ProgressBar alpha=1", screens[0]);
		Assert.Contains("text QuicktimeEventOne(Clone)/Instruction: Press Z as fast as you can!", screens[0]);
		// Single checks that the result is reported exactly once.
		Assert.Single(won.Split('\n'), l => l == "analytics: quicktime end result {result: Successful}");
		// hatchOpen = 1 skips the game over.
		Assert.Contains("text StoryCanvas/TextBox/Text: The hatch bursts open", screens[1]);
		Assert.DoesNotContain("QuicktimeEventOne", screens[1]);
		Assert.DoesNotContain("GameOver", screens[1]);

		// In the lost run, one Z press and six seconds fail the challenge (screen 0). Escape, then
		// Quit followed by Cancel, leave the game over up (1), and Continue returns to the
		// checkpoint (2).
		string lost = PlayerRun.Run(ToTapChallenge + "key Z\nwait 6\nscreen\nkey Escape\nwait 0.1\nclick Quit\nclick Cancel\nwait 0.1\nscreen\n"
			+ "click Continue\nwait 1.5\nscreen\n");
		screens = Screens(lost);
		Assert.Contains("analytics: quicktime end result {result: Failed}", lost);
		Assert.Contains("text GameOverCanvas(Clone)/Title: GAME OVER", screens[0]);
		Assert.DoesNotContain("SideBarCanvas", screens[1]);
		Assert.Contains("button GameOverCanvas(Clone)/Continue", screens[1]);
		Assert.DoesNotContain("ConfirmationCanvas", screens[1]);
		Assert.Contains("scene: VNScene", From(lost, "click Continue"));
		// The checkpoint brings back the attic line and the attic music from before the challenge.
		Assert.Contains("text StoryCanvas/TextBox/Text: Something is limping across the attic floor...", screens[2]);
		Assert.Contains("audio Service clip=AtticBGM volume=0.75 loop", screens[2]);
		Assert.DoesNotContain("GameOver", screens[2]);

		// In the quit run no keys are pressed, so the challenge fails, and Quit confirmed by Yes
		// goes to the start scene.
		string quit = PlayerRun.Run(ToTapChallenge + "wait 6\nclick Quit\nclick Yes\nwait 3\nscreen\n");
		Assert.Contains("analytics: quicktimefailedchoice {Quit: }", quit);
		Assert.Contains("scene: StartScene", From(quit, "click Yes"));
		Assert.Contains("button MenuCanvas/StartButton\n", Screens(quit)[0]);
	}

	[Fact]
	public void PopupsStackAndCloseInOrder()
	{
		// The order is: side menu, the Quit question over it with Resume refused (screen 0),
		// Cancel (1), the Backlog over the menu with Resume refused and then Close (2), Resume
		// (3), then a click on the story.
		string output = PlayerRun.Run(NewGame + "click MenuButton\nwait 0.1\nclick Quit\nwait 0.1\nclick Resume\nscreen\nclick Cancel\nwait 0.1\nscreen\n"
			+ "click Backlog\nwait 0.1\nclick Resume\nclick Close\nwait 0.1\nscreen\nclick Resume\nwait 0.1\nscreen\nclick ClickArea\n");
		string[] screens = Screens(output);

		Assert.Contains("click refused: SideBarCanvas(Clone)/Panel/Resume is covered by ConfirmationCanvas(Clone)", output);
		Assert.Contains("SideBarCanvas(Clone)/Panel/Resume", screens[0]);
		Assert.Contains("ConfirmationCanvas(Clone)", screens[0]);
		Assert.DoesNotContain("ConfirmationCanvas", screens[1]);
		Assert.Contains("button SideBarCanvas(Clone)/Panel/Resume", screens[1]);
		Assert.Contains("click refused: SideBarCanvas(Clone)/Panel/Resume is covered by BacklogCanvas(Clone)", output);
		Assert.DoesNotContain("BacklogCanvas", screens[2]);
		Assert.Contains("button SideBarCanvas(Clone)/Panel/Resume", screens[2]);
		Assert.DoesNotContain("SideBarCanvas", screens[3]);
		// Once every popup is closed, the story area takes clicks again.
		Assert.DoesNotContain("click refused", From(output, "click ClickArea"));
	}
}
