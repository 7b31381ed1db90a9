/*
 * Builds one tile of a file browser: a rounded frame rectangle, a picture and a caption, stacked
 * vertically. One constructor makes the "up one level" tile. The other makes an entry tile whose
 * picture is either the item's icon or a generated thumbnail, with a faded play mark over video
 * files. All sizes derive from the width set by Init, which is scaled by the resolution ratio, and
 * many are divided by the zoom ratio. Selection is shown by finding the frame rectangle by its
 * name and giving it a thick stroke.
 */
using log4net;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Windows.Shapes;
using System.Windows.Media;

namespace OkuLink.Utility.File
{
    class StackPanelExt : StackPanel
    {
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The frame rectangle is given this name so FindRectangleControl can tell it apart from
        /// any other Rectangle in the tile.
        /// </summary>
        internal const string RECT_OUT_LINE_NAME = "RECT_OUT_LINE";

        private PathItem pathItem;
        private bool isSelected;
        private int index;
        private PanelType type;
        /// <summary>
        /// These are shared by all instances and each constructor overwrites both ratios.
        /// ExchangeSelectedState reads ZOOM_RATIO after construction, so it uses the value passed
        /// to the most recently built tile.
        /// </summary>
        private static double SELECTED_THICKNESS = 10;
        private static double RESOLUTION_RATIO = 1;
        private static double ZOOM_RATIO = 1;

        internal enum PanelType
        {
            LeftSide,
            RightSide,
        }

        public PathItem PathItem
        {
            get
            {
                return this.pathItem;
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            // Setting the property redraws the frame immediately; both constructors build the
            // frame before returning, so it can be set on any constructed tile.
            set
            {
                this.isSelected = value;
                ExchangeSelectedState();
            }
        }

        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        public PanelType Type
        {
            get { return type; }
        }

        /// <summary>
        /// The parent-directory tile is always RightSide with index -1, which sets it apart from
        /// entry tiles that receive a real index.
        /// </summary>
        public StackPanelExt(PathItem pathItem, double resolution_ratio, double zoom_ratio)
        {
            type = PanelType.RightSide;
            this.pathItem = pathItem;
            this.index = -1;
            StackPanelExt.RESOLUTION_RATIO = resolution_ratio;
            StackPanelExt.ZOOM_RATIO = zoom_ratio;
            Init();
            CreateParentDirIcion();
        }

        public StackPanelExt(PanelType type, PathItem pathItem, int index, double resolution_ratio, double zoom_ratio)
        {
            this.type = type;
            this.pathItem = pathItem;
            this.index = index;
            StackPanelExt.RESOLUTION_RATIO = resolution_ratio;
            StackPanelExt.ZOOM_RATIO = zoom_ratio;
            Init();
            CreatedChidren();
        }

        /// <summary>
        /// The width comes from the type and the resolution ratio, e.g. RightSide at ratio 1.5
        /// gives 320 × 1.5 = 480. The margin shrinks as the zoom ratio grows.
        /// </summary>
        public void Init()
        {
            switch (type)
            {
                case PanelType.LeftSide:
                    this.Width = 200 * RESOLUTION_RATIO;
                    break;
                case PanelType.RightSide:
                    this.Width = 320 * RESOLUTION_RATIO;
                    break;
            }
            this.Orientation = Orientation.Vertical;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.Margin = new Thickness(10 / ZOOM_RATIO);
        }

        /// <summary>
        /// Lays out a 16:10 grid with a 70/30 row split. At width 320 and zoom 1 the grid is 200
        /// high with rows of 140 and 60, the picture is 140 / 10 × 16 − 30 = 194 wide and, for
        /// RightSide, 194 / 16 × 10 = 121.25 high, and the caption font is 60 / 2 = 30.
        /// </summary>
        public void CreateParentDirIcion()
        {
            Grid grid = new Grid();
            grid.Width = this.Width;
            grid.Height = this.Width / 16 * 10;

            RowDefinition gridRow1 = new RowDefinition();
            gridRow1.Height = new GridLength(grid.Height * 0.7);

            RowDefinition gridRow2 = new RowDefinition();
            gridRow2.Height = new GridLength(grid.Height * 0.3);

            grid.RowDefinitions.Add(gridRow1);
            grid.RowDefinitions.Add(gridRow2);

            Grid grid2 = new Grid();

            Rectangle rectangle = new Rectangle();
            rectangle.Stroke = new SolidColorBrush(Color.FromArgb(255, 63, 81, 181));
            if (type == PanelType.RightSide)
            {
                rectangle.Stroke = new SolidColorBrush(Color.FromArgb(255, 253, 211, 33));    //黄色
            }
            rectangle.StrokeThickness = 0;
            rectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 213, 224, 247));
            rectangle.RadiusX = 10;
            rectangle.RadiusY = 10;
            rectangle.Name = RECT_OUT_LINE_NAME;

