using System.IO;
using System.Linq;
using Xunit;
using static PlayerRun;

/// <summary>
/// The start screen and the story (issue 5), played through Player as a player would: clicks, keys and
/// waits in, what the screen, the speakers and the scene loads show out.
/// </summary>
public class StoryTests
{

	[Fact]
	public void StartScreenShowsTheMenuAfterTheSplashAndEscapeOrRightClickClosesPopups()
	{
		string dir = PlayerRun.NewDataDir();
		string output = PlayerRun.Run("screen\nwait 3\nhover StartButton\nscreen\nleave StartButton\nclick LoadButton\nhover LoadButton\nscreen\nkey Escape\nscreen\n"
			+ "click LoadButton\nmouse 1\nscreen\nclick ExitButton\nscreen\n", dir);
		string[] screens = Screens(output);

		Assert.Contains("image SplashScreenCanvas(Clone)/Splash sprite=Splash alpha=1", screens[0]);
		Assert.DoesNotContain("StartButton", screens[0]);
		Assert.DoesNotContain("SplashScreenCanvas", screens[1]);
		foreach (string name in new[] { "Start", "Load", "Options", "Gallery", "Credits", "Exit" })
			Assert.Contains("button MenuCanvas/" + name + "Button\n", screens[1]);
		Assert.Contains("audio Service clip=LetterMainTheme volume=0.75 loop", screens[1]);
		Assert.Contains("spine Chandelier anim=Chadelier alpha=1", screens[1]);

		// A hovered button shows its highlight; its sound plays only while the button is enabled.
		Assert.Contains("image MenuCanvas/StartButton sprite=none alpha=1", screens[1]);
		Assert.Contains("sound play MouseHoverButton", From(output, "hover StartButton").Split("\n> ")[0]);
		Assert.DoesNotContain("image MenuCanvas/StartButton", screens[2]);
		Assert.Contains("image MenuCanvas/LoadButton sprite=none alpha=1", screens[2]);
		Assert.DoesNotContain("MouseHoverButton", From(output, "hover LoadButton").Split("\n> ")[0]);

		Assert.Contains("SaveLoadCanvas(Clone)", screens[2]);
		Assert.Contains("button MenuCanvas/StartButton disabled", screens[2]);
		foreach (string screen in new[] { screens[3], screens[4] })
		{
			Assert.DoesNotContain("SaveLoadCanvas", screen);
			Assert.DoesNotContain("disabled", screen);
		}

		// Exit quits: the last screen command is never read.
		Assert.Equal(5, screens.Length);
		Assert.EndsWith("quit\n", output.Replace("\r", ""));

		using (FileStream db = File.OpenRead(Path.Combine(dir, "LocalizedText.db")))
		{
			byte[] header = new byte[15];
			db.Read(header, 0, header.Length);
			Assert.Equal("SQLite format 3", System.Text.Encoding.ASCII.GetString(header));
		}
		string prefs = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt"));
		foreach (string pref in new[] { "TextSpeed\t0.9", "TextSpeedValue\t0.12", "BGMVolume\t0.75", "SoundVolume\t0.75" })
			Assert.Contains(pref, prefs);
	}

