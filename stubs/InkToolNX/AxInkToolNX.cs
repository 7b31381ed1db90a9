// Stand-in for the InkToolNX ActiveX ink canvas and its AxHost wrapper AxInkToolNXLib.AxInkToolNX
// (001), which cannot run under mono. A managed control under the same assembly and type name with
// the members the handwriting pad (014) calls: it takes mouse strokes as pen input, raises
// OnPenDown/OnPenUp, draws the ink over the background image, erases whole strokes in eraser mode
// (PenKind 3) and writes its strokes as text in SaveInkText: "width,height|x,y x,y ...|...".
// Like a self-registering control it registers its CLSID, which is how the pad sees it installed.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AxInkToolNXLib
{
	public class AxInkToolNX : Control, ISupportInitialize
	{
		private const short PEN_KIND_ERASER = 3;

		private class Stroke
		{
			public readonly List<Point> Points = new List<Point>();
			public float Width;
		}

		private readonly List<Stroke> strokes = new List<Stroke>();
		private Stroke current;
		private bool penIsDown;
		private Image backImage;

		static AxInkToolNX()
		{
			try
			{
				using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\{2C205E0F-1A0D-42F9-8B5A-1915E2A03F51}\InprocServer32"))
				{
					key.SetValue("", typeof(AxInkToolNX).Assembly.Location);
				}
			}
			catch (Exception)
			{
				// Mono keeps this key under /etc/mono/registry: without root the registration fails here, and
				// the pad's install check then cannot open the key either (SecurityException at start).
			}
		}

		public AxInkToolNX()
		{
			this.DoubleBuffered = true;
			// A click on the canvas leaves the keyboard focus with the host's control, as the pad does.
			this.SetStyle(ControlStyles.Selectable, false);
			this.BackColor = Color.White;
			this.PenWidth = 5;
		}

		public event EventHandler OnPenDown;
		public event EventHandler OnPenUp;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxHost.State OcxState { get; set; }

		public virtual short UsePenPressure { get; set; }
		public virtual short PenKind { get; set; }
		public virtual short PenWidth { get; set; }

		private short showBackImage;
		public virtual short ShowBackImage
		{
			get { return showBackImage; }
			set { showBackImage = value; Invalidate(); }
		}

		/// <summary>The base64 image last loaded as background, for the tests.</summary>
		internal string BackImageText { get; private set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public virtual int ClearInk()
		{
			strokes.Clear();
			Invalidate();
			return 0;
		}

		public virtual string SaveInkText()
		{
			StringBuilder text = new StringBuilder(this.ClientSize.Width + "," + this.ClientSize.Height);
			foreach (Stroke stroke in strokes)
			{
				text.Append('|');
				for (int i = 0; i < stroke.Points.Count; i++)
				{
					text.Append(i == 0 ? "" : " ").Append(stroke.Points[i].X).Append(',').Append(stroke.Points[i].Y);
				}
			}
			return text.ToString();
		}

		public virtual int LoadBackImageText(string text)
		{
			using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
			using (Image image = Image.FromStream(stream))
			{
				backImage = new Bitmap(image);
			}
			BackImageText = text;
			Invalidate();
			return 0;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			penIsDown = true;
			if (PenKind != PEN_KIND_ERASER)
			{
				current = new Stroke { Width = PenWidth };
				current.Points.Add(e.Location);
				strokes.Add(current);
			}
			Touch(e.Location);
			if (OnPenDown != null)
			{
				OnPenDown(this, EventArgs.Empty);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (penIsDown)
			{
				Touch(e.Location);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!penIsDown)
			{
				return;
			}
			Touch(e.Location);
			penIsDown = false;
			current = null;
			if (OnPenUp != null)
			{
				OnPenUp(this, EventArgs.Empty);
			}
		}

		/// <summary>The pen adds the point to its stroke; the eraser removes every stroke it touches.</summary>
		private void Touch(Point p)
		{
			if (current != null)
			{
				if (current.Points[current.Points.Count - 1] != p)
				{
					current.Points.Add(p);
				}
			}
			else
			{
				strokes.RemoveAll(stroke => stroke.Points.Exists(q =>
					Math.Abs(q.X - p.X) <= (PenWidth + stroke.Width) / 2 && Math.Abs(q.Y - p.Y) <= (PenWidth + stroke.Width) / 2));
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (showBackImage != 0 && backImage != null)
			{
				e.Graphics.DrawImage(backImage, this.ClientRectangle);
			}
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			foreach (Stroke stroke in strokes)
			{
				using (Pen pen = new Pen(Color.Black, stroke.Width) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
				{
					if (stroke.Points.Count == 1)
					{
						e.Graphics.FillEllipse(Brushes.Black, stroke.Points[0].X - stroke.Width / 2, stroke.Points[0].Y - stroke.Width / 2, stroke.Width, stroke.Width);
					}
					else
					{
						e.Graphics.DrawLines(pen, stroke.Points.ToArray());
					}
				}
			}
		}
	}
}
