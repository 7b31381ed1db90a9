/*
 * Builds a multi-page landscape print document with WPF printing and sends it to a printer the
 * user picks. The constructor sets paper size, orientation and resolution on the dialog's print
 * ticket. ShowPrintDialog then stores the chosen printer's capabilities, whose imageable area
 * drives all later layout. Each page is one Canvas: NewPage creates it and opens it for content,
 * the add methods place an image and footer text on it, and AddPage wraps it in a FixedPage,
 * appends it to the document and closes it again. Print checks that the dialog was accepted and
 * that at least one page exists, then prints the whole document as one job.
 */
using log4net;
using System;
using System.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// WPF印刷ユーティリティです。
/// </summary>
namespace OkuLink.Utility
{
    /// <summary>
    /// Holds the state of one print job; pages appended to doc are never removed, so every AddPage
    /// adds to the same document that Print later sends.
    /// </summary>
    internal class PrinterUtil
    {
        /// <summary>
        /// ロガー
        /// </summary>
        private static ILog LOGGER = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 印刷ダイアログ
        /// </summary>
        private System.Windows.Controls.PrintDialog dPrt;

        /// <summary>
        /// 印刷能力
        /// </summary>
        private System.Printing.PrintCapabilities capab;

        /// <summary>
        /// 印刷ドキュメント
        /// </summary>
        private System.Windows.Documents.FixedDocument doc;

        /// <summary>
        /// 印刷キャンバス
        /// </summary>
        private Canvas canv;

        /// <summary>
        /// 印刷可能になる。
        /// </summary>
        private bool isCanPrint;

        /// <summary>
        /// 印刷内容を追加可能
        /// </summary>
        private bool isCanAddPrintContent;

        /// <summary>
        /// デバッグモード
        /// </summary>
        private bool isDebug;


        /// <summary>
        /// Frees the GDI bitmap handle that GetImageControll obtains from GetHbitmap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 印刷可能になるか。
        /// </summary>
        public bool IsCanPrint
        {
            get { return isCanPrint; }
        }

        /// <summary>
        /// 印刷内容追加可能になるか。
        /// </summary>
        public bool IsCanAddPrintConten
        {
            get { return isCanAddPrintContent; }
        }

        /// <summary>
        /// Takes the paper size to print on; orientation is always landscape. Both flags start
        /// false, so the dialog and NewPage must come before printing or adding content.
        /// </summary>
        public PrinterUtil(PageMediaSizeName pageMediaSizeName)
        {
            try
            {
                this.dPrt = new PrintDialog();
                this.dPrt.PrintTicket.PageMediaSize = new PageMediaSize(pageMediaSizeName);
                this.dPrt.PrintTicket.PageOrientation = PageOrientation.Landscape;
                // The resolution comes from GetBestResolution, which returns a fixed value rather
                // than querying the printer.
                this.dPrt.PrintTicket.PageResolution = this.GetBestResolution();

                this.doc = new FixedDocument();

                this.isCanPrint = false;
                this.isCanAddPrintContent = false;
            }
            catch (Exception ex)
            {
                // On any failure the error is logged, the user is told to check the OS printer
                // settings, and the exception is rethrown so that no half-built instance is
                // returned.
                LOGGER.Error("プリンタの初期化失敗しました。", ex);
                MessageBox.Show("プリンタ初期化失敗しました。OSのプリンタ設定を確認してください。");
                throw ex;
            }
        }

        /// <summary>
        /// 印刷解像度を取得する。
        /// </summary>
        /// <returns>ベストなプリンタの印刷解像度。</returns>
        private PageResolution GetBestResolution()
        {
            // Fixed at 300 x 300 dpi with draft quality.
            return new PageResolution(300, 300, PageQualitativeResolution.Draft);
        }

