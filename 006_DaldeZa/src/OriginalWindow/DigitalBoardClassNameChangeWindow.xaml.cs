/*
 * Renames a digital board class. The dialog gets the button that shows the class name and logs
 * that it is displayed. On OK it checks the text box input, then sends the new name and the access
 * point label to the update logic. On success it writes the name back to that button and closes;
 * Cancel closes without changes. The wait cursor also works as a busy flag against repeated OK
 * presses.
 */
using DaldeZa.Common.Util;
using DaldeZa.Logic;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace DaldeZa.OriginalWindow
{
    /// <summary>
    /// DigitalBoardClassNameChangeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DigitalBoardClassNameChangeWindow : Window
    {
        /// <summary>
        /// Button owned by the caller; its Content is replaced only when the update succeeds.
        /// </summary>
        public Button _cllickedClassName;
        public DigitalBoardClassNameChangeWindow(Button clickedClassName)
        {
            this.InitializeComponent();
            _cllickedClassName = clickedClassName;

            GarroniaLogLogic.saveUseOkuLinkFunctionLog("digitalBoard02", DateTime.Now.Ticks, 0L);

            LogUtil.getLogger().Info("クラス名変更ダイアログ_表示");
        }

        /// <summary>
        /// キャンセルボタン押下時の処理を行います。
        /// </summary>
        public void btn_cancel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LogUtil.getLogger().Info("クラス名変更ダイアログ_キャンセルボタン押下");
            this.Close();
        }

        /// <summary>
        /// OKボタン押下時の処理を行います。
        /// </summary>
        public void btn_ok_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LogUtil.getLogger().Info("クラス名変更ダイアログ_OKボタン押下");
            // The wait cursor is a re-entry guard, so every branch below must reset it to Arrow or
            // OK stops responding.
            if (this.Cursor == Cursors.Wait) return;
            this.Cursor = Cursors.Wait;
            string className = txtBox_ClassName.Text;

            // クラス名の入力チェック
            if (String.IsNullOrEmpty(className))
            {
                new MessageWindow("クラス名は必ず指定してください。").ShowDialog();
                this.Cursor = Cursors.Arrow;
            }
            else if (String.IsNullOrWhiteSpace(className))
            {
                // Catches input such as "   ", which passes the empty check.
                new MessageWindow("クラス名は必ず指定してください。").ShowDialog();
                this.Cursor = Cursors.Arrow;
            }
            else if (className.Length > 10)
            {
                // Length counts UTF-16 code units, so "ABCDEFGHIJ" passes and 11 characters fail.
                new MessageWindow("クラス名は10文字以内で設定してください。").ShowDialog();
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                // クラス名（アクセスポイント名）更新
                if (DigitalBoardMirroringLogic.UpdateDigitalBoardClassName(App.loginUser.userId, App.digitalBardUseFlg, lbl_AccessPointName.Content.ToString(), className))
                {
                    // WPF reads a single underscore as an access-key marker, so "A_B" becomes
                    // "A__B" to display literally.
                    _cllickedClassName.Content = className.Replace("_", "__");
                    this.Cursor = Cursors.Arrow;
                    this.Close();
                }
                else
                {
                    // The dialog stays open so the user can retry.
                    new MessageWindow("クラス名の登録に失敗しました。ネットワーク接続を確認してください。").ShowDialog();
                    this.Cursor = Cursors.Arrow;
                }
            }
        }
    }
}
