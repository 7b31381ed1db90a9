/*
 * Collects shared constants for the file-browsing views: special-folder keywords, path and match
 * symbols, a label truncation width, picture extensions, layout sizes, relative image paths for
 * icons and buttons, and five extension lists. The constants are compile-time values. The lists
 * are static fields declared without an initializer, so each one stays null until some code
 * assigns it.
 */
using System.Collections.Generic;

namespace OkuLink.Utility.File
{
    class ConstLib
    {
        #region 定数

        /// <summary>
        /// Nested struct that only holds keyword constants; it has no instance state.
        /// </summary>
        internal struct SPECIAL_FOLDER_KEYWORD
        {
            public const string CameraRoll = "CAMERAROLL";
            public const string DesktopDirectory = "DESKTOPDIRECTORY";
            public const string NetWorkDrive = "NETWORKDRIVE";
        }

        internal const string FLASH_LABLE_TEXT = "デジタル教材";

        /// <summary>
        /// 検索の結果全てにマッチするよう記号で　　"*"が渡されたときの代替文字
        /// </summary>
        internal const string REG_WILDCARD = @".*";
        internal const string ENMARK = @"\";
        internal const string ASTERISK = "*";
        internal const string PERIOD = ".";
        /// <summary>
        /// COMMA is a char, unlike the other symbols here, so it can be used wherever a single
        /// character is expected rather than a string.
        /// </summary>
        internal const char COMMA = ',';
        internal const string ELLIPSIS_MARK = "…";
        internal const string FOLDER_CAMERA_ROLL = "Camera Roll";

        /// <summary>
        /// 文字列を省略するための横幅。
        /// </summary>
        internal const int LABLE_MAX_LENGHT = 26;

        internal const string EXT_JPG = "jpg";
        internal const string EXT_JPEG = "jpeg";

        /// <summary>
        /// Layout values are doubles so they can be assigned directly to WPF size, margin and
        /// font-size properties without conversion.
        /// </summary>
        internal const double RECTANGLE_RADIUS = 10;
        internal const double LEFT_SIDE_ITEM_WIDTH = 200;
        internal const double RIGHT_SIDE_ITEM_WIDTH = 320;
        internal const double TEXTBLOCK_MARGIN = 5;
        internal const double TEXTBLOCK_FONT_SIZE = 18;
        internal const double IMAGE_MARGIN = 5;
        internal const double UNSELECTED_THICKNESS = 0d;
        internal const double IMAGE_WIDTH_ADJUSTMENT = 30;
        internal const double STACKPANELEXT_MARGIN = 10;


        /// <summary>
        /// The image paths are relative, so they resolve against whatever base the loading code
        /// supplies; each name ending in _OFF is the inactive image of the matching button.
        /// </summary>
        internal const string ICON_FOLDER = "img/icon_folder.png";
        internal const string ICON_FLASH_FOLDER = "img/icon_flash_folder.png";
        internal const string ICON_NETWORK = "img/icon_network.png";
        internal const string ICON_TRIANGLE_UP = "img/icon_triangle_up.png";
        internal const string ICON_TRIANGLE_DOWN = "img/icon_triangle_down.png";
        internal const string ICON_UP = "img/icon_up.png";

        internal const string BUTTON_USE = "img/button_use.png";
        internal const string BUTTON_USE_OFF = "img/button_use_off.png";
        internal const string BUTTON_ARROW_LEFT = "img/button_arrow_left.png";
        internal const string BUTTON_ARROW_LEFT_OFF = "img/button_arrow_left_off.png";
        internal const string BUTTON_ARROW_RIGHT = "img/button_arrow_right.png";
        internal const string BUTTON_ARROW_RIGHT_OFF = "img/button_arrow_right_off.png";

        /// <summary>
        /// These lists are static and mutable, so every user of ConstLib shares them, and a change
        /// made by one caller is seen by all.
        /// </summary>
        internal static List<string> EXTENSIONS_LIST_PICTURE;
        internal static List<string> EXTENSIONS_LIST_VIDEO;
        internal static List<string> EXTENSIONS_LIST_VOICE;
        internal static List<string> EXTENSIONS_LIST_OTHER;
        internal static List<string> EXTENSIONS_LIST_FLASH;

        #endregion
    }
}
