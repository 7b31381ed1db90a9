/*
 * Defines the entries of the connection button menu on the pen window and maps each entry to the
 * name of the story to run when its panel opens or closes. A null name means that entry has no
 * story for that transition, so callers must check for null before using the name.
 */
using System;

namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Enum
{
    /// <summary>
    /// フラッシュブラウザ上のペンウィンドウの接続ボタンメニュー
    /// notSelect is 0, so a default TopMenuEnum means no entry is selected.
    /// </summary>
    public enum TopMenuEnum
    {
        /// <summary>
        /// Zero is the default value, so an unassigned TopMenuEnum field reads as notSelect, and
        /// both name lookups return null for it.
        /// </summary>
        notSelect = 0,
        /// <summary>OKU-LINK</summary>
        okuLink = 1,
        /// <summary>ペン</summary>
        pen = 2,
        /// <summary>消しゴム</summary>
        eraser = 3,
        /// <summary>ポインター</summary>
        pointa = 4,
        /// <summary>保存</summary>
        save = 5,
        /// <summary>クラス選択</summary>
        selectClass = 6,
        /// <summary>モニタリング</summary>
        monitoring = 7,
        /// <summary>生徒ロック</summary>
        lockChild = 8,
    }

    static class TopMenuEnumExt
    {
        /// <summary>
        /// Only pen, eraser, pointa, selectClass and lockChild have an open story; okuLink, save,
        /// monitoring, notSelect and any undefined value return null.
        /// </summary>
        public static string getOpenStoryName(this TopMenuEnum kind)
        {
            switch (kind)
            {
                case TopMenuEnum.okuLink:
                    return null;
                case TopMenuEnum.pen:
                    return "OpenPen";
                case TopMenuEnum.eraser:
                    return "OpenEraser";
                case TopMenuEnum.pointa:
                    return "OpenPointer";
                case TopMenuEnum.save:
                    return null;
                case TopMenuEnum.selectClass:
                    return "OpenSelectClassPanel";
                case TopMenuEnum.monitoring:
                    return null;
                case TopMenuEnum.lockChild:
                    return "OpenLockPanel";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unlike the open lookup, save also has a close story, so a save entry gets a close name
        /// even though it has no open name; okuLink, monitoring and undefined values return null.
        /// </summary>
        public static string getCloseStoryName(this TopMenuEnum kind)
        {
            switch (kind)
            {
                case TopMenuEnum.okuLink:
                    return null;
                case TopMenuEnum.pen:
                    return "ClosePen";
                case TopMenuEnum.eraser:
                    return "CloseEraser";
                case TopMenuEnum.pointa:
                    return "ClosePointer";
                case TopMenuEnum.save:
                    return "CloseSave";
                case TopMenuEnum.selectClass:
                    return "CloseSelectClassPanel";
                case TopMenuEnum.monitoring:
                    return null;
                case TopMenuEnum.lockChild:
                    return "CloseLockPanel";
                default:
                    return null;
            }
        }
    }
}
