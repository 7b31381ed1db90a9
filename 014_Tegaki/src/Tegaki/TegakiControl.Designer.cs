namespace Tegaki
{
    partial class TegakiControl
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TegakiControl));
            this.panelTempText = new System.Windows.Forms.Panel();
            this.labelTempText = new System.Windows.Forms.Label();
            this.panelFunctionButton = new System.Windows.Forms.Panel();
            this.buttonKindChange = new Tegaki.TwoBackGroundButton();
            this.buttonBackSpace = new Tegaki.TwoBackGroundButton();
            this.buttonSpace = new Tegaki.TwoBackGroundButton();
            this.buttonParagraph = new Tegaki.TwoBackGroundButton();
            this.panelFreeHands = new System.Windows.Forms.Panel();
            this.inkTool = new AxInkToolNXLib.AxInkToolNX();
            this.inkFep = new AxInkFepNDLib.AxInkFepND();
            this.panelMain = new System.Windows.Forms.Panel();
            this.buttonOk = new Tegaki.TwoBackGroundButton();
            this.panelPen = new System.Windows.Forms.Panel();
            this.buttonAllClean = new Tegaki.TwoBackGroundButton();
            this.buttonPenSmall = new Tegaki.PenButton();
            this.buttonPenMiddle = new Tegaki.PenButton();
            this.buttonPenBig = new Tegaki.PenButton();
            this.buttonEraserSmall = new Tegaki.PenButton();
            this.buttonEraserMiddle = new Tegaki.PenButton();
            this.buttonEraserBig = new Tegaki.PenButton();
            this.timerOnPenUp = new System.Windows.Forms.Timer(this.components);
            this.panelTempText.SuspendLayout();
            this.panelFunctionButton.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.buttonKindChange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonBackSpace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonSpace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonParagraph)).BeginInit();
            this.panelFreeHands.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.inkTool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inkFep)).BeginInit();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.buttonOk)).BeginInit();
            this.panelPen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.buttonAllClean)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPenSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPenMiddle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPenBig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEraserSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEraserMiddle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEraserBig)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTempText
            // 
            this.panelTempText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.panelTempText.Controls.Add(this.labelTempText);
            this.panelTempText.Location = new System.Drawing.Point(5, 70);
            this.panelTempText.Name = "panelTempText";
            this.panelTempText.Size = new System.Drawing.Size(829, 35);
            this.panelTempText.TabIndex = 5;
            // 
            // labelTempText
            // 
            this.labelTempText.BackColor = System.Drawing.Color.Transparent;
            this.labelTempText.Font = new System.Drawing.Font("メイリオ", 10F);
            this.labelTempText.Location = new System.Drawing.Point(5, 5);
            this.labelTempText.Name = "labelTempText";
            this.labelTempText.Size = new System.Drawing.Size(801, 25);
            this.labelTempText.TabIndex = 4;
            this.labelTempText.Text = "label1";
            this.labelTempText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelFunctionButton
            // 
            this.panelFunctionButton.Controls.Add(this.buttonKindChange);
            this.panelFunctionButton.Controls.Add(this.buttonBackSpace);
            this.panelFunctionButton.Controls.Add(this.buttonSpace);
            this.panelFunctionButton.Controls.Add(this.buttonParagraph);
            this.panelFunctionButton.Location = new System.Drawing.Point(393, 15);
            this.panelFunctionButton.Name = "panelFunctionButton";
            this.panelFunctionButton.Size = new System.Drawing.Size(439, 40);
            this.panelFunctionButton.TabIndex = 6;
            // 
            // buttonKindChange
            // 
            this.buttonKindChange.BackColor = System.Drawing.Color.Transparent;
            this.buttonKindChange.BackgroundImage = global::Tegaki.Properties.Resources.btn_Japanese;
            this.buttonKindChange.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonKindChange.BackgroundImageNotSelect = global::Tegaki.Properties.Resources.btn_Japanese;
            this.buttonKindChange.BackgroundImageSelect = global::Tegaki.Properties.Resources.btn_english;
            this.buttonKindChange.IsSelect = false;
            this.buttonKindChange.LabelFont = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.buttonKindChange.LavelText = "";
            this.buttonKindChange.Location = new System.Drawing.Point(210, 0);
            this.buttonKindChange.Name = "buttonKindChange";
            this.buttonKindChange.Size = new System.Drawing.Size(228, 40);
            this.buttonKindChange.TabIndex = 10;
            this.buttonKindChange.TabStop = false;
            this.buttonKindChange.TextColorImageNotSelect = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.buttonKindChange.TextColorImageSelect = System.Drawing.Color.White;
            this.buttonKindChange.Click += new System.EventHandler(this.buttonKindChange_Click);
            // 
            // buttonBackSpace
            // 
            this.buttonBackSpace.BackColor = System.Drawing.Color.Transparent;
            this.buttonBackSpace.BackgroundImage = global::Tegaki.Properties.Resources.btnDel;
            this.buttonBackSpace.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonBackSpace.BackgroundImageNotSelect = global::Tegaki.Properties.Resources.btnDel;
            this.buttonBackSpace.BackgroundImageSelect = global::Tegaki.Properties.Resources.btnDel;
            this.buttonBackSpace.ForeColor = System.Drawing.Color.Black;
            this.buttonBackSpace.IsSelect = false;
            this.buttonBackSpace.LabelFont = new System.Drawing.Font("メイリオ", 10F);
            this.buttonBackSpace.LavelText = "";
            this.buttonBackSpace.Location = new System.Drawing.Point(130, 0);
            this.buttonBackSpace.Name = "buttonBackSpace";
            this.buttonBackSpace.Size = new System.Drawing.Size(60, 40);
            this.buttonBackSpace.TabIndex = 10;
            this.buttonBackSpace.TabStop = false;
            this.buttonBackSpace.TextColorImageNotSelect = System.Drawing.Color.Black;
            this.buttonBackSpace.TextColorImageSelect = System.Drawing.Color.Black;
            this.buttonBackSpace.Click += new System.EventHandler(this.buttonBackSpace_Click);
            // 
            // buttonSpace
            // 
            this.buttonSpace.BackColor = System.Drawing.Color.Transparent;
            this.buttonSpace.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonSpace.BackgroundImage")));
            this.buttonSpace.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonSpace.BackgroundImageNotSelect = ((System.Drawing.Image)(resources.GetObject("buttonSpace.BackgroundImageNotSelect")));
            this.buttonSpace.BackgroundImageSelect = ((System.Drawing.Image)(resources.GetObject("buttonSpace.BackgroundImageSelect")));
            this.buttonSpace.ForeColor = System.Drawing.Color.Black;
            this.buttonSpace.IsSelect = true;
            this.buttonSpace.LabelFont = new System.Drawing.Font("メイリオ", 10F);
            this.buttonSpace.LavelText = "";
            this.buttonSpace.Location = new System.Drawing.Point(0, 0);
            this.buttonSpace.Name = "buttonSpace";
            this.buttonSpace.Size = new System.Drawing.Size(60, 40);
            this.buttonSpace.TabIndex = 9;
            this.buttonSpace.TabStop = false;
            this.buttonSpace.TextColorImageNotSelect = System.Drawing.Color.Black;
            this.buttonSpace.TextColorImageSelect = System.Drawing.Color.Black;
            this.buttonSpace.Click += new System.EventHandler(this.buttonSpace_Click);
            // 
            // buttonParagraph
            // 
            this.buttonParagraph.BackColor = System.Drawing.Color.Transparent;
            this.buttonParagraph.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonParagraph.BackgroundImage")));
            this.buttonParagraph.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonParagraph.BackgroundImageNotSelect = ((System.Drawing.Image)(resources.GetObject("buttonParagraph.BackgroundImageNotSelect")));
            this.buttonParagraph.BackgroundImageSelect = ((System.Drawing.Image)(resources.GetObject("buttonParagraph.BackgroundImageSelect")));
            this.buttonParagraph.ForeColor = System.Drawing.Color.Black;
            this.buttonParagraph.IsSelect = true;
            this.buttonParagraph.LabelFont = new System.Drawing.Font("メイリオ", 10F);
            this.buttonParagraph.LavelText = "";
            this.buttonParagraph.Location = new System.Drawing.Point(65, 0);
            this.buttonParagraph.Name = "buttonParagraph";
            this.buttonParagraph.Size = new System.Drawing.Size(60, 40);
            this.buttonParagraph.TabIndex = 8;
            this.buttonParagraph.TabStop = false;
            this.buttonParagraph.TextColorImageNotSelect = System.Drawing.Color.Black;
            this.buttonParagraph.TextColorImageSelect = System.Drawing.Color.Black;
            this.buttonParagraph.Click += new System.EventHandler(this.bttonParagraph_Click);
            // 
            // panelFreeHands
            // 
            this.panelFreeHands.Controls.Add(this.inkTool);
            this.panelFreeHands.Controls.Add(this.inkFep);
            this.panelFreeHands.Location = new System.Drawing.Point(5, 110);
            this.panelFreeHands.Name = "panelFreeHands";
            this.panelFreeHands.Size = new System.Drawing.Size(755, 190);
            this.panelFreeHands.TabIndex = 4;
            this.panelFreeHands.TabStop = true;
            // 
            // inkTool
            // 
            this.inkTool.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inkTool.Location = new System.Drawing.Point(0, 0);
            this.inkTool.Name = "inkTool";
            this.inkTool.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("inkTool.OcxState")));
            this.inkTool.Size = new System.Drawing.Size(755, 190);
            this.inkTool.TabIndex = 0;
            this.inkTool.TabStop = false;
            this.inkTool.OnPenDown += new System.EventHandler(this.inkTool_OnPenDown);
            this.inkTool.OnPenUp += new System.EventHandler(this.InkTool_OnPenUp);
            // 
            // inkFep
            // 
            this.inkFep.Location = new System.Drawing.Point(129, 110);
            this.inkFep.Name = "inkFep";
            this.inkFep.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("inkFep.OcxState")));
            this.inkFep.Size = new System.Drawing.Size(128, 90);
            this.inkFep.TabIndex = 1;
            this.inkFep.TabStop = false;
            this.inkFep.Visible = false;
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelFunctionButton);
            this.panelMain.Controls.Add(this.panelTempText);
            this.panelMain.Controls.Add(this.buttonOk);
            this.panelMain.Controls.Add(this.panelPen);
            this.panelMain.Controls.Add(this.panelFreeHands);
            this.panelMain.Location = new System.Drawing.Point(3, 3);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(843, 309);
            this.panelMain.TabIndex = 5;
            // 
            // buttonOk
            // 
            this.buttonOk.BackColor = System.Drawing.Color.Transparent;
            this.buttonOk.BackgroundImage = global::Tegaki.Properties.Resources.btn_enter;
            this.buttonOk.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonOk.BackgroundImageNotSelect = global::Tegaki.Properties.Resources.btn_enter;
            this.buttonOk.BackgroundImageSelect = null;
            this.buttonOk.IsSelect = false;
            this.buttonOk.LabelFont = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.buttonOk.LavelText = "";
            this.buttonOk.Location = new System.Drawing.Point(764, 111);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(68, 190);
            this.buttonOk.TabIndex = 8;
            this.buttonOk.TabStop = false;
            this.buttonOk.TextColorImageNotSelect = System.Drawing.Color.White;
            this.buttonOk.TextColorImageSelect = System.Drawing.Color.Black;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // panelPen
            // 
            this.panelPen.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelPen.BackgroundImage")));
            this.panelPen.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelPen.Controls.Add(this.buttonAllClean);
            this.panelPen.Controls.Add(this.buttonPenSmall);
            this.panelPen.Controls.Add(this.buttonPenMiddle);
            this.panelPen.Controls.Add(this.buttonPenBig);
            this.panelPen.Controls.Add(this.buttonEraserSmall);
            this.panelPen.Controls.Add(this.buttonEraserMiddle);
            this.panelPen.Controls.Add(this.buttonEraserBig);
            this.panelPen.Location = new System.Drawing.Point(5, 5);
            this.panelPen.Name = "panelPen";
            this.panelPen.Size = new System.Drawing.Size(375, 60);
            this.panelPen.TabIndex = 3;
            this.panelPen.TabStop = true;
            // 
            // buttonAllClean
            // 
            this.buttonAllClean.BackColor = System.Drawing.Color.Transparent;
            this.buttonAllClean.BackgroundImage = global::Tegaki.Properties.Resources.btntegakiclear;
            this.buttonAllClean.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonAllClean.BackgroundImageNotSelect = global::Tegaki.Properties.Resources.btntegakiclear_2;
            this.buttonAllClean.BackgroundImageSelect = global::Tegaki.Properties.Resources.btntegakiclear;
            this.buttonAllClean.ForeColor = System.Drawing.Color.Black;
            this.buttonAllClean.IsSelect = true;
            this.buttonAllClean.LabelFont = new System.Drawing.Font("メイリオ", 10F);
            this.buttonAllClean.LavelText = "";
            this.buttonAllClean.Location = new System.Drawing.Point(5, 5);
            this.buttonAllClean.Name = "buttonAllClean";
            this.buttonAllClean.Size = new System.Drawing.Size(50, 50);
            this.buttonAllClean.TabIndex = 6;
            this.buttonAllClean.TabStop = false;
            this.buttonAllClean.TextColorImageNotSelect = System.Drawing.Color.Black;
            this.buttonAllClean.TextColorImageSelect = System.Drawing.Color.Black;
            this.buttonAllClean.Click += new System.EventHandler(this.buttonAllClean_Click);
            // 
            // buttonPenSmall
            // 
            this.buttonPenSmall.BackColor = System.Drawing.Color.Transparent;
            this.buttonPenSmall.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonPenSmall.BackgroundImage")));
            this.buttonPenSmall.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonPenSmall.BackgroundImageNotSelect = ((System.Drawing.Image)(resources.GetObject("buttonPenSmall.BackgroundImageNotSelect")));
            this.buttonPenSmall.BackgroundImageSelect = ((System.Drawing.Image)(resources.GetObject("buttonPenSmall.BackgroundImageSelect")));
            this.buttonPenSmall.Location = new System.Drawing.Point(170, 5);
            this.buttonPenSmall.Name = "buttonPenSmall";
            this.buttonPenSmall.OnSelect = false;
            this.buttonPenSmall.PenKind = 0;
            this.buttonPenSmall.PenSize = 1;
            this.buttonPenSmall.Size = new System.Drawing.Size(50, 50);
            this.buttonPenSmall.TabIndex = 5;
            this.buttonPenSmall.TabStop = false;
            this.buttonPenSmall.TargetAxInkToolNX = this.inkTool;
            // 
            // buttonPenMiddle
            // 
            this.buttonPenMiddle.BackColor = System.Drawing.Color.Transparent;
            this.buttonPenMiddle.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonPenMiddle.BackgroundImage")));
            this.buttonPenMiddle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonPenMiddle.BackgroundImageNotSelect = ((System.Drawing.Image)(resources.GetObject("buttonPenMiddle.BackgroundImageNotSelect")));
            this.buttonPenMiddle.BackgroundImageSelect = ((System.Drawing.Image)(resources.GetObject("buttonPenMiddle.BackgroundImageSelect")));
            this.buttonPenMiddle.Location = new System.Drawing.Point(120, 5);
            this.buttonPenMiddle.Name = "buttonPenMiddle";
            this.buttonPenMiddle.OnSelect = true;
            this.buttonPenMiddle.PenKind = 0;
            this.buttonPenMiddle.PenSize = 5;
            this.buttonPenMiddle.Size = new System.Drawing.Size(50, 50);
            this.buttonPenMiddle.TabIndex = 4;
            this.buttonPenMiddle.TabStop = false;
            this.buttonPenMiddle.TargetAxInkToolNX = this.inkTool;
            // 
            // buttonPenBig
            // 
            this.buttonPenBig.BackColor = System.Drawing.Color.Transparent;
            this.buttonPenBig.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonPenBig.BackgroundImage")));
            this.buttonPenBig.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonPenBig.BackgroundImageNotSelect = ((System.Drawing.Image)(resources.GetObject("buttonPenBig.BackgroundImageNotSelect")));
            this.buttonPenBig.BackgroundImageSelect = ((System.Drawing.Image)(resources.GetObject("buttonPenBig.BackgroundImageSelect")));
            this.buttonPenBig.Location = new System.Drawing.Point(70, 5);
            this.buttonPenBig.Name = "buttonPenBig";
            this.buttonPenBig.OnSelect = false;
            this.buttonPenBig.PenKind = 0;
            this.buttonPenBig.PenSize = 10;
            this.buttonPenBig.Size = new System.Drawing.Size(50, 50);
            this.buttonPenBig.TabIndex = 3;
            this.buttonPenBig.TabStop = false;
            this.buttonPenBig.TargetAxInkToolNX = this.inkTool;
            // 
            // buttonEraserSmall
            // 
            this.buttonEraserSmall.BackColor = System.Drawing.Color.Transparent;
            this.buttonEraserSmall.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonEraserSmall.BackgroundImage")));
            this.buttonEraserSmall.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonEraserSmall.BackgroundImageNotSelect = ((System.Drawing.Image)(resources.GetObject("buttonEraserSmall.BackgroundImageNotSelect")));
            this.buttonEraserSmall.BackgroundImageSelect = ((System.Drawing.Image)(resources.GetObject("buttonEraserSmall.BackgroundImageSelect")));
            this.buttonEraserSmall.Location = new System.Drawing.Point(320, 5);
            this.buttonEraserSmall.Name = "buttonEraserSmall";
            this.buttonEraserSmall.OnSelect = false;
            this.buttonEraserSmall.PenKind = 3;
            this.buttonEraserSmall.PenSize = 10;
            this.buttonEraserSmall.Size = new System.Drawing.Size(50, 50);
            this.buttonEraserSmall.TabIndex = 2;
            this.buttonEraserSmall.TabStop = false;
            this.buttonEraserSmall.TargetAxInkToolNX = this.inkTool;
            // 
            // buttonEraserMiddle
            // 
            this.buttonEraserMiddle.BackColor = System.Drawing.Color.Transparent;
            this.buttonEraserMiddle.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonEraserMiddle.BackgroundImage")));
            this.buttonEraserMiddle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonEraserMiddle.BackgroundImageNotSelect = ((System.Drawing.Image)(resources.GetObject("buttonEraserMiddle.BackgroundImageNotSelect")));
            this.buttonEraserMiddle.BackgroundImageSelect = ((System.Drawing.Image)(resources.GetObject("buttonEraserMiddle.BackgroundImageSelect")));
            this.buttonEraserMiddle.Location = new System.Drawing.Point(270, 5);
            this.buttonEraserMiddle.Name = "buttonEraserMiddle";
            this.buttonEraserMiddle.OnSelect = false;
            this.buttonEraserMiddle.PenKind = 3;
            this.buttonEraserMiddle.PenSize = 20;
            this.buttonEraserMiddle.Size = new System.Drawing.Size(50, 50);
            this.buttonEraserMiddle.TabIndex = 1;
            this.buttonEraserMiddle.TabStop = false;
            this.buttonEraserMiddle.TargetAxInkToolNX = this.inkTool;
            // 
            // buttonEraserBig
            // 
            this.buttonEraserBig.BackColor = System.Drawing.Color.Transparent;
            this.buttonEraserBig.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonEraserBig.BackgroundImage")));
            this.buttonEraserBig.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonEraserBig.BackgroundImageNotSelect = ((System.Drawing.Image)(resources.GetObject("buttonEraserBig.BackgroundImageNotSelect")));
            this.buttonEraserBig.BackgroundImageSelect = ((System.Drawing.Image)(resources.GetObject("buttonEraserBig.BackgroundImageSelect")));
            this.buttonEraserBig.Location = new System.Drawing.Point(220, 5);
            this.buttonEraserBig.Name = "buttonEraserBig";
            this.buttonEraserBig.OnSelect = false;
            this.buttonEraserBig.PenKind = 3;
            this.buttonEraserBig.PenSize = 30;
            this.buttonEraserBig.Size = new System.Drawing.Size(50, 50);
            this.buttonEraserBig.TabIndex = 0;
            this.buttonEraserBig.TabStop = false;
            this.buttonEraserBig.TargetAxInkToolNX = this.inkTool;
            // 
            // timerOnPenUp
            // 
            this.timerOnPenUp.Interval = 200;
            this.timerOnPenUp.Tick += new System.EventHandler(this.timerOnPenUp_Tick);
            // 
            // TegakiControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelMain);
            this.Name = "TegakiControl";
            this.Size = new System.Drawing.Size(852, 320);
            this.Load += new System.EventHandler(this.TegakiControl_Load);
            this.SizeChanged += new System.EventHandler(this.TegakiControl_SizeChanged);
            this.panelTempText.ResumeLayout(false);
            this.panelFunctionButton.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.buttonKindChange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonBackSpace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonSpace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonParagraph)).EndInit();
            this.panelFreeHands.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.inkTool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inkFep)).EndInit();
            this.panelMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.buttonOk)).EndInit();
            this.panelPen.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.buttonAllClean)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPenSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPenMiddle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPenBig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEraserSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEraserMiddle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEraserBig)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private AxInkToolNXLib.AxInkToolNX inkTool;
        private AxInkFepNDLib.AxInkFepND inkFep;
        private System.Windows.Forms.Panel panelPen;
        private PenButton buttonEraserBig;
        private PenButton buttonPenSmall;
        private PenButton buttonPenMiddle;
        private PenButton buttonPenBig;
        private PenButton buttonEraserSmall;
        private PenButton buttonEraserMiddle;
        private System.Windows.Forms.Label labelTempText;
        private System.Windows.Forms.Panel panelTempText;
        private TwoBackGroundButton buttonAllClean;
        private System.Windows.Forms.Panel panelFreeHands;
        private System.Windows.Forms.Panel panelFunctionButton;
        private TwoBackGroundButton buttonBackSpace;
        private TwoBackGroundButton buttonSpace;
        private TwoBackGroundButton buttonParagraph;
        private TwoBackGroundButton buttonOk;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Timer timerOnPenUp;
        private TwoBackGroundButton buttonKindChange;
    }
}
