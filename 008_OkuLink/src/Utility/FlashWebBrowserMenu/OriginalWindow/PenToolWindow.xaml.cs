/*
 * Runs a drawing overlay window with three input layers: an ink canvas for pen strokes, a panel
 * for a pixel-level eraser, and an ink canvas for pointer strokes that shrink away soon after they
 * are drawn. Erasing writes zero alpha into a Bgra32 byte buffer, which becomes an opacity mask on
 * the pen canvas and the background image; two dispatcher timers poll the cursor and refresh that
 * mask while the eraser is held down. Pen strokes, eraser masks and clear-all actions go into a
 * capped history list. Undo and redo rebuild the visible background by walking back to the nearest
 * entry that carries a flattened background. Some tool switches first flatten the current drawing
 * into that background, and making the window transparent swaps the live layers for a static
 * snapshot image.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using OkuLink.Utility.FlashWebBrowserMenu.Common.Enum;
using OkuLink.Utility.FlashWebBrowserMenu.Dto;
using System.IO;
using OkuLink.Utility.FlashWebBrowserMenu.Logic;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Media.Effects;

namespace OkuLink.Utility.FlashWebBrowserMenu.OriginalWindow
{
    /// <summary>
    /// PenToolWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PenToolWindow : Window, IDisposable
    {
        /// <summary>
        /// Pixel buffer of the eraser mask, row by row with stride bytes per row; erasing sets the
        /// fourth byte of each touched pixel to 0.
        /// </summary>
        private byte[] eraserPixels;

        /// <summary>
        /// Amount each pointer stroke's width and height shrink per fade step; it is set by
        /// pointaSize.
        /// </summary>
        private int minusPointaSize = 1;

        /// <summary>
        /// Divisor applied to the window size and to eraser points; it is 1 and is never reassigned
        /// in this class.
        /// </summary>
        private int kaizo = 1;

        /// <summary>
        /// Bytes per pixel of eraserPixels, taken from the decoded mask bitmap.
        /// </summary>
        private int bytesPerPixel;

        /// <summary>
        /// Bytes per row of eraserPixels, computed as pixel width times bytesPerPixel.
        /// </summary>
        private int stride;

        /// <summary>
        /// Row spans relative to a centre point that make up one eraser stamp; each entry gives a
        /// row offset (StY) and a start and end column offset (StX, EdX).
        /// </summary>
        private List<PointAllDto> ctiovePoint = PenToolWindowLogic.getEllese((int)PenSizeEnumEx.getSize(PenSizeEnum.small));

        /// <summary>
        /// Mask image currently applied; FormTransparent and setBackGroundPenKindChange use it when
        /// rendering the canvas to a single image.
        /// </summary>
        private ImageSource bitmapImage_old_mask;

        /// <summary>
        /// Background image currently shown in backImage, or null when the background is the plain
        /// near-transparent brush.
        /// </summary>
        private ImageSource bitmapImage_old_backGround;

        /// <summary>
        /// Flattened image made on a tool switch; historyAdd attaches it to the next history entry
        /// and then clears it.
        /// </summary>
        private ImageSource bitmapImage_changePenKind_backGround;

        private PenKindEnum _penKind = PenKindEnum.noSelect;

        private Color _penColor = Colors.Red;

        private Color _pointaColor = Colors.Red;

        private PenSizeEnum _penSize = PenSizeEnum.small;

        private PenSizeEnum _eraserSize = PenSizeEnum.small;

        private PenSizeEnum _pointaSize = PenSizeEnum.small;

        private int canvasHeight;

        private int canvasWidth;

        /// <summary>
        /// Upper limit on history entries; deleteHistory merges anything older than this into the
        /// first remaining entry.
        /// </summary>
        private const int HISTORY_LOG_COUNT = 50;

        private List<PenHistoryDto> historyList = new List<PenHistoryDto>();

        /// <summary>
        /// Index of the last applied history entry; -1 means nothing is applied, and entries after
        /// it can be redone.
        /// </summary>
        private int currentHistoryIndex = -1;

        /// <summary>
        /// 500 ms timer that checks whether the pointer strokes should start fading.
        /// </summary>
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// 15 ms timer that rebuilds the mask bitmap from eraserPixels while the eraser is held
        /// down.
        /// </summary>
        private DispatcherTimer eraserDrawTimer;

        /// <summary>
        /// 5 ms timer that polls the cursor and erases along the path since the previous poll.
        /// </summary>
        private DispatcherTimer eraserMouseMoveTimer;

        /// <summary>
        /// Stops setOpacityMask from re-entering while it is still building a bitmap.
        /// </summary>
        private bool timerFlgDo = false;

        /// <summary>
        /// Last eraser position in inkCanvasPen coordinates; setMouseMove erases from here to the
        /// current cursor position.
        /// </summary>
        private Point stPoint;

        /// <summary>
        /// True between eraserDown and eraserUp; it blocks a second press and gates cursor polling.
        /// </summary>
        private bool mouseDownFlg = false;

        private List<PointerHistoryDto> pointerStrokeList = new List<PointerHistoryDto>();

        /// <summary>
        /// Tick count of the last pointer stroke. Its large initial value keeps the elapsed time
        /// negative, so no fade starts before the first stroke.
        /// </summary>
        private long lastPointerUpdateTime = 999999999999999999L;

        /// <summary>
        /// Counter that throttles mask rebuilds; starting at 3 makes the first eraserDrawTimer tick
        /// rebuild at once.
        /// </summary>
        private int setMaskWate = 3;

        /// <summary>
        /// ペイント種類
        /// </summary>
        public PenKindEnum penKind
        {
            set
            {
                // History is trimmed on every assignment, even when the kind does not change.
                deleteHistory();

                if (_penKind != value)
                {
                    // Only the chosen layer accepts hit testing and gets a 0.01 opacity; the other
                    // two get 0.
                    switch (value)
                    {
                        case PenKindEnum.pen:
                            inkCanvasPen.IsHitTestVisible = true;
                            eraserPanel.IsHitTestVisible = false;
                            inkCanvasPointa.IsHitTestVisible = false;
                            inkCanvasPen.Background.Opacity = 0.01;
                            eraserPanel.Opacity = 0;
                            inkCanvasPointa.Background.Opacity = 0;

                            // Runs before _penKind changes, so it sees the old kind. The drawing
                            // is flattened when moving from eraser to pen, from pen to eraser, or
                            // from eraser to pointer.
                            setBackGroundPenKindChange(_penKind, PenKindEnum.eraser);
                            break;
                        case PenKindEnum.eraser:
                            inkCanvasPen.IsHitTestVisible = false;
                            eraserPanel.IsHitTestVisible = true;
                            inkCanvasPointa.IsHitTestVisible = false;
                            inkCanvasPen.Background.Opacity = 0;
                            eraserPanel.Opacity = 0.01;
                            inkCanvasPointa.Background.Opacity = 0;

                            setBackGroundPenKindChange(_penKind, PenKindEnum.pen);
                            break;
                        case PenKindEnum.pointa:
                            inkCanvasPen.IsHitTestVisible = false;
                            eraserPanel.IsHitTestVisible = false;
                            inkCanvasPointa.IsHitTestVisible = true;
                            inkCanvasPen.Background.Opacity = 0;
                            eraserPanel.Opacity = 0;
                            inkCanvasPointa.Background.Opacity = 0.01;

                            setBackGroundPenKindChange(_penKind, PenKindEnum.eraser);
                            break;
                    }
                    _penKind = value;
                }

                // Every kind except noSelect puts the live layers back in place of the snapshot.
                if (_penKind != PenKindEnum.noSelect) FormAnTransparent();
            }
            get
            {
                return _penKind;
            }
        }

        /// <summary>
        /// ペイントの色
        /// </summary>
        public Color penColor
        {
            set
            {
                _penColor = value;
                inkCanvasPen.DefaultDrawingAttributes.Color = _penColor;
            }
            get
            {
                return _penColor;
            }
        }

        /// <summary>
        /// ポインターの色
        /// </summary>
        public Color pointaColor
        {
            set
            {
                _pointaColor = value;
                inkCanvasPointa.DefaultDrawingAttributes.Color = _pointaColor;
            }
            get
            {
                return _pointaColor;
            }
        }

        /// <summary>
        /// ペイントの太さ
        /// </summary>
        public PenSizeEnum penSize
        {
            set
            {
                _penSize = value;
                inkCanvasPen.DefaultDrawingAttributes.Width = PenSizeEnumEx.getSize(_penSize);
                inkCanvasPen.DefaultDrawingAttributes.Height = PenSizeEnumEx.getSize(_penSize);
            }
            get
            {
                return _penSize;
            }
        }

        /// <summary>
        /// 消しゴムの太さ
        /// </summary>
        public PenSizeEnum eraserSize
        {
            set
            {
                _eraserSize = value;
                // Only stamps made after this use the new size; pixels already erased in the
                // buffer stay as they are.
                ctiovePoint = PenToolWindowLogic.getEllese(PenSizeEnumEx.getSize(_eraserSize));
            }
            get
            {
                return _eraserSize;
            }
        }

        /// <summary>
        /// ポインターの太さ
        /// </summary>
        public PenSizeEnum pointaSize
        {
            set
            {
                _pointaSize = value;
                inkCanvasPointa.DefaultDrawingAttributes.Width = PenSizeEnumEx.getSize(_pointaSize);
                inkCanvasPointa.DefaultDrawingAttributes.Height = PenSizeEnumEx.getSize(_pointaSize);
                // A fifth of the pointer width, rounded up. For example, a width of 12 gives
                // ceil(2.4) = 3.
                minusPointaSize = (int) System.Math.Ceiling((decimal)PenSizeEnumEx.getSize(_pointaSize) / 5);
            }
            get
            {
                return _pointaSize;
            }
        }
        
        public PenToolWindow()
        {
            InitializeComponent();

            inkCanvasPen.StrokeCollected += new InkCanvasStrokeCollectedEventHandler(inkCanvasPen_StrokeCollected);
            inkCanvasPen.DefaultDrawingAttributes.Width = PenSizeEnumEx.getSize(PenSizeEnum.small);
            inkCanvasPen.DefaultDrawingAttributes.Height = PenSizeEnumEx.getSize(PenSizeEnum.small);
            inkCanvasPen.DefaultDrawingAttributes.FitToCurve = true;
            inkCanvasPen.UseCustomCursor = true;
            // While the eraser is held, the 5 ms timer erases along the cursor path, and the 15 ms
            // timer pushes the buffer to the screen every third tick.
            eraserDrawTimer = new DispatcherTimer();
            eraserDrawTimer.Interval = new TimeSpan(0,0,0,0,15);
            eraserDrawTimer.Tick += new EventHandler(setOpacityMask);
            eraserMouseMoveTimer = new DispatcherTimer();
            eraserMouseMoveTimer.Interval = new TimeSpan(0, 0, 0, 0, 5);
            eraserMouseMoveTimer.Tick += new EventHandler(setMouseMove);

            inkCanvasPointa.StrokeCollected += new InkCanvasStrokeCollectedEventHandler(inkCanvasPointa_StrokeCollected);
            inkCanvasPointa.DefaultDrawingAttributes.Width = PenSizeEnumEx.getSize(PenSizeEnum.small);
            inkCanvasPointa.DefaultDrawingAttributes.Height = PenSizeEnumEx.getSize(PenSizeEnum.small);
            inkCanvasPointa.UseCustomCursor = true;
            inkCanvasPointa.DefaultDrawingAttributes.FitToCurve = true;

            // _penKind is still noSelect here, so no flattening happens and the history is empty.
            // The assignment only sets up the layers for the pen.
            penKind = PenKindEnum.pen;

            // Started at once; checkCanvas does nothing until a pointer stroke sets
            // lastPointerUpdateTime.
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();

            // A static event, so the handler must be removed in Dispose for this window to stop
            // receiving it.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }

        // 破棄
        public void Dispose()
        {
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Acts only when there is history to lose. Unsubscribing first keeps repeated changes
            // from starting several polling timers.
            if (historyList.Count > 0)
            {
                SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
                DispatcherTimer timer1 = new DispatcherTimer();
                timer1.Interval = TimeSpan.FromMilliseconds(500);
                timer1.Tick += (s, ea) =>
                {
                    // Polls every 500 ms and waits until the top menu window is visible before it
                    // shows the message and resets everything.
                    if (App._topMenuWindow.Visibility == Visibility.Visible)
                    {
                        timer1.Stop();
                        new Base.MessageWindow().ShowDialog("画面の向きまたは解像度が変更になったため\r\nペイントを削除します。");
                        canvasWidth = (int)this.ActualWidth/ kaizo;
                        canvasHeight = (int)this.ActualHeight/ kaizo;
                        historyList = new List<PenHistoryDto>();
                        currentHistoryIndex = -1;
                        // allDelete adds an allDelete entry, so the history is left with that
                        // single entry at index 0.
                        allDelete();
                        HideImage.Source = null;
                        // Subscribes again so later display changes are handled.
                        SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
                    }
                };
                timer1.Start();
            }
        }

        private void setOpacityMask(object sender, EventArgs e)
        {
            // Dispatcher ticks run on one thread, so this guard only matters if a tick re-enters
            // through a nested message loop.
            if (timerFlgDo) return;
            timerFlgDo = true;
            // Rebuilds on every third tick (counter 3, then 1, 2, 3...), about every 45 ms at a 15
            // ms interval. The buffer itself is updated every 5 ms.
            if (setMaskWate == 3)
            {
                BitmapSource bmp = BitmapSource.Create(canvasWidth, canvasHeight, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, eraserPixels, stride);
                setCanvasMask_moving(bmp);
                // Each rebuild allocates a full-window bitmap; a collection is forced right after
                // each one.
                GC.Collect();
                setMaskWate = 0;
            }
            setMaskWate++; 
            timerFlgDo = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds a fully opaque buffer the size of the window, so nothing is masked until
            // something is erased.
            setCanvasMask(null);
            // With kaizo at 1, these are the window's pixel size truncated to int.
            canvasWidth = (int)this.ActualWidth/ kaizo;
            canvasHeight = (int)this.ActualHeight/ kaizo;
        }

        /// <summary>
        /// Rebuilds eraserPixels from the given mask, or from an opaque full-window rectangle when
        /// the mask is null. It also sets bytesPerPixel, stride, canvasWidth and canvasHeight to
        /// match the new buffer. On failure the old buffer is left in place.
        /// </summary>
        private void initEraserPixels(ImageSource image)
        {
            //Bitmapに描画されているものからインスタンス作成
            DrawingVisual visual = new DrawingVisual();
            // With no image, a red rectangle the size of the window is drawn, so every pixel
            // starts opaque; otherwise the image is drawn at its own size.
            DrawingContext drawingContext = visual.RenderOpen();

            SolidColorBrush brush = new SolidColorBrush();
            brush.Color = Colors.Red;
            Rect rect;
            if (image == null)
            {
                rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
                drawingContext.DrawRectangle(brush, new System.Windows.Media.Pen(brush, 1), rect);
            }
            else
            {
                rect = new Rect(0, 0, image.Width, image.Height);
                drawingContext.DrawImage(image, rect);
            }
            drawingContext.Close();

            try
            {
                // If the render, encode or decode fails, the catch only logs. eraserPixels, stride
                // and the canvas size then keep their previous values.
                var rtb = new RenderTargetBitmap((int)(rect.Width), (int)(rect.Height), 96, 96, PixelFormats.Default);
                rtb.Render(visual);

                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                var bi = new BitmapImage();
                using (var mem = new MemoryStream())
                {
                    encoder.Save(mem);
                    mem.Seek(0, SeekOrigin.Begin);
                    bi.BeginInit();
                    // OnLoad decodes the whole PNG at once, so the memory stream can be closed
                    // when the using block ends.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.CreateOptions = BitmapCreateOptions.None;
                    bi.StreamSource = mem;
                    bi.EndInit();
                    mem.Close();
                }

                BitmapFrame bf = BitmapFrame.Create(bi);
                bitmapImage_old_mask = bi;
                var bmp = new WriteableBitmap(bf);
                // Rounds bits up to whole bytes; for 32 bits per pixel, (32 + 7) / 8 = 4.
                bytesPerPixel = (bmp.Format.BitsPerPixel + 7) / 8;
                stride = bmp.PixelWidth * bytesPerPixel;
                int arraySize = stride * bmp.PixelHeight;
                eraserPixels = new byte[arraySize];
                bmp.CopyPixels(eraserPixels, stride, 0);
                canvasWidth = bmp.PixelWidth;
                canvasHeight = bmp.PixelHeight;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void eraserPanel_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Ignores a second touch or press while an erase is already in progress.
            if (mouseDownFlg) return;
            eraserDown(e.GetTouchPoint(inkCanvasPen).Position);
        }

        private void canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (mouseDownFlg) return;
            eraserDown(e.GetPosition(inkCanvasPen));
        }

        /// <summary>
        /// Starts an erase: stamps the first spot, shows it, then starts both timers.
        /// </summary>
        private void eraserDown(Point stP)
        {
            mouseDownFlg = true;
            stPoint = stP;
            Point pointW = inkCanvasPen.PointToScreen(stP);
            // setMouseMove reads the system cursor, so the cursor is moved to the starting point
            // and the first poll begins from here.
            System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)pointW.X, (int)pointW.Y);
            eraserMouseMoveTimer.Start();
            SetOpacity0Ellese(stPoint);
            BitmapSource bmp = BitmapSource.Create(canvasWidth, canvasHeight, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, eraserPixels, stride);
            setCanvasMask_moving(bmp);
            // Lets the first stamp render before the draw timer begins.
            DoEvents();
            eraserDrawTimer.Start();
        }

        //DispatcherTimerで呼び出します。
        private void setMouseMove(object sender, EventArgs e)
        {
            try
            {
                if (mouseDownFlg)
                {
                    Point stPoint1 = stPoint;
                    System.Drawing.Point stP1 = System.Windows.Forms.Cursor.Position;
                    Point stPoint2 = inkCanvasPen.PointFromScreen(new System.Windows.Point(stP1.X, stP1.Y));
                    if (PenKindEnum.eraser == penKind)
                    {
                        setMask(stPoint1, stPoint2);
                    }

                    stPoint = stPoint2;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            eraserUp();
        }

        /// <summary>
        /// Runs on mouse up and whenever the eraser panel's visibility or hit testing changes, so a
        /// tool switch ends an unfinished erase.
        /// </summary>
        private void eraserUp()
        {
            if (mouseDownFlg)
            {
                eraserMouseMoveTimer.Stop();
                eraserDrawTimer.Stop();
                mouseDownFlg = false;
                BitmapSource bmp = BitmapSource.Create(canvasWidth, canvasHeight, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, eraserPixels, stride);
                // Rebuilds eraserPixels from the final bitmap; the same bitmap is stored in
                // history as this step's mask.
                setCanvasMask(bmp);
                historyAdd(PenHistoryKindEnum.Eraser, bmp, null);
            }
        }

        /// <summary>
        /// Stamps the eraser at both ends and fills the band between them. This erases the distance
        /// covered between two 5 ms polls as one continuous path.
        /// </summary>
        private void setMask(Point prev, Point curren)
        {
            prev.X = prev.X / kaizo;
            prev.Y = prev.Y / kaizo;
            curren.X = curren.X / kaizo;
            curren.Y = curren.Y / kaizo;
            SetOpacity0Ellese(prev);
            SetOpacity0Ellese(curren);
            setOpacity0Box(PenToolWindowLogic.getBoxByTowPoint(prev, curren, (int)PenSizeEnumEx.getSize(eraserSize)));
        }

        private void SetOpacity0Ellese(Point pint)
        {
            foreach (PointAllDto dto in ctiovePoint)
            {
                // The row is the centre row plus the span's row offset. Rows above the top are
                // skipped, and the loop stops at the first row at or below the bottom edge.
                int dtoy = (int)System.Math.Floor(pint.Y) + (int)System.Math.Floor(dto.StY);
                if (dtoy < 0) continue;
                if (dtoy >= this.ActualHeight) return;
                // Columns are clamped to 0 and to width - 1, so a stamp near the left or right
                // edge only erases pixels inside the buffer.
                int stx = ((int)System.Math.Floor(pint.X) + (int)System.Math.Floor(dto.StX)) < 0 ? 0 : (int)System.Math.Floor(pint.X) + (int)System.Math.Floor(dto.StX);
                int edx = ((int)System.Math.Floor(pint.X) + (int)System.Math.Floor(dto.EdX)) >= this.ActualWidth ? (int)this.ActualWidth - 1 : (int)System.Math.Floor(pint.X) + (int)System.Math.Floor(dto.EdX);
                for (int i = stx; i <= edx; i++)
                {
                    // Byte offset of the pixel. For example, with 4 bytes per pixel and an
                    // 800-pixel-wide buffer (stride 3200), pixel (10, 2) starts at 10*4 + 2*3200 =
                    // 6440, and byte 6443 is set to 0.
                    int hani = i * bytesPerPixel + dtoy * stride;
                    // Offset +3 is the alpha byte in the Bgra32 layout used when the buffer is
                    // turned back into a bitmap.
                    eraserPixels[hani + 3] = 0;
                }
            }
        }

        private void setOpacity0Box(List<PointAllDto> list)
        {
            foreach (PointAllDto dto in list)
            {
                // Same row clamping as SetOpacity0Ellese, but the box spans already hold absolute
                // coordinates, not offsets.
                if (dto.StY < 0) continue;
                if (dto.StY >= this.ActualHeight) return;
                int stx = dto.StX < 0 ? 0 : (int)System.Math.Floor(dto.StX);
                double edx = dto.EdX >= this.ActualWidth ? this.ActualWidth - 1 : dto.EdX;
                for (int i = stx; i <= edx; i++)
                {
                    int hani = i * bytesPerPixel + (int)System.Math.Floor(dto.StY) * stride;
                    eraserPixels[hani + 3] = 0;
                }
            }
        }

        private void inkCanvasPen_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Strokes are recorded only while the pen tool is active.
            if (PenKindEnum.pen == penKind)
            {
                historyAdd(PenHistoryKindEnum.Pen, null, e.Stroke);
            }
        }




        private void inkCanvasPointa_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Each stroke keeps the shrink step in effect when it was drawn, so a later size
            // change does not alter its fade.
            PointerHistoryDto ptd = new PointerHistoryDto();
            ptd.stroke = e.Stroke;
            ptd.size = minusPointaSize;
            pointerStrokeList.Add(ptd);
            lastPointerUpdateTime = DateTime.Now.Ticks;
            // Each new stroke restarts the 1.5-second wait before fading.
            dispatcherTimer.Start();
        }

        private void inkCanvasPointa_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (inkCanvasPointa.IsEnabled)
            {
                // Pauses the fade check while a pointer stroke is being drawn; StrokeCollected
                // starts it again.
                dispatcherTimer.Stop();
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            checkCanvas();
        }

        /// <summary>
        /// ポインター確認
        /// </summary>
        private void checkCanvas()
        {
            
            // Ticks are 100 ns, so 3000 * 5000 = 15,000,000 ticks is 1.5 seconds since the last
            // stroke.
            if (DateTime.Now.Ticks - lastPointerUpdateTime > 3000 * 5000)
            {
                dispatcherTimer.Stop();
                // The pointer canvas is disabled during the fade, so no new strokes can be added
                // to the list while it is being worked through.
                inkCanvasPointa.IsEnabled = false;
                // Called on the canvas's own UI thread, so this runs synchronously. DoEvents and
                // the 70 ms sleep let each shrink step render.
                inkCanvasPointa.Dispatcher.Invoke(new Action(() =>
                {
                    while (true)
                    {
                        bool flg = false;
                        for (int i = 0 ; i < pointerStrokeList.Count; i++)
                        {
                            // A dimension shrinks only while the result stays above the minimum.
                            // The loop ends on the first pass where no stroke could shrink in
                            // either dimension.
                            if ((pointerStrokeList[i].stroke.DrawingAttributes.Width - pointerStrokeList[i].size) > DrawingAttributes.MinWidth)
                            {
                                flg = true;
                                pointerStrokeList[i].stroke.DrawingAttributes.Width = pointerStrokeList[i].stroke.DrawingAttributes.Width - pointerStrokeList[i].size;
                            }
                            if ((pointerStrokeList[i].stroke.DrawingAttributes.Height - pointerStrokeList[i].size) > DrawingAttributes.MinHeight)
                            {
                                flg = true;
                                pointerStrokeList[i].stroke.DrawingAttributes.Height = pointerStrokeList[i].stroke.DrawingAttributes.Height - pointerStrokeList[i].size;
                            }
                        }
                        if (!flg) break;
                        DoEvents();
                        Thread.Sleep(70);
                    }
                    // Once every stroke has reached its minimum size, all of them are removed and
                    // the canvas accepts input again.
                    for (int i = 0; i < pointerStrokeList.Count; i++)
                    {
                        inkCanvasPointa.Strokes.Remove(pointerStrokeList[i].stroke);
                    }
                    pointerStrokeList.Clear();
                    inkCanvasPointa.IsEnabled = true;
                }));
                
            }
        }

        /// <summary>
        /// Pushes a nested dispatcher frame that ends once queued work at Background priority runs,
        /// so pending layout and rendering are processed first.
        /// </summary>
        private void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperationCallback cb = delegate (object obj)
            {
                ((DispatcherFrame)obj).Continue = false;
                return null;
            };
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, cb, frame);
            Dispatcher.PushFrame(frame);
        }

        public void redo()
        {
            // Proceeds only if an entry exists after the current one; for example, with 3 entries
            // and index 1, index 2 is redone.
            if (currentHistoryIndex <= historyList.Count-2)
            {
                currentHistoryIndex++;
                switch (historyList[currentHistoryIndex].penkind)
                {
                    case PenHistoryKindEnum.Eraser:
                        setHistoryRedo(currentHistoryIndex);
                        break;
                    case PenHistoryKindEnum.Pen:
                        setHistoryRedo(currentHistoryIndex);
                        break;
                    case PenHistoryKindEnum.allDelete:
                        // Redoing a clear-all clears the canvas again; it needs nothing from
                        // earlier entries.
                        initCanvas();
                        setCanvasMask(null);
                        break;
                }
            }
        }

        public void undo()
        {
            // Restores the state before the entry at the current index. The index is lowered only
            // afterwards, so setHistoryUndo receives the entry being undone.
            if (currentHistoryIndex >= 0)
            {
                switch (historyList[currentHistoryIndex].penkind)
                {
                    case PenHistoryKindEnum.Pen:
                        // A pen entry's stroke is still on the live canvas, so it is removed
                        // directly.
                        inkCanvasPen.Strokes.Remove(historyList[currentHistoryIndex].penStroke);
                        setHistoryUndo(currentHistoryIndex);
                        break;
                    case PenHistoryKindEnum.Eraser:
                        setHistoryUndo(currentHistoryIndex);
                        break;
                    case PenHistoryKindEnum.allDelete:
                        setHistoryUndo(currentHistoryIndex);
                        break;
                }
                currentHistoryIndex--;
            }
        }

        private void setHistoryUndo(int index)
        {
            List<Stroke> penStroke = new List<Stroke>();
            ImageSource background = null; ;
            // Walks back from the entry before the undone one, collecting pen strokes. It stops at
            // the first entry with a stored background or at an allDelete entry, which gives a
            // null background.
            int beforIndex = index - 1;
            if (beforIndex >= 0)
            {
                while(true) {
                    if (historyList[beforIndex].penkind == PenHistoryKindEnum.Pen) penStroke.Add(historyList[beforIndex].penStroke);
                    if (historyList[beforIndex].backGround != null || historyList[beforIndex].penkind == PenHistoryKindEnum.allDelete)
                    {
                        background = historyList[beforIndex].backGround;
                        break;
                    }
                    if (beforIndex == 0) break;
                    beforIndex--;
                }
            }
            // The undone entry's own background wins over any found further back.
            if (historyList[index].backGround != null) background = historyList[index].backGround;
            ImageSource imsr2 = null;
            // Undoing the first entry leaves only that entry's stored background, with no strokes
            // or mask.
            if (index - 1 < 0) imsr2 = PenToolWindowLogic.getImageBackGroundStrokeMask(null,null, historyList[0].backGround, this.RenderSize);
            else imsr2 = PenToolWindowLogic.getImageBackGroundStrokeMask(penStroke, historyList[index - 1].maskImage,background, this.RenderSize);
            if (bitmapImage_changePenKind_backGround != null)
            {
                // Replaces a pending tool-switch image with the rebuilt one, so the next history
                // entry stores the restored state.
                bitmapImage_changePenKind_backGround = imsr2;
            }
            setCanvasBackGround(imsr2);
            // Undoing a pen stroke clears the live mask. Otherwise the previous entry's mask is
            // reapplied, unless this is the first entry or the pen tool is active.
            if (historyList[index].penkind == PenHistoryKindEnum.Pen)
            {
                setCanvasMask(null);
                return;
            }
            if (index - 1 < 0 || penKind == PenKindEnum.pen)
            {
                setCanvasMask(null);
            }
            else
            {
                setCanvasMask(historyList[index - 1].maskImage);
            }
        }

        private void setHistoryRedo(int index)
        {
            List<Stroke> penStroke = new List<Stroke>();
            ImageSource background = null;
            ImageSource mask = null;
            // Unlike undo, the walk starts at the redone entry itself. It keeps the newest eraser
            // mask it meets and stops at a stored background or an allDelete entry.
            int beforIndex = index;
            if (beforIndex >= 0)
            {
                while (true)
                {
                    if (historyList[beforIndex].penkind == PenHistoryKindEnum.Pen) penStroke.Add(historyList[beforIndex].penStroke);
                    if (historyList[beforIndex].penkind == PenHistoryKindEnum.Eraser && mask == null)
                    {
                        // 最新の線割取得(null以外の場合はなにもしない)
                        mask = historyList[beforIndex].maskImage;
                    }
                    if (historyList[beforIndex].backGround != null || historyList[beforIndex].penkind == PenHistoryKindEnum.allDelete)
                    {
                        background = historyList[beforIndex].backGround;
                        break;
                    }
                    if (beforIndex <= 0) break;
                    beforIndex--;
                }
            }

            ImageSource imss;
            // In pen mode, redoing a non-eraser entry composes without the mask; otherwise the
            // newest mask found is baked into the image.
            if (penKind == PenKindEnum.pen && historyList[index].penkind != PenHistoryKindEnum.Eraser)
                imss = PenToolWindowLogic.getImageBackGroundStrokeMask(penStroke, null, background, this.RenderSize);
            else
                imss = PenToolWindowLogic.getImageBackGroundStrokeMask(penStroke, mask, background, this.RenderSize);

            setCanvasBackGround(imss);
            // The live mask is applied only when the eraser tool is active and the redone entry is
            // an eraser step.
            if (penKind == PenKindEnum.eraser && historyList[index].penkind == PenHistoryKindEnum.Eraser) setCanvasMask(mask);
            else setCanvasMask(null);
        }

        public void allDelete()
        {
            // Drops any pending tool-switch image so the clear-all entry does not carry it. The
            // entry's null background stops the undo and redo walks here.
            bitmapImage_changePenKind_backGround = null;
            initCanvas();
            historyAdd(PenHistoryKindEnum.allDelete, null, null);
        }

        /// <summary>
        /// Brings back the live layers; the pointer canvas regains its 0.01 background only when
        /// the pointer is the active tool.
        /// </summary>
        public void FormAnTransparent()
        {
            inkCanvasPen.IsEnabled = true;
            inkCanvasPen.Visibility = Visibility.Visible;
            inkCanvasPointa.IsEnabled = true;
            if (_penKind == PenKindEnum.pointa)
            {
                inkCanvasPointa.Background.Opacity = 0.01;
            }
            eraserPanel.IsEnabled = true;
            eraserPanel.Visibility = Visibility.Visible;
            backImage.Visibility = Visibility.Visible;
            HideImage.Visibility = Visibility.Hidden;
        }

        public void FormTransparent()
        {
            // Runs only when the snapshot is not already shown. It renders the strokes, mask and
            // background into HideImage before hiding and disabling the live layers.
            if (HideImage.Visibility != Visibility.Visible)
            {
                // The render is skipped for a zero-size window, so the previous snapshot is kept.
                if (this.ActualWidth != 0 && this.ActualHeight != 0) HideImage.Source = PenToolWindowLogic.getImage(new Size(this.ActualWidth, this.ActualHeight), inkCanvasPen, bitmapImage_old_mask, bitmapImage_old_backGround);
                HideImage.Visibility = Visibility.Visible;
                inkCanvasPen.IsEnabled = false;
                inkCanvasPen.Visibility = Visibility.Hidden;
                inkCanvasPointa.IsEnabled = false;
                inkCanvasPointa.Background.Opacity = 0;
                eraserPanel.IsEnabled = false;
                eraserPanel.Visibility = Visibility.Hidden;
                backImage.Visibility = Visibility.Hidden;
                Activate();
            }
        }

        public void initCanvas()
        {
            inkCanvasPen.Strokes.Clear();
            setCanvasBackGround(null);
            setCanvasMask(null);
        }

        private void setCanvasMask(ImageSource imageSource)
        {
            if (imageSource == null)
            {
                // The field is cleared first, but initEraserPixels then stores its rendered opaque
                // image there, so after a null call it holds that image.
                bitmapImage_old_mask = null;
                inkCanvasPen.OpacityMask = null;
                backImage.OpacityMask = null;
                initEraserPixels(null);
            }
            else
            {
                // The buffer is rebuilt from the given mask, so later erasing continues from it;
                // the field then holds the given image itself.
                initEraserPixels(imageSource);
                bitmapImage_old_mask = imageSource;
                ImageBrush imgb = new ImageBrush();
                imgb.ImageSource = bitmapImage_old_mask;
                inkCanvasPen.OpacityMask = imgb;
                backImage.OpacityMask = imgb;
            }
        }

        private void setCanvasMask_moving(ImageSource imageSource)
        {
                // Used while erasing: the buffer is already current, so only the brushes change
                // and the buffer is not rebuilt.
                bitmapImage_old_mask = imageSource;
                ImageBrush imgb = new ImageBrush();
                imgb.ImageSource = bitmapImage_old_mask;
                inkCanvasPen.OpacityMask = imgb;
                backImage.OpacityMask = imgb;
        }

        private void setCanvasBackGround(ImageSource imageSource)
        {
            if (imageSource == null)
            {
                bitmapImage_old_backGround = null;
                // With no image, the pen canvas gets a white brush at 0.01 opacity and backImage
                // is emptied.
                SolidColorBrush scb = new SolidColorBrush(Colors.White);
                scb.Opacity = 0.01;
                inkCanvasPen.Background = scb;
                backImage.Source = null;
            }
            else
            {
                bitmapImage_old_backGround = imageSource;
                backImage.Source = bitmapImage_old_backGround;
            }
        }

        private void setBackGroundPenKindChange(PenKindEnum befor, PenKindEnum taeget)
        {
            // Flattens only when the old kind matches the given one. Strokes, mask and background
            // are rendered into one image, which becomes the background and the pending image for
            // the next history entry.
            if (befor == taeget)
            {
                bitmapImage_changePenKind_backGround = PenToolWindowLogic.getImage(new Size(this.ActualWidth, this.ActualHeight), inkCanvasPen, bitmapImage_old_mask, bitmapImage_old_backGround);
                setCanvasBackGround(bitmapImage_changePenKind_backGround);
                setCanvasMask(null);
                inkCanvasPen.Strokes.Clear();
            }
        }

        private void historyAdd(PenHistoryKindEnum kund, ImageSource imageSource, Stroke stroke)
        {
            // Drops every entry after the current index, so a new action discards the redo steps.
            if (historyList.Count != 0)
            {
                while (historyList.Count - 1 > currentHistoryIndex)
                {
                    historyList.RemoveAt(historyList.Count - 1);
                }
            }
            PenHistoryDto phd = new PenHistoryDto();
            phd.penkind = kund;
            phd.maskImage = imageSource;
            phd.penStroke = stroke;
            // A pending tool-switch image is attached once and then cleared.
            if (bitmapImage_changePenKind_backGround != null)
            {
                phd.backGround = bitmapImage_changePenKind_backGround;
                bitmapImage_changePenKind_backGround = null;
            }
            historyList.Add(phd);
            currentHistoryIndex++;
        }

        private void deleteHistory()
        {
            // For example, with 53 entries, pp is 3.
            int pp = historyList.Count - HISTORY_LOG_COUNT;
            if (pp > 0)
            {
                List<Stroke> s = new List<Stroke>();
                ImageSource bk = null;
                // Collects pen strokes from entry pp - 1 back to the first entry that has a
                // background, then composes them with the mask of entry pp - 1.
                for (int i = pp - 1; i >= 0; i--)
                {
                    if (historyList[i].penkind == PenHistoryKindEnum.Pen) s.Add(historyList[i].penStroke);
                    if (historyList[i].backGround != null)
                    {
                        bk = historyList[i].backGround;
                        break;
                    }
                }
                ImageSource iss = PenToolWindowLogic.getImageBackGroundStrokeMask(s, historyList[pp - 1].maskImage, bk, this.RenderSize);
                for (int i = 0; i <= pp - 1; i++)
                {
                    // Each removal lowers the index. The index is clamped at -1 if the removed
                    // entries reach past it.
                    historyList.RemoveAt(0);
                    currentHistoryIndex--;
                }
                if (currentHistoryIndex < -1) currentHistoryIndex = -1;
                // The new first entry gets the composite as its background, so the undo and redo
                // walks stop there. Any background it already had is replaced.
                historyList[0].backGround = iss;
            }
        }

        private void eraserPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Ends an unfinished erase when the eraser panel is hidden.
            eraserUp();
        }

        private void eraserPanel_IsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Ends an unfinished erase when the eraser panel stops accepting input.
            eraserUp();
        }

        /// <summary>
        /// アクティブ
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // While the snapshot is shown, activating this window hands activation to the top menu
            // window instead.
            if (HideImage.Visibility == Visibility.Visible)
            {
                App._topMenuWindow.Activate();
            }
        }

    }
}
