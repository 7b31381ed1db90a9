namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// TCPテーブル行
    /// </summary>
    public struct TcpRow
    {
        /// <summary>
        /// ローカルアドレス
        /// </summary>
        public int LocalAddr;

        /// <summary>
        /// ローカルポート
        /// </summary>
        public int LocalPort;

        /// <summary>
        /// リモートアドレス
        /// </summary>
        public int RemoteAddr;

        /// <summary>
        /// リモートポート
        /// </summary>
        public int RemotePort;

        /// <summary>
        /// 状態
        /// </summary>
        public int State;
    }
}