            // The frame spans both rows so its outline surrounds the picture and the caption
            // together.
            Grid.SetRow(rectangle, 0);
            Grid.SetRowSpan(rectangle, 2);

            double imageActWidth = gridRow1.Height.Value / 10 * 16 - (30 / ZOOM_RATIO);
            double imageActHeight = gridRow1.Height.Value;

            if (type == PanelType.RightSide)
            {
                imageActHeight = imageActWidth / 16 * 10; //変動する値
            }

            BitmapImage bitmapImage = new BitmapImage(pathItem.Icon);

            Image imageA = new Image();
            imageA.Source = bitmapImage;
            imageA.Width = imageActWidth;
            imageA.Height = imageActHeight;
            imageA.Margin = new Thickness(5 / ZOOM_RATIO);
            imageA.HorizontalAlignment = HorizontalAlignment.Center;
            imageA.VerticalAlignment = VerticalAlignment.Bottom;
            imageA.Stretch = Stretch.Uniform;

            Grid.SetRow(imageA, 0);


            TextBlock label = new TextBlock();

            label.Text = "上の階層へ";
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.VerticalAlignment = VerticalAlignment.Top;
            label.Margin = new Thickness(5);
            label.TextAlignment = TextAlignment.Center;
            label.Width = imageActWidth;
            label.Height = gridRow2.Height.Value;
            label.FontSize = label.Height / 2 / ZOOM_RATIO;

            label.Foreground = new SolidColorBrush(Color.FromArgb(255, 63, 81, 181));
            label.FontWeight = FontWeights.Bold;

            Grid.SetRow(label, 1);

            CreateTextBlock();
            // The rectangle is added first so that FindRectangleControl, which descends into the
            // first child grid, reaches it before anything else.
            grid.Children.Add(rectangle);
            grid.Children.Add(imageA);
            grid.Children.Add(label);

            this.Children.Add(grid);
            this.Children.Add(grid2);
        }

        /// <summary>
        /// For an entry tile the picture area is 16:10 for RightSide and square for LeftSide, and
        /// the caption sits in a second grid below it.
        /// </summary>
        public void CreatedChidren()
        {
            Rectangle rectangle = CreateRectangle();
            Image image = CreateImage();
            TextBlock txtBlock = CreateTextBlock();

            Grid gridImageDir = new Grid();
            gridImageDir.Width = this.Width;
            if (type == PanelType.RightSide)
            {
                gridImageDir.Height = this.Width / 16 * 10;
            }
            else
            {
                gridImageDir.Height = this.Width;
            }

            Grid gridTextDir = new Grid();

            gridImageDir.Children.Add(rectangle);
            gridImageDir.Children.Add(image);
            // The play mark is added after the picture so it is drawn on top of it.
            if (pathItem.IsVideoFile)
            {
                Image playIcon = CreatePlayIcon(image.Width, image.Height);
                gridImageDir.Children.Add(playIcon);
            }
            gridTextDir.Children.Add(txtBlock);

            this.Children.Add(gridImageDir);
            this.Children.Add(gridTextDir);
        }

