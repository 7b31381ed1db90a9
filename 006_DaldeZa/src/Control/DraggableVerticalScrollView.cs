/*
 * Scrolls its content vertically by dragging or with the mouse wheel, and ends each flick or wheel
 * step with a short animated glide. Pressing the content records the start point, and each move
 * scrolls the view directly with the pointer. On release or leave, a last move that was fast
 * enough starts a glide in the same direction, while a slow drag leaves the view where it was
 * dragged. There is no page snapping: beginScroll animates VerticalPosition, whose change callback
 * scrolls the view, and scrollAnimationCompleted is raised when the animation ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DaldeZa.Control
{
    /// <summary>
    /// ドラッグによるスクロールを管理するコード、現バージョンでは上下スクロールのみ可能
    /// </summary>
    class DraggableVerticalScrollView : ScrollViewer
    {
        public static readonly DependencyProperty MomentumValueProperty =
            DependencyProperty.Register("MomentumValue", typeof(double)
            , typeof(DraggableVerticalScrollView), new PropertyMetadata(0.5));
        /// <summary>
        /// 慣性
        /// </summary>
        public double MomentumValue
        {
            get { return (double)GetValue(MomentumValueProperty); }
            set { SetValue(MomentumValueProperty, value); }
        }

        /// <summary>
        /// This is the animation target; each change scrolls the view through
        /// OnVerticalPositionChanged, because VerticalOffset is read-only.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionProperty =
            DependencyProperty.Register("VerticalPosition", typeof(double)
            , typeof(DraggableVerticalScrollView)
            , new FrameworkPropertyMetadata(0.0,
                new PropertyChangedCallback(OnVerticalPositionChanged)));
        /// <summary>
        /// 上下へどれくらいずれているか
        /// </summary>
        public double VerticalPosition
        {
            get { return (double)GetValue(VerticalPositionProperty); }
            set { SetValue(VerticalPositionProperty, value); }
        }

        /// <summary>
        /// マウスを操作中か
        /// </summary>
        private bool isPressed = false;

        /// <summary>
        /// ドラッグ操作中か
        /// </summary>
        public bool isDragged = false;

        /// <summary>
        /// マウスクリック開始時点の位置
        /// </summary>
        private double mouseOffset;

        /// <summary>
        /// マウスクリック開始時点のスクロール位置
        /// </summary>
        private double startOffset;

        /// <summary>
        /// The pointer Y of the previous move event; it is compared with the next move to get the
        /// latest step.
        /// </summary>
        private double lastPositionY;

        /// <summary>
        /// The time of the previous press or move, in DateTime ticks of 100 ns each.
        /// </summary>
        private long lastTime;

        /// <summary>
        /// The most recent non-zero pixel step. It is positive when the pointer moved up and serves
        /// as the signed flick distance.
        /// </summary>
        private double distance;

        /// <summary>
        /// The ticks between the last two move events only, with no pause before release added.
        /// </summary>
        private long movingTime;

        /// <summary>
        /// アニメーション実行中か
        /// </summary>
        private bool animationExecuting = false;

        private bool goLeftFlg = false;

        /// <summary>
        /// ScrollViewerのスクロールアニメーションが完了時に発生するイベント
        /// </summary>
        public event EventHandler scrollAnimationCompleted = (e, f) => { };

        /// <summary>
        /// DraggableScrollViewerコンストラクタ
        /// </summary>
        public DraggableVerticalScrollView()
        {
            // 上下方向のみドラッグ可能にする
            PanningMode = PanningMode.VerticalOnly;

            // マウスホイールによるスクロールイベントを登録
            PreviewMouseWheel += DraggableScrollViewer_PreviewMouseWheel;

            // 画面ロードイベントを登録
            Loaded += (sender, e) =>
            {
                // contentプロパティを取得
                if (GetValue(ContentProperty) is FrameworkElement content)
                {
                    // コンテンツにマウスイベントを登録する
                    content.MouseLeftButtonDown += content_MouseLeftButtonDown;
                    // The handlers are attached to the Content element at load time, so dragging
                    // works only if Content is a FrameworkElement then.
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
        private static void OnVerticalPositionChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            if (obj is DraggableVerticalScrollView target)
            {
                // Converts each change of VerticalPosition, whether animated or set, into a scroll
                // call.
                target.ScrollToVerticalOffset((double)e.NewValue);
            }
        }

        private void DraggableScrollViewer_PreviewMouseWheel(object sender,
            MouseWheelEventArgs e)
        {
            // Each Delta unit moves the target ten pixels. For example, one standard notch of 120
            // toward the screen moves it 1200 up, and the event is marked handled so the default
            // scroll does not also run.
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
            if (!animationExecuting)
            {
                // A running animation blocks new presses only; wheel scrolling still starts a new
                // animation.
                var mousePoint = e.GetPosition(this);
                mouseOffset = mousePoint.Y;
                lastPositionY = mousePoint.Y;
                startOffset = VerticalOffset;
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

                if (lastPositionY != mousePoint.Y)
                {
                    // Updated only when Y changed, so a repeated event at the same Y keeps the
                    // last real step.
                    distance = lastPositionY - mousePoint.Y;
                }

                var currentTime = DateTime.Now.Ticks;
                movingTime = currentTime - lastTime;
                lastTime = currentTime;
                lastPositionY = mousePoint.Y;

                // Both branches equal mouseOffset minus the current Y, so the content follows the
                // pointer exactly while the button is held.
                double direction = mousePoint.Y > mouseOffset
                    ? -(mousePoint.Y - mouseOffset)
                    : mouseOffset - mousePoint.Y;

                ScrollToVerticalOffset(startOffset + direction);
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
                    isDragged = false;
                    // ドラッグとはクリックを区別するため移動閾値を超えたときのみアニメーションを開始する
                    double v = distance / (movingTime / 10000.0);
                    // The speed is in pixels per millisecond of the last step. For example, 5 px
                    // over 200000 ticks (20 ms) gives 0.25, which is above 0.1, so beginScroll(-5)
                    // glides 50 px further down.
                    if (Math.Abs(v) > 0.1)
                    {
                        beginScroll(distance * -1);
                    }
                }
            }
        }

        private void beginScroll(double delta)
        {
            goLeftFlg = delta < 0;

            var beginValue = VerticalOffset;

            // A negative delta moves down and a positive one moves up, each by ten times the
            // delta.
            var endValue = VerticalOffset - delta * 10;

            // スクロール範囲内に制限する
            if (endValue < 0) endValue = 0;
            // The target is kept between 0 and ExtentHeight.
            if (endValue > ExtentHeight) endValue = ExtentHeight;

            // アニメーション開始
            animationExecuting = true;

            DoubleAnimation beginAnim = new DoubleAnimation(
                beginValue,
                endValue,
                new Duration(TimeSpan.FromMilliseconds(500)));
            beginAnim.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut };
            // With FillBehavior.Stop the property drops back to its current value when the
            // animation ends, and the next line sets that value to endValue. The position
            // therefore stays at the target while later direct sets still take effect.
            beginAnim.FillBehavior = FillBehavior.Stop;
            // アニメーション終了時イベント登録
            beginAnim.Completed += AnimationCompleted;
            // VerticalPositionプロパティに対してDoubleAnimationによるアニメーションの適用を開始
            BeginAnimation(VerticalPositionProperty, beginAnim);
            SetCurrentValue(VerticalPositionProperty, endValue);
        }

        /// <summary>
        /// アニメーション終了時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnimationCompleted(object sender, EventArgs e)
        {
            // Clears the flag first, so a press made by a scrollAnimationCompleted handler is
            // accepted again.
            animationExecuting = false;
            scrollAnimationCompleted(sender, e);
        }
    }
}
