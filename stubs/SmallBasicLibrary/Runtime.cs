// Stand-in for the Small Basic runtime: the timer, the program, random numbers, the text window and a silent sound device.
using System;
using System.Threading;

namespace Microsoft.SmallBasic.Library
{
	public static class Timer
	{
		private static int interval;

		private static bool paused;

		private static Thread thread;

		public static event SmallBasicCallback Tick;

		public static Primitive Interval
		{
			set
			{
				interval = (int)value.Number;
				if (thread == null)
				{
					thread = new Thread(() =>
					{
						while (true)
						{
							Thread.Sleep(interval);
							if (!paused)
							{
								Tick?.Invoke();
							}
						}
					}) { IsBackground = true };
					thread.Start();
				}
			}
		}

		public static void Pause() => paused = true;

		public static void Resume() => paused = false;
	}

	public static class Program
	{
		public static Primitive Directory => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

		public static void Delay(Primitive milliseconds) => Thread.Sleep((int)milliseconds.Number);

		public static void End() => Environment.Exit(0);
	}

	public static class Math
	{
		private static readonly Random random = new Random();

		public static Primitive GetRandomNumber(Primitive maxNumber) => random.Next(1, (int)maxNumber.Number + 1);
	}

	public static class TextWindow
	{
		private static bool visible;

		public static void Write(Primitive data)
		{
			visible = true;
			Console.Write(data.ToString());
		}

		public static Primitive Read()
		{
			visible = true;
			return Console.ReadLine();
		}

		public static void Hide() => visible = false;

		public static void PauseIfVisible()
		{
			if (visible)
			{
				Console.Write("Press any key to continue...");
				Console.Read();
			}
		}
	}

	/// <summary>
	/// None of these methods makes a sound in this stub, whereas Small Basic plays the file or a
	/// click.
	/// </summary>
	public static class Sound
	{
		public static void Play(Primitive filePath) { }

		public static void Stop(Primitive filePath) { }

		public static void PlayAndWait(Primitive filePath) { }

		public static void PlayClick() { }
	}
}

namespace Microsoft.SmallBasic.Library.Internal
{
	public static class SmallBasicApplication
	{
		public static void BeginProgram() { }

		public static void EndProgram() => Library.Program.End();
	}
}
