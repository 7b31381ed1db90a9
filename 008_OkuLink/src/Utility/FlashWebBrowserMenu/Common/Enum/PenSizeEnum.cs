using System;

namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Enum
{
    /// <summary>
    /// ペンのサイズ
    /// Values are the sizes themselves, so casting to int gives 10, 20 or 30 directly.
    /// </summary>
    public enum PenSizeEnum
    {
        /// <summary>小</summary>
        small = 10,
        /// <summary>中</summary>
        middle = 20,
        /// <summary>大</summary>
        large = 30,
    }
    static class PenSizeEnumEx
    {
        /// <summary>
        /// Maps each size to a pen width in pixels; any value outside the enum falls back to 10,
        /// the same as small.
        /// </summary>
        public static int getSize(this PenSizeEnum kind)
        {
            switch (kind)
            {
                case PenSizeEnum.small:
                    return 10;
                case PenSizeEnum.middle:
                    return 20;
                case PenSizeEnum.large:
                    return 30;
                default:
                    return 10;
            }
        }
    }
}
