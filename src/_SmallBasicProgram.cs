/*
 * Runs a Small Basic maze game where a ship image is dragged by the mouse past asteroid walls to a
 * dock, while two asteroids sweep in from the right. _Main builds each level and then runs a frame
 * loop. Each frame moves the asteroids, recomputes the ship's hitbox and tests it against the
 * dock, the portal, both asteroids and every wall. Touching the portal sets cd and moving animates
 * some walls aside; the timer callback back counts cd down and puts the walls back once it is
 * spent. All state is shared through static fields, and cd is guarded by cd_lock because timer
 * ticks run alongside the loop.
 */
using Microsoft.SmallBasic.Library;

internal sealed class _SmallBasicProgram
{
	private static Primitive x;
	
	private static Primitive path;
	
	/// <summary>
	/// Current level, starting at 1 and raised on each docking; only levels 1 to 3 give the portal
	/// an open time.
	/// </summary>
	private static Primitive nivo;
	
	private static Primitive image;
	
	private static Primitive final;
	
	private static Primitive size;
	
	private static Primitive rocket;
	
	private static Primitive dock;
	
	private static Primitive asteroid;
	
	private static Primitive open;
	
	private static Primitive portal;
	
	private static Primitive box;
	
	private static Primitive box1;
	
	private static Primitive asteroid_vertical;
	
	private static Primitive asteroid_horizontal;
	
	/// <summary>
	/// Seconds the walls stay open; written by the game loop and by back, always under cd_lock
	/// there except on docking.
	/// </summary>
	private static Primitive cd;
	
	private static Primitive z;
	
	private static Primitive wall_thickness;
	
	private static Primitive vertical_length;
	
	/// <summary>
	/// Small Basic array of vertical wall shape names keyed 1 to 10; wallzz holds horizontal walls
	/// keyed 1 to 7.
	/// </summary>
	private static Primitive wallz;
	
	private static Primitive wz_l;
	
	private static Primitive wz_t;
	
	private static Primitive wz_r;
	
	private static Primitive wz_d;
	
	private static Primitive m;
	
	private static Primitive horizontal_length;
	
	private static Primitive wallzz;
	
	private static Primitive wzz_l;
	
	private static Primitive wzz_t;
	
	private static Primitive wzz_r;
	
	private static Primitive wzz_d;
	
	private static Primitive portal_t;
	
	private static Primitive portal_l;
	
	private static Primitive portal_r;
	
	private static Primitive portal_d;
	
	private static Primitive asteroid_1;
	
	private static Primitive asteroid_2;
	
	private static Primitive a_1x;
	
	private static Primitive a_1y;
	
	private static Primitive a_2x;
	
	private static Primitive a_2y;
	
	private static Primitive b1_l;
	
	private static Primitive b1_t;
	
	private static Primitive b1_r;
	
	private static Primitive b1_d;
	
	private static Primitive mousemove;
	
	/// <summary>
	/// Ship hitbox edges, written both by the frame loop and by onmousemove; the frame loop
	/// recomputes them before every test.
	/// </summary>
	private static Primitive b_l;
	
	private static Primitive b_t;
	
	private static Primitive b_r;
	
	private static Primitive b_d;
	
	private static Primitive otgovor;
	
	private static Primitive a1_l;
	
	private static Primitive a1_t;
	
	private static Primitive a1_r;
	
	private static Primitive a1_d;
	
	private static Primitive a2_l;
	
	private static Primitive a2_t;
	
	private static Primitive a2_r;
	
	private static Primitive a2_d;
	
	private static Primitive y;
	
	private static readonly object cd_lock = new object();
	
