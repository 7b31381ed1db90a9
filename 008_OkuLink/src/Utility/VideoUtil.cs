/*
 * Uses the WPF MediaPlayer to open a video file and then either save one frame as a scaled JPEG,
 * read its natural pixel size, or read its total duration. The two instance methods share
 * isLoading and totalMilliseconds: each sets isLoading, opens the file with MediaOpened attached,
 * and loops on Utility.DoEvents until that handler clears the flag, throwing FileFatalException
 * after 10 seconds. The static methods attach no handler and instead poll the player's download,
 * buffering and width properties with no time limit. Every public method logs any exception
 * through log4net and rethrows it.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Resources;
using log4net;

namespace OkuLink.Utility
{
    class VideoUtil
    {
        /// <summary>
        /// Logger named after the declaring type, found through reflection.
        /// </summary>
        static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set true before each wait and cleared only by MediaOpened. Both instance methods share
        /// it, so overlapping calls on one instance would end each other's waits.
        /// </summary>
        bool isLoading;
        /// <summary>
        /// Written by MediaOpened only when the media reports a finite duration. Otherwise it keeps
        /// its earlier value, which is 0 on a new instance, and GetMediaFileTotalTime returns that
        /// value.
        /// </summary>
        double totalMilliseconds;

        /// <summary>
        /// サムネイル化
        /// </summary>
        /// <param name="maxWidth">出力横幅</param>
        /// <param name="maxHeight">出力縦幅</param>
        /// <param name="second">サムネイル化時点</param>
        /// <returns></returns>
        public void CreateVideoThumbnailInstance(string srcPath, double maxWidth, double maxHeight, int second, string savePath)
        {
            try
            {
                // VideoをMediaPlayer上に読み込み
                MediaPlayer player = new MediaPlayer();
                // MediaOpened clears isLoading, which is the only normal exit from the wait loop
                // below. Without this subscription the loop always ends in the 10-second timeout
                // exception.
                player.MediaOpened += new EventHandler(MediaOpened);
                // With scrubbing on, a paused player updates the rendered frame when Position
                // changes, and the seek below relies on that.
                player.ScrubbingEnabled = true;

                isLoading = true;

                player.Open(new Uri(srcPath, UriKind.Absolute));
                // MediaFailed(発生しない)ハンドラーを追加すると
                // 動画が読み込めない場合の処理を追加することが可能だが
                // 要求として、ここはエラーハンドリングしないことなので、特にハンドルしない。
                // 再生して一時停止することで、TimeSpan=0の1コマ目が表示出来るようにする
                player.Play();
                player.Pause();

                // Zero or a negative value keeps the first frame; a positive value seeks to that
                // many whole seconds.
                if (second > 0)
                {
                    // 拡張子が読み込めるものならば取得
                    player.Position = TimeSpan.FromSeconds(second);
                }

                // 開けないメディアファイルはMediaOpenedが発生しないので、GetMediaFileTotalTimeと同じ時間制限で諦める
                DateTime startTime = new DateTime(DateTime.Now.Ticks);
                // Polls every 50 ms. The clock starts just before the loop, so the 10-second limit
                // covers only the wait for MediaOpened and not the Open, Play, Pause or seek
                // calls.
                while (isLoading)
                {
                    Utility.DoEvents();
                    System.Threading.Thread.Sleep(50);

                    // Strictly greater than 10 seconds: a file that never raises MediaOpened
                    // throws FileFatalException on the first check past that point.
                    if ((DateTime.Now - startTime).TotalSeconds > 10)
                    {
                        throw new OkuLink.Utility.File.FileFatalException(
                            string.Format("メディアファイルは正しくありません。{0}ファイル名：[{1}]", Environment.NewLine, srcPath));
                    }
                }

                // 倍率
                double scale = 0;
                // Fits the longer natural side to its limit. For example, 1920x1080 with maxWidth
                // 160 gives scale 160/1920 ≈ 0.0833 and output 160x90, and 1080x1920 with
                // maxHeight 120 gives scale 0.0625 and output 67x120 after truncation.
                if (player.NaturalVideoWidth >= player.NaturalVideoHeight)
                {
                    scale = maxWidth / (double)player.NaturalVideoWidth;
                }
                else
                {
                    scale = maxHeight / (double)player.NaturalVideoHeight;
                }
                // 出力サイズ計算
                int outputWidth = (int)(player.NaturalVideoWidth * scale);
                // Truncation can give 0 for extreme shapes, e.g. 4000x10 at scale 0.04 yields a
                // height of 0.4, which becomes 0. Clamping to 1 keeps RenderTargetBitmap from
                // receiving a zero size.
                if (outputWidth < 1)
                {
                    outputWidth = 1;
                }
                int outputHeight = (int)(player.NaturalVideoHeight * scale);
                if (outputHeight < 1)
                {
                    outputHeight = 1;
                }

                // DrawingVisualにメディアを読み込む
                DrawingVisual drawingVisual = new DrawingVisual();
                // RenderOpen records drawing commands, and disposing the context commits them to
                // the visual. The using block must therefore end before the visual is rendered.
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // NaturalVideoWidthとNaturalVideoHeightはVideoのサイズが取れる(コードはPlayerと違う)
                    drawingContext.DrawVideo(player, new Rect(0, 0, outputWidth, outputHeight));
                }
                // DrawingVisualを元に出力用ビットマップ生成
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap(outputWidth, outputHeight, 96, 96, PixelFormats.Pbgra32);
                // The bitmap uses 96 dpi, so one drawing unit equals one pixel and the drawn rect
                // fills the bitmap exactly. Render captures the frame the player is currently
                // showing.
                renderBitmap.Render(drawingVisual);

                // JPEGで出力せよ
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));

                // OpenWrite creates savePath if it does not exist. The using block closes the file
                // before the player is closed.
                using (FileStream stream = System.IO.File.OpenWrite(savePath))
                {
                    encoder.Save(stream);
                }
                renderBitmap.Freeze();

                player.Close();
                return;
            }
            catch (Exception e)
            {
                // Logs the message and the exception, then rethrows, so callers still see the
                // failure, including the timeout's FileFatalException.
                LOGGER.Error(e.Message, e);
                throw e;
            }
        }





        /// <summary>
        /// メディアロード完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MediaOpened(object sender, EventArgs e)
        {
            // Cleared first, so the waiting loop ends even when no duration is available.
            isLoading = false;

            MediaPlayer player = (MediaPlayer)sender;
            // HasTimeSpan is false when the media has no fixed length, and totalMilliseconds is
            // then left unchanged.
            if (player.NaturalDuration.HasTimeSpan)
            {
                totalMilliseconds = player.NaturalDuration.TimeSpan.TotalMilliseconds;
            }
        }

        /// <summary>
        /// 動画の合計時間を取得
        /// </summary>
        /// <param name="srcPath">ファイルソース：絶対パス / 相対パス</param>
        /// <returns>動画の合計時間（ミリ秒）</returns>
        public double GetMediaFileTotalTime(string srcPath)
        {
            // カレントのカレント・ディレクトリは使用しない仕様
            if (!Path.IsPathRooted(srcPath))
            {
                // GetFullPath resolves a relative path against the process's current directory.
                // This is needed because the Uri below accepts only an absolute path.
                srcPath = Path.GetFullPath(srcPath);
            }

            // VideoをMediaPlayer上に読み込み
            MediaPlayer player = new MediaPlayer();

            try
            {
                // Scrubbing is off because only the duration is needed here and no frame is drawn.
                player.ScrubbingEnabled = false;
                player.MediaOpened += new EventHandler(MediaOpened);
                player.Open(new Uri(srcPath, UriKind.Absolute));

                // Unlike the thumbnail wait, this loop has no Sleep, so it polls continuously
                // until MediaOpened fires or 10 seconds pass.
                isLoading = true;

                DateTime startTime = new DateTime(DateTime.Now.Ticks);

                // サムネイル化の時のdo-whileのようにDoEvents()しなければ
                // MediaOpenedが発生し、無限ループになる
                // ただ、こっちの方はダイアログを表示させたいと思わないので、
                // DoEvents()を直接呼び出す。
                // メディアファイルが正常の時は早く終わる為、
                // 時間制限に引かかることはありえない。
                while (isLoading)
                {
                    Utility.DoEvents();

                    if ((DateTime.Now - startTime).TotalSeconds > 10)
                    {
                        throw new OkuLink.Utility.File.FileFatalException(
                            string.Format("メディアファイルは正しくありません。{0}ファイル名：[{1}]", Environment.NewLine, srcPath));
                    }
                }

                // Returns milliseconds, e.g. a clip of 2 minutes 5.5 seconds gives 125500.
                return totalMilliseconds;
            }
            catch (Exception ex)
            {
                LOGGER.Error(ex.Message, ex);
                throw ex;
            }
            finally
            {
                // The finally block closes the player after success, after the timeout and after
                // any other exception.
                player.Close();
            }
        }


        /// <summary>
        /// サムネイル化
        /// </summary>
        /// <param name="maxWidth">出力横幅</param>
        /// <param name="maxHeight">出力縦幅</param>
        /// <param name="second">サムネイル化時点</param>
        /// <returns></returns>
        public static void CreateVideoThumbnail(string srcPath, double maxWidth, double maxHeight, int second, string savePath)
        {
            try
            {
                // VideoをMediaPlayer上に読み込み
                MediaPlayer player = new MediaPlayer();
                player.ScrubbingEnabled = true;
                // No MediaOpened handler is attached, so readiness is judged only by the
                // properties polled in the loop below.
                player.Open(new Uri(srcPath, UriKind.Absolute));

                // MediaFailed(発生しない)ハンドラーを追加すると
                // 動画が読み込めない場合の処理を追加することが可能だが
                // 要求として、ここはエラーハンドリングしないことなので、特にハンドルしない。
                // 再生して一時停止することで、TimeSpan=0の1コマ目が表示出来るようにする
                player.Play();
                player.Pause();

                // Whole seconds only; zero or a negative value keeps the first frame.
                if (second > 0)
                {
                    // 拡張子が読み込めるものならば取得
                    player.Position = TimeSpan.FromSeconds(second);
                }

                // Exits only when DownloadProgress and BufferingProgress both reach 1 and a
                // positive video width is known. There is no elapsed-time check, so the loop
                // continues until all three conditions hold.
                while (
                        player.DownloadProgress < 1 ||
                        player.NaturalVideoWidth <= 0 ||
                        player.BufferingProgress < 1
                      )
                {
                    Utility.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }

                System.Threading.Thread.Sleep(200);

                // 倍率
                double scale = 0;
                // Same fitting as the instance method: the longer natural side gets its limit,
                // e.g. 1280x720 into maxWidth 320 gives scale 0.25 and output 320x180.
                if (player.NaturalVideoWidth >= player.NaturalVideoHeight)
                {
                    scale = maxWidth / (double)player.NaturalVideoWidth;
                }
                else
                {
                    scale = maxHeight / (double)player.NaturalVideoHeight;
                }
                // 出力サイズ計算
                int outputWidth = (int)(player.NaturalVideoWidth * scale);
                // Truncated sizes below 1 are clamped to 1 so the bitmap constructor gets positive
                // dimensions.
                if (outputWidth < 1)
                {
                    outputWidth = 1;
                }
                int outputHeight = (int)(player.NaturalVideoHeight * scale);
                if (outputHeight < 1)
                {
                    outputHeight = 1;
                }

                // DrawingVisualにメディアを読み込む
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // NaturalVideoWidthとNaturalVideoHeightはVideoのサイズが取れる(コードはPlayerと違う)
                    drawingContext.DrawVideo(player, new Rect(0, 0, outputWidth, outputHeight));
                }
                // DrawingVisualを元に出力用ビットマップ生成
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap(outputWidth, outputHeight, 96, 96, PixelFormats.Pbgra32);
                renderBitmap.Render(drawingVisual);

                // JPEGで出力せよ
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));

                using(FileStream stream = System.IO.File.OpenWrite(savePath))
                {
                    encoder.Save(stream);
                }
                renderBitmap.Freeze();

                player.Close();
                return;
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
                throw e;
            }
        }


        /// <summary>
        /// サムネイル化
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <param name="milliseconds"></param>
        /// <param name="savePath"></param>
        public static void CreateVideoThumbnail(string srcPath, double maxWidth, double maxHeight, double milliseconds, string savePath)
        {
            try
            {
                // VideoをMediaPlayer上に読み込み
                MediaPlayer player = new MediaPlayer();
                player.ScrubbingEnabled = true;
                player.Open(new Uri(srcPath, UriKind.Absolute));

                // MediaFailed(発生しない)ハンドラーを追加すると
                // 動画が読み込めない場合の処理を追加することが可能だが
                // 要求として、ここはエラーハンドリングしないことなので、特にハンドルしない。
                // 再生して一時停止することで、TimeSpan=0の1コマ目が表示出来るようにする
                player.Play();
                player.Pause();

                // Accepts fractional positions, e.g. 1500.0 seeks to 1.5 seconds, which the
                // whole-second overload cannot reach.
                if (milliseconds > 0)
                {
                    // 拡張子が読み込めるものならば取得
                    player.Position = TimeSpan.FromMilliseconds(milliseconds);
                }

                while (
                        player.DownloadProgress < 1 ||
                        player.NaturalVideoWidth <= 0 ||
                        player.BufferingProgress < 1
                      )
                {
                    Utility.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }

                System.Threading.Thread.Sleep(200);

                // 倍率
                double scale = 0;
                // Here the side that is fitted follows the requested box. When maxWidth >=
                // maxHeight, the video width is scaled to maxWidth; otherwise its height is scaled
                // to maxHeight. The other side keeps the video's aspect ratio.
                if (maxWidth >= maxHeight)
                {
                    scale = maxWidth / (double)player.NaturalVideoWidth;
                }
                else
                {
                    scale = maxHeight / (double)player.NaturalVideoHeight;
                }
                // 出力サイズ計算
                int outputWidth = (int)(player.NaturalVideoWidth * scale);
                if (outputWidth < 1)
                {
                    outputWidth = 1;
                }
                int outputHeight = (int)(player.NaturalVideoHeight * scale);
                if (outputHeight < 1)
                {
                    outputHeight = 1;
                }

                // DrawingVisualにメディアを読み込む
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // NaturalVideoWidthとNaturalVideoHeightはVideoのサイズが取れる(コードはPlayerと違う)
                    drawingContext.DrawVideo(player, new Rect(0, 0, outputWidth, outputHeight));
                }
                // DrawingVisualを元に出力用ビットマップ生成
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap(outputWidth, outputHeight, 96, 96, PixelFormats.Pbgra32);
                renderBitmap.Render(drawingVisual);

                // JPEGで出力せよ
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));

                using (FileStream stream = System.IO.File.OpenWrite(savePath))
                {
                    encoder.Save(stream);
                }
                renderBitmap.Freeze();

                player.Close();
                return;
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
                throw e;
            }
        }


        /// <summary>
        /// Opens the file and waits, with no time limit, for the same readiness conditions as
        /// CreateVideoThumbnail, then reports the natural width and height in pixels. The out
        /// values reach the caller only when no exception is thrown.
        /// </summary>
        public static void GetVideoSize(string srcPath, out int width, out int height)
        {
            try
            {
                // VideoをMediaPlayer上に読み込み
                MediaPlayer player = new MediaPlayer();
                player.ScrubbingEnabled = true;
                player.Open(new Uri(srcPath, UriKind.Absolute));

                // MediaFailed(発生しない)ハンドラーを追加すると
                // 動画が読み込めない場合の処理を追加することが可能だが
                // 要求として、ここはエラーハンドリングしないことなので、特にハンドルしない。
                // 再生して一時停止することで、TimeSpan=0の1コマ目が表示出来るようにする
                player.Play();
                player.Pause();

                // ビデオサイズを取得するには、TimeSpan≠0に一度位置を戻す必要がある
                player.Position = TimeSpan.FromSeconds(0);

                // Waiting for a positive NaturalVideoWidth ensures the size read below is no
                // longer 0.
                while (
                        player.DownloadProgress < 1 ||
                        player.NaturalVideoWidth <= 0 ||
                        player.BufferingProgress < 1
                      )
                {
                    Utility.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }

                width = player.NaturalVideoWidth;
                height = player.NaturalVideoHeight;

                player.Close();
                return;
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
                throw e;
            }
        }
    }
}
