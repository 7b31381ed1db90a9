namespace OkuLink.Utility.FlashWebBrowserMenu.Dto
{
    /// <summary>
    /// 塗りつぶし範囲を格納
    /// </summary>
    class PointAllDto
    {
        /// <summary>線の開始点</summary>
        public double StX;
        /// <summary>線の開始点</summary>
        public double StY;
        /// <summary>線の終始点</summary>
        public double EdX;
        /// <summary>線の終始点</summary>
        public double EdY;
    }
}
