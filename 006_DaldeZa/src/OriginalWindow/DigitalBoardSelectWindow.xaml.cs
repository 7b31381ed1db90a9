/*
 * Shows a modal, topmost window that lists electronic-board access points as buttons, and either
 * starts screen mirroring to the one clicked or opens a rename dialog for it. The constructor
 * builds the button grid through ShowClassName. That method joins the reported access points with
 * the class names stored for the login user, placing named boards first and then unnamed access
 * points labelled with their own ID. CreateClassButton lays the buttons out three per row, and the
 * mouse-down and mouse-up handlers share two fields to give a pressed look and restore it. The
 * _mode field, switched by the change and select buttons, decides what a class-button click does,
 * and Window_Closed reports the mirroring state when the window was opened by a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using DaldeZa.Logic;
using DaldeZa.Common.Util;
using DaldeZa.Message;

namespace DaldeZa.OriginalWindow
{
    public partial class DigitalBoardSelectWindow : Window
    {
        /// <summary>
        /// Holds either "select", where a class button starts mirroring, or "change", where it
        /// opens the rename dialog; the click handler compares it as a plain string.
        /// </summary>
        private string _mode = "select";

        private Dictionary<string, string> _deviceNameList = new Dictionary<string, string>();

        /// <summary>
        /// ボタンクリック時のMargin格納用
        /// </summary>
        private Thickness _clikedBtnMargin = new Thickness();

        /// <summary>
        /// ボタンクリック時のEffect格納用
        /// </summary>
        private Effect _clikedBtnEffect;

        /// <summary>
        /// ShowDialog is called inside the constructor, so creating this window blocks the caller
        /// until it closes; callers must not call Show or ShowDialog themselves.
        /// </summary>
        public DigitalBoardSelectWindow()
        {
            InitializeComponent();

            // If mirroring is already running, the window stops it and closes without ever being
            // shown, so the same entry point works as an on/off toggle.
            if(App._topMenuWindow._isDuringMirroring)
            {
                App._topMenuWindow.EndMirroringInLancherEnd();

                this.Close();
            }
            else
            {
                ShowWndowByAnimation();

                // ShowClassName returns false only after it has already closed the window because
                // the access-point list was null; returning skips the rest of the setup and
                // ShowDialog.
                if (!ShowClassName())
                {
                    return;
                }

                _mode = "select";

                setThisWindowPlace();

                LogUtil.getLogger().Info("電子黒板設置クラス選択画面表示");
                // Logs use of the board-select screen with the current tick count; a separate
                // "digitalBoard03" entry is written when mirroring starts.
                GarroniaLogLogic.saveUseOkuLinkFunctionLog("digitalBoard01", DateTime.Now.Ticks, 0);

                ShowDialog();
            }
        }

        /// <summary>
        /// Only appends buttons to grid_className and never clears it, so a caller that rebuilds
        /// the list must clear the grid first, as the update button does.
        /// </summary>
        public bool ShowClassName()
        {
            string[] accessPointList = DigitalBoardMirroringLogic.GetDigitalBoardAccessPoint();
            // A null list closes this window and returns false, which the constructor treats as a
            // signal to stop.
            if(accessPointList == null)
            {
                this.Close();

                return false;
            }
            else
            {
                // An empty list returns true with no buttons and leaves lbl_offline as it was.
                if (accessPointList.Count() < 1)
                {
                    return true;
                }
            }

           var classNameList = DigitalBoardMirroringLogic.GetDigitalBoardClassName(App.loginUser.userId, App.digitalBardUseFlg);

            int leftMarginIndex = 0;
            int topMargin = 10;

            // leftMarginIndex and topMargin are passed by ref, so the second call continues the
            // grid where the first stopped and the unnamed access points follow the named ones.
            CreateClassNameButtonByDB(classNameList, accessPointList, ref leftMarginIndex, ref topMargin);
            CreateClassNameButtonByAccessPoint(classNameList.classList, accessPointList, ref leftMarginIndex, ref topMargin);

            // Any returnCode other than "0" shows the offline label, but buttons are still built
            // from whatever classList holds.
            lbl_offline.Visibility = classNameList.returnCode == "0" ? Visibility.Hidden : Visibility.Visible;

            return true;
        }

        /// <summary>
        /// Adds buttons in classList order, and only for entries whose access point is currently
        /// reported; stored names for absent access points get no button.
        /// </summary>
        private void CreateClassNameButtonByDB(Dto.DigitalBoardClassNameListDto classNameList, string[] accessPointList, ref int leftMarginIndex, ref int topMargin)
        {
            var classList = classNameList.classList;
            foreach (var itm in classList)
            {
                if (accessPointList.Contains(itm.accessPointID))
                {
                    CreateClassButton(itm.className, itm.accessPointID, ref leftMarginIndex, ref topMargin);
                }
            }
        }

        /// <summary>
        /// An access point that already has an entry in classList is skipped, since the previous
        /// method made its button; any other gets a button whose label and Uid are both the access
        /// point ID.
        /// </summary>
        private void CreateClassNameButtonByAccessPoint(List<Dto.DigitalBoardClassNameDto> classList, string[] accessPointList, ref int leftMarginIndex, ref int topMargin)
        {
            foreach (string accesspoint in accessPointList)
            {
                if(classList.Where(classData => classData.accessPointID == accesspoint).Count() > 0)
                {
                    continue;
                }

                CreateClassButton(accesspoint, accesspoint, ref leftMarginIndex, ref topMargin);
            }
        }

        /// <summary>
        /// このウインドウを最前面に表示します
        /// </summary>
        public void setThisWindowPlace()
        {
            this.Topmost = true;
        }

        /// <summary>
        /// ウインドウを表示させるアニメーションを行います
        /// </summary>
        private void ShowWndowByAnimation()
        {
            Storyboard storyboard = new Storyboard();

            // Fades the window in from opacity 0 to 1 over 500 ms.
            DoubleAnimation animationOpacity = new DoubleAnimation() { Duration = new TimeSpan(0, 0, 0, 0, 500) };
            // The chained assignments also set the window's own Opacity, first to 0 and then to 1,
            // so its local value ends at 1 apart from the animation.
            animationOpacity.From = Opacity = 0;
            animationOpacity.To = Opacity = 1;

            Storyboard.SetTarget(animationOpacity, this);
            Storyboard.SetTargetProperty(animationOpacity, new PropertyPath(OpacityProperty));

            storyboard.Children.Add(animationOpacity);

            storyboard.Begin();
        }

        /// <summary>
        /// Buttons sit in three columns at left margins 37.5, 225 and 412, with rows 80 apart
        /// starting at topMargin. For example, starting at index 0 and top 10, the fourth button
        /// lands at (37.5, 90) and leaves the index at 1. The index must stay between 0 and 2, or
        /// the array lookup throws.
        /// </summary>
        private void CreateClassButton(string className, string accesspoint, ref int lefrMarginIndex, ref int topMargin)
        {
            //ボタン作成
            Button _button = new Button();

            double[] btnMargine = new[] { 37.5, 225.0, 412.0 };
            // Uid carries the access point ID, which the click handler reads back as the mirroring
            // or rename target.
            _button.Uid = accesspoint;
            // WPF treats a single underscore in button text as an access-key marker, so
            // underscores are doubled to display literally; the click handler reverses this.
            _button.Content = className.Replace("_","__");
            _button.Margin = new Thickness(btnMargine[lefrMarginIndex], topMargin, 0, 10);
            _button.Width = 150;
            _button.Height = 50;
            _button.HorizontalAlignment = HorizontalAlignment.Left;
            _button.VerticalAlignment = VerticalAlignment.Top;
            _button.PreviewMouseUp += new MouseButtonEventHandler(button_ClassName_PreviewMouseUp);
            _button.PreviewMouseDown += new MouseButtonEventHandler(button_ClassName_PreviewMouseDown);

            //ボタンを親レイアウトに配置
            grid_className.Children.Add(_button);

            if (lefrMarginIndex == 2)
            {
                lefrMarginIndex = 0;
                topMargin = topMargin + 80;
            }
            else
            {
                lefrMarginIndex = lefrMarginIndex + 1;
            }
        }

        /// <summary>
        /// クラス名クリック時、クリック状態時のボタン形状作成
        /// </summary>
        private void button_ClassName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Button btn = (Button)sender;

            // Saves the pre-press margin and effect for mouse-up to restore; because these fields
            // are shared, only one pressed button can be tracked at a time.
            _clikedBtnMargin = btn.Margin;
            _clikedBtnEffect = btn.Effect;
            btn.Effect = null;
            // Removing the effect and shifting the button 1 px right and down gives it a pressed
            // look.
            btn.Margin = new Thickness(_clikedBtnMargin.Left + 1, _clikedBtnMargin.Top + 1, _clikedBtnMargin.Right, _clikedBtnMargin.Bottom);
        }

        /// <summary>
        /// ×ボタンクリックイベント
        /// </summary>
        public void btn_close_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LogUtil.getLogger().Info("電子黒板設置クラス選択画面_閉じるボタン押下");

            this.Close();
        }

        /// <summary>
        /// 更新ボタンクリックイベント
        /// </summary>
        private void btn_update_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LogUtil.getLogger().Info("電子黒板設置クラス選択画面_更新ボタン押下");

            // Without clearing first, each press would append a second copy of every button,
            // because ShowClassName only adds buttons.
            grid_className.Children.Clear();

            ShowClassName();
        }

        private void button_ClassName_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Button btn = (Button)sender;

            LogUtil.getLogger().Info("電子黒板設置クラス選択画面_クラス名ボタン押下");

            // Restores the look saved on mouse-down before any dialog opens, so the button does
            // not stay drawn as pressed.
            btn.Effect = _clikedBtnEffect;
            btn.Margin = _clikedBtnMargin;

            String accessPoint = btn.Uid;
            // For buttons made from an access point alone, this gives back the access point ID
            // itself.
            String className = btn.Content.ToString().Replace("__","_");

            // The rename path leaves _mode unchanged, so the select block below cannot also run on
            // the same click.
            if (_mode == "change")
            {
                DigitalBoardClassNameChangeWindow classNameChangeDialog = new DigitalBoardClassNameChangeWindow(btn);
                classNameChangeDialog.lbl_AccessPointName.Content = accessPoint;

                // The text box is prefilled only when the button showed a stored class name; an
                // unnamed button's label equals its access point ID.
                if (accessPoint != className)
                {
                    classNameChangeDialog.txtBox_ClassName.Text = className;
                }

                //クラス名変更ダイアログ表示前に最前面表示を解除
                this.Topmost = false;
                // Without dropping Topmost first, this topmost window could cover the modal rename
                // dialog.
                classNameChangeDialog.ShowDialog();
                //クラス名変更ダイアログ終了後に電子黒板ウィンドウを最前面に
                this.Topmost = true;
            }

            if (_mode == "select")
            {
                // StartMirroring returns a status string: each known value selects a message, "ok"
                // records the mirroring state, and any other value falls to default.
                string mirroringStatus = DigitalBoardMirroringLogic.StartMirroring(accessPoint);
                switch (mirroringStatus)
                {
                    // This status shows no message and leaves the window open for another choice.
                    case "fail_start_mirror950":
                        break;
                    case "busy":
                        {
                            var msg = "指定された以下のアクセスポイントは別の利用者が利用しています。" + Environment.NewLine;
                            // An empty class name falls back to the access point in both places,
                            // so the line reads as the ID followed by the same ID in brackets.
                            if (className == "")
                            {
                                msg += "　・" + accessPoint + "（" + accessPoint + "）";
                            }
                            else
                            {
                                msg += "　・" + className + "（" + accessPoint + "）";
                            }
                            new MessageWindow(msg).ShowDialog();
                        }
                        break;
                    case "offline":
                        {
                            var msg = "指定された以下のアクセスポイントはネットワークに接続されていません。" + Environment.NewLine;
                            if (className == "")
                            {
                                msg += "　・" + accessPoint + "（" + accessPoint + "）";
                            }
                            else
                            {
                                msg += "　・" + className + "（" + accessPoint + "）";
                            }
                            new MessageWindow(msg).ShowDialog();
                        }
                        break;
                    case "inuse":
                        {
                            var msg = "指定された以下のアクセスポイントへの接続を一度切断し、再度画面投影機能をお試しください。" + Environment.NewLine;
                            if (className == "")
                            {
                                msg += "　・" + accessPoint + "（" + accessPoint + "）";
                            }
                            else
                            {
                                msg += "　・" + className + "（" + accessPoint + "）";
                            }
                            new MessageWindow(msg).ShowDialog();
                        }
                        break;
                    // The "4:" status adds an extra line asking the user to set the board to a
                    // mode other than four screens.
                    case "4:":
                        {
                            var msg = "指定された以下のアクセスポイントは4画面モードで利用されています。" + Environment.NewLine;
                            msg += "ミライシードの画面投影機能を利用される場合は4画面以外のモードに設定してください。" + Environment.NewLine;
                            if (className == "")
                            {
                                msg += "　・" + accessPoint + "（" + accessPoint + "）";
                            }
                            else
                            {
                                msg += "　・" + className + "（" + accessPoint + "）";
                            }
                            new MessageWindow(msg).ShowDialog();
                        }
                        break;
                    case "ok":
                        // The constructor checks this flag on the next open to stop mirroring
                        // instead of listing boards, and Window_Closed reports it.
                        App._topMenuWindow._isDuringMirroring = true;
                        App._topMenuWindow._mirroringIPAddress = accessPoint;

                        GarroniaLogLogic.saveUseOkuLinkFunctionLog("digitalBoard03", DateTime.Now.Ticks, 0);
                        this.Close();
                        break;
                    default:
                        {
                            var msg = "指定した以下のアクセスポイントと通信ができませんでした。" + Environment.NewLine;
                            if (className == "")
                            {
                                msg += "　・" + accessPoint + "（" + accessPoint + "）";
                            }
                            else
                            {
                                msg += "　・" + className + "（" + accessPoint + "）";
                            }
                            new MessageWindow(msg).ShowDialog();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 「クラス名の変更」ボタン押下時動作
        /// </summary>
        private void btn_change_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LogUtil.getLogger().Info("電子黒板設置クラス選択画面_「クラス名の変更」ボタン押下");

            // Only the mode and the colours and visibility of the controls change; the class
            // buttons are not rebuilt.
            _mode = "change";

            //クラス名変更画面に
            canvas_main.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(52, 63, 111));
            btn_change.Visibility = System.Windows.Visibility.Hidden;
            btn_change_bg.Visibility = System.Windows.Visibility.Hidden;
            btn_select.Visibility = System.Windows.Visibility.Visible;
            btn_select_bg.Visibility = System.Windows.Visibility.Visible;

        }

        /// <summary>
        /// 「変更するクラス名の選択」ボタン押下時動作
        /// </summary>
        private void btn_select_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LogUtil.getLogger().Info("電子黒板設置クラス選択画面_「変更するクラス名の選択」ボタン押下");

            // Returns to select mode and the normal grey look, undoing btn_change_PreviewMouseUp.
            _mode = "select";

            //通常に
            canvas_main.Background = Brushes.Gray;
            btn_change.Visibility = System.Windows.Visibility.Visible;
            btn_change_bg.Visibility = System.Windows.Visibility.Visible;
            btn_select.Visibility = System.Windows.Visibility.Hidden;
            btn_select_bg.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Runs on every close path, including the closes made inside the constructor and
        /// ShowClassName.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The flag is reset before sending, so a later open that was not started by a message
            // sends no report; the message carries the current _isDuringMirroring value.
            if (App.okulinkStartDigitalBoardSelect)
            {
                //okulink_start_digitalboardメッセージより起動した場合は結果を返却する
                App.okulinkStartDigitalBoardSelect = false;
                App.launcherServerEndpoint.sendToOkulink(new OkuEndDigitalBoardMirroringMessage(App._topMenuWindow._isDuringMirroring).toJson());
            }
        }
    }
}
