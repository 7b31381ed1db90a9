using System.Runtime.InteropServices;
using DaldeZa.UserEventArgs;

//===========================================================================
// ポータル画面表示要求受信レスポンスイベントハンドラー
//===========================================================================
namespace DaldeZa.Event
{
    // 外部から呼び出しを受け付ける為、ComVisible属性を「true」に設定する。
    [ComVisible(true)]
    public delegate void StartWebPortalReceivedEventHandler(object sender, StartWebPortalReceivedEventArgs e);
    
}