	internal static void _Main()
	{
		Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.BeginProgram();
		GraphicsWindow.Height = 768;
		GraphicsWindow.Width = 1366;
		GraphicsWindow.Top = 30;
		GraphicsWindow.Left = 30;
		// Hooked once, outside the level loop, so dragging keeps working after each rebuild.
		GraphicsWindow.MouseMove += new SmallBasicCallback(onmousemove);
		GraphicsWindow.CanResize = "False";
		path = Program.Directory;
		nivo = 1;
		bool restart;
		// Ticks every 1000 ms. While cd is below 1 each tick animates the walls to their closed
		// layout, so a fresh level's walls settle within about a second.
		Timer.Tick += new SmallBasicCallback(back);
		Timer.Interval = 1000;
		while (true)
		{
			GraphicsWindow.Title = "ЖЕСТОКИЯТ КОСМОС " + " Ниво " + nivo;
			// Clear drops every shape of the previous level, which is why all images are added
			// again on each pass.
			GraphicsWindow.Clear();
			image = path + "\\background2.jpg";
			final = path + "\\final.jpg";
			GraphicsWindow.DrawResizedImage(image, 0, 0, 1366, 768);
			size = 50;
			rocket = path + "\\ship.png";
			dock = path + "\\docking.png";
			asteroid = path + "\\asteroid.png";
			open = path + "\\open.png";
			portal = Shapes.AddImage(open);
			Shapes.Move(portal, 1010, 600);
			box = Shapes.AddImage(rocket);
			box1 = Shapes.AddImage(dock);
			Shapes.Move(box1, 1250, 600);
			Shapes.Move(box, 100, 200);
			asteroid_vertical = path + "\\vertical.png";
			asteroid_horizontal = path + "\\horizontal.png";
			// Resetting cd under the lock keeps a pending tick from counting down a value left
			// from the previous level.
			lock (cd_lock)
			{
				cd = 0;
			}
			z = 1;
			while (z <= 10)
			{
				wall_thickness = 5;
				vertical_length = 550;
				GraphicsWindow.PenColor = "Blue";
				// Each pass adds one image at index z. The ten Move calls repeat on every pass,
				// and by the last pass all ten images exist, each parked at x 1366 (the right
				// edge) or at 1,1 until back animates them.
				wallz = Primitive.SetArrayValue(Shapes.AddImage(asteroid_vertical), wallz, z);
				Shapes.Move(Primitive.GetArrayValue(wallz, 1), 1366, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 2), 1, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 3), 1366, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 4), 1, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 5), 1366, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 6), 1, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 7), 1366, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 8), 1, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 9), 1366, 1);
				Shapes.Move(Primitive.GetArrayValue(wallz, 10), 1366, 1);
				wz_l = Shapes.GetLeft(Primitive.GetArrayValue(wallz, z));
				wz_t = Shapes.GetTop(Primitive.GetArrayValue(wallz, z));
				// Wall hitbox: the wall's thickness and its length, added to the wall's
				// current top-left corner.
				wz_r = wz_l + wall_thickness;
				wz_d = wz_t + vertical_length;
				z = z + 1;
			}
			m = 1;
			while (m <= 7)
			{
				horizontal_length = 250;
				GraphicsWindow.PenColor = "Blue";
				wallzz = Primitive.SetArrayValue(Shapes.AddImage(asteroid_horizontal), wallzz, m);
				Shapes.Move(Primitive.GetArrayValue(wallzz, 1), 1366, 1);
				Shapes.Move(Primitive.GetArrayValue(wallzz, 2), 1, 1);
				Shapes.Move(Primitive.GetArrayValue(wallzz, 3), 1366, 1);
				Shapes.Move(Primitive.GetArrayValue(wallzz, 4), 1, 1);
				Shapes.Move(Primitive.GetArrayValue(wallzz, 5), 1366, 1);
				Shapes.Move(Primitive.GetArrayValue(wallzz, 6), 1, 1);
				Shapes.Move(Primitive.GetArrayValue(wallzz, 7), 1366, 1);
				wzz_l = Shapes.GetLeft(Primitive.GetArrayValue(wallzz, m));
				wzz_t = Shapes.GetTop(Primitive.GetArrayValue(wallzz, m));
				// These edges are not read before the frame loop overwrites them.
				wzz_r = wz_l + horizontal_length;
				wzz_d = wz_t + wall_thickness;
				m = m + 1;
			}
			// The portal hitbox is 80 by 80, so at 1010,600 it spans x 1010 to 1090 and y 600 to
			// 680.
			portal_t = Shapes.GetTop(portal);
			portal_l = Shapes.GetLeft(portal);
			portal_r = portal_l + 80;
			portal_d = portal_t + 80;
			// The message box is modal, so asteroids start only after the player dismisses it.
			GraphicsWindow.ShowMessage("Здравейте, В тази игра, целта е, летящата чиния да се прибере в планетата си.За да се отворят пътеките, летящата чиния трябва да стигне до малката галактика.                                                               ВРЕМЕ НА ОТВОРЕНИ ПЪТЕКИ СЛЕД СТИГАНЕ ДО ГАЛАКТИКАТА- 15 СЕКУНДИ! ВНИМАНИЕ - ОЧАКВА СЕ МЕТЕОРИТЕН ДЪЖД!                                                                      Начин на игра: Посочване на мишката върху летящата чиния и тя залепва за курсора ви! Успех!", "ЖЕСТОКИЯТ КОСМОС");
			Program.Delay(1000);
			asteroid_1 = Shapes.AddImage(asteroid);
			asteroid_2 = Shapes.AddImage(asteroid);
			// Asteroids start at x 1386, 20 px past the right edge, at a random height from 1 to
			// 600.
			a_1x = 1386;
			a_1y = Math.GetRandomNumber(600);
			a_2x = 1386;
			a_2y = Math.GetRandomNumber(600);
			b1_l = Shapes.GetLeft(box1);
			b1_t = Shapes.GetTop(box1);
			// The dock hitbox is size*2 = 100 px square from its top-left, 1250 to 1350 across.
			b1_r = b1_l + size * 2;
			b1_d = b1_t + size * 2;
			mousemove = "False";
			restart = false;
			while (true)
			{
				Shapes.Move(asteroid_1, a_1x, a_1y);
				Shapes.Move(asteroid_2, a_2x, a_2y);
				// Width minus 1386 is -20 for this 1366-wide window, so an asteroid respawns once
				// it is over 20 px past the left edge.
				if (a_1x < GraphicsWindow.Width - 1386)
				{
					a_1x = 1386;
					a_1y = Math.GetRandomNumber(600);
				}
				// Each frame asteroid 1 moves left 1 to 15 px and asteroid 2 moves left 1 to 30
				// px, so the second is faster on average.
				a_1x = a_1x - Math.GetRandomNumber(15);
				if (a_2x < GraphicsWindow.Width - 1386)
				{
					a_2x = 1386;
					a_2y = Math.GetRandomNumber(600);
				}
				a_2x = a_2x - Math.GetRandomNumber(30);
				Program.Delay(10);
				// The hitbox is inset into the image: a ship at 100,200 gives x 106 to 146 and y
				// 210 to 230.
				b_l = Shapes.GetLeft(box);
				b_l = b_l + 6;
				b_t = Shapes.GetTop(box);
				b_t = b_t + 10;
				b_r = b_l + 40;
				b_d = b_t + 20;
				// Two boxes overlap when each one's far edge reaches the other's near edge on both
				// axes.
				if (b_r >= b1_l & b_l <= b1_r & b_d >= b1_t & b_t <= b1_d)
				{
					Sound.Play(path + "\\landing.mp3");
					GraphicsWindow.Clear();
					GraphicsWindow.DrawResizedImage(final, 0, 0, 1366, 768);
					Program.Delay(3000);
					GraphicsWindow.ShowMessage("Извънземното човече се прибра вкъщи! :)", "Браво!!!");
					// Setting cd to 0 and then subtracting 3 leaves it at -3. back treats anything
					// below 1 as closed, so the walls keep closing.
					cd = 0;
					Sound.Stop(path + "\\landing.mp3");
					// The level rises before the question, so a "y" rebuilds at the next level.
					nivo = nivo + 1;
					cd = cd - 3;
					TextWindow.Write("Желаете ли още една игра на следващото ниво? Y/N ");
					otgovor = TextWindow.Read();
					// The answer is compared to "n" and "y", case ignored. Any other input leaves the
					// loop running on the docked ship, so the landing branch fires again on the
					// next frame.
					if (otgovor == "n")
					{
						Program.End();
						TextWindow.Hide();
					}
					else if (otgovor == "y")
					{
						restart = true;
						break;
					}
				}
				// While the ship stays on the portal, this fires every frame: PlayAndWait stalls
				// the loop for the sound, and cd restarts from its full value. On level 4 and
				// above no branch matches, so nothing opens.
				if (b_r >= portal_l & b_l <= portal_r & b_d >= portal_t & b_t <= portal_d)
				{
					Sound.PlayAndWait(path + "\\gate.mp3");
					lock (cd_lock)
					{
						if (nivo == 1)
						{
							cd = 15;
							moving();
						}
						else if (nivo == 2)
						{
							cd = 10;
							moving();
						}
						else if (nivo == 3)
						{
							cd = 5;
							moving();
						}
					}
				}
				// Asteroid hitboxes are 15 px squares from each image's top-left.
				a1_l = Shapes.GetLeft(asteroid_1);
				a1_t = Shapes.GetTop(asteroid_1);
				a1_r = a1_l + 15;
				a1_d = a1_t + 15;
				a2_l = Shapes.GetLeft(asteroid_2);
				a2_t = Shapes.GetTop(asteroid_2);
				a2_r = a2_l + 15;
				a2_d = a2_t + 15;
				if (b_r >= a1_l & b_l <= a1_r & b_d >= a1_t & b_t <= a1_d)
				{
					explosion();
					restart = true;
					break;
				}
				if (b_r >= a2_l & b_l <= a2_r & b_d >= a2_t & b_t <= a2_d)
				{
					explosion();
					restart = true;
					break;
				}
				// Walls are read again each frame because Animate keeps moving them over 600 ms.
				z = 1;
				while (z <= 10)
				{
					wz_l = Shapes.GetLeft(Primitive.GetArrayValue(wallz, z));
					wz_t = Shapes.GetTop(Primitive.GetArrayValue(wallz, z));
					wz_r = wz_l + wall_thickness;
					wz_d = wz_t + vertical_length;
					if (b_r >= wz_l & b_l <= wz_r & b_d >= wz_t & b_t <= wz_d)
					{
						explosion();
						restart = true;
						// This break leaves only the wall loop; the restart flag carries the exit
						// out of the frame loop just below.
						break;
					}
					z = z + 1;
				}
				if (restart)
				{
					break;
				}
				m = 1;
				while (m <= 7)
				{
					wzz_l = Shapes.GetLeft(Primitive.GetArrayValue(wallzz, m));
					wzz_t = Shapes.GetTop(Primitive.GetArrayValue(wallzz, m));
					wzz_r = wzz_l + horizontal_length;
					wzz_d = wzz_t + wall_thickness;
					if (b_r >= wzz_l & b_l <= wzz_r & b_d >= wzz_t & b_t <= wzz_d)
					{
						explosion();
						restart = true;
						break;
					}
					m = m + 1;
				}
				if (restart)
				{
					break;
				}
			}
			if (!restart)
			{
				break;
			}
		}
		TextWindow.PauseIfVisible();
		Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.EndProgram();
	}
	
	/// <summary>
	/// Sets the flag and then tests it, so the body runs on every mouse move. The ship jumps only
	/// when the cursor lies in the 50 px square at its top-left, and it is centred on the cursor.
	/// Example: a ship at 100,200 and a mouse at 120,230 move the ship to 95,205. Small steps keep
	/// the cursor inside, so the ship follows.
	/// </summary>
	internal static void onmousemove()
	{
		mousemove = "True";
		if (mousemove)
		{
			x = GraphicsWindow.MouseX;
			y = GraphicsWindow.MouseY;
			b_l = Shapes.GetLeft(box);
			b_t = Shapes.GetTop(box);
			b_r = b_l + 50;
			b_d = b_t + 50;
			if (x >= b_l & x <= b_r & y >= b_t & y <= b_d)
			{
				Shapes.Move(box, x - 50 / 2, y - 50 / 2);
				mousemove = "False";
			}
		}
	}
	
	/// <summary>
	/// Animates four vertical and two horizontal walls to open positions over 600 ms. It then calls
	/// back directly, so the first countdown step happens at once rather than on the next tick.
	/// back takes cd_lock again on the same thread, which C# lock allows.
	/// </summary>
	internal static void moving()
	{
		Shapes.Animate(Primitive.GetArrayValue(wallz, 2), 380, 150, 600);
		Shapes.Animate(Primitive.GetArrayValue(wallzz, 1), 220, 1, 600);
		Shapes.Animate(Primitive.GetArrayValue(wallz, 5), 550, 150, 600);
		Shapes.Animate(Primitive.GetArrayValue(wallz, 4), 650, 150, 600);
		Shapes.Animate(Primitive.GetArrayValue(wallz, 10), 1200, 1, 600);
		Shapes.Animate(Primitive.GetArrayValue(wallzz, 7), 1200, 500, 600);
		back();
	}
	
	/// <summary>
	/// Timer tick: counts cd down once per second while at least 1. At cd&lt;=0 it keeps
	/// reanimating every wall to its closed layout each tick. Pause and Resume bracket the work so
	/// a tick does not start while one is in progress. cd_lock keeps the game loop from setting cd
	/// while a tick reads and changes it.
	/// </summary>
	internal static void back()
	{
		Timer.Pause();
		lock (cd_lock)
		{
			if (cd >= 1)
			{
				cd = cd - 1;
				Sound.PlayClick();
				GraphicsWindow.Title = "ОТВОРЕНИ ПОТОЦИ още: " + cd + " СЕКУНДИ! ПО- БЪРЗО!!!";
			}
			else
			{
				Shapes.Animate(Primitive.GetArrayValue(wallz, 1), 290, 70, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 2), 380, 200, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 3), 470, 1, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 4), 650, 80, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 5), 550, 150, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 6), 750, 250, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 7), 1100, 150, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 8), 1000, 250, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 9), 1200, 1, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallz, 10), 1200, 150, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallzz, 1), 400, 70, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallzz, 2), 400, 700, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallzz, 3), 650, 150, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallzz, 4), 750, 250, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallzz, 5), 850, 150, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallzz, 6), 1000, 700, 600);
				Shapes.Animate(Primitive.GetArrayValue(wallzz, 7), 1100, 500, 600);
			}
		}
		Timer.Resume();
	}
	
	/// <summary>
	/// The modal message holds the game loop until dismissed, so the sound plays meanwhile and
	/// stops afterward. The ship is removed here, and the caller's restart rebuilds the level with
	/// a new one.
	/// </summary>
	internal static void explosion()
	{
		Shapes.Remove(box);
		Sound.Play(path + "\\boom.mp3");
		GraphicsWindow.ShowMessage("Не така!!!", "ОПА");
		Sound.Stop(path + "\\boom.mp3");
	}
}
