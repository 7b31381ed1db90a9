/*
 * PathItem holds one entry for display: a path, a label, an icon URI and several flags. The
 * single-path constructor checks the file system. An existing file gets an icon and a thumbnail
 * flag based on its extension, and anything else is shown as a folder. The flash constructor marks
 * the item as flash content and uses the given thumbnail URI as its icon. The two label-and-icon
 * constructors take their values as given, and one of them also sets the network flag. IsVideoFile
 * is worked out again from Path on every read.
 */
using System;
using System.Linq;
using System.IO;

namespace OkuLink.Utility.File
{
    class PathItem
    {
        private string path;
        private bool isFile;
        private string lable;
        private Uri icon;
        private string thumbnailPath;
        /// <summary>
        /// Set only by the four-argument constructor, and it has no setter, so it is false for
        /// every other item.
        /// </summary>
        private bool isNetWorkItem;
        private bool isFlashItem;
        /// <summary>
        /// Set only by the single-path constructor, for picture or video files, and has no setter.
        /// </summary>
        private bool isNeedCreateThumbnail;
        private string flashContentId;
        private string thumbnailFilePath;
        private string gradeId;
        private string subjectCode;
        private string middleChapterId;

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public bool IsFile
        {
            get { return isFile; }
            set { isFile = value; }
        }

        public string Lable
        {
            get { return lable; }
            set { lable = value; }
        }

        public Uri Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        public string ThumbnalPath
        {
            get { return thumbnailPath; }
            set { thumbnailPath = value; } 
        }

        public bool IsVideoFile
        {
            // Uses the extension of Path alone, so the result does not depend on IsFile or on
            // whether the file exists.
            get { return isVideoFile(); }
        }

        public bool IsNetWorkItem
        {
            get { return isNetWorkItem; }

        }

        public bool IsFlashItem
        {
            get { return isFlashItem; }
        }

        public bool IsNeedCreateThumbnail
        {
            get { return isNeedCreateThumbnail; }
        }

        public string FlashContentId
        {
            get { return flashContentId; }
            set { flashContentId = value; } 
        }

        public string ThumbnailFilePath
        {
            get { return thumbnailFilePath; }
            set { thumbnailFilePath = value; }
        }

        public string GradeId
        {
            get { return gradeId; }
            set { gradeId = value; }
        }

        public string SubjectCode
        {
            get { return subjectCode; }
            set { subjectCode = value; }
        }

        public string MiddleChapterId
        {
            get { return middleChapterId; }
            set { middleChapterId = value; }
        }

        public PathItem(string path)
        {
            this.path = path;

            // A directory or a missing path fails this check, so both are treated as a folder.
            if (System.IO.File.Exists(this.path))
            {
                this.isFile = true;

                // GetIconUri throws for any extension it cannot map, so building an item from an
                // existing file with such an extension fails here.
                this.icon = GetIconUri(this.path);
                // Turns the extension into lowercase text with no dot, so "Photo.JPG" gives "jpg"
                // to match the lists.
                string extension = System.IO.Path.GetExtension(this.path).ToLower().Replace(".", string.Empty);
                if (ConstLib.EXTENSIONS_LIST_PICTURE.Contains(extension))
                {
                    this.isNeedCreateThumbnail = true;
                }
                else if (ConstLib.EXTENSIONS_LIST_VIDEO.Contains(extension))
                {
                    this.isNeedCreateThumbnail = true;
                }
                else
                {
                    this.isNeedCreateThumbnail = false;
                }
            }
            else
            {
                // Non-file items keep isNeedCreateThumbnail at its default of false.
                this.isFile = false;
                this.icon = new Uri("img/icon_folder.png", UriKind.Relative);
            }

            this.lable = GetLableFromPath(this.path);
        }

