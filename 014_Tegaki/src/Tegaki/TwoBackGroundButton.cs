using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Tegaki
{
    /// <summary>
    /// 選択時・非選択時の２つの背景画像を持ち、画像の上に文字を表示するボタン
    /// </summary>
    public class TwoBackGroundButton : PictureBox
    {
        /// <summary>
        /// 非選択時の背景画像
        /// </summary>
        [Category("手書きプロパティ")]
        public Image BackgroundImageNotSelect { get; set; }

        /// <summary>
        /// 選択時の背景画像
        /// </summary>
        [Category("手書きプロパティ")]
        public Image BackgroundImageSelect { get; set; }

        /// <summary>
        /// 選択状態
        /// </summary>
        private bool _isSelect;
        [Category("手書きプロパティ")]
        [Description("選択状態です。背景画像と文字色が切り替わります。")]
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                _isSelect = value;
                this.BackgroundImage = value ? BackgroundImageSelect : BackgroundImageNotSelect;
                Invalidate();
            }
        }

        /// <summary>
        /// 表示文字のフォント
        /// </summary>
        [Category("手書きプロパティ")]
        public Font LabelFont { get; set; }

        /// <summary>
        /// 表示文字
        /// </summary>
        private string _lavelText = string.Empty;
        [Category("手書きプロパティ")]
        public string LavelText
        {
            get { return _lavelText; }
            set
            {
                _lavelText = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 非選択時の文字色
        /// </summary>
        [Category("手書きプロパティ")]
        public Color TextColorImageNotSelect { get; set; }

        /// <summary>
        /// 選択時の文字色
        /// </summary>
        [Category("手書きプロパティ")]
        public Color TextColorImageSelect { get; set; }

        /// <summary>
        /// 背景画像の上に表示文字を中央揃えで描画する
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (!string.IsNullOrEmpty(_lavelText))
            {
                TextRenderer.DrawText(pe.Graphics, _lavelText, LabelFont ?? this.Font, this.ClientRectangle,
                    _isSelect ? TextColorImageSelect : TextColorImageNotSelect,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
