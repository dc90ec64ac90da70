/*
 * Base class for the app's views. It holds an auto-start DispatcherTimer and wraps navigation so
 * that each move stops that timer before asking the FlashWindow singleton to switch views. It also
 * provides DoEvents, which lets the dispatcher run queued work in the middle of a handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FlashAnzanKyogi.Views
{
    public class BaseView : UserControl
    {
        /// <summary>
        /// 自動移動用のタイマー
        /// </summary>
        protected DispatcherTimer timer_auto_start = new DispatcherTimer();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BaseView() { }

        /// <summary>
        /// 自動移動を開始する
        /// </summary>
        public void StartAutoStart()
        {
            // Starts the timer with whatever interval and Tick handler a derived view has given
            // it; neither is set in this class.
            timer_auto_start.Start();
        }

        /// <summary>
        /// 自動移動を終了する
        /// </summary>
        public void StopAutoStart() {
            // Stopping a DispatcherTimer that is not running has no effect, so every navigation
            // method calls this unconditionally.
            if (timer_auto_start != null)
            {
                timer_auto_start.Stop();
            }
        }

        #region 各Viewに移動する

        /// <summary>
        /// この画面を再描画する
        /// </summary>
        protected void Reload()
        {
            StopAutoStart();
            // Redrawing is done by navigating to the answer view again.
            FlashWindow.Instance.GoToAnswerView();
        }

        /// <summary>
        /// 何もない画面に移動する
        /// </summary>
        protected void GoToBlankPage()
        {
            // Only the timer is stopped; no view change is requested.
            StopAutoStart();
        }

        /// <summary>
        /// レベルと数字の組み合わせを表示に移動する
        /// </summary>
        protected void GoToLevelDisplayPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToLevelDisplayView();
        }

        /// <summary>
        /// カウントダウンの画面に移動する
        /// </summary>
        protected void GoToCountDownPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToCountDownView();
        }

        /// <summary>
        /// 数字フラッシュの画面に移動する
        /// </summary>
        protected void GoToFlashPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToFlashView();
        }

        /// <summary>
        /// 答えの入力画面に移動する
        /// </summary>
        protected void GoToEnterAnswerPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToEnterAnswerView();
        }

        /// <summary>
        /// 答えの表示画面に移動する
        /// </summary>
        protected void GoToAnswerPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToAnswerView();
        }

        /// <summary>
        /// 数字フラッシュの入力画面に移動する
        /// </summary>
        public void GoToInputPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToInputView();
        }

        /// <summary>
        /// 全てのフラッシュの判定画面に移動する
        /// </summary>
        public void GoToCheckResultPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToCheckResultView();
        }

        /// <summary>
        /// 同じ数字の組み合わせを出す結果画面に移動する
        /// </summary>
        public void GoToOneResultPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToOneResultView();
        }

        /// <summary>
        /// 結果画面に移動する
        /// </summary>
        public void GoToResultPage()
        {
            StopAutoStart();
            FlashWindow.Instance.GoToResultView();
        }
        #endregion

        /// <summary>
        /// Dispatcherビジー対策
        /// </summary>
        public void DoEvents()
        {
            // A nested frame keeps the dispatcher pumping until the Background-priority callback
            // below runs. Because Background is lower than rendering and input, those are
            // processed first; then ExitFrames ends the frame and PushFrame returns.
            DispatcherFrame frame = new DispatcherFrame();

            DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrames);

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);

            Dispatcher.PushFrame(frame);

        }

        /// <summary>
        /// Dispatcherビジー対策(コールバック)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private Object ExitFrames(Object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            // Setting Continue to false just above is what makes PushFrame return.
            return null;
        }
    }
}
