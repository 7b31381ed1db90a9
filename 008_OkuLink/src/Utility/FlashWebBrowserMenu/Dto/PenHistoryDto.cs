using OkuLink.Utility.FlashWebBrowserMenu.Common.Enum;
using System.Windows.Ink;
using System.Windows.Media;

namespace OkuLink.Utility.FlashWebBrowserMenu.Dto
{
    /// <summary>
    /// ペンログを元にペンログを描画にかかわる情報
    /// </summary>
    class PenHistoryDto
    {
        ///<summary>ペンログ動作種別</summary>
        public PenHistoryKindEnum penkind;
        ///<summary>ペンログ(種別がPenKind.Penの場合たのみ作成)</summary>
        public Stroke penStroke;
        ///<summary>全体をマスクした画像。(種別がPenKind.Unlockの場合のみ作成)</summary>
        public ImageSource maskImage;
        ///<summary>背景イメージ</summary>
        public ImageSource backGround;
    }
}
