namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Enum
{
    /// <summary>
    /// notSelect is 0, so a default TopMenuEnum means no entry is selected.
    /// </summary>
    public enum TopMenuEnum
    {
        notSelect = 0,
        okuLink = 1,
        pen = 2,
        eraser = 3,
        pointa = 4,
        save = 5,
        selectClass = 6,
        monitoring = 7,
        lockChild = 8,
    }
}
