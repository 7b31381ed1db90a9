/*
 * Holds one TCP table row's state, local and remote address and port as int fields.
 */
namespace DaldeZa.Common.Util
{
    // ローカルアドレス、リモートアドレス、ステータス一つをまとめた構造体(TcpTableのrowsに入っている値はこのMIB_TCPROW)
    public struct TcpRow
    {
        public int State;
        public int LocalAddr;
        public int LocalPort;
        public int RemoteAddr; // short型だとポート番号が正しく出力されないのでintにした
        public int RemotePort;
    }
}