        private Rectangle CreateRectangle()
        {
            Rectangle rectangle = new Rectangle();
            rectangle.Stroke = new SolidColorBrush(Color.FromArgb(255, 63, 81, 181));
            if (type == PanelType.RightSide)
            {
                rectangle.Stroke = new SolidColorBrush(Color.FromArgb(255, 253, 211, 33));    //黄色
            }
            rectangle.StrokeThickness = 0;
            rectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 238, 238, 238));    //グレー
            rectangle.RadiusX = 10;
            rectangle.RadiusY = 10;
            rectangle.Name = RECT_OUT_LINE_NAME;
            return rectangle;
        }

        /// <summary>
        /// The mark is a square 30% of the tile width, e.g. 96 for a 320-wide tile, drawn at half
        /// opacity.
        /// </summary>
        private Image CreatePlayIcon(double maxWidth, double maxHeight)
        {
            var playWidth = this.Width;
            playWidth = playWidth * 0.3;

            Image imageContent = new Image();
            BitmapSource imdageContent = new BitmapImage(new Uri("img/icon_play.png", UriKind.Relative));
            imageContent.Source = imdageContent;
            imageContent.Width = playWidth;
            imageContent.Height = playWidth;
            imageContent.Margin = new Thickness(5);
            imageContent.HorizontalAlignment = HorizontalAlignment.Center;
            imageContent.VerticalAlignment = VerticalAlignment.Center;
            imageContent.Opacity = 0.5;
            return imageContent;
        }

        /// <summary>
        /// The picture is 30 narrower than the tile and is not scaled by zoom. A 320-wide RightSide
        /// tile gets 290 × 181.25, and a 200-wide LeftSide tile gets 170 × 170.
        /// </summary>
        private Image CreateImage()
        {
            double imageActWidth = this.Width - 30;
            double imageActHeight = imageActWidth;
            if (type == PanelType.RightSide)
            {
                imageActHeight = imageActWidth / 16 * 10;
            }

            BitmapSource imdageContent;
            if (pathItem.IsNeedCreateThumbnail)
            {
                imdageContent = createThumbnail(pathItem.Path, imageActWidth, imageActHeight);
                // Freezing makes the generated bitmap read-only and usable from other threads.
                imdageContent.Freeze();
            }
            else
            {
                string path = null;
                try
                {
                    // IsFile throws on a relative Uri; that case is caught, and a non-file Uri
                    // also leaves path null, so the Uri is then loaded directly.
                    path = pathItem.Icon.IsFile ? pathItem.Icon.LocalPath : null;
                }
                catch
                {
                }
                if (path == null)
                {
                    imdageContent = new BitmapImage(pathItem.Icon);
                }
                else
                {
                    // With OnLoad the whole image is decoded during EndInit, so the using block
                    // can close the stream without losing the picture and without keeping the file
                    // open.
                    using (var stream = System.IO.File.OpenRead(path))
                    {
                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = stream;
                        bitmapImage.EndInit();
                        imdageContent = bitmapImage;
                    }
                }
            }
            Image imageContent = new Image()
            {
                Source = imdageContent,
                Width = imageActWidth,
                Height = imageActHeight,
                Margin = new Thickness(5),
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            return imageContent;
        }

        /// <summary>
        /// Chooses the thumbnail kind from the extension, lowercased with its dot removed, so
        /// "Clip.MP4" becomes "mp4". An extension that is in neither list throws.
        /// </summary>
        private BitmapSource createThumbnail(string path, double maxWidth, double maxHeight)
        {
            String fileExtension = System.IO.Path.GetExtension(path).ToLower().Replace(".", string.Empty);
            if (ConstLib.EXTENSIONS_LIST_PICTURE.Contains(fileExtension))
            {
                return createPictureThumbnail(path, maxWidth, maxHeight);
            }
            else if (ConstLib.EXTENSIONS_LIST_VIDEO.Contains(fileExtension))
            {
                return createVideoThumbnail(path, maxWidth, maxHeight);
            }
            else
            {
                throw new Exception(string.Format("認識できないファイル拡張子「{0}」です。", path));
            }
        }

        /// <summary>
        /// Fits the image into w × h while keeping its aspect ratio: the side ratio is reduced by
        /// the GCD and the shorter side is derived from the longer. A 1920×1080 image has GCD 120,
        /// giving 16:9, so for w = 290 the height is 290 / 16 × 9 = 163.125, truncated to 163. Each
        /// side is at least 1.
        /// </summary>
        private BitmapSource createPictureThumbnail(string path, double w, double h)
        {
            try
            {
                double ActW = w;
                double ActH = h;

                using (var stream = System.IO.File.OpenRead(path))
                {
                    // The two false arguments turn off embedded colour management and image data
                    // validation while loading.
                    System.Drawing.Image image = System.Drawing.Image.FromStream(stream, false, false);
                    int gcd = GetGcd(image.Width, image.Height);
                    double x = image.Width / gcd;
                    double y = image.Height / gcd;
                    if (x > y)
                    {
                        ActH = w / x * y;
                        if (ActH < 1)
                        {
                            ActH = 1;
                        }
                    }
                    else
                    {
                        ActW = h / y * x;
                        if (ActW < 1)
                        {
                            ActW = 1;
                        }
                    }
                    // The GDI bitmap handle is converted into a WPF BitmapSource, and the finally
                    // block releases it with DeleteObject whether or not the conversion succeeds.
                    IntPtr bitmapHandle = new System.Drawing.Bitmap(
                        image.GetThumbnailImage((int)ActW, (int)ActH, () => false, IntPtr.Zero)
                    ).GetHbitmap();
                    image.Dispose();
                    try
                    {
                        return Imaging.CreateBitmapSourceFromHBitmap(bitmapHandle, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        DeleteObject(bitmapHandle);
                    }
                }
            }
            catch (OutOfMemoryException e)
            {
                // Out-of-memory failures are logged as errors and other failures at debug level;
                // both are thrown on to the caller.
                LOGGER.Error(string.Format("メモリ不足エラー発生。ファイル[{0}]、横幅[{1}]、縦幅[{2}]", path, w, h), e);
                throw e;
            }
            catch (Exception e)
            {
                LOGGER.Debug(string.Format("画像ファイルの読込に失敗しました。対象ファイル[{0}]", path), e);
                throw e;
            }
        }

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Creates no thumbnail. It expects a JPEG named by the file's MD5 sum in the temp folder,
        /// records that path on the PathItem, then loads it.
        /// </summary>
        private BitmapSource createVideoThumbnail(string path, double maxWidth, double maxHeight)
        {
            var md5sum = FileUtil.GetFileMD5SumCheck(path);
            var thumbFile = FileUtil.GetTempFolderPath() + md5sum + ".jpeg";
            pathItem.ThumbnalPath = thumbFile;

            return new BitmapImage(new Uri(thumbFile, UriKind.Absolute));
        }

        /// <summary>
        /// Runs the thumbnail generation on a pool thread; being async void, it cannot be awaited
        /// and its exceptions do not reach a caller.
        /// </summary>
        private async void createVideoThumbnailAsync(string path, double maxWidth, double maxHeight, string thumbFile)
        {
            await Task.Run(() =>
            {
                VideoUtil.CreateVideoThumbnail(path, maxWidth, maxHeight, 0, thumbFile);
            });
        }

        /// <summary>
        /// Uses Euclid's algorithm, swapping the arguments so that a ≥ b. For (1080, 1920) the
        /// remainders run 840, 240, 120, 0, and 120 is returned.
        /// </summary>
        private int GetGcd(int a, int b)
        {
            if (a < b)
            {
                return GetGcd(b, a);
            }
            int c = 0;
            do
            {
                c = a % b;
                a = b;
                b = c;
            }
            while (c != 0);
            return a;
        }

        /// <summary>
        /// The caption shows the item's Lable text, cut at a word with an ellipsis when it is too
        /// long, at font size 18 divided by the zoom ratio.
        /// </summary>
        private TextBlock CreateTextBlock()
        {
            TextBlock lbl = new TextBlock();
            lbl.Text = pathItem.Lable;
            lbl.HorizontalAlignment = HorizontalAlignment.Left;
            lbl.VerticalAlignment = VerticalAlignment.Center;
            lbl.Margin = new Thickness(5);
            lbl.TextAlignment = TextAlignment.Left;
            lbl.FontSize = 18 / ZOOM_RATIO;
            lbl.TextTrimming = TextTrimming.WordEllipsis;
            return lbl;
        }

        /// <summary>
        /// When selected the outline is 10 / ZOOM_RATIO thick, e.g. 5 at zoom 2; otherwise it has
        /// no stroke.
        /// </summary>
        public void ExchangeSelectedState()
        {
            Rectangle rect = this.FindRectangleControl();
            if (this.IsSelected)
            {
                rect.StrokeThickness = SELECTED_THICKNESS / ZOOM_RATIO;
            }
            else
            {
                rect.StrokeThickness = 0;
            }
        }

        private Rectangle FindRectangleControl()
        {
            return FindRectangleControl(this);
        }

        /// <summary>
        /// Searches depth-first, but only into the first child that is not a Rectangle, and returns
        /// whatever that branch yields, so later siblings are not searched. A Rectangle with
        /// another name is skipped and held, and is returned only if the loop ends without a match
        /// or a branch to descend into. With no Rectangle found, the result is null.
        /// </summary>
        public Rectangle FindRectangleControl(DependencyObject obj)
        {
            Rectangle rectangle = null;
            foreach (var child in LogicalTreeHelper.GetChildren(obj))
            {
                if (child is Rectangle) // Rectangleの場合は
                {
                    rectangle = (Rectangle)child;
                    if (!RECT_OUT_LINE_NAME.Equals(rectangle.Name))
                    {
                        continue;
                    }
                    return rectangle;
                }
                else if (child is DependencyObject) // 子要素を持つ場合は再帰する
                {
                    return FindRectangleControl(child as DependencyObject);
                }
            }
            return rectangle;
        }
    }
}
