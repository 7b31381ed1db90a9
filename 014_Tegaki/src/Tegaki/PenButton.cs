using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Tegaki
{
    /// <summary>
    /// ペン・消しゴムの種類と太さを選ぶボタン。
    /// 同じパネルのペンボタンのうち１つだけが選択され、選択したボタンのペン種別と太さを
    /// インクツールに設定する。選択状態で背景画像が切り替わる。
    /// </summary>
    public class PenButton : TwoBackGroundButton
    {
        /// <summary>
        /// ペン種別（0:ペン 3:消しゴム）
        /// </summary>
        [Category("手書きプロパティ")]
        public int PenKind { get; set; }

        /// <summary>
        /// ペンの太さ
        /// </summary>
        [Category("手書きプロパティ")]
        public int PenSize { get; set; }

        /// <summary>
        /// 設定先のインクツール
        /// </summary>
        [Category("手書きプロパティ")]
        public AxInkToolNXLib.AxInkToolNX TargetAxInkToolNX { get; set; }

        /// <summary>
        /// 選択状態
        /// </summary>
        [Category("手書きプロパティ")]
        [Description("選択するとペン種別と太さをインクツールに設定し、同じパネルの他のペンボタンを非選択にします。")]
        public bool OnSelect
        {
            get { return this.IsSelect; }
            set
            {
                this.IsSelect = value;
                if (!value)
                {
                    return;
                }
                //同じパネルの他のペンボタンを非選択にする
                if (this.Parent != null)
                {
                    foreach (Control c in this.Parent.Controls)
                    {
                        PenButton other = c as PenButton;
                        if (other != null && other != this && other.OnSelect)
                        {
                            other.OnSelect = false;
                        }
                    }
                }
                //インクツールにペン種別と太さを設定（デザイナーではインクツールより先に選択される）
                if (TargetAxInkToolNX != null)
                {
                    TargetAxInkToolNX.PenKind = (short)PenKind;
                    TargetAxInkToolNX.PenWidth = (short)PenSize;
                }
            }
        }

        /// <summary>
        /// 押下時に選択する
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            this.OnSelect = true;
            base.OnClick(e);
        }
    }
}
