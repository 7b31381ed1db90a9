/*
 * Holds one tile of the eraser layer, identified by row and column. It carries a WPF Image for the
 * background, the mask both as an ImageSource and as a byte array, and a flag for whether the tile
 * has changed. The constructor creates the Image with Stretch.Fill so its source fills the tile.
 * cleanImages drops the sources and mask and resets the flag but keeps the same Image object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;

namespace DaldeZa.Dto
{
    //「消しゴム」用の画像一覧を保持するDTO
    [Serializable]
    public class EraserImageDto
    {
        /// <summary>
        /// タイルの行番号
        /// </summary>
        public int row { get; set; }

        /// <summary>
        /// タイルの列番号
        /// </summary>
        public int column { get; set; }

        /// <summary>
        /// 初期画像(背景)
        /// </summary>
        public Image backGroundImage { get; set; }

        /// <summary>
        /// マスク画像
        /// </summary>
        public ImageSource maskImage { get; set; }

        /// <summary>
        /// マスク画像(コピー用)
        /// </summary>
        public byte[] maskByte { get; set; }

        /// <summary>
        /// true:変更あり
        /// </summary>
        public bool changeFlg { get; set; }

        /// <summary>
        /// 行番号と列番号を指定して生成する
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        public EraserImageDto(int row,int column)
        {
            this.row = row;
            this.column = column;

            // The Image is created here, so backGroundImage is never null and cleanImages can
            // clear its properties without a null check.
            backGroundImage = new Image();
            backGroundImage.Stretch = Stretch.Fill;
            this.changeFlg = false;
        }

        public void cleanImages()
        {
            // Only the source and opacity mask are cleared; the Image object and its Stretch
            // setting stay, so the same control can be filled again.
            backGroundImage.Source = null;
            backGroundImage.OpacityMask = null;
            maskImage = null;
            maskByte = null;
            changeFlg = false;
        }
    }
}
