/*
 * After the view loads, counts down 3, 2, 1 at one-second intervals, playing the count-down sound
 * at each number, and then moves to the flash view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;

namespace FlashAnzanKyogi.Views
{
    /// <summary>
    /// CountDownView.xaml の相互作用ロジック
    /// </summary>
    public partial class CountDownView : BaseView
    {
        /// <summary>
        /// Starts at 4 so the first tick shows 3; the fourth tick, at 1, navigates instead of
        /// counting.
        /// </summary>
        private int viewCount = 4;

        private Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CountDownView()
        {
            InitializeComponent();
            borderBrush_countdown.Visibility = Visibility.Hidden;
            label_countdown.Visibility = Visibility.Hidden;
            this.Loaded += new RoutedEventHandler(LoadCompleted);

        }

        /// <summary>
        /// 表示イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadCompleted(object sender, RoutedEventArgs e)
        {

            // 1秒ごとに実行
            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Send);
            // The timer runs at Send, the highest dispatcher priority, with a 1000 ms interval.
            int span = 1000;
            timer.Interval = new TimeSpan(0, 0, 0, 0, span);
            timer.Tick += new EventHandler((_sender, _e) =>
            {
                // 時間計測開始
                stopWatch.Restart();

                // 描画しきれないときの対応
                DoEvents();

                // カウントが終わったら次のページに遷移する
                if (viewCount == 1)
                {
                    // The timer is stopped before navigating so that no further tick runs against
                    // this view.
                    timer.Stop();
                    DoEvents();
                    GoToFlashPage();
                }
                else
                {
                    viewCount--;
                    label_countdown.Content = viewCount;
                    borderBrush_countdown.Visibility = Visibility.Visible;
                    label_countdown.Visibility = Visibility.Visible;
                    if (viewCount < 4)
                    {
                        SoundManager.PlaySound(SoundManager.SoundType.CoundDown);
                    }
                }
            });

            // 時間計測開始
            stopWatch.Start();
            timer.Start();
            

        }
    }
}
