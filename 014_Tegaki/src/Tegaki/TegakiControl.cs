/*
 * Hosts a handwriting pad: pen strokes go into inkTool, and each time the pen lifts a 200 ms timer
 * copies them to inkFep for recognition. The recognized text is shown in labelTempText, and the OK
 * button publishes it through ReturnDecideText and the DecideText event. buttonKindChange.IsSelect
 * is the single language flag (true means English mode); it selects the recognizer settings, the
 * background image and how the text is post-processed. The _install flag guards every call into
 * the two ink controls, so the layout and buttons still work when recognition is not installed.
 * GradeId must be set before InitializeControl outside design mode, or an ArgumentException is
 * thrown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
namespace Tegaki
{
    /// <summary>
    /// 一太郎手書き認識ユーザコントロール
    /// </summary>
    public partial class TegakiControl : UserControl
    {
        /// <summary>
        /// 手書き認識のインストール状態
        /// </summary>
        private bool _install;

        /// <summary>
        /// Width-to-height multipliers passed to setWidth, which always sets Width from the current
        /// Height; for example, a height of 38 with 5.7 gives floor(216.6) = 216 px.
        /// </summary>
        private const double RATIO_X_PEN_BUTTON = 1d;
        private const double RATIO_X_PEN_PANEL = 0.5;
        private const double RATIO_X_SETTIONG_BUTON = 1.5;
        private const double RATIO_X_TEXTTYPE_BUTON = 3d;
        private const double RATIO_X_BACKGROUND_BUTON = 2d;
        private const double RATIO_X_KINDCHANGE_BUTON = 5.7;
        private const double RATIO_X_OK_BUTON = 0.45;

        /// <summary>
        /// 再描画用タイマー
        /// </summary>
        private Timer timerRefresh;

        /// <summary>
        /// OKボタン・空白ボタンを押下したときにイベントが発生します。確定したテキストはReturnDecideTextに保存しています。
        /// </summary>
        public event EventHandler<EventArgs> DecideText;
        /// <summary>
        /// Raised by the OK and space buttons only; the paragraph and backspace buttons send keys
        /// instead and never set ReturnDecideText.
        /// </summary>
        [Browsable(true)]
        [Description("OKボタン・空白ボタンを押下したときにイベントが発生します。確定したテキストはReturnDecideTextに保存しています。")]
        protected virtual void OnDecideText(EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler<EventArgs> handler = DecideText;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// 学年ID
        /// </summary>
        private string _gradeId = null;
        /// <summary>
        /// Setting this immediately re-evaluates the button states, so assigning null at run time
        /// (outside design mode) throws; "E1" to "E3" turn the clear, space and paragraph buttons
        /// to their non-selected images, and any other value selects them.
        /// </summary>
        [Browsable(true)]
        [Description("学年IDを設定します。この項目は必須項目です。 E1～J1")]
        [Category("手書きプロパティ")]
        public string GradeId
        {
            get { return _gradeId; }
            set
            {
                _gradeId = value;
                setButtonImages(false);
            }
        }

        /// <summary>
        /// 確定させたテキスト
        /// </summary>
        private string _returnDecideText = null;
        [Browsable(true)]
        [Description("確定イベントで確定されたテキストが入ります。")]
        [Category("手書きプロパティ")]
        public string ReturnDecideText
        {
            // Holds the text of the most recent decide event; it is not cleared after the event
            // fires.
            get
            {
                return _returnDecideText;
            }
            set
            {
                // Only "\r\n" pairs are removed, so "ab\r\ncd" becomes "abcd", a lone "\n" is
                // kept, and null is stored unchanged.
                _returnDecideText = value;
                if (_returnDecideText != null)
                {
                    _returnDecideText = _returnDecideText.Replace("\r\n", "");
                }
            }
        }
       
        /// <summary>
        /// 初期化関数メソッド
        /// </summary>
        [Browsable(true)]
        [Description("初期設定を行います。※GradeID:学年IDは保持されたままです。")]
        public void InitializeControl()
        {
            // Passing false makes setButtonImages require GradeId, so this must run after GradeId
            // is set; it also clears ink and resets to Japanese mode.
            InitializeInkAndSettingInfo(false);
            // The zoom scaling runs only on the first call, because FirastTime is cleared, so
            // repeated initialization does not compound the scale.
            if (FirastTime)
            {
                //ズーム倍率分のサイズ変更
                double maxZoomRatio = DaldeZa.Common.Util.ScreenUtil.getScale();
                // The same factor is used for both axes; Scale resizes child bounds, but the label
                // font is rescaled separately below.
                SizeF s = new SizeF(Convert.ToSingle(maxZoomRatio), Convert.ToSingle(maxZoomRatio));
                this.Scale(s);
                FirastTime = false;
                // For example, a 10 pt label with a factor of 1.25 becomes 12.5 pt.
                setFont(this.labelTempText, s.Width, false);
            }
        }
        /// <summary>
        /// フォント設定メソッドです。
        /// </summary>
        /// <param name="cont">設定するコントロール</param>
        /// <param name="size">現在のフォントサイズ</param>
        /// <param name="fstyleB">太字にするか</param>
        private void setFont(Control cont, float size,bool fstyleB)
        {
            // size is a multiplier applied to the control's current font size, not an absolute
            // point size.
            if (fstyleB)
            {
                cont.Font = new System.Drawing.Font("メイリオ", cont.Font.Size * size, FontStyle.Bold);    
            }
            else
            {
                cont.Font = new System.Drawing.Font("メイリオ", cont.Font.Size * size);
            }

        }

        /// <summary>
        /// FirastTime状態
        /// </summary>
        private bool FirastTime = true;
        /// <summary>
        /// インクデータを消去します。
        /// </summary>
        [Browsable(false)]
        [Description("インクデータをクリアします。ペン・手書き認識種別の設定は保持されます。")]
        public void cleanInkData()
        {
            // Removes strokes and the pending text only; the pen choice and language mode are left
            // as they are.
            cleanInk();
        }

        /// <summary>
        /// 手書きパネルの数
        /// </summary>
        private int _tegakiPanelCount = 2;

        /// <summary>
        /// コンストラクタメソッド
        /// </summary>
        public TegakiControl()
        {
            // Not selectable, so clicking the control does not move focus away from wherever the
            // decided text or sent keys are meant to go.
            this.SetStyle(ControlStyles.Selectable, false);
            try
            {
                // Any exception during setup, such as the ink controls failing to initialize, is
                // swallowed and the control is simply hidden.
                InitializeComponent();
                InitializeInkAndSettingInfo(true);
                // Set after InitializeComponent so that automatic font scaling does not fight the
                // manual layout done in SizeChanged and InitializeControl.
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            }
            catch
            {
                this.Visible = false;
            }
        }

        /// <summary>
        /// Height must already be final; for example, a height of 48 with a ratio of 1.5 gives a
        /// width of 72.
        /// </summary>
        private void setWidth(Control c, double ratio)
        {
            c.Width = (int)Math.Floor(c.Height * ratio);
        }
        /// <summary>
        /// Lays out everything from the control's height, then centers it. At the default 852x320,
        /// pen buttons are 48 px and panelPen is 361 wide, and the function buttons are 38 high,
        /// with kind change at 201 and 216 wide. The function row ends at 381+417=798, which is
        /// within 852, so the loop exits after one pass.
        /// </summary>
        private void TegakiControl_SizeChanged(object sender, EventArgs e)
        {         
            //全サイズ取得
            //  解説用コメントで画面のサイズを記載。
            //  1.新Tegakiの大きさ
            //  新Tegaki　コントロールサイズ
            //    上 0[px]
            //    幅 852[px]
            //    下 320[px]
            //    端 0[px]
            // 
            // 全サイズ取得
            int allHeight = this.Height;
            int allWidth = this.Width;      
            // Pen buttons take 15% of the control height, for example floor(320*0.15)=48; a
            // too-narrow width may lower this value for a second pass.
            int buttonSize = (int)Math.Floor(this.Height * 0.15);
            //適正サイズではないときはループ最大２回
            //  2.適正サイズ判定
            for (int i = 0; i <= 1; i++)
            {
                #region 2.「適正サイズ判定」
                /**
                 * バックグランドの大きさ
                 *                                  (コントロールの大きさ)
                 *  上 10[px]                          上 0[px]
                 *  幅 all.Height - 40[px] - 10[px]    幅 852[px]
                 *  下 10[px]      バック              下 320[px]
                 *  端 all.Width  - 1[px]              端 0[px]
                 **/

                //背景設定用に「設計書の値」をメンバに保持
                //全サイズからサイズパラメータ取得
                //  3.各サイズ取得
                #region 3.「各サイズ取得」
                //ボタンサイズ設定と、変動可能なサイズ取得
                //そのための連続処理
                #region ボタンサイズ設定と、変動可能なサイズ取得（左下　手動編集操作ボタン）
                //左下ボタンの設定
                buttonAllClean.Height = buttonSize;
                buttonPenBig.Height = buttonSize;
                buttonPenMiddle.Height = buttonSize;
                buttonPenSmall.Height = buttonSize;
                buttonEraserBig.Height = buttonSize;
                buttonEraserMiddle.Height = buttonSize;
                buttonEraserSmall.Height = buttonSize;
                #region ボタン間の幅
                // Pen and eraser buttons are square because their ratio is 1.
                setWidth(buttonAllClean, RATIO_X_PEN_BUTTON);
                setWidth(buttonPenBig, RATIO_X_PEN_BUTTON);
                setWidth(buttonPenMiddle, RATIO_X_PEN_BUTTON);
                setWidth(buttonPenSmall, RATIO_X_PEN_BUTTON);
                setWidth(buttonEraserBig, RATIO_X_PEN_BUTTON);
                setWidth(buttonEraserMiddle, RATIO_X_PEN_BUTTON);
                setWidth(buttonEraserSmall, RATIO_X_PEN_BUTTON);
                #endregion
                //左下ボタン整列
                buttonAllClean.Left = 5;
                // There is a 15 px gap after the clear button; the six pen and eraser buttons then
                // sit edge to edge.
                buttonPenBig.Left = buttonAllClean.Left + buttonAllClean.Width + 15;
                buttonPenMiddle.Left = buttonPenBig.Left + buttonPenBig.Width;
                buttonPenSmall.Left = buttonPenMiddle.Left + buttonPenMiddle.Width;
                buttonEraserBig.Left = buttonPenSmall.Left + buttonPenSmall.Width;
                buttonEraserMiddle.Left = buttonEraserBig.Left + buttonEraserBig.Width;
                buttonEraserSmall.Left = buttonEraserMiddle.Left + buttonEraserMiddle.Width;
                //左下ボタンのパネル
                panelPen.Width = buttonEraserSmall.Left + buttonEraserSmall.Width + 5;
                // The height depends on the clear button's Top inside the panel, which is 5, so
                // panelPen ends up 5+48+5=58 px tall.
                panelPen.Height = buttonAllClean.Top + buttonAllClean.Height + 5;
                #endregion
                #region ボタンサイズ設定と、変動可能なサイズ取得（上段　変換結果表示パネル）
                //変換結果表示パネル
                panelTempText.Top = panelPen.Top + panelPen.Height + 5;
                // The text strip is 10% of the control height, for example 32 px, with a 22 px
                // label inside it.
                panelTempText.Height = (int)Math.Floor(this.Height * 0.1);
                labelTempText.Height = panelTempText.Height - 10;
                //labelTempTextに最大の文字サイズを適用
                Graphics g = CreateGraphics();
                // Picks the largest whole font size whose measured line height fits the label,
                // with a floor of 1 so the font is never 0.
                labelTempText.Font = new System.Drawing.Font("メイリオ", Math.Max(1, setFontSize("フォントサイズ", labelTempText.Height, g)));
                //変換結果表示パネルとOKボタン縦幅設定。インプットパネル
                panelFreeHands.Top = panelTempText.Top + panelTempText.Height + 5;
                buttonOk.Top = panelFreeHands.Top;
                #endregion
                #region ボタンサイズ設定と、変動可能なサイズ取得（下段　ファンクション操作ボタン）
                //スペースボタン改行ボタンのサイズ設定
                buttonSize = (int)Math.Floor(buttonSize * 0.8);
                // Function buttons are 80% of the pen button size, for example floor(48*0.8)=38.
                buttonBackSpace.Height = buttonSize;
                buttonParagraph.Height = buttonSize;
                buttonSpace.Height = buttonSize;
                buttonKindChange.Height = buttonSize;
                //ボタン幅
                setWidth(buttonBackSpace, RATIO_X_SETTIONG_BUTON);
                setWidth(buttonParagraph, RATIO_X_SETTIONG_BUTON);
                setWidth(buttonSpace, RATIO_X_SETTIONG_BUTON);
                setWidth(buttonKindChange, RATIO_X_KINDCHANGE_BUTON);
                //ファンクションボタン整列
                buttonSpace.Left = 0;
                buttonParagraph.Left = buttonSpace.Left + buttonSpace.Width + 5;
                buttonBackSpace.Left = buttonParagraph.Left + buttonParagraph.Width + 5;
                // There is a 20 px gap before the wide language button; the other function buttons
                // are 5 px apart.
                buttonKindChange.Left = buttonBackSpace.Left + buttonBackSpace.Width + 20;
                //ファンクションボタン幅
                panelFunctionButton.Height = buttonKindChange.Top + buttonKindChange.Height + 5;
                panelFunctionButton.Width = buttonKindChange.Left + buttonKindChange.Width;
                //ファンクションのパネル設定
                panelFunctionButton.Left = panelPen.Left + panelPen.Width + 15;
                #endregion
                #endregion
                //条件判定
                //最大限の大きさ以上の場合は処理終了
                if (this.Width < panelFunctionButton.Left + panelFunctionButton.Width)
                {
                    // The function row overflows the control, so buttonSize is scaled by
                    // Width/(row right edge + 70) and the loop runs once more; after the second
                    // pass the result is kept even if it still overflows.
                    float p = 0;
                    p = this.Width;
                    //最大の横比率取得
                    p = p / (panelFunctionButton.Left + panelFunctionButton.Width + 70);

                    //最大の横比率となる、ボタンサイズ算出
                    buttonSize = (int)Math.Floor((double)(buttonAllClean.Width * p));
                    //再計算中・・再計算をするとループしながらサイズが整列させていく処理となる
                }
                else
                {
                    // The row fits, so the sizes computed in this pass are final.
                    break;
                }

                #endregion
            }
            //  4.設計書の値にする
            #region 4「設計書の値にする」
            //制御パネルセット
            //縦幅
            panelMain.Height = allHeight - 40 - 10;
            // panelMain keeps 10 px above it and 40 px below it out of the full height, for
            // example 320-50=270.
            panelMain.Top = 10;
            #region 手書きパネル縦幅取得
            // This is the space left under the text strip, for example 270-68-32-10=160; if it is
            // negative, the previous heights of the OK button and the pad are kept.
            int allHeight2 = panelMain.Height - panelTempText.Top - panelTempText.Height - 10;
            if (allHeight2 >= 0)
            {
                buttonOk.Height = allHeight2;
                panelFreeHands.Height = allHeight2;
            }
            //幅
            setWidth(buttonOk, RATIO_X_OK_BUTON);
            //手書き認識パネル幅取得
            int width = allWidth - (buttonOk.Width + 15);
            //手書きパネルのHeight(高さ)
            int height = panelFreeHands.Height;
            #region 適正幅に合わせて手書きパネル拡大
            // If fewer than two square cells fit beside the OK button, the pad height is cut to
            // half the available width, using integer division, so that exactly two fit.
            if (height * 2 > width)
            {
                // 縦横比率をなくす
                buttonOk.Height = width / 2;
                setWidth(buttonOk, RATIO_X_OK_BUTON);
                panelFreeHands.Height = buttonOk.Height;
                height = panelFreeHands.Height;
                width = allWidth - (buttonOk.Width + 15);
            }
            #endregion
            //手書きパネルの数を決定（2～8）
            int sizer = (width - (width % height)) / height;
            if (sizer >= 0 && sizer <= 2)
            {
                _tegakiPanelCount = 2;
            }
            else if (sizer >= 8)
            {
                _tegakiPanelCount = 8;
            }
            else
            {
                _tegakiPanelCount = sizer;
            }
            // The pad is exactly cells × height wide, so any leftover width is not used by the
            // pad.
            panelFreeHands.Width = height * _tegakiPanelCount;
            //パネル幅
            int panelAllWidth = panelFreeHands.Width + buttonOk.Width + 5;
            panelMain.Width = panelAllWidth;

            // panelMain is widened when needed so the function row fits, for example from 717 to
            // 381+417+5=803.
            if (panelMain.Width < panelFunctionButton.Left + panelFunctionButton.Width + 5)
            {
                panelMain.Width = panelFunctionButton.Left + panelFunctionButton.Width + 5;
            }

            // Centers the text strip and pad inside the wider panelMain, for example
            // floor((803-717)/2) = 43.
            int RevicseX = (int)Math.Floor((panelMain.Width - panelAllWidth) / (decimal)2);


            //上段
            labelTempText.Left = 5;
            labelTempText.Top = 0;
            panelTempText.Left = RevicseX;
            panelTempText.Width = panelAllWidth;
            labelTempText.Width = panelTempText.Width - 10;
            labelTempText.Height = panelTempText.Height;
            //中段
            panelFreeHands.Left = RevicseX;
            buttonOk.Left = panelFreeHands.Left + panelFreeHands.Width + 5;
            //全体サイズ決定
            decimal RevicseX2 = default(decimal);
            // panelMain is centered in the control, for example floor((852-803)/2) = 24; if it is
            // wider than the control, it sticks to the left edge.
            RevicseX2 = allWidth - panelMain.Width;
            if (RevicseX2 > 0)
            {
                panelMain.Left = int.Parse(Math.Floor(RevicseX2 / 2).ToString());
            }
            else
            {
                panelMain.Left = 0;
            }
            #endregion
            //バックグラウンド設定
            if (buttonKindChange.IsSelect)
            {
                // The background is reloaded because the image chosen depends on the
                // _tegakiPanelCount just computed.
                changeTegakiBackGround(Enum.enumBackGroundImage.Engrish);
            }
            else
            {
                changeTegakiBackGround(Enum.enumBackGroundImage.Japanese);
            }
            #endregion
        }
        /// <summary>
        /// 表示できる最適なフォントサイズを返す
        /// </summary>
        /// <param name="str">確定済の領域に表示される文字列</param>
        /// <param name="heightSize">高さ</param>
        /// <param name="g">Grahpics</param>
        /// <returns>フォントサイズ</returns>
        private int setFontSize(string str, int heightSize, Graphics g)
        {
            // Measures the sample text at size 1 and returns how many times its height fits into
            // heightSize, truncated to a whole number.
            SizeF size = g.MeasureString(str, new System.Drawing.Font("メイリオ", 1));
            return (int)((float)heightSize / size.Height);
        }


        /// <summary>
        /// ペンを下ろしたときに発生するイベント
        /// タイマー停止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inkTool_OnPenDown(object sender, EventArgs e)
        {
            // A new stroke cancels the pending recognition, so text is only recognized after the
            // pen has stayed up for the timer interval.
            this.timerOnPenUp.Stop();
        }

        /// <summary>
        /// ペンを上げたときに発生するイベント
        /// タイマーを起動させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InkTool_OnPenUp(object sender, EventArgs e)
        {
            // Start after Stop restarts the full interval, so each pen-up delays recognition
            // again.
            this.timerOnPenUp.Start();
        }

        /// <summary>
        /// OnPenUp後にタイマーで認識をスタートし、一定時間後に開始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerOnPenUp_Tick(object sender, EventArgs e)
        {
            // Serializes all of inkTool's strokes into inkFep, so each recognition covers
            // everything written so far and replaces the label text rather than appending to it.
            if (_install)
            {
                //認識を始める
                inkFep.LoadInkText(this.inkTool.SaveInkText());
                if (buttonKindChange.IsSelect)
                {
                    // In English mode, full-width spaces become half-width and StrConv Narrow with
                    // the Japanese locale 1041 turns the remaining full-width characters into
                    // half-width ones.
                    labelTempText.Text = inkFep.GetString().Replace("\r\n", "").Replace("　", " ");
                    labelTempText.Text = Strings.StrConv(labelTempText.Text, VbStrConv.Narrow, 1041);
                }
                else
                {
                    // In Japanese mode, line breaks are removed and the characters are left as
                    // recognized.
                    labelTempText.Text = inkFep.GetString().Replace("\r\n", "");
                }
                //認識結果の書き込み・手入力領域のクリア
                inkFep.ClearInk();
            }
            //タイマーストップ
            this.timerOnPenUp.Stop();
        }

        /// <summary>
        /// 全消去を押下したときにインクデータを初期化する。
        /// （ペン種別・大きさ・手書き認識種別は現在の状態）を保持する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonAllClean_Click(object sender, EventArgs e)
        {
            cleanInk();
        }

        /// <summary>
        /// 「確定ボタン」押下時に、表示していたテキストが確定テキストとして
        /// ReturnDecideText(戻り値)に保存される。
        /// その後、「エディタ欄」を初期化する。
        /// 改行コードは取り除いて格納されている。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // With no pending text, OK does nothing and no event is raised.
            if (this.labelTempText.Text == null || this.labelTempText.Text == string.Empty)
            {
                return;
            }
            // The text is stored before cleanInk blanks the label and before the event fires, so
            // handlers can read it from ReturnDecideText.
            this.ReturnDecideText = this.labelTempText.Text;
            cleanInk();
            OnDecideText(e);
        }

        /// <summary>
        /// 改行ボタン押下の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bttonParagraph_Click(object sender, EventArgs e)
        {
            // Sends code 13, the carriage-return/Enter code, through SendKeyCode; the pending text
            // and ink are left untouched.
            SendKeyCode skc = new SendKeyCode();
            skc.Sendkey(13);
        }

        /// <summary>
        /// バックスペースボタン押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonBackSpace_Click(object sender, EventArgs e)
        {
            // Sends code 8, the backspace code, in the same way as the paragraph button.
            SendKeyCode skc = new SendKeyCode();
            skc.Sendkey(8);
        }

        /// <summary>
        /// 「空白ボタン」押下時に空白を格納し、OnDecideText(e)イベントが発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSpace_Click(object sender, EventArgs e)
        {
            // English mode decides a half-width space, and Japanese mode a full-width one; the ink
            // and pending text are kept.
            if (this.buttonKindChange.IsSelect)
            {
                this.ReturnDecideText = " ";
            }
            else
            {
                this.ReturnDecideText = "　";
            }
            OnDecideText(e);
        }

        /// <summary>
        /// 「種別変更ボタン」押下時
        /// 日本語を書く状態にする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonKindJapane_Click(object sender, EventArgs e)
        {
            // Forces Japanese mode; changeLanguageKind clears the ink only if the mode actually
            // changes.
            changeLanguageKind(Enum.enumLanguageKind.Japanese);
        }

        /// <summary>
        /// 「種別変更ボタン」押下時
        /// 英語を書く状態にする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonKindEnglish_Click(object sender, EventArgs e)
        {
            // Forces English mode, with the same clear-only-on-change rule.
            changeLanguageKind(Enum.enumLanguageKind.Engrish);
        }
        /// <summary>
        /// すべてを各種項目を初期値にし、インクデータを消去する。
        /// </summary>
        private void cleanInk()
        {
            // The ink controls are touched only when recognition is installed, but the pending
            // text is always blanked.
            if (_install)
            {
                inkFep.ClearInk();
                inkTool.ClearInk();
            }
            labelTempText.Text = string.Empty;
        }

        /// <summary>
        /// コントロールを初期化する関数
        /// </summary> 
        private void InitializeInkAndSettingInfo(bool firastFlg)
        {
            //インストールチェック
            _install = TegakiUtil.CheckInstall();
            //中くらいのペンに設定
            this.buttonPenMiddle.OnSelect = true;
            //インクデータを削除
            cleanInk();
            // The install check above must come first, since cleanInk and the steps below all
            // depend on _install; pressure sensitivity is turned off so stroke width comes only
            // from the pen buttons.
            if (_install)
            {
                //筆圧反映を無効に設定
                this.inkTool.UsePenPressure = 0;
            }
            //起動設定
            setButtonImages(firastFlg);            
            //起動設定
            //日本語手書きモードにする
            changeLanguageKind(Enum.enumLanguageKind.Japanese);
            //バックグラウンド初期設定
            changeTegakiBackGround(Enum.enumBackGroundImage.Japanese);
        }
        private void setButtonImages(bool firastFlg)
        {
            if (!DesignMode && _gradeId == null && !firastFlg)
            {
                // The constructor passes true, so a missing GradeId is allowed during construction
                // but not in later calls.
                throw new ArgumentException("パラメータ：学年IDが設定されていません。");
            }
            // A null GradeId in design mode or at construction falls to the default branch, which
            // selects all three buttons.
            switch (_gradeId)
            {
                case "E1":
                case "E2":
                case "E3":
                    //下段のファンクションボタンを非選択
                    buttonAllClean.IsSelect = false;
                    buttonSpace.IsSelect = false;
                    buttonParagraph.IsSelect = false;
                    break;
                default:
                    //下段のファンクションボタンを選択
                    buttonAllClean.IsSelect = true;
                    buttonSpace.IsSelect = true;
                    buttonParagraph.IsSelect = true;
                    break;
            }
        }
        /// <summary>
        /// 種別を切り替える
        /// </summary>
        /// <param name="kind"></param>
        private void changeLanguageKind(Enum.enumLanguageKind kind)
        {
            //切替ボタンを単体で使用している場合を想定し、切替処理の最初にエディタをクリアする
            if (((kind == Enum.enumLanguageKind.Engrish) && !buttonKindChange.IsSelect)
                || (kind == Enum.enumLanguageKind.Japanese) && buttonKindChange.IsSelect)
            {
                // Clears only on a real switch (English requested while in Japanese mode, or the
                // reverse), so repeating the current mode keeps the strokes.
                cleanInk();
            }
            if (_install)
            {
                // The recognizer is reconfigured on every call, even when the mode does not
                // change.
                inkFep.SetRecognizerKind(Enum.enumLanguageKindExt.getSetInt(kind), Enum.enumLanguageKindExt.getSetCustomerString(kind));
            }
            if (kind == Enum.enumLanguageKind.Japanese)
            {
                //英数変換機能
                if (_install)
                {
                    inkFep.RecogSpace = 0; //ON
                }
                //ボタン
                buttonKindChange.IsSelect = false;
                //バックグラウンド初期設定
                changeTegakiBackGround(Enum.enumBackGroundImage.Japanese);
            }
            else
            {
                //英数変換機能
                if (_install)
                {
                    inkFep.RecogSpace = 1; //OFF
                }
                //ボタン
                buttonKindChange.IsSelect = true;
                //バックグラウンド初期設定
                changeTegakiBackGround(Enum.enumBackGroundImage.Engrish);
            }
        }
        /// <summary>
        /// バックグラウンド初期設定
        /// </summary>
        private void changeTegakiBackGround(Enum.enumBackGroundImage bgKind)
        {
            // The image is chosen by both language and cell count; a null result turns the
            // background off, and nothing happens when recognition is not installed.
            string base64 = Enum.enumBackGroundImageExt.getBase64Image(bgKind, this._tegakiPanelCount);
            if (_install)
            {
                if (base64 == null)
                {
                    //背景画像を表示しない
                    inkTool.ShowBackImage = 0;
                    return;
                }
                //背景画像を表示する
                inkTool.ShowBackImage = 1;
                //バックグランドイメージを文字列で画像を送り込む
                inkTool.LoadBackImageText(base64);
            }
        }
        /// <summary>
        /// Creates a one-shot 10 ms timer after load so inkTool is repainted once the form is
        /// shown.
        /// </summary>
        private void TegakiControl_Load(object sender, EventArgs e)
        {
            // タイマー
            this.timerRefresh = new Timer();
            this.timerRefresh.Interval = 10;
            this.timerRefresh.Tick += new EventHandler(this.T_Tick);
            this.timerRefresh.Start();

        }
        private void T_Tick(object sender, EventArgs e)
        {
            // The timer is stopped and disposed after its first tick, so this refresh happens only
            // once per load.
            if (_install)
            {
                inkTool.Refresh();
            }
            //タイマーストップ
            this.timerRefresh.Stop();
            //タイマーのメモリ解放
            this.timerRefresh.Dispose();
        }

        /// <summary>
        /// 種別切替ボタン押下時にイベントが発生し、全消去・エディタクリアが発生する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonKindChange_Click(object sender, EventArgs e)
        {
            // Toggles the mode: English goes to Japanese and Japanese goes to English, which also
            // clears the ink and swaps the background.
            if (buttonKindChange.IsSelect)
            {
                changeLanguageKind(Enum.enumLanguageKind.Japanese);
            }
            else
            {
                changeLanguageKind(Enum.enumLanguageKind.Engrish);
            }
        }
    }
}
