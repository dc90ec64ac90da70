/*
 * Splash window shown first when the splash is enabled. Its constructor starts a low-priority
 * thread that JIT-compiles the methods of every type in the assembly. Once content renders, the
 * window writes a blank history record, waits 3 seconds, then opens StartupWindow and closes
 * itself on the UI thread. If that step fails, it shuts the application down. WriteLog forwards
 * lines to QuestionManager only when the OutputLog setting is on.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;


namespace FlashAnzanKyogi
{
    /// <summary>
    /// SplashScreenWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            WriteLog("SplashScreenWindow():Begin");
            InitializeComponent();
            this.label_notice.Visibility = Visibility.Hidden;
            PreJIT(); // JIT 预编译
            WriteLog("SplashScreenWindow():End");
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // label_notice is visible from Loaded until OnContentRendered hides it, so it shows
            // only while the first render is pending.
            this.label_notice.Visibility = Visibility.Visible;
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            // スプラッシュの表示を開始してから指定時間経過後にスプラッシュを閉じる
            WriteLog("OnContentRendered():Begin");
            // Runs on the UI thread, so WriteBlankHistory's retries, up to 2.5 s of sleeps, delay
            // the rest of this handler.
            WriteBlankHistory();
            this.label_notice.Visibility = Visibility.Hidden;
            var task = new System.Threading.Tasks.Task(async () => { //awaitしないとdelayになっても意味が無い
                await System.Threading.Tasks.Task.Delay(3000); //初回起動時はfontの読み込みに時間がかかる為
                WriteLog("OnContentRendered() Task Begin");
                // StartupWindow is shown before this window closes, so a window stays open
                // throughout the switch.
                this.Dispatcher.Invoke(() => { //別スレッドからコントロールにアクセスします。
                    try {
                        WriteLog("OnContentRendered(): Dispatcher.Invoke Begin");
                        var w = new StartupWindow();
                        w.Show();
                        WriteLog("OnContentRendered(): Show StartupWindow");
                        Close();
                        WriteLog("OnContentRendered(): Close SplashWindow");
                    } catch (Exception err) {
                        // Catches any exception raised while constructing or showing
                        // StartupWindow, shows its message and ends the whole application.
                        System.Windows.MessageBox.Show("エラーが発生したため終了します。" + "\r\n\r\n【原因】\r\n" + err.Message, "フラッシュ暗算", MessageBoxButton.OK, MessageBoxImage.Hand);
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                });
                WriteLog("OnContentRendered(): Task End");
            });
            task.Start();

            WriteLog("OnContentRendered():End");
        }


        /// <summary>
        /// Wraps the line in a list followed by an empty string, and QuestionManager.WriteLog
        /// receives that list as one block.
        /// </summary>
        private void WriteLog(string log)
        {
            if (FA_Practice.Properties.Settings.Default.OutputLog) {
                var msgs = new System.Collections.Generic.List<string>();
                msgs.Insert(0, log);
                msgs.Add("");
                QuestionManager.Instance.WriteLog(msgs);
            }
        }



        private void PreJIT()
        {
            WriteLog("PreJIT():Begin");
            // A separate lowest-priority thread keeps the compilation from competing with the UI,
            // and the constructor returns without waiting for it.
            var preJitThread = new System.Threading.Thread(() => {
                WriteLog("PreJIT(): Thread Begin");
                var beforeTime = DateTime.Now;
                var Flags =
                    BindingFlags.Public | //public 修饰符
                    BindingFlags.NonPublic | //非public 修饰符
                    BindingFlags.Static | //静态方法
                    BindingFlags.Instance | //非静态方法
                    BindingFlags.DeclaredOnly; // 显示指定的方法，去掉继承的方法。

                foreach (var type in System.Reflection.Assembly.GetExecutingAssembly().GetTypes()) { // GetExecutingAssembly 当前程序集的引用
                    WriteLog("PreJIT(): type=: " + type.ToString());
                    foreach (var method in type.GetMethods(Flags)) {
                        // Compiling each method now spares its first real call the JIT delay.
                        RuntimeHelpers.PrepareMethod(method.MethodHandle); //预编译方法 MethodHandle 方法类型
                    }
                }
                WriteLog("PreJIT(): Thread End");
            }) { Priority = ThreadPriority.Lowest };
            preJitThread.Start();
            WriteLog("PreJIT():End");
        }

        private void WriteBlankHistory()
        {
            WriteLog("WriteBlankHistory():Begin");
            QuestionManager.Instance.ResetCurrentQuestion();
            WriteLog("WriteBlankHistory():ResetCurrentQuestion() called");
            // WriteHistory is retried while it returns false, with a 500 ms pause each time: at
            // most six attempts and five pauses. The loop ends quietly even if every attempt
            // fails.
            for (var i = 0; !QuestionManager.Instance.WriteHistory() && i < 5; i++) {
                WriteLog("WriteBlankHistory():WriteHistory() called");
                Thread.Sleep(500);
            }
            WriteLog("WriteBlankHistory():End");
        }

    }
}
