/*
 * Five pen history kinds, each with an explicit integer value from zero through four.
 */
namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Enum
{
    public enum PenHistoryKindEnum
    {
        Pen = 0,
        Eraser = 1,
        EraserTopen = 2,
        PenToEraser = 3,
        allDelete = 4,
    }
}
