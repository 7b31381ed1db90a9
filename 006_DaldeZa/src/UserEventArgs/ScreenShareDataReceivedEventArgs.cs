/*
 * Carries one updated screen-share tile, given by its row and column, together with the map of all
 * tile images. The map is a ConcurrentDictionary held by reference, so handlers work on the same
 * instance that whoever built the arguments passed in.
 */
using System;
using System.Collections.Concurrent;
using System.Windows.Media.Imaging;

namespace DaldeZa.UserEventArgs
{
    /// <summary>
    /// スクリーン共有画面データの受信
    /// </summary>
    public class ScreenShareDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// 画像のcell row
        /// </summary>
        public int row;

        /// <summary>
        /// 画像のcell col
        /// </summary>
        public int col;

        /// <summary>
        /// cell表示画像
        /// </summary>
        public BitmapSource cellDisplayImage;

        /// <summary>
        /// すべて表示画像
        /// </summary>
        public ConcurrentDictionary<string, BitmapSource> allDisplayImageMap;

        public ScreenShareDataReceivedEventArgs(int row, int col, BitmapSource cellDisplayImage, ConcurrentDictionary<string, BitmapSource> allDisplayImageMap)
        {
            this.row = row;
            this.col = col;
            this.cellDisplayImage = cellDisplayImage;
            this.allDisplayImageMap = allDisplayImageMap;
        }
    }
}