	[Fact]
	public void NewGamePlaysTheGhostIntroTheFirstTimeThenOpensChapterOneWithItsTitle()
	{
		string dir = PlayerRun.NewDataDir();
		string output = PlayerRun.Run("wait 3\nclick StartButton\nscreen\nwait 2.5\nscreen\n", dir);
		string[] screens = Screens(output);

		Assert.Contains("screen: StartScene", screens[0]);
		Assert.Contains("spine MainMenuBG anim=Idle track2=Ghost 2 alpha=1", screens[0]);
		string intro = From(output, "wait 2.5");
		Assert.True(intro.IndexOf("sound play GhostFlapOnWindow") < intro.IndexOf("scene: VNScene"), intro);
		Assert.Contains("sound play MansionTheme volume=0.75 loop", intro);
		Assert.Contains("text TitleTransitionCanvas(Clone)/Title: Chapter 1 - The Invitation", screens[1]);
		Assert.Contains("sprite Mansion(Clone) sprite=Mansion alpha=1", screens[1]);
		Assert.Contains("NewGameCount", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")));

		// Later games mostly skip the intro (one in ten still plays it, which ends within the wait).
		string again = PlayerRun.Run("wait 3\nclick StartButton\nwait 2.5\nscreen\n", dir);
		Assert.Contains("screen: VNScene", Screens(again)[0]);
		Assert.Contains("sound play MansionTheme volume=0.75 loop", again);
	}

	/// <summary>
	/// Chapter 1 into chapter 2 and on to the end of the demo, checking each item kind where it shows. It also
	/// holds three mended faults: screen fades ran twice as fast as asked; the chained transitions after the
	/// hallway line (bgmove, bgscale, wait, a playsound that waits for its clip) stalled after the first; and
	/// after the game over's Continue (a loaded game) gotochapter opened chapter 2 with no title, music or line.
	/// </summary>
	[Fact]
	public void StoryPlaysEveryItemKindFromChapterOneToTheEndOfTheDemo()
	{
		string dir = PlayerRun.NewDataDir();
		string output = PlayerRun.Run("wait 3\nclick StartButton\nwait 3\nscreen\n"
			+ "wait 2.5\nscreen\nclick ClickArea\nscreen\n"
			+ "click ClickArea\nwait 0.5\nscreen\nwait 5\n"
			+ "click ClickArea\nwait 5\nscreen\n"
			+ "click ClickArea\nwait 5\nscreen\n"
			+ "click ClickArea\nwait 5\nscreen\n"
			+ "click ClickArea\nwait 6\n"
			+ "click ClickArea\nwait 0.3\nscreen\nwait 0.3\nscreen\nwait 5\nscreen\n"
			+ "click ClickArea\nwait 10\nscreen\n"
			+ "click ClickArea\nwait 5\nscreen\n"
			+ "click ClickArea\nwait 5\nclick ClickArea\nwait 6\nscreen\n"
			+ "click Continue\nwait 2\nscreen\nclick ClickArea\nwait 5\nclick ClickArea\nwait 0.5\n" + ZPresses + "wait 5\nscreen\n"
			+ "click ClickArea\nwait 3.5\nscreen\nwait 5\n"
			+ "click ClickArea\nwait 5\nclick ClickArea\nwait 5\nclick Choice(Clone)[2]\nwait 5\nscreen\n"
			+ "click ClickArea\nwait 5\nscreen\n"
			+ "click ClickArea\nwait 2\nscreen\nclick EndDemoButton\nwait 3\nclick StartButton\nwait 3\n", dir);
		string[] s = Screens(output);
		const string text = "text StoryCanvas/TextBox/Text: ";

		// Title, then the first line types out letter by letter; a click shows it whole.
		Assert.Contains("text TitleTransitionCanvas(Clone)/Title: Chapter 1 - The Invitation", s[0]);
		Assert.Contains("audio Service clip=RainLoop volume=0.75 loop", s[1]);
		Assert.Contains(text + "Rain drums on the old ma\n", s[1]);
		Assert.Contains(text + "Rain drums on the old mansion at the end of Hollow Lane. \n", s[2]);
		// bgaction on the mansion flashes its ghost light.
		Assert.Matches("sprite Mansion\\(Clone\\)/GhostLight sprite=GhostLight alpha=0\\.[1-9]", s[3]);
		// charadd, portraitchange, name tag and [b].
		Assert.Contains("spine Isabella(Clone) anim=Idle alpha=1", s[4]);
		Assert.Contains("image StoryCanvas/TextBox/Portrait sprite=Worried alpha=1", s[4]);
		Assert.Contains("text StoryCanvas/TextBox/NameTag: ISABELLA", s[4]);
		Assert.Contains(text + "Aunt Rose said this house has been <b>empty </b>for years. \n", s[4]);
		// charemote: Rose giggles (her sound), then her animation's event turns it into a smile.
		Assert.Contains("sound play Giggle volume=0.75 once", output);
		Assert.Contains("spine Rose(Clone) anim=Idle-Smile alpha=1", s[5]);
		Assert.DoesNotContain("Portrait", s[5]);
		// playsound and a camera shake that holds the story until it ends.
		Assert.Contains("sound play DoorCreak volume=0.75 once", output);
		Assert.Contains(text + "The front door just opened by itself! \n", s[6]);
		// fadein: the screen goes black over its 0.5 s (a fault once made it twice as fast); under it the
		// characters leave, the background and music change.
		Assert.Matches("image FadeOverlay sprite=none alpha=0\\.[3-7]", s[7]);
		Assert.Contains("image FadeOverlay sprite=none alpha=1", s[8]);
		Assert.Contains("sprite Hallway(Clone) sprite=Hallway alpha=1", s[9]);
		Assert.DoesNotContain("FadeOverlay", s[9]);
		Assert.DoesNotContain("spine", s[9]);
		Assert.Contains("audio Service clip=TensionTheme volume=0.75 loop", s[9]);
		Assert.Contains("sound stop RainLoop", output);
		Assert.Contains(text + "Inside, the hallway smells of dust and candle wax. \n", s[9]);
		// One click runs bgmove, bgscale, wait and the thunder through to the next line, which wraps.
		Assert.Contains("sound play Thunder volume=0.75 once", output);
		Assert.Contains(text + "Thunder rolls over the hills, the windows rattle in their frames, and somewhere upstairs a heavy \\ndoor slams shut. \n", s[10]);
		// bgchange with a fade starts the background's own music; bgaction shows the attic's ghost.
		Assert.Contains("audio Service clip=AtticBGM volume=0.75 loop", s[11]);
		Assert.Contains("sprite Attic(Clone)/Ghost sprite=AtticGhost alpha=1", s[11]);
		// checkpoint, quicktime left to time out, gameover; Continue goes back to the checkpoint.
		Assert.True(File.Exists(Path.Combine(dir, "State", "game_state1000")));
		Assert.Contains("analytics: quicktime end result {result: Failed}", output);
		Assert.Contains("text GameOverCanvas(Clone)/Title: GAME OVER", s[12]);
		Assert.Contains(text + "Something is limping across the attic floor...", s[13]);
		// The second try succeeds: the condition's else branch runs its bgaction and line.
		Assert.Contains("analytics: quicktime end result {result: Successful}", output);
		Assert.Contains("sprite Attic(Clone)/GhostSteady sprite=AtticGhostSteady alpha=1", s[14]);
		Assert.Contains(text + "The hatch bursts open, and cold air rushes past you. \n", s[14]);
		// gotochapter: chapter 2's music, then its name item while Rebecca fades in.
		Assert.Contains("sound play GhostTheme volume=0.75 loop", From(output, "wait 3.5"));
		Assert.Contains("text StoryCanvas/TextBox/NameTag: ???", s[15]);
		Assert.Contains("spine Rebecca(Clone)", s[15]);
		// Running from the question takes the else branch, past the nested condition of the first.
		Assert.Contains("analytics: choice {Will you stay and listen to the ghosts?: Run down the stairs}", output);
		Assert.Contains(text + "Another guest who runs away. Perhaps next time. \n", s[16]);
		// The ghost's bgaction chains its animations; [i].
		Assert.Contains("spine Ghost(Clone)/Face anim=mouth-open alpha=1", s[17]);
		Assert.Contains(text + "<i>Come back soon... </i>\n", s[17]);
		// The end of chapter 2 opens the end of the demo, whose button leads to a working start screen.
		Assert.Contains("analytics: end demo {}", output);
		Assert.Contains("text EndDemoCanvas/Message: Thank you for playing the demo!", s[18]);
		string back = From(output, "click EndDemoButton");
		Assert.Contains("scene: StartScene", back);
		Assert.Contains("scene: VNScene", From(back, "click StartButton"));
	}

	/// <summary>
	/// Skip mode carries the story to the quick-time challenge, which stops it; the challenge is won, and skip
	/// mode again races through chapter 2 up to the question, which stops it too.
	/// </summary>
	[Fact]
	public void ChoicesShowWhenTheQuestionEndsAndSetTheVariablesTheConditionsRead()
	{
		string output = PlayerRun.Run("wait 3\nclick StartButton\nwait 6\nclick SkipButton\nwait 6\n" + ZPresses
			+ "wait 3\nclick ClickArea\nwait 3.5\nclick SkipButton\nwait 1\nscreen\nclick Choice(Clone)[1]\nwait 2\nscreen\n"
			+ "click AutoButton\nclick SkipButton\nclick Choice(Clone)[1]\nwait 4\nscreen\n"
			+ "click ClickArea\nwait 5\nscreen\nclick ClickArea\nwait 5\nscreen\n");
		string[] s = Screens(output);
		const string text = "text StoryCanvas/TextBox/Text: ";

		Assert.Contains(text + "Will you stay and l\n", s[0]);
		Assert.DoesNotContain("Choice(Clone)", s[0]);
		Assert.DoesNotContain("SkipHighlight", s[0]);
		Assert.Contains("no active button Choice(Clone)[1]", output);

		Assert.Contains("text QuestionCanvas(Clone)/Choices/Choice(Clone)[1]/Text: Stay and listen", s[1]);
		Assert.Contains("text QuestionCanvas(Clone)/Choices/Choice(Clone)[2]/Text: Run down the stairs", s[1]);
		Assert.Contains("click refused: ButtonCanvas/AutoButton is covered by QuestionCanvas(Clone)/Background", output);
		Assert.Contains("click refused: ButtonCanvas/SkipButton is covered by QuestionCanvas(Clone)/Background", output);

		// courage+1_trust=2: the courage branch, and inside it the trust branch; the else line never shows.
		Assert.Contains("analytics: choice {Will you stay and listen to the ghosts?: Stay and listen}", output);
		Assert.DoesNotContain("QuestionCanvas", s[2]);
		Assert.Contains("spine Rebecca(Clone) anim=Nod alpha=1", s[2]);
		Assert.Contains(text + "Then sit with me. My story begins with a letter, just like yours. \n", s[2]);
		Assert.Contains(text + "You may call me Becca. \n", s[3]);
		Assert.Contains(text + "<i>Come back soon... </i>\n", s[4]);
		Assert.DoesNotContain("Another guest", output);
	}

	[Fact]
	public void AutoModeAdvancesByItselfAndSkipModeRacesAheadUntilAClick()
	{
		string output = PlayerRun.Run("wait 3\nclick StartButton\nwait 7\nclick AutoButton\nscreen\nwait 10\nscreen\n"
			+ "mouse 0\nwait 10\nscreen\nclick SkipButton\nscreen\nwait 2\nscreen\nmouse 0\nwait 10\nscreen\n");
		string[] s = Screens(output);
		const string text = "text StoryCanvas/TextBox/Text: ";

		Assert.Contains("image ButtonCanvas/AutoButton/AutoHighlight sprite=Highlight alpha=1", s[0]);
		Assert.Contains(text + "Rain drums on the old mansion at the end of Hollow Lane. \n", s[0]);
		Assert.Contains(text + "Aunt Rose said this house has been <b>empty </b>for years. \n", s[1]);
		// A click ends auto mode: nothing moves on by itself any more.
		Assert.DoesNotContain("AutoHighlight", s[2]);
		Assert.Contains(text + "Aunt Rose said this house has been <b>empty </b>for years. \n", s[2]);

		// Skip mode silences the music and is far ahead two seconds later.
		Assert.Contains("image ButtonCanvas/SkipButton/SkipHighlight sprite=Highlight alpha=1", s[3]);
		Assert.Contains("sound stop MansionTheme", From(output, "click SkipButton"));
		Assert.Contains("sound stop RainLoop", From(output, "click SkipButton"));
		Assert.Contains(text + "Inside, the hallway smells of dust and candle wax. \n", s[4]);
		Assert.DoesNotContain("audio Service clip=", s[4]);
		// A click ends it, and the music the story reached comes back.
		Assert.Contains("sound play TensionTheme volume=0.75 loop", output.Substring(output.LastIndexOf("> mouse 0")));
		Assert.DoesNotContain("SkipHighlight", s[5]);
		Assert.DoesNotContain("Attic", s[5]);
	}

	/// <summary>
	/// Skip mode keeps advancing while gotochapter fades to the next chapter: the chapter changes once, and
	/// chapter 2 keeps its background and characters.
	/// </summary>
	[Fact]
	public void SkipModeThroughAChapterChangeLoadsTheNextChapterOnce()
	{
		string output = PlayerRun.Run("wait 3\nclick StartButton\nwait 7\nclick SkipButton\nwait 8\n" + ZPresses
			+ "wait 1\nclick SkipButton\nwait 8\nscreen\n");
		string screen = Screens(output)[0];

		Assert.Contains("text StoryCanvas/TextBox/Text: Will you stay and listen to the ghosts?", screen);
		Assert.Contains("sprite Attic(Clone) sprite=Attic alpha=1", screen);
		Assert.Contains("spine Rebecca(Clone) anim=Idle", screen);
	}

	/// <summary>
	/// A line with [b] [i] nested: typed letter by letter the letters go inside the open tags, a click builds
	/// the same rich text at once, and the backlog converts the line the same way.
	/// </summary>
	[Fact]
	public void TagsTypedFinishedAndInTheBacklogGiveTheSameRichText()
	{
		string output = PlayerRun.Run("wait 3\nclick StartButton\nwait 6\nclick ClickArea\nwait 5\nclick ClickArea\nwait 5\n"
			+ "click ClickArea\nwait 5\nclick ClickArea\nwait 1.5\nscreen\nclick ClickArea\nscreen\nclick BacklogButton\nwait 1\nscreen\n");
		string[] s = Screens(output);
		const string line = "Empty houses are the <b><i>best </i></b>kind, Isabella. ";

		Assert.Contains("text StoryCanvas/TextBox/Text: Empty houses are the <b><i>bes</i></b>\n", s[0]);
		Assert.Contains("text StoryCanvas/TextBox/Text: " + line + "\n", s[1]);
		Assert.Contains("text BacklogCanvas(Clone)/Panel/BacklogText(Clone)[4]: Rose : " + line + "\n", s[2]);
		Assert.Contains("text BacklogCanvas(Clone)/Panel/BacklogText(Clone)[3]: Isabella : Aunt Rose said this house has been <b>empty </b>for years. \n", s[2]);
	}

	/// <summary>
	/// A text database in the data folder that is not a database makes the first check throw: the copy is
	/// deleted and taken again from the shipped one, and the start screen comes up as usual.
	/// </summary>
	[Fact]
	public void BrokenTextDatabaseCopyIsReplacedAndTheMenuStillComesUp()
	{
		string dir = PlayerRun.NewDataDir();
		string db = Path.Combine(dir, "LocalizedText.db");
		File.WriteAllText(db, "this is not a database, only a damaged copy of one");

		string output = PlayerRun.Run("wait 3\nscreen\n", dir);

		Assert.Contains("button MenuCanvas/StartButton\n", Screens(output)[0]);
		Assert.Contains("button MenuCanvas/OptionsButton\n", Screens(output)[0]);
		Assert.Equal(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Assets", "StreamingAssets", "LocalizedText.db")), File.ReadAllBytes(db));
	}
}
