using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AxInkToolNXLib;
using Microsoft.Win32;
using Tegaki.Enum;
using Xunit;

// One message loop at a time: the pads are WinForms controls.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tegaki.Tests
{
    /// <summary>
    /// The pad as a host form uses it, under mono and Xvfb, on the stand-ins of the two ink controls.
    /// </summary>
    public class TegakiControlTests : IDisposable
    {
        private readonly Form form = new Form();

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")]
        private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        public void Dispose()
        {
            form.Dispose();
        }

        private TegakiControl Host(string gradeId, int width, int height)
        {
            TegakiControl pad = new TegakiControl();
            form.ClientSize = new Size(width + 20, height + 120);
            form.Controls.Add(pad);
            pad.GradeId = gradeId;
            pad.InitializeControl();
            pad.Size = new Size(width, height);
            form.Show();
            Pump(() => false, 50);
            return pad;
        }

        private static T Part<T>(Control pad, string name) where T : Control
        {
            return (T)pad.Controls.Find(name, true)[0];
        }

        private static void Pump(Func<bool> done, int milliseconds = 3000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        private static void Click(Control pad, string button)
        {
            Raise(Part<Control>(pad, button), "OnClick", EventArgs.Empty);
        }

        /// <summary>Draws one stroke with the mouse through the points, in box <paramref name="box"/>.</summary>
        private static void Stroke(Control pad, int box, params Point[] points)
        {
            AxInkToolNX ink = Part<AxInkToolNX>(pad, "inkTool");
            Func<int, MouseEventArgs> at = i =>
                new MouseEventArgs(MouseButtons.Left, 1, box * ink.Height + points[i].X * ink.Height / 100, points[i].Y * ink.Height / 100, 0);
            Raise(ink, "OnMouseDown", at(0));
            for (int i = 1; i < points.Length; i++)
            {
                Raise(ink, "OnMouseMove", at(i));
            }
            Raise(ink, "OnMouseUp", at(points.Length - 1));
        }

        private static readonly Point[] Vertical = { new Point(50, 10), new Point(50, 50), new Point(51, 90) };
        private static readonly Point[] Horizontal = { new Point(10, 50), new Point(50, 50), new Point(90, 51) };

        private static string Pending(Control pad, string expected)
        {
            Label label = Part<Label>(pad, "labelTempText");
            Pump(() => label.Text == expected);
            return label.Text;
        }

        [Fact]
        public void PadBuildsForGradeWithBoxesForItsSizeAndJapaneseBackground()
        {
            TegakiControl pad = Host("E1", 700, 260);
            Control boxes = Part<Control>(pad, "panelFreeHands");
            int count = boxes.Width / boxes.Height;
            Assert.True(pad.Visible);
            Assert.Equal(boxes.Height * count, boxes.Width);
            Assert.Equal(boxes.Right + 5, Part<Control>(pad, "buttonOk").Left);
            Assert.True(Part<Control>(pad, "panelMain").Right <= pad.Width);
            Assert.False(Part<TwoBackGroundButton>(pad, "buttonSpace").IsSelect);
            AxInkToolNX ink = Part<AxInkToolNX>(pad, "inkTool");
            Assert.Equal(1, ink.ShowBackImage);
            Assert.Equal(enumBackGroundImage.Japanese.getBase64Image(count), ink.BackImageText);
            Assert.Equal(5, ink.PenWidth);
        }

        [Fact]
        public void GradesBelowE4ShowTheFunctionButtonsUnselectedAndAGradeIsRequired()
        {
            TegakiControl pad = Host("E3", 700, 260);
            Assert.False(Part<TwoBackGroundButton>(pad, "buttonAllClean").IsSelect);
            pad.GradeId = "J1";
            Assert.True(Part<TwoBackGroundButton>(pad, "buttonAllClean").IsSelect);
            Assert.True(Part<TwoBackGroundButton>(pad, "buttonParagraph").IsSelect);
            Assert.Throws<ArgumentException>(() => pad.GradeId = null);
            Assert.Throws<ArgumentException>(() => new TegakiControl().InitializeControl());
        }

        [Fact]
        public void BoxCountFollowsTheWidthBetweenTwoAndEight()
        {
            TegakiControl pad = Host("E4", 700, 260);
            Control boxes = Part<Control>(pad, "panelFreeHands");
            AxInkToolNX ink = Part<AxInkToolNX>(pad, "inkTool");
            pad.Size = new Size(360, 300);
            Assert.Equal(2, boxes.Width / boxes.Height);
            Assert.Equal(enumBackGroundImage.Japanese.getBase64Image(2), ink.BackImageText);
            pad.Size = new Size(1600, 200);
            Assert.Equal(8, boxes.Width / boxes.Height);
            Assert.Equal(enumBackGroundImage.Japanese.getBase64Image(8), ink.BackImageText);
        }

        [Fact]
        public void WritingThenPausingShowsTheTextAndOkHandsItToTheHost()
        {
            TegakiControl pad = Host("E4", 700, 260);
            string decided = null;
            int decisions = 0;
            pad.DecideText += (sender, e) => { decided = pad.ReturnDecideText; decisions++; };
            Stroke(pad, 0, Vertical);
            Stroke(pad, 1, Horizontal);
            Assert.Equal("｜一", Pending(pad, "｜一"));
            Click(pad, "buttonOk");
            Assert.Equal("｜一", decided);
            Assert.Equal("", Part<Label>(pad, "labelTempText").Text);
            Assert.DoesNotContain("|", Part<AxInkToolNX>(pad, "inkTool").SaveInkText());
            Click(pad, "buttonOk");
            Assert.Equal(1, decisions);
            Click(pad, "buttonSpace");
            Assert.Equal("　", decided);
            Click(pad, "buttonKindChange");
            Click(pad, "buttonSpace");
            Assert.Equal(" ", decided);
        }

        [Fact]
        public void EnglishSwitchChangesRecogniserButtonAndBackground()
        {
            TegakiControl pad = Host("E4", 700, 260);
            Control boxes = Part<Control>(pad, "panelFreeHands");
            AxInkToolNX ink = Part<AxInkToolNX>(pad, "inkTool");
            // Either switch first clears what was written.
            Stroke(pad, 0, Vertical);
            Assert.Equal("｜", Pending(pad, "｜"));
            Click(pad, "buttonKindChange");
            Assert.True(Part<TwoBackGroundButton>(pad, "buttonKindChange").IsSelect);
            Assert.Equal("", Part<Label>(pad, "labelTempText").Text);
            Assert.Equal(enumBackGroundImage.Engrish.getBase64Image(boxes.Width / boxes.Height), ink.BackImageText);
            // Full-width results are narrowed, and a skipped box is a space.
            Stroke(pad, 0, Vertical);
            Stroke(pad, 2, Horizontal);
            Assert.Equal("1 -", Pending(pad, "1 -"));
            Click(pad, "buttonKindChange");
            Assert.False(Part<TwoBackGroundButton>(pad, "buttonKindChange").IsSelect);
            Assert.Equal("", Part<Label>(pad, "labelTempText").Text);
            Assert.Equal(enumBackGroundImage.Japanese.getBase64Image(boxes.Width / boxes.Height), ink.BackImageText);
            Stroke(pad, 0, Vertical);
            Stroke(pad, 2, Horizontal);
            Assert.Equal("｜一", Pending(pad, "｜一"));
        }

        [Fact]
        public void PenAndEraserButtonsSetTheInkPenAndDeselectTheOthers()
        {
            TegakiControl pad = Host("E4", 700, 260);
            AxInkToolNX ink = Part<AxInkToolNX>(pad, "inkTool");
            Click(pad, "buttonEraserBig");
            Assert.Equal(3, ink.PenKind);
            Assert.Equal(30, ink.PenWidth);
            Assert.True(Part<PenButton>(pad, "buttonEraserBig").OnSelect);
            Assert.False(Part<PenButton>(pad, "buttonPenMiddle").OnSelect);
            Click(pad, "buttonPenSmall");
            Assert.Equal(0, ink.PenKind);
            Assert.Equal(1, ink.PenWidth);
            Assert.False(Part<PenButton>(pad, "buttonEraserBig").OnSelect);
            int selected = 0;
            foreach (Control button in Part<Control>(pad, "panelPen").Controls)
            {
                selected += button is PenButton && ((PenButton)button).OnSelect ? 1 : 0;
            }
            Assert.Equal(1, selected);
        }

        [Fact]
        public void EnterAndBackspaceGoToTheFocusedTextBox()
        {
            TextBox text = new TextBox { Multiline = true, AcceptsReturn = true, Text = "ab", Dock = DockStyle.Top };
            form.Controls.Add(text);
            TegakiControl pad = Host("E4", 700, 260);
            // Xvfb has no window manager, and mono's SendKeys sends to the active control of the
            // window that has the X input focus: the test gives it that focus as a window manager would.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            XSetInputFocus(display, form.Handle, 2, IntPtr.Zero);
            XCloseDisplay(display);
            Pump(() => Form.ActiveForm == form, 1000);
            text.Focus();
            text.Select(2, 0);
            Click(pad, "buttonBackSpace");
            Pump(() => text.Text == "a");
            Assert.Equal("a", text.Text);
            Click(pad, "buttonParagraph");
            Pump(() => text.Text != "a");
            Assert.Equal(new[] { "a", "" }, text.Lines);
        }

        [Fact]
        public void WithoutTheInkControlsInstalledNothingIsRecognised()
        {
            // The stand-ins register their CLSIDs when first made; the test takes the registration away.
            Host("E4", 700, 260);
            string[] clsids = { "{2C205E0F-1A0D-42F9-8B5A-1915E2A03F51}", "{766EAA91-A6D3-455B-ADD1-1A1C08C1B7FB}" };
            foreach (string clsid in clsids)
            {
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + clsid);
            }
            try
            {
                TegakiControl pad = Host("E4", 700, 260);
                Stroke(pad, 0, Vertical);
                Pump(() => false, 400);
                Assert.Equal("", Part<Label>(pad, "labelTempText").Text);
                Assert.Null(Part<AxInkToolNX>(pad, "inkTool").BackImageText);
            }
            finally
            {
                Type[] controls = { typeof(AxInkToolNX), typeof(AxInkFepNDLib.AxInkFepND) };
                for (int i = 0; i < clsids.Length; i++)
                {
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsids[i] + @"\InprocServer32"))
                    {
                        key.SetValue("", controls[i].Assembly.Location);
                    }
                }
            }
        }
    }
}
