/*
 * Base window helpers: fit a 1024x768 grid to a borderless maximized screen, quit the application,
 * and pass log lines to QuestionManager when the OutputLog setting is on.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FlashAnzanKyogi
{
    public class BaseWindow : Window
    {
        /// <summary>
        /// 画面全体に枠なしで表示し、1024x768 の画面を縦横同じ比率で拡大する
        /// </summary>
        public static void AdjustFullScreen(Grid grid)
        {
            var window = Window.GetWindow(grid);
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowState = WindowState.Maximized;

            // The smaller ratio keeps all of the layout on screen: at 1920x1080, 1.875 and 1.406
            // give 1.406 on both axes, leaving unused width.
            var scale = System.Math.Min(SystemParameters.PrimaryScreenWidth / 1024, SystemParameters.PrimaryScreenHeight / 768);
            grid.Width = 1024;
            grid.Height = 768;
            grid.LayoutTransform = new ScaleTransform(scale, scale);
        }

        /// <summary>
        /// アプリケーションを終了する
        /// </summary>
        public void processExit()
        {
            Application.Current.Shutdown();
        }

        protected void WriteLog(string log)
        {
            if (FA_Practice.Properties.Settings.Default.OutputLog) {
                // Each message is passed with an empty string after it.
                QuestionManager.Instance.WriteLog(new List<string> { log, "" });
            }
        }
    }
}
