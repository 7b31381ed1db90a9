/*
 * Four pen kinds; an unset value of this enum defaults to pen, since pen is zero.
 */
namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Enum
{
    public enum PenKindEnum
    {
        pen = 0,
        eraser = 1,
        pointa = 2,
        noSelect = 3,
    }
}
