using System;

namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Enum
{
    /// <summary>
    /// ペンのサイズ
    /// </summary>
    enum PenSizeEnum
    {
        /// <summary>小</summary>
        small,
        /// <summary>中</summary>
        middle,
        /// <summary>大</summary>
        large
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
