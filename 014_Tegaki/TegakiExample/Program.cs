using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Tegaki;

namespace TegakiExample
{
    /// <summary>
    /// 手書きパッドの使用例：テキストボックスと手書きパッドを持つフォーム。
    /// 確定したテキストはテキストボックスのカーソル位置に入り、標準出力にも1行ずつ書き出す。
    /// 改行・BackSpaceボタンのキーはフォーカスのあるテキストボックスに届く。
    /// </summary>
    public class ExampleForm : Form
    {
        public ExampleForm(TextWriter output)
        {
            this.Text = "TegakiExample";
            this.ClientSize = new Size(852, 420);
            TextBox textBox = new TextBox { Dock = DockStyle.Top, Height = 100, Multiline = true, AcceptsReturn = true, Name = "textBox" };
            TegakiControl pad = new TegakiControl { Dock = DockStyle.Fill, Name = "pad" };
            this.Controls.Add(pad);
            this.Controls.Add(textBox);
            //学年IDは必須
            pad.GradeId = "E4";
            pad.InitializeControl();
            pad.DecideText += (sender, e) =>
            {
                textBox.SelectedText = pad.ReturnDecideText;
                output.WriteLine(pad.ReturnDecideText);
            };
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm(Console.Out));
        }
    }
}
