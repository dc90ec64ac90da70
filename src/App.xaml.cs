/*
 * Startup and shutdown hooks for the application. When IsSplashScreenEnabled is set, startup
 * redirects the first window to the splash screen. On exit it releases the audio resources held by
 * SoundManager and any mutex still held.
 */
using FlashAnzanKyogi.Views;
using System.Threading;
using System.Windows;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// StartupWindow reads this too: when it is true the splash window writes the blank
        /// history, and otherwise StartupWindow writes it itself.
        /// </summary>
        public static bool IsSplashScreenEnabled = true;
        static Mutex mutex = null;
        private bool isSingleInstance;

        private void OnStartup(object sender, StartupEventArgs e)
        {
            isSingleInstance = false;
            if (IsSplashScreenEnabled) {
                StartupUri = new System.Uri("SplashScreenWindow.xaml", System.UriKind.Relative);
            }
            if (isSingleInstance) {
                string mutexName = this.GetType().Assembly.GetName().Name;
                mutex = new Mutex(false, mutexName);
                if (!mutex.WaitOne(System.TimeSpan.Zero, false)) {
                    mutex.Close();
                    Shutdown();
                }
            }
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            // Disposes the XAudio2 objects that SoundManager.Initialize created. Uninitialize
            // checks for null first, so this also works if startup ended before audio was set up.
            SoundManager.Uninitialize();
            if (mutex != null) {
                mutex.ReleaseMutex();
                mutex.Close();
            }
        }
    }
}
