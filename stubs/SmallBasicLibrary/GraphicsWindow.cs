// Stand-in for the Small Basic runtime: the graphics window and its shapes, drawn by Windows Forms
// on a UI thread of its own, so that the window stays drawn and answers the mouse while the program waits.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library
{
	public static class GraphicsWindow
	{
		internal static readonly object Sync = new object();

		private static readonly Dictionary<string, Image> images = new Dictionary<string, Image>();

		private static Form form;

		private static Bitmap drawing;

		private static int width = 640, height = 480, left, top;

		private static string title = "";

		private static bool canResize = true;

		public static event SmallBasicCallback MouseMove;

		public static Primitive MouseX { get; private set; }

		public static Primitive MouseY { get; private set; }

		public static Primitive PenColor { get; set; }

		public static Primitive Width { get => width; set { width = (int)value.Number; Update(); } }

		/// <summary>
		/// Height, Left, Top, Title and CanResize can only be set in this stub, while Small Basic
		/// also lets a program read them.
		/// </summary>
		public static Primitive Height { set { height = (int)value.Number; Update(); } }

		public static Primitive Left { set { left = (int)value.Number; Update(); } }

		public static Primitive Top { set { top = (int)value.Number; Update(); } }

		public static Primitive Title { set { title = value.ToString(); Update(); } }

		public static Primitive CanResize { set { canResize = value; Update(); } }

		public static void Clear()
		{
			lock (Sync)
			{
				drawing = null;
				Shapes.Shown.Clear();
			}
		}

		public static void DrawResizedImage(Primitive file, Primitive x, Primitive y, Primitive width, Primitive height)
		{
			lock (Sync)
			{
				if (drawing == null || drawing.Width != GraphicsWindow.width || drawing.Height != GraphicsWindow.height)
				{
					drawing = new Bitmap(GraphicsWindow.width, GraphicsWindow.height);
				}
				using (Graphics graphics = Graphics.FromImage(drawing))
				{
					graphics.DrawImage(Load(file), (float)x.Number, (float)y.Number, (float)width.Number, (float)height.Number);
				}
			}
		}

		public static void ShowMessage(Primitive text, Primitive title)
		{
			Window.Invoke((MethodInvoker)(() => MessageBox.Show(form, text.ToString(), title.ToString())));
		}

		/// <summary>
		/// Only a local file path is loaded in this stub, while Small Basic also accepts an image
		/// URL or an ImageList name.
		/// </summary>
		internal static Image Load(Primitive file)
		{
			string path = file.ToString().Replace('\\', Path.DirectorySeparatorChar);
			lock (Sync)
			{
				if (!images.ContainsKey(path))
				{
					images[path] = Image.FromFile(path);
				}
				return images[path];
			}
		}

		internal static Form Window
		{
			get
			{
				lock (Sync)
				{
					if (form == null)
					{
						var ready = new ManualResetEvent(false);
						var thread = new Thread(() => Run(ready)) { IsBackground = true };
						thread.SetApartmentState(ApartmentState.STA);
						thread.Start();
						ready.WaitOne();
					}
					return form;
				}
			}
		}

		private static void Run(ManualResetEvent ready)
		{
			form = new Canvas();
			form.HandleCreated += (sender, e) => ready.Set();
			form.MouseMove += (sender, e) =>
			{
				MouseX = e.X;
				MouseY = e.Y;
				MouseMove?.Invoke();
			};
			Application.Run(form);
			Environment.Exit(0);
		}

		private static void Update()
		{
			Window.BeginInvoke((MethodInvoker)(() =>
			{
				form.Text = title;
				form.Location = new Point(left, top);
				form.ClientSize = new Size(width, height);
				form.FormBorderStyle = canResize ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
				form.MaximizeBox = canResize;
			}));
		}

		private sealed class Canvas : Form
		{
			public Canvas()
			{
				BackColor = Color.White;
				DoubleBuffered = true;
				StartPosition = FormStartPosition.Manual;
				var timer = new System.Windows.Forms.Timer { Interval = 20 };
				timer.Tick += (sender, e) => Invalidate();
				timer.Start();
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				lock (Sync)
				{
					if (drawing != null)
					{
						e.Graphics.DrawImageUnscaled(drawing, 0, 0);
					}
					foreach (Shapes.Shape shape in Shapes.Shown)
					{
						e.Graphics.DrawImage(shape.Image, (float)shape.Left, (float)shape.Top, shape.Image.Width, shape.Image.Height);
					}
				}
			}
		}
	}
}
