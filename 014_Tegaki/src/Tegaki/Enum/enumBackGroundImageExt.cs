namespace Tegaki.Enum
{
    /// <summary>
    /// 手書き枠の背景画像（PNGのBase64文字列）を返す。
    /// The images are blank placeholders, one per language and box count (2 to 8), each as wide
    /// as its boxes: white for Japanese, transparent for English.
    /// </summary>
    internal static class enumBackGroundImageExt
    {
        /// <summary> 和文用 枠数2～8 </summary>
        private static readonly string[] JapaneseImages =
        {
            "iVBORw0KGgoAAAANSUhEUgAAABAAAAAICAYAAADwdn+XAAAAEklEQVR42mP4TyFgGDVgOBgAABhi/hCaiKOFAAAAAElFTkSuQmCC",
            "iVBORw0KGgoAAAANSUhEUgAAABgAAAAICAYAAADjoT9jAAAAFElEQVR42mP4T2PAMGrBqAWD3wIAuvH9Hz4RTeIAAAAASUVORK5CYII=",
            "iVBORw0KGgoAAAANSUhEUgAAACAAAAAICAYAAACYhf2vAAAAF0lEQVR42mP4P8CAYdQBow4YdcBAOwAAbID8LlwblawAAAAASUVORK5CYII=",
            "iVBORw0KGgoAAAANSUhEUgAAACgAAAAICAYAAACLUr1bAAAAGUlEQVR42mP4P8gBw6gDRx046sBRB9IWAAAtAPs9L2TCUAAAAABJRU5ErkJggg==",
            "iVBORw0KGgoAAAANSUhEUgAAADAAAAAICAYAAAC/K3xHAAAAG0lEQVR42mP4P8QBw6gHRj0w6oFRD4x6gBIAAPxi+kyLRvuhAAAAAElFTkSuQmCC",
            "iVBORw0KGgoAAAANSUhEUgAAADgAAAAICAYAAACs/DyzAAAAHUlEQVR42mP4P8wBw6gHRz046sFRD456cNSDuAEA2sT5WzAHRd4AAAAASUVORK5CYII=",
            "iVBORw0KGgoAAAANSUhEUgAAAEAAAAAICAYAAABJYvnfAAAAHklEQVR42mP4P8IBw2gAjAbAaACMBsBoAIwGwMgFAMgX+GoQ/InlAAAAAElFTkSuQmCC",
        };

        /// <summary> 洋文用 枠数2～8 </summary>
        private static readonly string[] EngrishImages =
        {
            "iVBORw0KGgoAAAANSUhEUgAAABAAAAAICAYAAADwdn+XAAAAFUlEQVR42mP4//8/AyWYYdSA4WAAAFITfpAHnfUtAAAAAElFTkSuQmCC",
            "iVBORw0KGgoAAAANSUhEUgAAABgAAAAICAYAAADjoT9jAAAAF0lEQVR42mP4//8/Ay0xw6gFoxYMfgsA6+I934jyLicAAAAASUVORK5CYII=",
            "iVBORw0KGgoAAAANSUhEUgAAACAAAAAICAYAAACYhf2vAAAAGklEQVR42mP4//8/w0BihlEHjDpg1AED7QAA0PH9HxxRJgcAAAAASUVORK5CYII=",
            "iVBORw0KGgoAAAANSUhEUgAAACgAAAAICAYAAACLUr1bAAAAHElEQVR42mP4//8/w2DGDKMOHHXgqANHHUhbDAABQLxuvwTicAAAAABJRU5ErkJggg==",
            "iVBORw0KGgoAAAANSUhEUgAAADAAAAAICAYAAAC/K3xHAAAAHklEQVR42mP4//8/w1DGDKMeGPXAqAdGPTDqAUowAHyxe72KMN9aAAAAAElFTkSuQmCC",
            "iVBORw0KGgoAAAANSUhEUgAAADgAAAAICAYAAACs/DyzAAAAIElEQVR42mP4//8/w3DGDKMeHPXgqAdHPTjqwVEP4sYAQ2I7DDu/gLsAAAAASUVORK5CYII=",
            "iVBORw0KGgoAAAANSUhEUgAAAEAAAAAICAYAAABJYvnfAAAAIklEQVR42mP4//8/w0jGDKMBMBoAowEwGgCjATAaACMXAwBVRPpMq5sRqAAAAABJRU5ErkJggg==",
        };

        /// <summary>
        /// 背景画像を取得する。枠数が2～8以外のときはnull（背景画像なし）
        /// </summary>
        /// <param name="kind">背景の種類</param>
        /// <param name="boxCount">手書き枠の数</param>
        public static string getBase64Image(this enumBackGroundImage kind, int boxCount)
        {
            if (boxCount < 2 || boxCount > 8)
            {
                return null;
            }
            if (kind == enumBackGroundImage.Engrish)
            {
                return EngrishImages[boxCount - 2];
            }
            return JapaneseImages[boxCount - 2];
        }
    }
}
