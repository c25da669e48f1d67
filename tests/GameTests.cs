/*
 * Drives the running game from outside with xUnit: it starts _SmallBasicProgram._Main once and
 * reads the program's private static fields by reflection. It moves shapes through Shapes, and it
 * reads window titles and message boxes on the game's UI thread. Helpers such as Play and Crashes
 * bring the one shared game to a known state before a test acts. Eventually polls until an
 * expected string appears. Each assertion compares strings built from shape positions, titles and
 * message text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;
using Xunit;

// The game runs once for the whole run, as the program starts it; each test brings it to the state it needs.
public class GameTests
{
	/// <summary>
	/// A snapshot taken before any test runs, because the tests move the ship and change levels in
	/// no fixed order.
	/// </summary>
	private static readonly string atStart;

	static GameTests()
	{
		// A background thread, so the game's endless loop does not keep the test process alive.
		new Thread(_SmallBasicProgram._Main) { IsBackground = true }.Start();
		// Windows Forms starts up on the game's own UI thread: the test touches no form before the level is laid out.
		SpinWait.SpinUntil(() => Field("box1") != "", 30000);
		// Keeps only the text before the first comma of the opening message, which
		// StartLaysOutLevelOne expects to be Здравейте.
		string intro = Text(Message("ЖЕСТОКИЯТ КОСМОС")).Split(',')[0];
		atStart = $"{Window.ClientSize.Width}x{Window.ClientSize.Height} {Window.Text} ship {Place("box")} galaxy {Place("portal")} dock {Place("box1")} {intro}";
	}

	[Fact]
	public void StartLaysOutLevelOne()
	{
		Assert.Equal("1366x768 ЖЕСТОКИЯТ КОСМОС  Ниво 1 ship 100,200 galaxy 1010,600 dock 1250,600 Здравейте", atStart);
	}

	[Fact]
	public void ShipFollowsMouseOnlyFromInsideIt()
	{
		Play();
		Mouse(110, 665);
		// The ship sits 25 pixels up and left of the cursor: 110 − 25 = 85 and 665 − 25 = 640.
		Eventually("85,640", () => Place("box"));
		// The cursor now lies well to the right of the ship, so for 300 ms the ship must stay
		// where it is.
		Mouse(300, 660);
		Thread.Sleep(300);
		Assert.Equal("85,640", Place("box"));
	}

	[Fact]
	public void MeteorCrashLaysLevelOutAgain()
	{
		// Each try puts the ship 10 pixels above the meteor's current a_1y, using Primitive
		// subtraction.
		Crashes(() => Ship(100, Field("a_1y") - 10));
	}

	[Fact]
	public void WallCrashLaysLevelOutAgain()
	{
		// Each of the two spots must end in its own crash and a fresh layout of the same level.
		Crashes(() => Ship(630, 610));
		Crashes(() => Ship(450, 680));
	}

	[Fact]
	public void GalaxyOpensPassagesUntilCountdownRunsOut()
	{
		Play();
		string before = Window.Text;
		Ship(1020, 610);
		SpinWait.SpinUntil(() => Window.Text != before, 5000);
		// The countdown starts at 19 − 5 × level, for example 14 on level 1 and 9 on level 2.
		Assert.Equal($"ОТВОРЕНИ ПОТОЦИ още: {19 - 5 * Number("nivo")} СЕКУНДИ! ПО- БЪРЗО!!!", Window.Text);
		Ship(100, 650);
		// The open layout comes first. After the countdown the closed one follows, whose fourth
		// entry, wallz 4 at 650,80, is the layout Play waits for.
		Eventually("380,150 220,1 550,150 650,150 1200,1 1200,500", Passages);
		Eventually("380,200 400,70 550,150 650,80 1200,150 1100,500", Passages);
	}

	[Fact]
	public void CountdownAfterCrashGoesDownOneASecond()
	{
		// A crash comes first, so the countdown is checked on a level that has been laid out
		// again.
		Crashes(() => Ship(630, 610));
		Play();
		Ship(1020, 610);
		SpinWait.SpinUntil(() => Window.Text.StartsWith("ОТВОРЕНИ"), 5000);
		Ship(100, 650);
		int before = Number("cd");
		Thread.Sleep(2000);
		// Two seconds should take one to three off cd, which leaves room for timing jitter.
		Assert.InRange(before - Number("cd"), 1, 3);
	}

	[Fact]
	public void DockingAsksForNextLevel()
	{
		Play();
		int level = Number("nivo");
		var console = new StringWriter();
		// The console is swapped before docking, so the prompts are captured and the answers x and
		// then Y are read.
		Console.SetOut(console);
		Console.SetIn(new StringReader("x\nY\n"));
		Ship(1260, 610);
		Form message = Message("Браво!!!");
		using (var final = new Bitmap(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "final.jpg")))
		using (var screen = new Bitmap(1, 1))
		{
			// Needs the window visible on screen, since one pixel at client point 10,10 is copied
			// from the display.
			Graphics.FromImage(screen).CopyFromScreen(Window.PointToScreen(new Point(10, 10)), Point.Empty, screen.Size);
			Color expected = final.GetPixel(0, 0), shown = screen.GetPixel(0, 0);
			// The summed RGB difference from the top-left pixel of final.jpg may be at most 12,
			// which leaves room for small colour shifts.
			Assert.InRange(System.Math.Abs(expected.R - shown.R) + System.Math.Abs(expected.G - shown.G) + System.Math.Abs(expected.B - shown.B), 0, 12);
		}
		Assert.Equal("Извънземното човече се прибра вкъщи! :)", Text(message));
		Close(message);
		Close(Message("Браво!!!"));
		Message("ЖЕСТОКИЯТ КОСМОС");
		string prompt = "Желаете ли още една игра на следващото ниво? Y/N ";
		// The ship stays docked after "x", so it lands again and that landing counts a level too.
		Assert.Equal($"{prompt}{prompt}ЖЕСТОКИЯТ КОСМОС  Ниво {level + 2}", console + Window.Text);
	}

	/// <summary>
	/// The game window, taken to be the first form opened in the process.
	/// </summary>
	private static Form Window => Application.OpenForms[0];

	/// <summary>
	/// A name that is not declared makes GetField return null, and this line then throws. A field
	/// that was never set reads as an empty string.
	/// </summary>
	private static Primitive Field(string name) => (Primitive)typeof(_SmallBasicProgram).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

	/// <summary>
	/// Throws for text that is not a whole number, including an unset field's empty string.
	/// </summary>
	private static int Number(string name) => int.Parse(Field(name).ToString());

	private static void Ship(Primitive x, Primitive y) => Shapes.Move(Field("box"), x, y);

	/// <summary>
	/// Sets the system cursor on the UI thread, turning a client point such as 110,665 into screen
	/// coordinates.
	/// </summary>
	private static void Mouse(int x, int y) => Window.Invoke((MethodInvoker)(() => Cursor.Position = Window.PointToScreen(new Point(x, y))));

	/// <summary>
	/// Index 0 treats the field itself as a shape name, and any other index looks the name up in
	/// the field's array. Shapes.GetLeft and GetTop give 0 for an unknown name, so it reads as 0,0.
	/// </summary>
	private static string Place(string field, int index = 0)
	{
		Primitive shape = index == 0 ? Field(field) : Primitive.GetArrayValue(Field(field), index);
		return $"{Shapes.GetLeft(shape)},{Shapes.GetTop(shape)}";
	}

	/// <summary>
	/// Six walls in a fixed order, which GalaxyOpensPassagesUntilCountdownRunsOut compares with an
	/// open layout and a closed one.
	/// </summary>
	private static string Passages() => string.Join(" ", Place("wallz", 2), Place("wallzz", 1), Place("wallz", 5), Place("wallz", 4), Place("wallz", 10), Place("wallzz", 7));

	private static void Eventually(string expected, Func<string> actual)
	{
		// Counts only sleep time, so the limit is about 1500 polls of 20 ms, and longer in wall
		// time if actual() is slow.
		for (int waited = 0; waited < 30000 && actual() != expected; waited += 20)
		{
			Thread.Sleep(20);
		}
		// Checks once more, so a timeout fails with the last actual value shown.
		Assert.Equal(expected, actual());
	}

	/// <summary>
	/// Runs on the UI thread. Skip(1) leaves out the game window, and only a visible form with
	/// exactly this title counts, otherwise null.
	/// </summary>
	private static Form Find(string title) => (Form)Window.Invoke((Func<Form>)(() => Application.OpenForms.Cast<Form>().Skip(1).FirstOrDefault(form => form.Visible && form.Text == title)));

	private static Form Message(string title)
	{
		Eventually(title, () => Find(title)?.Text);
		return Find(title);
	}

	/// <summary>
	/// Takes the message body from the dialog's private msgbox_text field, so it depends on the
	/// Windows Forms implementation in use having that field.
	/// </summary>
	private static string Text(Form message) => (string)message.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(message);

	private static void Close(Form message)
	{
		// Close runs on the dialog's own thread, and the wait then holds until no visible form
		// with that title remains.
		message.Invoke((MethodInvoker)message.Close);
		Eventually(null, () => Find(message.Text)?.Text);
	}

	// Closes the level's opening message, takes the ship out of the meteors' reach and waits for the walls' closed layout.
	private static void Play()
	{
		Form intro = Find("ЖЕСТОКИЯТ КОСМОС");
		if (intro != null)
		{
			Close(intro);
		}
		Ship(100, 650);
		// wallz 4 at 650,80 marks the closed layout.
		Eventually("650,80", () => Place("wallz", 4));
	}

	// Places the ship as it says until it crashes, then checks that the same level is laid out again.
	private static void Crashes(Action place)
	{
		Play();
		string level = $"ЖЕСТОКИЯТ КОСМОС  Ниво {Field("nivo")}";
		Form message;
		// Places the ship again every 20 ms and fails after 501 tries, about ten seconds.
		for (int tries = 0; (message = Find("ОПА")) == null; tries++)
		{
			Assert.InRange(tries, 0, 500);
			place();
			Thread.Sleep(20);
		}
		// While the crash message is up, the ship reads as 0,0.
		Assert.Equal("Не така!!! 0,0", Text(message) + " " + Place("box"));
		Close(message);
		Message("ЖЕСТОКИЯТ КОСМОС");
		// After the intro, the title names the same level and the ship is back at 100,200.
		Assert.Equal(level + " ship 100,200", Window.Text + " ship " + Place("box"));
	}
}
