/*
 * Scrolls its content horizontally one page at a time, driven by mouse drags, the mouse wheel,
 * goNextPage and goPrevPage. A press on the content records the start point, and each move scrolls
 * the view directly with the pointer. Releasing the button or leaving the content ends the drag: a
 * fast last move, or a drag past a fifth of a page, animates to the neighbouring page boundary;
 * otherwise the view snaps back. Every animated move goes through beginScroll, which animates the
 * HorizontalPosition dependency property; its change callback does the actual scrolling, because
 * HorizontalOffset itself is read-only. When the animation ends, exactly one of three events
 * reports whether a drag changed the page and in which direction, and the view is placed at an
 * offset of one pageWidth.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DaldeZa.Common.Util;

namespace DaldeZa.Control
{
    /// <summary>
    /// ページ単位のスクロールを管理するコード、現バージョンでは左右スクロールのみ可能
    /// </summary>
    class DraggableHorizontalScrollView : ScrollViewer
    {
        public static readonly DependencyProperty MomentumValueProperty =
            DependencyProperty.Register("MomentumValue", typeof(double)
            , typeof(DraggableHorizontalScrollView), new PropertyMetadata(0.5));
        /// <summary>
        /// 慣性
        /// </summary>
        public double MomentumValue
        {
            get { return (double)GetValue(MomentumValueProperty); }
            set { SetValue(MomentumValueProperty, value); }
        }

        /// <summary>
        /// This is the animation target; every change, whether animated or set directly, scrolls
        /// the view through OnHorizontalPositionChanged.
        /// </summary>
        public static readonly DependencyProperty HorizontalPositionProperty =
            DependencyProperty.Register("HorizontalPosition", typeof(double)
            , typeof(DraggableHorizontalScrollView)
            , new FrameworkPropertyMetadata(0.0,
                new PropertyChangedCallback(OnHorizontalPositionChanged)));
        /// <summary>
        /// 左右へどれくらいずれているか
        /// </summary>
        public double HorizontalPosition
        {
            get { return (double)GetValue(HorizontalPositionProperty); }
            set { SetValue(HorizontalPositionProperty, value); }
        }

        /// <summary>
        /// マウスを操作中か
        /// </summary>
        private bool isPressed = false;

        /// <summary>
        /// ドラッグ操作中か
        /// </summary>
        private bool isDragged = false;

        /// <summary>
        /// マウスクリック開始時点の位置
        /// </summary>
        private double mouseOffset;

        /// <summary>
        /// マウスクリック開始時点のスクロール位置
        /// </summary>
        private double startOffset;

        /// <summary>
        /// The pointer X of the previous move event; it is compared with the next move to get the
        /// latest step.
        /// </summary>
        private double lastPositionX;

        /// <summary>
        /// The time of the previous press or move, in DateTime ticks of 100 ns each.
        /// </summary>
        private long lastTime;

        /// <summary>
        /// The pixel step of the most recent move that changed X. It is positive when the pointer
        /// moved left and serves as the signed flick distance.
        /// </summary>
        private double distance;

        /// <summary>
        /// The ticks between the last two move events; dragEnd adds the pause before release to it.
        /// </summary>
        private long movingTime;

        /// <summary>
        /// The width of one page in offset units. beginScroll steps its search loops by this value,
        /// so it must be positive before any scroll.
        /// </summary>
        public double pageWidth;

        /// <summary>
        /// アニメーション実行中か
        /// </summary>
        private bool eventExecuting = false;

        /// <summary>
        /// Set when a drag ends with a page change; animationCompleted reads it to choose the left
        /// or right event and then clears it.
        /// </summary>
        private bool changedPageByDragFlg = false;

        /// <summary>
        /// True when beginScroll was called with a negative delta, which is the direction that
        /// moves toward a larger offset.
        /// </summary>
        private bool goLeftFlg = false;

        /// <summary>
        /// ドラッグによる左方向へのページ移動アニメーション完了時
        /// </summary>
        public event EventHandler preGoLeftAnimationByDragCompleted = (e, f) => { };
        /// <summary>
        /// ドラッグによる右方向へのページ移動アニメーション完了時
        /// </summary>
        public event EventHandler preGoRightAnimationByDragCompleted = (e, f) => { };
        /// <summary>
        /// ページ移動を伴わないアニメーション完了時
        /// </summary>
        public event EventHandler preAnimationByTapCompleted = (e, f) => { };

        /// <summary>
        /// DraggableScrollViewerコンストラクタ
        /// </summary>
        public DraggableHorizontalScrollView()
        {
            // マウスホイールによるスクロールイベントを登録
            this.PreviewMouseWheel += DraggableScrollViewer_PreviewMouseWheel;

            // 画面ロードイベントを登録
            this.Loaded += (sender, e) =>
            {
                // contentプロパティを取得
                if (this.GetValue(ContentProperty) is FrameworkElement content)
                {
                    // コンテンツにマウスイベントを登録する
                    content.MouseLeftButtonDown += content_MouseLeftButtonDown;
                    // The handlers are attached to the Content element at load time, so dragging
                    // works only on the content and only if Content is a FrameworkElement at that
                    // point.
                    content.MouseLeftButtonUp += content_MouseLeftButtonUp;
                    content.MouseMove += content_MouseMove;
                    content.MouseLeave += content_MouseLeave;
                }
            };
        }

        /// <summary>
        /// バインド時のスクロール
        /// </summary>
        /// <param name="obj">DependencyObject</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void OnHorizontalPositionChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            if (obj is DraggableHorizontalScrollView target)
            {
                // HorizontalOffset is read-only, so changes to this property are turned into
                // scroll calls here.
                target.ScrollToHorizontalOffset((double)e.NewValue);
            }
        }

        private void DraggableScrollViewer_PreviewMouseWheel(object sender,
            MouseWheelEventArgs e)
        {
            // The sign of Delta chooses the direction: turning the wheel toward the user gives a
            // negative Delta, which moves to the next page. Marking the event handled stops the
            // default line scroll.
            beginScroll(e.Delta);

            e.Handled = true;
        }

        /// <summary>
        /// 画面要素でのLeftButtonDownイベントの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // アニメーション実行中はクリックやドラッグを許可しない
            if (!eventExecuting)
            {
                // The position is taken relative to this viewer rather than to the content, so it
                // stays stable while the content moves under the pointer.
                var mousePoint = e.GetPosition(this);
                mouseOffset = mousePoint.X;
                lastPositionX = mousePoint.X;
                distance = 0;
                startOffset = HorizontalOffset;
                isPressed = true;
                lastTime = DateTime.Now.Ticks;
            }
        }

        /// <summary>
        /// 編集ボックス上でのマウス移動イベントの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void content_MouseMove(object sender, MouseEventArgs e)
        {
            if (isPressed)
            {
                isDragged = true;
                var mousePoint = e.GetPosition(this);

                if (lastPositionX != mousePoint.X)
                {
                    // Updated only when X changed, so a repeated move event at the same X does not
                    // reset the flick distance to zero.
                    distance = lastPositionX - mousePoint.X;
                }

                var currentTime = DateTime.Now.Ticks;
                movingTime = currentTime - lastTime;
                lastTime = currentTime;
                lastPositionX = mousePoint.X;

                // Both branches equal mouseOffset minus the current X. For example, a pointer
                // moved from 300 to 250 gives 50, so the offset grows by 50 and the content
                // follows the pointer.
                double direction = mousePoint.X > mouseOffset
                    ? -(mousePoint.X - mouseOffset)
                    : mouseOffset - mousePoint.X;

                ScrollToHorizontalOffset(startOffset + direction);
            }
        }

        /// <summary>
        /// 編集ボックス上でのマウスがオーバーエンドしたときのイベントの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void content_MouseLeave(object sender, MouseEventArgs e)
        {
            dragEnd();
        }

        /// <summary>
        /// 編集ボックス上でのマウスＬＥＦＴボタンを離したときのイベントの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void content_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dragEnd();
        }

        /// <summary>
        /// ドラッグ終了
        /// </summary>
        private void dragEnd()
        {
            if (isPressed)
            {
                isPressed = false;

                if (isDragged)
                {
                    // Blocks new presses until animationCompleted clears the flag; wheel and
                    // button scrolls are not checked against it.
                    eventExecuting = true;
                    isDragged = false;
                    // ドラッグとはクリックを区別するため移動閾値を超えたときのみアニメーションを開始する
                    movingTime += DateTime.Now.Ticks - lastTime;
                    // Ticks divided by 10000 give milliseconds, so v is pixels per millisecond of
                    // the last step. For example, 12 px over 100000 ticks (10 ms) gives 1.2, which
                    // is above 0.5, so it counts as a flick.
                    double v = movingTime > 0 ? distance / (movingTime / 10000.0) : 0;
                    if (Math.Abs(v) > 0.5)
                    {
                        changedPageByDragFlg = true;
                        // Negated so that a leftward flick, with positive distance, gives a
                        // negative delta and moves to the next page.
                        beginScroll(distance * -1);
                    }
                    else
                    {
                        // Without a flick, the page changes only if the drag went past 20% of a
                        // page. Example: pageWidth 1000, dragged 250 gives 250 > 200,
                        // so the page changes. Dragged 150 snaps back.
                        var tmpOffset = startOffset - HorizontalOffset;

                        // pageWidth must be set above 0 before any drag, or the
                        // comparison is meaningless.
                        if (Math.Abs(tmpOffset) > pageWidth * 0.2)
                        {
                            changedPageByDragFlg = true;
                            // tmpOffset is negative when the content was dragged left, so
                            // beginScroll moves on to the next page.
                            beginScroll(tmpOffset);
                        }
                        else
                        {
                            // The negated offset sends the view back toward its start. For
                            // example, with pageWidth 1000 and a start of 1000, a drag to 1150
                            // gives tmpOffset -150, beginScroll(150), and an end value of 1000.
                            beginScroll(tmpOffset * -1);
                        }
                    }
                }
            }
        }

        private void beginScroll(double delta)
        {
            goLeftFlg = delta < 0;

            var beginValue = HorizontalOffset;
            var endValue = 0.0;

            if (delta < 0)
            {
                // Moving forward targets the first boundary, counted down from ExtentWidth in
                // pageWidth steps, that lies beyond the current offset. For example, with
                // ExtentWidth 3000 and pageWidth 1000, both an offset of 1200 and an offset of
                // 1000 end at 2000.
                if (HorizontalOffset > ExtentWidth)
                {
                    endValue = ExtentWidth;
                }
                else
                {
                    endValue = ExtentWidth;

                    while (endValue - pageWidth > HorizontalOffset)
                    {
                        endValue -= pageWidth;
                    }
                }
            }
            else
            {
                // A zero or positive delta moves back to the largest multiple of pageWidth below
                // the offset, or to 0 within the first page. For example, with pageWidth 1000, an
                // offset of 1200 ends at 1000 and an offset of 1000 ends at 0.
                if (HorizontalOffset - pageWidth < 0)
                {
                    endValue = 0.0;
                }
                else
                {
                    while (endValue + pageWidth < HorizontalOffset)
                    {
                        endValue += pageWidth;
                    }
                }
            }

            // スクロール範囲内に制限する
            if (endValue < 0) endValue = 0;
            // The animated end value is kept between 0 and ExtentWidth.
            if (endValue > ExtentWidth) endValue = ExtentWidth;

            // アニメーション開始
            DoubleAnimation beginAnim = new DoubleAnimation(
                beginValue,
                endValue,
                new Duration(TimeSpan.FromMilliseconds(500)));
            // Every page move takes 500 ms and slows down toward its end.
            beginAnim.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut };
            // アニメーション終了時イベント登録
            beginAnim.Completed += animationCompleted;
            // HorizontalPositionプロパティに対してDoubleAnimationによるアニメーションの適用を開始
            BeginAnimation(HorizontalPositionProperty, beginAnim);
        }

        /// <summary>
        /// アニメーション終了時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void animationCompleted(object sender, EventArgs e)
        {
            try
            {
                if (changedPageByDragFlg)
                {
                    changedPageByDragFlg = false;
                    if (goLeftFlg)
                    {
                        preGoLeftAnimationByDragCompleted(sender, e);
                    }
                    else if (!goLeftFlg)
                    {
                        preGoRightAnimationByDragCompleted(sender, e);
                    }
                }
                else
                {
                    preAnimationByTapCompleted(sender, e);
                }
                // After the event handlers run, the view is placed at an offset of one pageWidth
                // no matter where the animation ended; HorizontalPosition itself keeps the
                // animated end value.
                ScrollToHorizontalOffset(pageWidth);
                eventExecuting = false;
            }
            catch (Exception ex)
            {
                // 画面が閉じられた場合例外が出るためログ出し後画面を閉じる
                LogUtil.getLogger().Error(ex.Message, ex);
                Window.GetWindow(this).Close();
            }
        }

        public void goNextPage()
        {
            LogUtil.getLogger().Info("モニタリング全体表示_次へ処理");
            // A delta of -1 goes to the next boundary and +1 goes to the previous one; only the
            // sign matters to beginScroll.
            beginScroll(-1.0);
        }

        public void goPrevPage()
        {
            LogUtil.getLogger().Info("モニタリング全体表示_前へ処理");
            beginScroll(1.0);
        }
    }
}
