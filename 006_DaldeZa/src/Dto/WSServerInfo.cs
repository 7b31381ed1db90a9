namespace DaldeZa.Dto
{
    /// <summary>
    /// WebSocketサーバの情報を扱うクラス
    /// </summary>
    public class WSServerInfo
    {
        /// <summary>
        /// IPアドレス文字列
        /// </summary>
        public string ipAddress;

        /// <summary>
        /// ポート番号
        /// </summary>
        public int portNo;

        /// <summary>
        /// WebSocketサーバ情報オブジェクトを生成する
        /// </summary>
        /// <param name="ipAddress">IPアドレス文字列</param>
        /// <param name="portNo">ポート番号</param>
        public WSServerInfo(string ipAddress, int portNo)
        {
            // ipAddress is stored as the given text and is not checked or parsed.
            this.ipAddress = ipAddress;
            this.portNo = portNo;
        }
    }
}
