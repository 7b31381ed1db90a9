using System.Drawing;
using System.Windows.Forms;

namespace GarroniaPortal.Login
{
    /// <summary>
    /// メッセージ表示画面
    /// </summary>
    public class MessageForm : Form
    {
        public MessageForm(string message)
        {
            Text = "Garronia";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 150);
            Label label = new Label { Text = message, Location = new Point(20, 20), Size = new Size(380, 80) };
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(320, 110) };
            Controls.Add(label);
            Controls.Add(okButton);
            AcceptButton = okButton;
        }
    }
}
