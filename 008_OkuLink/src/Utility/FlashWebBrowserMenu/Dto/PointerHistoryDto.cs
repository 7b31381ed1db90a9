using OkuLink.Utility.FlashWebBrowserMenu.Common.Enum;
using System.Windows.Ink;

namespace OkuLink.Utility.FlashWebBrowserMenu.Dto
{
    /// <summary>
    /// ペンログを元にペンログを描画にかかわる情報
    /// </summary>
    class PointerHistoryDto
    {
        ///<summary>ペンログ(種別がPenKind.Penの場合たのみ作成)</summary>
        public Stroke stroke;
        ///<summary>ペンポインタ―の太さ</summary>
        public int size;
    }
}