        /// <summary>
        /// 印刷ダイアログを表示
        /// </summary>
        /// <returns>印刷ダイアループの実行結果</returns>
        public Boolean ShowPrintDialog()
        {
            // ShowDialog returns a nullable bool. Only an explicit true counts as accepted, so a
            // cancelled or closed dialog (false or null) returns false and leaves the capabilities
            // unchanged.
            bool? result = this.dPrt.ShowDialog();

            if (true == result)
            {
                this.isCanPrint = true;

                // The capabilities are read for the ticket as the user left it, so the imageable
                // area reflects the chosen printer, paper and orientation.
                this.capab = this.dPrt.PrintQueue.GetPrintCapabilities(this.dPrt.PrintTicket);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 印刷要のCanvasを生成。
        /// </summary>
        public void NewPage()
        {
            // Reads capab, so ShowPrintDialog must have been accepted before the first page.
            PageImageableArea area = this.capab.PageImageableArea;

            LOGGER.Debug(string.Format("印刷余白サイズ「Left:[{0}]、Top:[{1}]」", area.OriginWidth, area.OriginHeight));
            LOGGER.Debug(string.Format("印刷領域サイズ「W:[{0}]、H:[{1}]」", area.ExtentWidth, area.ExtentHeight));

            this.canv = new Canvas();
            // The canvas covers the page from its top-left corner up to the end of the imageable
            // area, so its size is origin plus extent. For example, origin 48 x 48 and extent 1027
            // x 720 give a 1075 x 768 canvas, and all content is positioned in these page
            // coordinates.
            this.canv.Width = area.OriginWidth + area.ExtentWidth;
            this.canv.Height = area.OriginHeight + area.ExtentHeight;
            // Opens the page for content; every add method checks this flag.
            this.isCanAddPrintContent = true;
        }

        /// <summary>
        /// ドキュメントに画像を追加する。
        /// </summary>
        /// <param name="base64">Base64形式の画像</param>
        public void addImage(String base64)
        {
            try
            {
                // The page check comes before decoding, so a missing page fails before any work is
                // done.
                if (!this.isCanAddPrintContent)
                {
                    LOGGER.Error("ページ生成されていません。ページ生成してから印刷内容を追加してください。");
                    throw new OkuLink.Utility.Printing.PrinterException("ページ未生成");
                }

                // The decoded bitmap is only a source: the overload draws a resized copy of it,
                // after which it is disposed here.
                System.Drawing.Bitmap bmp = this.GetBitMapFromBase64(base64);
                addImage(bmp);
                bmp.Dispose();
            }
            catch (Exception ex)
            {
                LOGGER.Error("印刷ドキュメントに画像追加失敗。", ex);
                throw ex;
            }

        }

        private System.Drawing.Bitmap GetBitMapFromBase64(String base64)
        {
            // Base64 から byte[]
            try
            {
                LOGGER.Debug("Base64画像変換処理開始");
                // FromBase64String throws FormatException on malformed input, which the catch
                // below logs and rethrows.
                byte[] imageBytes = System.Convert.FromBase64String(base64);
                LOGGER.Debug("Base64画像変換処理終了");

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(imageBytes, 0, imageBytes.Length))
                {
                    // byte[] から Drawing.Image に変換する。
                    //  ※ dll の ver と System~.dll の ver が異なるため、一度 Drawing.Image に変換する必要がある
                    using (System.Drawing.Bitmap tmp = new System.Drawing.Bitmap(ms))
                    {
                        // The copy constructor draws the image into a new bitmap that no longer
                        // needs the stream, so both using blocks can close it before the caller
                        // uses the result.
                        return new System.Drawing.Bitmap(tmp);
                    }
                }
            }
            catch (Exception ex)
            {
                LOGGER.Error("印刷用画像変換失敗、Base64デコードエラー発生しました。", ex);
                throw ex;
            }
        }

        /// <summary>
        /// ドキュメントに画像を追加する。
        /// </summary>
        /// <param name="src">画像</param>
        public void addImage(System.Drawing.Bitmap src)
        {
            try
            {
                if (!this.isCanAddPrintContent)
                {
                    LOGGER.Error("ページ生成されていません。ページ生成してから印刷内容を追加してください。");
                    throw new OkuLink.Utility.Printing.PrinterException("ページ未生成");
                }

                LOGGER.Debug(string.Format("印刷元画像サイズ「W:[{0}]、H:[{1}]」", src.Width, src.Height));

                PageImageableArea area = this.capab.PageImageableArea;

                //画像のサイズ。
                int img_width = src.Width;
                int img_height = src.Height;

                // 印刷可能領域のサイズ（印刷可能な余白を除く）
                double w = area.ExtentWidth;

                //縮小、拡大倍率を計算
                double ratio = Math.Min(w / img_width, area.ExtentHeight / img_height);

                // Taking the smaller of the two ratios fits the whole image inside the imageable
                // extent while keeping its aspect ratio. It can enlarge as well as shrink: extent
                // 1000 x 700 and a 2000 x 1000 image give min(0.5, 0.7) = 0.5.
                LOGGER.Debug(string.Format("画像と印刷領域の拡縮倍率[{0}]", ratio));

                //縮小、拡大したサイズを計算。
                img_width = (int)(src.Width * ratio);
                // The int casts truncate, so the 2000 x 1000 example becomes 1000 x 500, and any
                // fractional part of a side is dropped.
                img_height = (int)(src.Height * ratio);

                LOGGER.Debug(string.Format("算出された印刷サイズ「W:[{0}]、H:[{1}]」", img_width, img_height));

                //縮小、拡大した画像を生成。
                System.Drawing.Bitmap imgF = BitmapResize(src, img_width, img_height);


                // The resized bitmap becomes a WPF Image whose size in device-independent units
                // equals its pixel count, which is why the ratio is computed against the extent.
                System.Windows.Controls.Image image = this.GetImageControll(imgF);

                // The image is placed at the top-left of the imageable area, just inside the
                // printer margins.
                System.Windows.Controls.Canvas.SetTop(image, area.OriginHeight);
                System.Windows.Controls.Canvas.SetLeft(image, area.OriginWidth);

                this.canv.Children.Add(image);

                // The GDI+ bitmap can be disposed here because GetImageControll has already built
                // the control's BitmapSource from an HBITMAP of it.
                imgF.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private System.Drawing.Bitmap BitmapResize(System.Drawing.Bitmap src, int w, int h)
        {
            try
            {
                LOGGER.Debug("画像リサイズ処理開始");
                DebugSavePrintImage(src);

                // The target is 32-bit ARGB at the computed size. SetResolution only records 300
                // dpi in the bitmap's metadata and changes no pixel counts.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bmp.SetResolution(300, 300);

                System.Drawing.Graphics gp = System.Drawing.Graphics.FromImage(bmp);
                // Bilinear interpolation smooths the scaling while DrawImage stretches the whole
                // source into w x h.
                gp.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                gp.DrawImage(src, 0, 0, w, h);
                // The Graphics is disposed before returning, so the drawing surface no longer
                // holds the bitmap.
                gp.Dispose();

                DebugSavePrintImage(bmp);

                LOGGER.Debug("画像リサイズ処理終了");

                return bmp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private System.Windows.Controls.Image GetImageControll(System.Drawing.Bitmap src)
        {
            LOGGER.Debug("画像コントロール生成処理開始");
            // Drawing.ImageからBitmapSourceに変換する。
            IntPtr hbmp = src.GetHbitmap();

            System.Windows.Controls.Image imgCtrl = new System.Windows.Controls.Image();
            // GetHbitmap creates a new GDI bitmap handle that the garbage collector does not
            // track. The BitmapSource is built from it, and the handle is then released with
            // DeleteObject below.
            System.Windows.Media.Imaging.BitmapSource bmp = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                                                                    hbmp, IntPtr.Zero, Int32Rect.Empty,
                                                                                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            imgCtrl.Source = bmp;
            // Width and Height are set to the pixel dimensions, so with Uniform stretch the image
            // is drawn at one unit per pixel.
            imgCtrl.Width = bmp.PixelWidth;
            imgCtrl.Height = bmp.PixelHeight;
            imgCtrl.Stretch = System.Windows.Media.Stretch.Uniform;
            imgCtrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            imgCtrl.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            // Freezing makes the source immutable, so WPF can use it during printing without tying
            // it to this thread.
            imgCtrl.Source.Freeze();

            // GDIリソース解放
            DeleteObject(hbmp);
            LOGGER.Debug("画像コントロール生成処理終了");

            return imgCtrl;
        }

        /// <summary>
        /// 板書名情報を追加する。
        /// </summary>
        /// <param name="boardName">板書名情報</param>
        public void addBoardName(String boardName)
        {
            // The same page precondition as the image methods.
            if (!this.isCanAddPrintContent)
            {
                LOGGER.Error("ページ生成されていません。ページ生成してから印刷内容を追加してください。");
                throw new OkuLink.Utility.Printing.PrinterException("ページ未生成");
            }

            //印刷領域サイズを計算
            PageImageableArea area = this.capab.PageImageableArea;

            //板書名出力用コントロールの生成
            TextBlock txt = new TextBlock();
            txt.Margin = new System.Windows.Thickness(10d);
            txt.Background = System.Windows.Media.Brushes.Transparent;
            txt.Foreground = System.Windows.Media.Brushes.Black;
            txt.Text = boardName;
            // WordEllipsis trims a long name at a word boundary with an ellipsis so that it fits
            // the 400-unit width.
            txt.TextTrimming = TextTrimming.WordEllipsis;
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            txt.TextAlignment = System.Windows.TextAlignment.Left;
            txt.FontSize = 18d;
            txt.Width = 400d;
            txt.Height = 35d;

            // Places the box at the bottom-left: top = origin + extent - height - bottom margin.
            // With origin 48 and extent 720 that gives 768 - 35 - 10 = 723.
            System.Windows.Controls.Canvas.SetTop(txt, area.OriginHeight + area.ExtentHeight - txt.Height - txt.Margin.Bottom);
            System.Windows.Controls.Canvas.SetLeft(txt, area.OriginWidth);

            this.canv.Children.Add(txt);
        }

        /// <summary>
        /// ユーザー名情報を追加する。
        /// </summary>
        /// <param name="userName">ユーザー名情報</param>
        public void addUserName(String userName)
        {
            if (!this.isCanAddPrintContent)
            {
                LOGGER.Error("ページ生成されていません。ページ生成してから印刷内容を追加してください。");
                throw new OkuLink.Utility.Printing.PrinterException("ページ未生成");
            }

            //印刷領域サイズを計算
            PageImageableArea area = this.capab.PageImageableArea;

            //ユーザー名出力用コントロールの生成
            TextBlock txt = new TextBlock();
            txt.Margin = new System.Windows.Thickness(10d);
            txt.Background = System.Windows.Media.Brushes.Transparent;
            txt.Foreground = System.Windows.Media.Brushes.Black;
            txt.Text = userName;
            txt.TextTrimming = TextTrimming.WordEllipsis;
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            txt.TextAlignment = System.Windows.TextAlignment.Right;
            txt.FontSize = 18d;
            txt.Width = 200d;
            txt.Height = 35d;

            System.Windows.Controls.Canvas.SetTop(txt, area.OriginHeight + area.ExtentHeight - txt.Height - txt.Margin.Bottom);
            // Right-aligned against the imageable edge: left = originW + extentW - 200 - 10 - 10.
            // With origin 48 and extent 1027 that gives 855, so the box plus its margins ends
            // exactly at the right edge.
            System.Windows.Controls.Canvas.SetLeft(txt, area.OriginWidth + area.ExtentWidth - txt.Width - txt.Margin.Left - txt.Margin.Right);

            this.canv.Children.Add(txt);
        }

        /// <summary>
        /// ページ情報を追加する。
        /// </summary>
        /// <param name="pageNo">ページ番号</param>
        /// <param name="totalPage">総ページ</param>
        public void addPageNo(int pageNo, int totalPage)
        {
            if (!this.isCanAddPrintContent)
            {
                LOGGER.Error("ページ生成されていません。ページ生成してから印刷内容を追加してください。");
                throw new OkuLink.Utility.Printing.PrinterException("ページ未生成");
            }

            //印刷領域サイズを計算
            PageImageableArea area = this.capab.PageImageableArea;

            //ページ番号出力用コントロールの生成
            TextBlock txt = new TextBlock();
            txt.Background = System.Windows.Media.Brushes.Transparent;
            txt.Foreground = System.Windows.Media.Brushes.Black;
            // Produces text such as （2/5）, using full-width parentheses.
            txt.Text = string.Format("（{0}/{1}）", pageNo, totalPage);
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            txt.TextAlignment = System.Windows.TextAlignment.Center;
            txt.FontSize = 18d;
            txt.Width = 100d;
            txt.Height = 35d;

            // Unlike the two name blocks, this block has no margin, so its bottom sits exactly on
            // the bottom edge of the imageable area.
            System.Windows.Controls.Canvas.SetTop(txt, area.OriginHeight + area.ExtentHeight - txt.Height);
            // Centred on the canvas width rather than on the imageable area: with origin 48 and
            // extent 1027 the left is (1075 - 100) / 2 = 487.5.
            System.Windows.Controls.Canvas.SetLeft(txt, (area.OriginWidth + area.ExtentWidth - txt.Width) / 2);

            this.canv.Children.Add(txt);
        }

        /// <summary>
        /// 印刷Canvasの最後の印刷内容追加する。
        /// </summary>
        public void AddPage()
        {
            // The FixedPage takes the canvas size, so the page keeps the page coordinates used for
            // layout.
            FixedPage fxdPage = new FixedPage();
            fxdPage.Width = this.canv.Width;
            fxdPage.Height = this.canv.Height;

            // A canvas can have only one parent, so each AddPage needs its own fresh canvas from
            // NewPage.
            fxdPage.Children.Add(this.canv);

            // ページを生成
            PageContent pageContent = new PageContent();
            pageContent.Child = fxdPage;

            // ページをドキュメントに追加
            this.doc.Pages.Add(pageContent);

            // Closes the page, so the add methods throw until the next NewPage.
            this.isCanAddPrintContent = false;
        }

        /// <summary>
        /// 印刷を開始する。
        /// </summary>
        public void Print()
        {
            // The job name carries the local time, which distinguishes jobs in the print queue.
            String jobName = string.Format("オクリンク ドキュメント {0}", DateTime.Now.ToString("yyyy年MM月dd日　HH:mm:ss"));

            try
            {
                // 印刷可能
                if (!this.isCanPrint)
                {
                    // Printing without an accepted dialog is refused.
                    throw new OkuLink.Utility.Printing.PrinterException("印刷ダイアログ表示されていないため、印刷できません。");
                }

                // 印刷内容があるか確認
                if (this.doc.Pages.Count < 1)
                {
                    // A document with no pages added through AddPage is refused.
                    throw new OkuLink.Utility.Printing.PrinterException("有効な印刷可能ページがありません。");
                }

                // 印刷開始
                this.dPrt.PrintDocument(this.doc.DocumentPaginator, jobName);
            }
            //アプリ側例外の場合
            catch (OkuLink.Utility.Printing.PrinterException pe)
            {
                // PrinterException is logged with its own message, while other exceptions are
                // logged under a generic message; both are rethrown to the caller.
                LOGGER.Error(pe.Message, pe);
                throw pe;
            }
            //想定外の例外の場合
            catch (Exception e)
            {
                LOGGER.Error("印刷失敗しました。想定外のエラーが発生。", e);
                throw e;
            }
        }

        /// <summary>
        /// 印刷用画像デバッグ保存
        /// </summary>
        /// <param name="bmp">印刷用画像</param>
        private void DebugSavePrintImage(System.Drawing.Bitmap bmp)
        {
        }

    }
}
