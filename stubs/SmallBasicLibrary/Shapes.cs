// Stand-in for the Small Basic runtime: shapes on the graphics window, each known by the name AddImage gives it.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.SmallBasic.Library
{
	public static class Shapes
	{
		internal static readonly List<Shape> Shown = new List<Shape>();

		private static readonly Dictionary<string, Shape> shapes = new Dictionary<string, Shape>();

		private static int count;

		public static Primitive AddImage(Primitive file)
		{
			lock (GraphicsWindow.Sync)
			{
				var shape = new Shape { Image = GraphicsWindow.Load(file) };
				string name = "Image" + ++count;
				shapes[name] = shape;
				Shown.Add(shape);
				return name;
			}
		}

		public static void Move(Primitive name, Primitive x, Primitive y) => Animate(name, x, y, 0);

		public static void Animate(Primitive name, Primitive x, Primitive y, Primitive duration)
		{
			lock (GraphicsWindow.Sync)
			{
				if (shapes.TryGetValue(name.ToString(), out Shape shape))
				{
					shape.FromLeft = shape.Left;
					shape.FromTop = shape.Top;
					shape.ToLeft = x.Number;
					shape.ToTop = y.Number;
					shape.Start = Environment.TickCount;
					shape.Duration = duration.Number;
				}
			}
		}

		public static Primitive GetLeft(Primitive name)
		{
			lock (GraphicsWindow.Sync)
			{
				return shapes.TryGetValue(name.ToString(), out Shape shape) ? shape.Left : 0;
			}
		}

		public static Primitive GetTop(Primitive name)
		{
			lock (GraphicsWindow.Sync)
			{
				return shapes.TryGetValue(name.ToString(), out Shape shape) ? shape.Top : 0;
			}
		}

		public static void Remove(Primitive name)
		{
			lock (GraphicsWindow.Sync)
			{
				if (shapes.TryGetValue(name.ToString(), out Shape shape))
				{
					shapes.Remove(name.ToString());
					Shown.Remove(shape);
				}
			}
		}

		internal sealed class Shape
		{
			public Image Image;

			public double FromLeft, FromTop, ToLeft, ToTop, Start, Duration;

			private double Done => Duration <= 0 ? 1 : System.Math.Min(1, (Environment.TickCount - Start) / Duration);

			public double Left => ToLeft - (ToLeft - FromLeft) * (1 - Done);

			public double Top => ToTop - (ToTop - FromTop) * (1 - Done);
		}
	}
}
