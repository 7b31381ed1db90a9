// Stand-in for the InkFepND ActiveX handwriting recogniser and its AxHost wrapper
// AxInkFepNDLib.AxInkFepND, which cannot run under mono. A managed, invisible control under the
// same assembly and type name with the members the handwriting pad (014) calls. It reads the ink
// text of the InkToolNX stand-in ("width,height|x,y x,y ...|..."), splits the strokes into the
// pad's square boxes (box side = ink height) and names each box by the shapes of its strokes:
// horizontal, vertical, diagonal or closed. Dictionary kind 1 (all) gives Japanese characters,
// other kinds full-width alphanumerics; with RecogSpace set, an empty box between two written
// boxes gives a full-width space. Like a self-registering control it registers its CLSID, which
// is how the pad sees it installed.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AxInkFepNDLib
{
	public class AxInkFepND : Control, ISupportInitialize
	{
		private const ushort DIC_ALL = 1;

		/// <summary>Characters by the sorted stroke shapes of a box: H horizontal, V vertical, D diagonal, O closed.</summary>
		private static readonly Dictionary<string, string> Japanese = new Dictionary<string, string>
		{
			{ "H", "一" }, { "V", "｜" }, { "D", "ノ" }, { "O", "○" }, { "HH", "二" }, { "HV", "十" }, { "HHH", "三" }, { "DD", "メ" },
		};
		private static readonly Dictionary<string, string> Alphanumeric = new Dictionary<string, string>
		{
			{ "H", "－" }, { "V", "１" }, { "D", "／" }, { "O", "Ｏ" }, { "HH", "＝" }, { "HV", "＋" }, { "DD", "Ｘ" },
		};

		private readonly List<Point[]> strokes = new List<Point[]>();
		private int boxSize;
		private ushort dicKind = DIC_ALL;

		static AxInkFepND()
		{
			try
			{
				using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\{766EAA91-A6D3-455B-ADD1-1A1C08C1B7FB}\InprocServer32"))
				{
					key.SetValue("", typeof(AxInkFepND).Assembly.Location);
				}
			}
			catch (Exception)
			{
				// Mono keeps this key under /etc/mono/registry: without root the registration fails here, and
				// the pad's install check then cannot open the key either (SecurityException at start).
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxHost.State OcxState { get; set; }

		public virtual int RecogSpace { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public virtual void SetRecognizerKind(ushort dicKind, string customer)
		{
			this.dicKind = dicKind;
		}

		/// <summary>Adds the strokes of the ink text; 0 when read, -1 when it is no ink text.</summary>
		public virtual short LoadInkText(string text)
		{
			try
			{
				string[] parts = text.Split('|');
				boxSize = int.Parse(parts[0].Split(',')[1]);
				for (int i = 1; i < parts.Length; i++)
				{
					strokes.Add(Array.ConvertAll(parts[i].Split(' '), xy => new Point(int.Parse(xy.Split(',')[0]), int.Parse(xy.Split(',')[1]))));
				}
				return 0;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		public virtual void ClearInk()
		{
			strokes.Clear();
		}

		public virtual string GetString()
		{
			SortedDictionary<int, List<char>> boxes = new SortedDictionary<int, List<char>>();
			foreach (Point[] stroke in strokes)
			{
				Rectangle r = StrokeBounds(stroke);
				int box = boxSize > 0 ? (r.Left + r.Width / 2) / boxSize : 0;
				if (!boxes.ContainsKey(box))
				{
					boxes[box] = new List<char>();
				}
				boxes[box].Add(Shape(stroke, r));
			}
			Dictionary<string, string> characters = (dicKind & DIC_ALL) != 0 ? Japanese : Alphanumeric;
			StringBuilder text = new StringBuilder();
			int last = -1;
			foreach (KeyValuePair<int, List<char>> box in boxes)
			{
				if (RecogSpace != 0 && last >= 0 && box.Key > last + 1)
				{
					text.Append('　');
				}
				box.Value.Sort();
				string character;
				text.Append(characters.TryGetValue(new string(box.Value.ToArray()), out character) ? character : "？");
				last = box.Key;
			}
			return text.ToString();
		}

		private static Rectangle StrokeBounds(Point[] stroke)
		{
			int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
			foreach (Point p in stroke)
			{
				left = Math.Min(left, p.X);
				top = Math.Min(top, p.Y);
				right = Math.Max(right, p.X);
				bottom = Math.Max(bottom, p.Y);
			}
			return Rectangle.FromLTRB(left, top, right, bottom);
		}

		private static char Shape(Point[] stroke, Rectangle r)
		{
			int size = Math.Max(r.Width, r.Height);
			Point first = stroke[0], end = stroke[stroke.Length - 1];
			if (Math.Min(r.Width, r.Height) * 10 > size * 3 && (Math.Abs(first.X - end.X) + Math.Abs(first.Y - end.Y)) * 4 < size)
			{
				return 'O';
			}
			if (r.Width >= r.Height * 2)
			{
				return 'H';
			}
			return r.Height >= r.Width * 2 ? 'V' : 'D';
		}
	}
}