        /// <summary>
        /// isNeedCreateThumbnail stays false here, and thumbnailUri becomes the icon unchanged.
        /// </summary>
        public PathItem(string path, string lable, Uri thumbnailUri, string flashContentId, string thumbnailFilePath, string gradeId, string subjectCode, string middleChapterId )
        {
            this.path = path;
            this.isFile = false;
            this.icon = thumbnailUri;
            this.lable = lable;
            this.isFlashItem = true;
            this.flashContentId = flashContentId; 
            this.thumbnailFilePath = thumbnailFilePath;
            this.gradeId = gradeId;
            this.subjectCode = subjectCode;
            this.middleChapterId = middleChapterId;
        }

        /// <summary>
        /// The label is taken as passed, not worked out from the path, and isFile and every flag
        /// keep their false defaults.
        /// </summary>
        public PathItem(string path, string lable, string iconPath)
        {
            this.path = path;
            this.lable = lable;
            this.icon = new Uri(iconPath, UriKind.Relative);
        }

        public PathItem(string path, string lable, string iconPath, bool isNetWorkItem)
        {
            this.path = path;
            this.lable = lable;
            this.icon = new Uri(iconPath, UriKind.Relative);
            this.isNetWorkItem = isNetWorkItem;
        }

        /// <summary>
        /// ファイルの拡張子からアイコンのパスを取得
        /// </summary>
        /// <param name="filePath">対象となるファイル名</param>
        /// <returns>拡張子に対応したアイコンのURI</returns>
        private Uri GetIconUri(string filePath)
        {
            // Uses the same lowercase, dot-free form as the constructor, so "Song.MP3" matches the
            // "mp3" case.
            string extension = System.IO.Path.GetExtension(filePath).ToLower().Replace(".", string.Empty);

            // 画像、動画アイコンはファイルのパスを返す
            if (ConstLib.EXTENSIONS_LIST_PICTURE.Contains(extension))
            {
                // The file itself serves as its icon. A relative filePath cannot form an absolute
                // URI and throws.
                return new Uri(filePath, UriKind.Absolute);
            }
            else if (ConstLib.EXTENSIONS_LIST_VIDEO.Contains(extension))
            {
                return new Uri(filePath, UriKind.Absolute);
            }

            // Null means no case matched, and the check below turns that into an error.
            string iconPath = null;

            switch (extension)
            {
                case "wma":
                case "wav":
                case "mp3":
                    iconPath = "img/icon_voice.png";
                    break;
                case "xls":
                case "xlsx":
                    iconPath = "img/icon_excel.png";
                    break;
                case "doc":
                case "docx":
                    iconPath = "img/icon_word.png";
                    break;
                case "ppt":
                case "pptx":
                    iconPath = "img/icon_powerpoint.png";
                    break;
                case "pdf":
                    iconPath = "img/icon_pdf.png";
                    break;
                case "jtd":
                case "jtdc":
                    iconPath = "img/icon_ichitaro.png";
                    break;
                case "jhd":
                case "jhdc":
                    iconPath = "img/icon_hanako.png";
                    break;
                default:
                    break;
            }

            // 上記以外のファイル拡張子はエラー
            if (iconPath == null)
            {
                // The message shows the whole file path, not only the extension.
                throw new Exception(string.Format("認識できないファイル拡張子「{0}」です。", (object)filePath));
            }
            else
            {
                return new Uri(iconPath, UriKind.Relative);
            }

        }

        private string GetLableFromPath(string path)
        {
            // GetFileName gives an empty string for a path ending in a separator, such as a drive
            // root or a folder path ending in "\\".
            string label = System.IO.Path.GetFileName(path);
            if (label == null || label.Trim().Equals(string.Empty))
            {
                // Falls back to the whole path without one trailing backslash. For example,
                // "C:\\Data\\" gives "C:\\Data", and "D:\\" gives "D:".
                label = path;
                if (label.EndsWith("\\"))
                {
                    label = label.Substring(0, label.Length - 1);
                }
            }
            return label;
        }

        private bool isVideoFile()
        {
            // A path with no extension gives an empty string, which is then looked up in the video
            // list.
            string extension = System.IO.Path.GetExtension(this.path).ToLower().Replace(".", string.Empty);
            return ConstLib.EXTENSIONS_LIST_VIDEO.Contains(extension);
        }
    }
}
