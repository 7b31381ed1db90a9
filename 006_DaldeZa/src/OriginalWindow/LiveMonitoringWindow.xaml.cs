using DaldeZa.Common.Util;
using DaldeZa.Control;
using DaldeZa.Dto;
using DaldeZa.Message;
using DaldeZa.UserEventArgs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DaldeZa.OriginalWindow
{
    /// <summary>
    /// LiveMonitoringWindow.xaml の相互作用ロジック
    /// 選択中のクラスの児童の画面を一覧（ChildDispGrid）・全画面・比較で表示する
    /// </summary>
    public partial class LiveMonitoringWindow : Window
    {
        /// <summary>画面が閉じられたか</summary>
        public bool isClosed = false;

        /// <summary>一覧の列数</summary>
        private const int COLUMN_COUNT = 4;

        /// <summary>一覧のタイル</summary>
        private List<ChildDispGrid> childDispGridList = new List<ChildDispGrid>();

        /// <summary>全画面・比較で表示中の複製</summary>
        private List<ChildDispGrid> cloneList = new List<ChildDispGrid>();

        /// <summary>全画面表示中のタイル</summary>
        private ChildDispGrid fullScreenChildDispGrid = null;

        private bool isPaused = false;

        private bool isCompareSelecting = false;

        /// <summary>
        /// 児童のタイルを並べ、児童にモニタリング開始を伝える
        /// </summary>
        public LiveMonitoringWindow()
        {
            InitializeComponent();
            LogUtil.getLogger().Info("モニタリング_開始");
            App.isMonitoring = true;

            List<ClassMemberInfoDto> childList = findChildList();
            for (int row = 0; row < (childList.Count + COLUMN_COUNT - 1) / COLUMN_COUNT; row++)
            {
                ChildGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(240) });
            }
            for (int col = 0; col < COLUMN_COUNT; col++)
            {
                ChildGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            for (int i = 0; i < childList.Count; i++)
            {
                ChildDispGrid childDispGrid = new ChildDispGrid(this, ChildGrid, childList[i].userId, childList[i].attendNo, childList[i].fullname);
                childDispGrid.Margin = new Thickness(4);
                childDispGrid.onDisplayMouseUp += childDispGrid_onDisplayMouseUp;
                Grid.SetRow(childDispGrid, i / COLUMN_COUNT);
                Grid.SetColumn(childDispGrid, i % COLUMN_COUNT);
                ChildGrid.Children.Add(childDispGrid);
                childDispGridList.Add(childDispGrid);
            }

            FullScreenScrollView.preGoLeftAnimationByDragCompleted += (s, e) => showFullScreen(neighbor(fullScreenChildDispGrid, 1));
            FullScreenScrollView.preGoRightAnimationByDragCompleted += (s, e) => showFullScreen(neighbor(fullScreenChildDispGrid, -1));

            // 画面共有中は受信を止める
            App._screenShareServerWindow.onPreStartScreenShare += onPreStartScreenShare;
            App._screenShareServerWindow.onEndScreenShare += onEndScreenShare;

            // 児童にモニタリング開始を伝える（接続していない児童には教師情報取得の応答で伝わる）
            App.launcherServerEndpoint.sendToAll(new StartMonitoringMessage(App.selectedClass.id).toJson());
        }

        /// <summary>
        /// 選択中のクラスの児童一覧（出席番号順）
        /// </summary>
        private List<ClassMemberInfoDto> findChildList()
        {
            try
            {
                string result = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createFindClassMemberInfoUrl(App.selectedClass.id), null);
                ReturnClassMemberInfoDto dto = JsonConvert.DeserializeObject<ReturnClassMemberInfoDto>(result);
                if (dto != null && dto.childList != null)
                {
                    return dto.childList.Where(member => "child".Equals(member.userKbn)).OrderBy(member => member.attendNo).ToList();
                }
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().Warn("児童一覧の取得に失敗しました。", ex);
            }
            return new List<ClassMemberInfoDto>();
        }

        private void onPreStartScreenShare(object sender, EventArgs e)
        {
            childDispGridList.ForEach(childDispGrid => childDispGrid.stopAllDisplayUpdate());
        }

        private void onEndScreenShare(object sender, EventArgs e)
        {
            if (!isPaused)
            {
                childDispGridList.ForEach(childDispGrid => childDispGrid.restartAllDisplayUpdate());
            }
        }

        /// <summary>
        /// 比較に選んだタイルが2つ以上なら比較開始ボタンを有効にする
        /// </summary>
        public void hikakuStartChangeEnable()
        {
            CompareStartButton.IsEnabled = childDispGridList.Count(childDispGrid => childDispGrid.isSelected) >= 2;
        }

        private void childDispGrid_onDisplayMouseUp(object sender, ChildDispGridEventArgs e)
        {
            if (!isCompareSelecting && e.childDispGrid.isFullScreenEnable)
            {
                showFullScreen(e.childDispGrid);
            }
        }

        /// <summary>
        /// 一覧で前後（direction：1で次、-1で前）のタイル
        /// </summary>
        private ChildDispGrid neighbor(ChildDispGrid childDispGrid, int direction)
        {
            int index = childDispGridList.IndexOf(childDispGrid);
            return childDispGridList[(index + direction + childDispGridList.Count) % childDispGridList.Count];
        }

        /// <summary>
        /// 全画面表示（前・今・次の3ページを並べ、今のページを表示する）
        /// </summary>
        private void showFullScreen(ChildDispGrid childDispGrid)
        {
            clearClones(FullScreenPanel);
            fullScreenChildDispGrid = childDispGrid;
            double pageWidth = FullScreenScrollView.ActualWidth > 0 ? FullScreenScrollView.ActualWidth : ActualWidth;
            FullScreenScrollView.pageWidth = pageWidth;
            foreach (ChildDispGrid page in new ChildDispGrid[] { neighbor(childDispGrid, -1), childDispGrid, neighbor(childDispGrid, 1) })
            {
                ChildDispGrid clone = page.cloneForFullScreen();
                clone.Width = pageWidth;
                clone.onMouseUpCloseButton += (s, e) => closeFullScreen();
                clone.onMouseUpLeftButton += (s, e) => showFullScreen(neighbor(fullScreenChildDispGrid, -1));
                clone.onMouseUpRightButton += (s, e) => showFullScreen(neighbor(fullScreenChildDispGrid, 1));
                FullScreenPanel.Children.Add(clone);
                cloneList.Add(clone);
            }
            ListScrollView.Visibility = Visibility.Collapsed;
            FullScreenScrollView.Visibility = Visibility.Visible;
            FullScreenScrollView.UpdateLayout();
            FullScreenScrollView.ScrollToHorizontalOffset(pageWidth);
        }

        private void closeFullScreen()
        {
            clearClones(FullScreenPanel);
            fullScreenChildDispGrid = null;
            FullScreenScrollView.Visibility = Visibility.Collapsed;
            ListScrollView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 複製を外す（接続は元のタイルが持ち続ける）
        /// </summary>
        private void clearClones(Panel panel)
        {
            foreach (ChildDispGrid clone in panel.Children.OfType<ChildDispGrid>())
            {
                clone.dispose();
                cloneList.Remove(clone);
            }
            panel.Children.Clear();
        }

        /// <summary>
        /// 画質・更新間隔・縮小率を全タイルに設定する
        /// </summary>
        private void setMonitoringQuality(int quality, int displayUpdateMillis, int compressPercentage)
        {
            childDispGridList.ForEach(childDispGrid => childDispGrid.setMonitoringQuality(quality, displayUpdateMillis, compressPercentage));
        }

        private void HighQualityButton_Click(object sender, RoutedEventArgs e)
        {
            setMonitoringQuality(100, 500, 100);
        }

        private void NormalQualityButton_Click(object sender, RoutedEventArgs e)
        {
            setMonitoringQuality(70, 1000, 50);
        }

        private void LowQualityButton_Click(object sender, RoutedEventArgs e)
        {
            setMonitoringQuality(40, 2000, 25);
        }

        /// <summary>
        /// 更新の一時停止・再開
        /// </summary>
        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            isPaused = !isPaused;
            if (isPaused)
            {
                childDispGridList.ForEach(childDispGrid => childDispGrid.stopAllDisplayUpdate());
                PauseButton.Content = "再開";
            }
            else
            {
                childDispGridList.ForEach(childDispGrid => childDispGrid.restartAllDisplayUpdate());
                PauseButton.Content = "一時停止";
            }
        }

        /// <summary>
        /// 比較するタイルの選択の開始・終了
        /// </summary>
        private void CompareSelectButton_Click(object sender, RoutedEventArgs e)
        {
            isCompareSelecting = !isCompareSelecting;
            foreach (ChildDispGrid childDispGrid in childDispGridList)
            {
                childDispGrid.isSelectable = isCompareSelecting;
                childDispGrid.isSelected = false;
            }
            hikakuStartChangeEnable();
        }

        /// <summary>
        /// 選んだタイルを並べて比較表示する
        /// </summary>
        private void CompareStartButton_Click(object sender, RoutedEventArgs e)
        {
            clearClones(CompareGrid);
            CompareGrid.ColumnDefinitions.Clear();
            foreach (ChildDispGrid childDispGrid in childDispGridList.Where(childDispGrid => childDispGrid.isSelected).ToList())
            {
                ChildDispGrid clone = childDispGrid.cloneForCompare();
                clone.Margin = new Thickness(4);
                clone.onMouseUpCloseButton += (s, args) => closeCompare(clone);
                CompareGrid.ColumnDefinitions.Add(new ColumnDefinition());
                Grid.SetColumn(clone, CompareGrid.Children.Count);
                CompareGrid.Children.Add(clone);
                cloneList.Add(clone);
            }
            CompareSelectButton_Click(sender, e);
            ListScrollView.Visibility = Visibility.Collapsed;
            CompareGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 比較から1つ外す。最後の1つを外したら一覧に戻る
        /// </summary>
        private void closeCompare(ChildDispGrid clone)
        {
            clone.dispose();
            cloneList.Remove(clone);
            CompareGrid.Children.Remove(clone);
            if (CompareGrid.Children.Count == 0)
            {
                CompareGrid.Visibility = Visibility.Collapsed;
                ListScrollView.Visibility = Visibility.Visible;
            }
        }

        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 全接続を閉じる（児童のモニタリングサーバーは最後の接続が切れると止まる）
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            LogUtil.getLogger().Info("モニタリング_終了");
            isClosed = true;
            App.isMonitoring = false;
            cloneList.ToList().ForEach(clone => clone.dispose());
            childDispGridList.ForEach(childDispGrid => childDispGrid.endMonitoring());
            App._screenShareServerWindow.onPreStartScreenShare -= onPreStartScreenShare;
            App._screenShareServerWindow.onEndScreenShare -= onEndScreenShare;
            if (App.monitoringStartedFromOkulinkFlg)
            {
                App.monitoringStartedFromOkulinkFlg = false;
                App.launcherServerEndpoint.sendToOkulink(new OkuEndMonitoringMessage(App.currentOpeningBoardId).toJson());
            }
            App._screenShareServerWindow.changeStatus();
        }
    }
}
