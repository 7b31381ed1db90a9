using System;
using DaldeZa.UserEventArgs;
using System.Runtime.InteropServices;

//=========================================================
// ミライシードランチャー起動イベントハンドラー
//=========================================================
namespace DaldeZa.Event
{
    /// <summary>
    /// This delegate declaration links this event handler to a specific event.
    /// In this program, this event handler links to events that delegated LauncherStartedEventHandler.
    /// </summary>
    /// <param name="sender">Object of this event occured</param>
    /// <param name="e">Parameter</param>
    // 外部から呼び出しを受け付ける為、ComVisible属性を「true」に設定する。
    [ComVisible(true)]
    public delegate void LauncherStartedEventHandler(object sender, LauncherStartedEventArgs e);
}
