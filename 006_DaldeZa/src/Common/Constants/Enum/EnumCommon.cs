/*
 * Defines the enum constants for pen size, pen and history kinds, top-menu items, message kinds,
 * dialog results and system status. Two extension classes turn these values into usable data. One
 * maps a pen size to its pixel width. The other maps a top-menu item to the name strings used to
 * open and close it. Null means that item has no name.
 */
namespace DaldeZa.Common.Constants.Enum
{
    /// <summary>
    /// The underlying values are the pixel widths given in each member's doc comment, so getSize
    /// can return the cast value directly.
    /// </summary>
    public enum PenSizeEnum
    {
        /// <summary>
        /// 10px
        /// </summary>
        small = 10,

        /// <summary>
        /// 20px
        /// </summary>
        middle = 20,

        /// <summary>
        /// 30px
        /// </summary>
        large = 30,
    }

    public enum MessageReturnEnum
    {
        Ok,
        Yes,
        No,
        Back,
    }

    public enum PenKindEnum
    {
        pen,
        eraser,
        pointa,
        noSelect
    }


    public enum PenHistoryKindEnum
    {
        Pen,
        Eraser,
        EraserTopen,
        PenToEraser,
        allDelete,
    }

    public enum TopMenuEnum
    {
        notSelect,
        okuLink,
        pen,
        eraser,
        pointa,
        save,
        selectClass,
        monitoring,
        lockChild,
    }

    public enum MessageKindEnum
    {
        MonitorLock,
        PenDelete,
        WifiStop,
    }

    /// <summary>
    /// The values are set explicitly to 0, 1 and 2, so reordering the members does not change their
    /// integer form.
    /// </summary>
    public enum SystemStatusEnum
    {
        /// <summary>
        /// 待機中
        /// </summary>
        IDOLING = 0,

        /// <summary>
        /// 画面共有中
        /// </summary>
        SCREEN_SHARING = 1,

        /// <summary>
        /// 監視中
        /// </summary>
        MONITORING = 2,
    }

    static internal class PenSizeEnumEx
    {
        /// <summary>
        /// Each defined size returns its own numeric value; for example, middle gives 20. Any other
        /// integer cast to PenSizeEnum falls back to 10, the small width.
        /// </summary>
        public static int getSize(this PenSizeEnum kind)
        {
            switch (kind)
            {
                case PenSizeEnum.small:
                    return (int)PenSizeEnum.small;

                case PenSizeEnum.middle:
                    return (int)PenSizeEnum.middle;

                case PenSizeEnum.large:
                    return (int)PenSizeEnum.large;

                default:
                    return (int)PenSizeEnum.small;
            }
        }
    }

    static internal class TopMenuEnumExt
    {
        /// <summary>
        /// Returns null for okuLink, save, monitoring, notSelect and any undefined value, so
        /// callers must check for null before using the name.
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
        /// Unlike the open mapping, save has a close name but no open name. okuLink, monitoring,
        /// notSelect and undefined values still give null.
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
