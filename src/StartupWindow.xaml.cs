/*
 * Main menu window. Construction writes the blank history when no splash ran, initializes
 * SoundManager and fits the layout to the screen. On load it runs the yearly password check,
 * raises the timer resolution and warms up the fonts. The start buttons configure the shared
 * FlashWindow from setting.ini under the user's Documents folder, then open SettingWindow and
 * close this window shortly after it renders. An administrator prompt opens FlashWindow directly
 * at its setting view.
 */
using FlashAnzanKyogi.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// StartupWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class StartupWindow : BaseWindow
    {

        /// <summary>
        /// Together with startMonth and startDay, this sets where the password periods begin, each
        /// starting on 1 September. IsPassword subtracts startYear to find the passwords index.
        /// </summary>
        private int startYear = 2019;
        private int startMonth = 9;
        private int startDay = 1;
        /// <summary>
        /// Indexed by the year offset computed in IsPassword; it holds 20 entries.
        /// </summary>
        private string[] passwords =
            new string[] {
                "PASSWORD_2019", //2019年度
                "PASSWORD_2020", //2020年度
                "PASSWORD_2021", //2021年度
                "PASSWORD_2022", //2022年度
                "PASSWORD_2023", //2023年度
                "PASSWORD_2024", //2024年度
                "PASSWORD_2025", //2025年度
                "PASSWORD_2026", //2026年度
                "PASSWORD_2027", //2027年度
                "PASSWORD_2028", //2028年度
                "PASSWORD_2029", //2029年度
                "PASSWORD_2030", //2030年度
                "PASSWORD_2031", //2031年度
                "PASSWORD_2032", //2032年度
                "PASSWORD_2033", //2033年度
                "PASSWORD_2034", //2034年度
                "PASSWORD_2035", //2035年度
                "PASSWORD_2036", //2036年度
                "PASSWORD_2037", //2037年度
                "PASSWORD_2038", //2038年度
            };

        public StartupWindow()
        {
            WriteLog("StartupWindow.StartupWindow(): Begin");
            // Without a splash, nothing has written the blank history yet, so it is written here
            // before the UI is built.
            var splashwindow_existed = App.IsSplashScreenEnabled;
            if(!splashwindow_existed) {
                //前回履歴を生成しておく
                WriteBlankHistory();
            }
            InitializeComponent();
            label_debug_info.Content = System.Environment.OSVersion.ToString();
            try {
                // If the native XAudio2 library cannot be loaded, the application reports a broken
                // install and exits with code -1. The return skips the rest of the constructor.
                SoundManager.Initialize(); // 音频初始化。 要是少了 xaudio2_3.dll 的话，会是 1 系统找不到指定的模块
            }
            catch (DllNotFoundException)
            {
                MessageBox.Show("正しくインストールされていないため実行できません。\r\n終了します。","フラッシュ暗算",MessageBoxButton.OK,MessageBoxImage.Hand);
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                Application.Current.Shutdown(-1);
                return;
            }
            WriteLog("StartupWindow.StartupWindow(): SoundManager.Initialize() Called");
            label_debug.Visibility = Visibility.Hidden;
            label_debug_info.Visibility = Visibility.Hidden;
            AdjustFullScreen(grid_wrapper);
            WriteLog("StartupWindow.StartupWindow(): AdjustFullScreen() Called");
            WriteLog("StartupWindow.StartupWindow(): End");
        }

        private void WriteBlankHistory()
        {
            QuestionManager.Instance.ResetCurrentQuestion();
            // Same retry as the splash version: up to six attempts with 500 ms pauses, all on the
            // UI thread before InitializeComponent.
            for(var i = 0; !QuestionManager.Instance.WriteHistory() && i < 5; i++) {
                System.Threading.Thread.Sleep(500);
            }
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // A false result shuts the application down and skips the rest of loading.
            if (! IsPassword()) {
                System.Windows.Application.Current.Shutdown();
                return;
            }

            WriteLog("StartupWindow.onLoaded(): onLoaded() Begin");
            // Requests 1 ms system timer resolution. The matching timeEndPeriod(1) is in OnClosed,
            // and the two calls must stay paired.
            FlashView.timeBeginPeriod(1);

            WriteLog("StartupWindow.onLoaded(): preload font Begin");

            //ダミーでフォントを読み込んで初回アクセスを速くさせる
            List<FontFamily> fonts = new List<FontFamily>();
            // Loads the font from the application package, addressed by its # family name after
            // the folder path.
            fonts.Add(new FontFamily(new Uri("pack://application:,,,/"), "./fonts/#zenshurenFlash"));
            fonts.Add(new FontFamily("MS PMincho"));
            fonts.Add(new FontFamily("MS PGothic"));


            // Each of the three fonts is applied at each of these seven sizes, 21 combinations,
            // before dummy_text is hidden again.
            var fontsizes = new List<int>() { 25,30,32, 45, 50,350,550 };
            var format = "yyyy/MM/dd hh:mm:ss.fff ";
            dummy_text.Visibility = Visibility.Visible;
            foreach (var ff in fonts) {
                WriteLog("StartupWindow.onLoaded(): preload font family"+ ff + " Begin "+ DateTime.Now.ToString(format));
                foreach (var size in fontsizes) {
                    WriteLog("StartupWindow.onLoaded(): preload size " + size + " Begin " + DateTime.Now.ToString(format));
                    dummy_text.FontFamily = ff;
                    dummy_text.FontSize = size;
                    dummy_text.Text = "1";
                    WriteLog("StartupWindow.onLoaded(): preload size " + size + " End " + DateTime.Now.ToString(format));
                }
                WriteLog("StartupWindow.onLoaded(): preload font family" + ff + " End " + DateTime.Now.ToString(format));
            }
            dummy_text.Visibility = Visibility.Hidden;

            WriteLog("StartupWindow.onLoaded(): preload font end");



            var asmName = Assembly.GetExecutingAssembly().GetName();
            var ver = asmName.Version;
            label_version.Content = "version:" + ver;


           var timer = new DispatcherTimer();
           timer.Tick += (o, args) => {
              timer.Stop();
            };
           timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
           timer.Start();


            WriteLog("StartupWindow.onLoaded(): onLoaded() End");

        }

        private void OnActivated(object sender, EventArgs e)
        {
        }


        private void button_start_input_Click(object sender, RoutedEventArgs e)
        {
            button_start_Click(true);
        }

        private void button_start_view_Click(object sender, RoutedEventArgs e)
        {
            button_start_Click(false);
        }

        private void button_start_Click(Boolean isInput)
        {
            //フラッシュ画面設定
            if (FlashWindow.Instance == null) {
                // Created only when no instance exists; later clicks reuse FlashWindow.Instance.
                new FlashWindow();
            }
            FlashWindow.Instance.SetIsInput(isInput);

            // アプリケーション名
            string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\フラッシュ暗算ソフト";
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            {
                string settingpath = dirPath + "\\setting.ini";
                // 設定ファイルを開く
                if (File.Exists(settingpath)) {
                    StreamReader rs = new StreamReader(settingpath);
                    while (rs.Peek() != -1) {
                        // Each line is key:value with an integer value; for example "qes:10" calls
                        // SetQesCount(10). Lines with other keys are skipped.
                        var t = rs.ReadLine().Split(':');
                        if (t[0] == "input") {
                            FlashWindow.Instance.SetInputTime(int.Parse(t[1]));
                        }
                        else if (t[0] == "qes") {
                            FlashWindow.Instance.SetQesCount(int.Parse(t[1]));
                        }
                        else if (t[0] == "pass") {
                            FlashWindow.Instance.SetPassCount(int.Parse(t[1]));
                        }
                        else if (t[0] == "ans_pre") {
                            FlashWindow.Instance.Setans_preCount(int.Parse(t[1]));
                        }
                        else if (t[0] == "ans_inp") {
                            FlashWindow.Instance.Setans_inpCount(int.Parse(t[1]));
                        }
                        else if (t[0] == "flashFontSize_input"){
                            FlashWindow.Instance.SetflashFontSize_input(int.Parse(t[1]));
                        }
                        else if (t[0] == "flashFontSize_view"){
                            FlashWindow.Instance.SetflashFontSize_view(int.Parse(t[1]));
                        }
                    }
                    rs.Close();
                }
            }




            // Only a stored count of 0 for the chosen mode sets answer_timing_together: ans_inp
            // for input, ans_pre for view. The count comes from setting.ini or whatever
            // FlashWindow already held.
            bool answer_timing_together = false;
            if (isInput) {
                if (FlashWindow.Instance.Getans_inpCount() == 0) {
                    answer_timing_together = true;
                }
            } else {
                if (FlashWindow.Instance.Getans_preCount() == 0) {
                    answer_timing_together = true;
                }
            }

            FlashWindow.Instance.Setanswer_timing_together(answer_timing_together);

            var settingWindow = new SettingWindow();
            settingWindow.Activated += (_sender, _e) => {
            };
            settingWindow.ContentRendered += (_sender, _e) => {
                // SettingWindow becomes the main window before this one closes, 500 ms after it
                // has rendered.
                App.Current.MainWindow = settingWindow;
                var timer = new DispatcherTimer();
                var interval = 500;
                timer.Interval = new TimeSpan(0, 0, 0, 0, interval);
                timer.Tick += (_s2, _e2) => {
                    timer.Stop();
                    Close();
                };
                timer.Start();
            };

            settingWindow.Show();

        }

        private void button_manage_Click(object sender, RoutedEventArgs e)
        {
            // InputBox returns an empty string on Cancel, which fails the comparison just like a
            // wrong entry.
            String value = Microsoft.VisualBasic.Interaction.InputBox("パスワードを入力してください", "パスワード入力画面");
            if(value=="ADMIN_PASSWORD" || value== "ADMIN_PASSWORD_FULLWIDTH") {
                // Opens a new FlashWindow owned by this menu, directly at its setting view.
                var w = new FlashWindow() {
                    Owner = this
                };

                w.Show();
                w.GoToSettingView();
            } else {
                MessageBox.Show("パスワードが誤っています");
            }
        }
      private void OnContentRendered(object sender, EventArgs e)
        {
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Ends the 1 ms timer resolution requested in onLoaded.
            FlashView.timeEndPeriod(1);
        }

        private void button_exit_Click(object sender, RoutedEventArgs e)
        {
            processExit();
        }

        /// <summary>
        /// Returns true when the date saved in f_setting_p.ini lies in the current period.
        /// Otherwise it asks for that period's password until it matches or the user gives up. A
        /// match saves today's date, so later starts in the same period skip the prompt.
        /// </summary>
        private Boolean IsPassword()
        {
            var toDay = DateTime.Today; //今日
            // startDate is this year's start day, or last year's if today comes before it. For
            // example, 2024-05-10 gives 2023-09-01, and lastDay becomes 2024-09-01.
            var startDate = DateTime.Parse(toDay.Year.ToString() + "/" + startMonth.ToString() + "/" + startDay.ToString());

            if (toDay.Month < startMonth || (toDay.Month == startMonth && toDay.Day < startDay)) {
                //開始日前ならば開始日はひとつ前の年
                startDate = DateTime.Parse((toDay.Year - 1).ToString() + "/" + startMonth.ToString() + "/" + startDay.ToString());
            }

            var lastDay = startDate.AddYears(1);



            var assembly = Assembly.GetEntryAssembly();
            // Stored directly in Documents, not in the subfolder used for setting.ini.
            var dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "f_setting_p.ini";

            if (File.Exists(dir)) {
                //ファイルが存在する.
                //有効かチェックする
                StreamReader rs = new StreamReader(dir);
                // The first line holds the date written at the last successful entry.
                DateTime lastDate = DateTime.Parse(rs.ReadLine());
                rs.Close();

                // A saved date counts only if it is on or after the current period's start. For a
                // period starting 2023-09-01, a saved 2023-10-05 passes, while 2023-08-20 falls
                // through to the prompt.
                if ((toDay.Year - lastDate.Year) < 2) {
                    if (toDay < startDate) {
                        return true;
                    }
                    //前回の入力日が今年度の開始日以降かチェック
                    if (lastDate >= startDate) {
                        return true;
                    }
                }
            }

            // Offset into passwords. For 2020-10-01 it is 2020 - 2019 - 1 = 0, the first entry.
            // For 2020-08-01 the early-date step below makes it -1, and the date is rejected.
            int year = toDay.Year - startYear - 1;

            if (toDay.Month < startMonth || (toDay.Month == startMonth && toDay.Day < startDay)) {
                year = year - 1;
            }


            if (year < 0) {
                MessageBox.Show("日付が過去になっております。\nソフトを終了します。");
                return false;
            } else if (lastDay <= toDay) {
                MessageBox.Show("パスワードの有効期限がすぎています。\nソフトを終了します。");
                return false;
            } else {

                //パスワードをチェック
                var password = passwords[year];
                string Value;
                while (true) {
                    //入力を促す
                    Value = Microsoft.VisualBasic.Interaction.InputBox("指定されたパスワードを入力してください。");
                    // Cancel and an empty entry both return an empty string, and either one ends
                    // the check with false.
                    if(Value=="") { //キャンセルor空入力
                        MessageBox.Show("パスワードが設定されませんでした。\nソフトを終了します。");
                        return false;
                    }
                    //パスワードチェック
                    if (Value == password) {
                            // Overwrites the file with today's long date, which the saved-date
                            // check above reads on the next start.
                            var sw = new StreamWriter(dir, false);
                            sw.Write(toDay.ToLongDateString());
                            sw.Close();
                        return true;
                    }
                    // A wrong entry loops back to the prompt, with no limit on attempts.
                    MessageBox.Show("パスワードが違います。\nもう一度入力してください。");
                }

            }

            }
    }
}
