/*
 * Maps each message kind to its warning text and to the name of its icon resource through two
 * extension methods on MessageKindEnum.
 */
namespace OkuLink.Base
{
    static class MessageKindEnumEx
    {
        /// <summary>
        /// 警告別メッセージを取得する。
        /// </summary>
        /// <param name="kind">メッセージ種別</param>
        /// <returns>警告別メッセージ</returns>
        public static string getMessage(this MessageKindEnum kind)
        {
            // Kinds without a case fall to default and return null, so callers must handle a null
            // message.
            switch (kind)
            {
                case MessageKindEnum.MonitorLock:
                    return "操作はロックされています。\n先生の話を聞きましょう。";
                case MessageKindEnum.PenDelete:
                    return "ペンを全て削除します。\nいまの画面を保存しますか？。";
                case MessageKindEnum.WifiStop:
                    return "WiFiが切れました。\n再接続してください。";
                default: break;
            }
            return null;
        }

        /// <summary>
        /// 警告別リソース名を取得する。
        /// </summary>
        /// <param name="kind">メッセージ種別</param>
        /// <returns>警告別リソース名</returns>
        public static string getIconResauseName(this MessageKindEnum kind)
        {
            // Covers the same three kinds as getMessage, so a new kind needs a case in both
            // methods or its icon name comes back null.
            switch (kind)
            {
                case MessageKindEnum.MonitorLock:
                    return "iconLock";
                case MessageKindEnum.PenDelete:
                    return "iconDustbox";
                case MessageKindEnum.WifiStop:
                    return "iconWifi";
                default: break;
            }
            return null;
        }
    }
}
