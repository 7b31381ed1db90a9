namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Enum
{
    /// <summary>
    /// Values are the sizes themselves, so casting to int gives 10, 20 or 30 directly.
    /// </summary>
    public enum PenSizeEnum
    {
        small = 10,
        middle = 20,
        large = 30,
    }
}
