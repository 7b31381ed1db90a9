/*
 * Builds a display-size message, a LauncherMessage subclass whose mainMessage is set to a fixed
 * tag and which carries width, height, screen share type and the local time at construction.
 * equalKind recognises such a message in raw JSON text by looking for that tag.
 */
using DaldeZa.Message;
using System;
using System.Linq;

namespace DaldeZa.Dto
{
    /// <summary>
    /// 表示サイズ同期メッセージ用DTO
    /// </summary>
    /// <returns></returns>
    public class DisplaySizeMessage : LauncherMessage
    {
        /// <summary>
        /// The field is static but not readonly, so any assignment changes both the tag new
        /// messages carry and what equalKind matches.
        /// </summary>
        public static string INHERENT_MESSAGE = "display-size";

        /// <summary>
        /// 表示幅
        /// </summary>
        public int width;

        /// <summary>
        /// 表示高さ
        /// </summary>
        public int height;

        /// <summary>
        /// 画面共有のタイプ
        /// 0:通常、1:パブリック（先生用画面共有）、2:プライベート（隣席のみのローカル画面共有）
        /// </summary>
        public int screenShareType;

        /// <summary>
        /// メッセージ送信時のタイムスタンプ
        /// </summary>
        public long currentTimestamp;

        public DisplaySizeMessage(int width, int height, int screenShareType)
        {
            mainMessage = INHERENT_MESSAGE;
            this.width = width;
            this.height = height;
            this.screenShareType = screenShareType;
            // DateTime.Now.Ticks counts 100-nanosecond intervals of local time, not Unix
            // milliseconds.
            this.currentTimestamp = System.DateTime.Now.Ticks;
        }

        public static Boolean equalKind(string jsonMessage)
        {
            // This is a plain substring test, so any JSON that contains the tag anywhere, even
            // inside another field's value, counts as this kind.
            if (!Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(DisplaySizeMessage.INHERENT_MESSAGE))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
