/*
 * Keeps a WinForms form "hidden" without closing it, by shrinking it to zero size, removing its
 * border and taskbar entry and setting opacity to zero, then restoring the saved values to show it
 * again. The constructor records the original settings, hooks FormClosing and starts VisibleCheck,
 * an endless async loop. Every 500 ms that loop looks for two named mutexes, treating them as exit
 * and show commands, and compares Program.isBackground with its last applied value to decide
 * whether to call Hide or Show. FormClosing turns user close attempts into a switch to background
 * instead of closing.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace OkuLinkUpdate
{
    /// <summary>
    /// Programメインフォーム表示管理クラス
    /// </summary>
    public class FormState
    {
        /// <summary>
        /// 終了メニュー用フォーム終了許可フラグ
        /// </summary>
        public bool enableClose = false;

        /// <summary>
        /// 元フォーム幅
        /// </summary>
        private int orgWidth;
        /// <summary>
        /// Width captured in the constructor before Hide sets it to zero.
        /// </summary>
        public int getOrgWidth() { return orgWidth; }
        /// <summary>
        /// 元フォーム高さ
        /// </summary>
        public int orgHeight;
        public int getOrgHeight() { return orgHeight; }

        /// <summary>
        /// 元フォームボーダースタイル
        /// </summary>
        private FormBorderStyle orgFormBorderStyle;
        /// <summary>
        /// 元フォームタスクバー表示
        /// </summary>
        private bool orgShowInTaskbar;
        /// <summary>
        /// 元フォーム最前面表示
        /// </summary>
        private bool orgTopMost;

        /// <summary>
        /// 対象フォーム
        /// </summary>
        private Form form;

        /// <summary>
        ///　コンストラクタ
        /// </summary>
        /// <param name="f">フォーム</param>
        public FormState(Form f)
        {
            // The originals must be read before Hide overwrites them, or Show would restore zeros.
            orgWidth = f.Width;
            orgHeight = f.Height;
            orgFormBorderStyle = f.FormBorderStyle;
            orgShowInTaskbar = f.ShowInTaskbar;
            orgTopMost = f.TopMost;
            form = f;
            //フォームローディングでないとHideエラー
            form.FormClosing += new FormClosingEventHandler(FormClosing);
            // Hides immediately; visibility then follows Program.isBackground through
            // VisibleCheck.
            Hide();
            // Not awaited, because the method is async void and never returns; it keeps running
            // for the form's lifetime.
            VisibleCheck();
        }

        /// <summary>
        /// フォーム非表示
        /// </summary>
        public void Hide()
        {
            form.Width = 0;
            form.Height = 0;
            form.FormBorderStyle = FormBorderStyle.None;
            form.ShowInTaskbar = false;
            // TopMost is left untouched here; VisibleCheck restores it separately.
            form.Opacity = 0;
        }

        /// <summary>
        /// フォーム表示
        /// </summary>
        public void Show()
        {
            // Border and taskbar flag are restored before the size, so the width and height apply
            // to the restored frame.
            form.FormBorderStyle = orgFormBorderStyle;
            form.ShowInTaskbar = orgShowInTaskbar;
            form.Width = orgWidth;
            form.Height = orgHeight;
            form.Opacity = 100;
        }

        /// <summary>
        /// フォームClosingイベント
        /// </summary>
        public void FormClosing(object sender, FormClosingEventArgs e)
        {
            //フォーム終了操作の完了は公式のApplication.ExitかTaskManager.Endに限る
            if (enableClose == true)
            {
                // Once enableClose is set, the close goes ahead whatever the reason.
                return;
            }

            // Xボタン等がクリックされたとき
            if (e.CloseReason == CloseReason.UserClosing)
            {
                //フォームを閉じない
                e.Cancel = true;
            }
            else
            {
                // Closes caused by anything other than the user, such as Application.Exit, are not
                // cancelled.
                return;
            }

            //タスクバーやタスクトレイのメニューを開いている場合は非表示処理後に表示切替する
            Program.isBackground = true;
        }

        /// <summary>
        /// 表示切替チェック
        /// </summary>
        public async void VisibleCheck()
        {
            // Starting with the opposite of the current flag forces the first pass to apply a
            // state: if isBackground is true, isBackgroundMem is false, so Hide runs; if it is
            // false, Show runs.
            bool isBackgroundMem = !Program.isBackground;
            while (true)
            {
                bool isFormOkuLinkUpdate = false;
                bool isAppEnd = false;
                bool isTopMost = false;
                await Task.Run(() =>
                {
                    // The sleep and mutex probes run on a pool thread, so the form's own thread is
                    // not blocked between polls.
                    Thread.Sleep(500);

                    //アプリ終了コマンド受付
                    try
                    {
                        // OpenExisting throws when no mutex of that name exists; the empty catch
                        // treats that as "no command".
                        Mutex m = Mutex.OpenExisting("OkuLinkUpdateAppClose");
                        m.Dispose();
                        if (form is OkuLinkUpdate)
                        {
                            isFormOkuLinkUpdate = true;
                        }
                        isAppEnd = true;
                    }
                    catch (Exception) { }

                    //アプリケーションのメイン画面から起動させたときのみ受付
                    if (orgTopMost == false)
                    {
                            //表示コマンド受付
                            try
                        {
                            Mutex m = Mutex.OpenExisting("OkuLinkUpdateAppShow");
                            m.Dispose();
                            Program.isBackground = false;
                            // A show command while a download is in progress clears background
                            // mode but does not force the form to the front.
                            if (Program.okuLinkUpdateState != OkuLinkUpdateState.DOWNLOADING)
                            {
                                isTopMost = true;
                            }

                            // A show request while IDLE moves the state to BOOT; other states are
                            // kept.
                            if (Program.okuLinkUpdateState == OkuLinkUpdateState.IDLE)
                            {
                                Program.okuLinkUpdateState = OkuLinkUpdateState.BOOT;
                            }
                        }
                        catch (Exception) { }
                    }
                });
                // Form changes happen after the await, outside the Task.Run body.
                if (isAppEnd)
                {
                    //タスクトレイ用NotifyIconクラスを最初にDisposeしないと残るので先にClose
                    if (isFormOkuLinkUpdate)
                    {
                        ((OkuLinkUpdate)form).DisposeNotifyIcon();
                    }
                    Application.Exit();
                }
                if (isTopMost)
                {
                    //必ず最前面表示
                    form.TopMost = true;
                    // TopMost is raised only for the moment of Activate and then set back to its
                    // saved value, to bring the form to the front.
                    form.Activate();
                    form.TopMost = orgTopMost;
                }
                {
                    //フォーム表示非表示
                    bool isBackground = Program.isBackground;
                    // Acts only when the flag has changed since the last pass. For example, with
                    // the form shown and isBackgroundMem false, a FormClosing that sets
                    // isBackground to true makes the next poll call Hide and store true.
                    if (isBackground == true && isBackgroundMem == false)
                    {
                        Hide();
                        isBackgroundMem = isBackground;
                    }
                    else if (isBackground == false && isBackgroundMem == true)
                    {
                        Show();
                        isBackgroundMem = isBackground;
                    }
                }
            }
        }
    }
}
